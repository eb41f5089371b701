/*
 * Registers the .B extension under HKEY_CLASSES_ROOT so that opening such a file starts this
 * executable with the file path as its argument.
 */
namespace n_FileType
{
	using System;
	using System.Windows.Forms;
	using Microsoft.Win32;

	//模块配置文件(.B)的扩展名绑定
	public static class ExtNameBind
	{
		const string ExtName = ".B";
		const string TypeName = "linkboy.ModuleConfig";

		//遍历是否与扩展名绑定, 没有绑定时绑定到本程序 (需要管理员权限, 失败时不影响程序运行)
		public static void FileExternNameReg_B()
		{
			// Quoting both the executable path and %1 lets the shell pass paths that contain
			// spaces.
			string Command = "\"" + Application.ExecutablePath + "\" \"%1\"";
			try {
				RegistryKey Ext = Registry.ClassesRoot.OpenSubKey(ExtName);
				RegistryKey Cmd = Registry.ClassesRoot.OpenSubKey(TypeName + "\\shell\\open\\command");
				// Returns early only when both the extension mapping and the open command already
				// match exactly; any difference rewrites all three values.
				if (Ext != null && Cmd != null && (string)Ext.GetValue("") == TypeName && (string)Cmd.GetValue("") == Command) {
					return;
				}
				Registry.ClassesRoot.CreateSubKey(ExtName).SetValue("", TypeName);
				RegistryKey Type = Registry.ClassesRoot.CreateSubKey(TypeName);
				Type.SetValue("", "linkboy 模块配置文件");
				Type.CreateSubKey("shell\\open\\command").SetValue("", Command);
			}
			catch (Exception) {
			}
		}
	}
}
