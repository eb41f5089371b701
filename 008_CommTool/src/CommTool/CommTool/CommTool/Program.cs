/*
 * Checks whether the current Windows user holds the Administrator role. If so, it initializes the
 * application, joins the command-line arguments into one file name and runs the module
 * configuration form with it. Otherwise it relaunches its own executable elevated through the
 * "runas" verb with the same arguments, then exits.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;

namespace CommTool
{
    /// <summary>
    /// 工具主程序流程
    /// </summary>
    class Program
    {
        /// <summary>
        /// 主函数
        /// </summary>
        [STAThreadAttribute]
        public static void Main(string[] args)
        {
            // 检查程序是否具有管理员权限
            WindowsIdentity wi = WindowsIdentity.GetCurrent();   // 获取与此线程相关的 Windows 用户
            WindowsPrincipal wp = new WindowsPrincipal(wi);      // 从 Windows 帐户令牌创建新的 WindowsPrincipal 类的新实例
            if (wp.IsInRole(WindowsBuiltInRole.Administrator))   // windows高级权限
            {
                Application.EnableVisualStyles();                          // 启用视觉样式
                Application.SetCompatibleTextRenderingDefault(false);      // 字体渲染
                n_OS.OS.Init();                                            // 初始化系统资源信息
                n_GUIcoder.ResourceList.Init();                            // 初始化界面资源

                // Stays null when there are no arguments, and the form is then built with null.
                string fileName = null;
                if (null != args && args.Length > 0)
                {
                    string strTemp = "";
                    for (int i = 0; i < args.Length; i++)
                    {
                        strTemp = strTemp + " " + args[i];
                    }
                    // Example: args {"C:\My", "a.txt"} build " C:\My a.txt", trimmed to "C:\My
                    // a.txt", which joins a path that was split at spaces.
                    fileName = strTemp.Trim(' ');
                }

                n_FileType.ExtNameBind.FileExternNameReg_B();   // 遍历是否与扩展名绑定

                n_ModuleConfigForm.ModuleConfigForm tool = new n_ModuleConfigForm.ModuleConfigForm(fileName);
                Application.Run(tool);

            }
            else
            {
                // 当不是管理员打开程序时，关闭当前程序，并以高级权限重新打开
                ProcessStartInfo Info = new ProcessStartInfo();
                //获取具有提升权限的EXE程序，给它管理权限
                Info.FileName = Application.ExecutablePath;
                // Joined with single spaces, so the elevated instance splits and rejoins them into
                // the same file name.
                Info.Arguments = string.Join(" ", args);
                Info.Verb = "runas";                                       //以管理员身份运行
                try
                {
                    Process.Start(Info);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // 用户取消了权限提升
                }
                // Reached after a successful launch or a declined elevation, so this instance
                // never shows the form.
                Application.Exit();
            }
        }
    }
}
