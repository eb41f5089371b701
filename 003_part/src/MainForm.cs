/*
 * Builds the main window and wires the application in a fixed order. Status, error and refresh
 * callbacks come first, then OS setup, saved settings and compilers. The control center and G.Init
 * follow, then the image panel and module library, and finally the control-center hooks. Closing
 * the form stops the control center, closes G and saves the settings.
 */
namespace n_App
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_OS;
	using n_MainSystemData;
	using n_GUIset;
	using n_ImagePanel;
	using n_Head;
	using n_ModuleLibPanel;
	using n_ControlCenter;
	using n_ControlCenter.n_CThread;
	using n_Debug;

	//linkboy 主窗体, 各部分依次在这里创建和连接
	public class MainForm : Form
	{
		public MainForm()
		{
			this.Text = "linkboy";
			this.Width = 1200;
			this.Height = 800;
			StartPosition = FormStartPosition.CenterScreen;

			// These delegates are set before the init calls below, so any startup message sent
			// through them already has a target.
			G.InitMes = delegate(string Mes) { Text = "linkboy " + Mes.Trim(); };
			G.SystemError = delegate(string FileName, string Mes) { n_Debug.Warning.WarningMessage = FileName + ": " + Mes; };
			G.MyRefresh = delegate { G.CGPanel.MyRefresh(); };

			OS.Init();
			SystemData.Load();
			// Picks the background colour from the saved dark-theme flag, which is why
			// SystemData.Load runs first.
			GUIset.GUIbackColor = SystemData.isBlack ? Color.FromArgb(40, 44, 52) : Color.FromArgb(230, 234, 238);
			GUIset.SoftLabel = "linkboy " + G.VersionShow;

			n_GUIcoder.ResourceList.Init();
			n_AVRdude.AVRdude.Init();
			n_Compiler.Compiler.FileLoadInit();
			i_Compiler.Compiler.deleShow = n_Debug.Warning.AddErrMessage;
			n_PyCompiler.Compiler.FileLoadInit();
			//控制中心只有一个: 先结束之前的窗口启动的工作线程; 它建立仿真的存储器, G.Init 中的 Python 变量查看器 (PyVar.Init) 保存它的引用
			ControlCenter.Close();
			ControlCenter.Init();
			G.Init();

			R_HeadLabel.Init();
			ImagePanel p = new ImagePanel(this);
			Controls.Add(p);
			MyModuleLibPanel.Init();
			n_CCEngine.CCEngine.Init();
			InitControlCenter(p);
			// Restores the plain title after InitMes may have changed it during startup.
			Text = "linkboy";

			FormClosed += delegate {
				ControlCenter.Close();
				G.Close();
				SystemData.Save();
			};
		}

		//控制中心: 检查, 编译, 仿真, 下载; 编译错误和下载结果显示在画布上
		void InitControlCenter(ImagePanel p)
		{
			A.isGForm = true;
			ControlCenter.D_StartCompile = delegate(bool ShowForm) {
				// Starting a compile clears the previous warning and the download-message flag.
				Warning.WarningMessage = null;
				ImagePanel.ShowMessage = false;
			};
			ControlCenter.DealEnd = delegate {
				// Reports a download result only if ShowMessage was set again after the compile
				// began. It shows 下载完成 when AVRdude.ErrorMes is null and both error texts
				// otherwise.
				if (ImagePanel.ShowMessage) {
					ImagePanel.ShowMessage = false;
					Warning.WarningMessage = n_AVRdude.AVRdude.ErrorMes == null ? "下载完成" : n_AVRdude.AVRdude.ErrorMes + n_AVRdude.AVRdude.ErrorMes1;
				}
			};
			ControlCenter.deleUseSerialPort = delegate { n_RemoPad.RemoPad.StopDebug(); };
			CThread.D_ShowError = delegate(bool isLinkboy) {
				//编译器已经加到提示中的错误 (ET.ShowError) 留在语法错误的后面, 控制中心已经加上的同样的错误 (编译错误, 请检查程序) 去掉
				string e = isLinkboy ? n_ET.ET.Show() : n_PyET.ET.Show();
				// Puts the syntax errors first and removes from the old warning the copy that
				// carries the control center's heading, so the same error is not shown twice.
				// Adding "" turns a null warning into an empty string.
				Warning.WarningMessage = "出现了语法错误:\n" + e + "\n" + (Warning.WarningMessage + "").Replace("编译错误, 请检查程序:\n" + e + "\n", "");
				p.Invalidate();
			};
			CThread.D_HiddError = delegate {
				// Clears only a syntax-error warning, leaving download and other messages on
				// screen.
				if (Warning.WarningMessage != null && Warning.WarningMessage.StartsWith("出现了语法错误")) {
					Warning.WarningMessage = null;
				}
				p.Invalidate();
			};
			p.GHead.DeleAuto = ControlCenter.Auto;
		}
	}
}
