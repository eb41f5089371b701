/*
 * Keeps user settings in static fields with built-in defaults, reads them from SystemData.txt
 * under OS.SystemPrePath, and writes them back as name=value lines. Load must run before Save,
 * because only Load sets the file name. Save writes only after isChanged has been set by the code
 * that changed a setting, and then clears the flag.
 */
namespace n_MainSystemData
{
	using System;
	using System.Drawing;
	using System.IO;
	using n_OS;

	//用户的软件设置, 启动时加载, 退出时保存 (文本文件, 每行 名称=值)
	public static class SystemData
	{
		public static bool isChanged;

		public static bool isBlack = false;
		/// <summary>
		/// isTouchMode, ModuleLibClick, the two colors and OptimizeFlag are neither loaded nor
		/// saved, so they start from these defaults on every run.
		/// </summary>
		public static bool isTouchMode = false;
		public static int ColorType = 0;
		public static int StartMode = 2;
		public static string ModuleLanguage = "chinese";
		public static string TreeExpandFlag = "\n";
		public static string LibOtherShow = ";";
		public static bool ShowOldModule = false;
		public static bool ModuleLibClick = false;
		/// <summary>
		/// This is the visible width of the 210-pixel left bar, which Head reads when it is
		/// constructed.
		/// </summary>
		public static int LeftBarValue = 210;
		public static int RightBarValue = 0;
		public static Color FormColor = Color.FromArgb(50, 60, 70);
		public static Color HeadMessageBackColor = Color.FromArgb(60, 75, 85);

		public static bool CreateHEXFile = false;
		public static bool CreatTempSimFile = false;
		public static bool OptimizeFlag = true;

		//仿真的 ESP8266 (n_ESP8266) 执行 AT+CIPSTART 时连接的服务器
		public static string ESP8266Web = "www.bigiot.net";
		public static int ESP8266Port = 8181;

		static string FileName;

		//读取设置文件, 文件不存在时使用默认值
		public static void Load()
		{
			FileName = OS.SystemPrePath + "SystemData.txt";
			isChanged = false;
			if (!File.Exists(FileName)) {
				return;
			}
			string[] Lines = VIO.OpenTextFile(FileName).Split('\n');
			for (int i = 0; i < Lines.Length; i++) {
				// Only the first '=' splits a line, so values may contain '='; lines without '='
				// and unknown names are skipped.
				int k = Lines[i].IndexOf('=');
				if (k == -1) {
					continue;
				}
				string Key = Lines[i].Remove(k);
				string Value = Lines[i].Substring(k + 1);
				switch (Key) {
					case "ESP8266Web": ESP8266Web = Value; break;
					// Integer settings go through int.Parse, so a non-numeric value throws and the
					// remaining lines are not read.
					case "ESP8266Port": ESP8266Port = int.Parse(Value); break;
					// A flag is true only for the exact text "True", which is how bool values are
					// written out by Save.
					case "isBlack": isBlack = Value == "True"; break;
					case "ColorType": ColorType = int.Parse(Value); break;
					case "StartMode": StartMode = int.Parse(Value); break;
					case "ModuleLanguage": ModuleLanguage = Value; break;
					// TreeExpandFlag may contain newlines, so Save writes each one as a backslash
					// followed by n, and this line turns them back.
					case "TreeExpandFlag": TreeExpandFlag = Value.Replace("\\n", "\n"); break;
					case "LibOtherShow": LibOtherShow = Value; break;
					case "ShowOldModule": ShowOldModule = Value == "True"; break;
					case "CreatTempSimFile": CreatTempSimFile = Value == "True"; break;
					case "LeftBarValue": LeftBarValue = int.Parse(Value); break;
					case "RightBarValue": RightBarValue = int.Parse(Value); break;
					case "CreateHEXFile": CreateHEXFile = Value == "True"; break;
					default: break;
				}
			}
		}

		//设置有改动时保存
		public static void Save()
		{
			// A null FileName means Load has not run.
			if (!isChanged || FileName == null) {
				return;
			}
			// Every name written here has a matching case in Load, so a saved file loads back the
			// same values.
			string s = "ESP8266Web=" + ESP8266Web + "\nESP8266Port=" + ESP8266Port + "\nisBlack=" + isBlack + "\nColorType=" + ColorType + "\nStartMode=" + StartMode +
				"\nModuleLanguage=" + ModuleLanguage + "\nTreeExpandFlag=" + TreeExpandFlag.Replace("\n", "\\n") +
				"\nLibOtherShow=" + LibOtherShow + "\nShowOldModule=" + ShowOldModule +
				"\nCreatTempSimFile=" + CreatTempSimFile +
				"\nLeftBarValue=" + LeftBarValue + "\nRightBarValue=" + RightBarValue +
				"\nCreateHEXFile=" + CreateHEXFile + "\n";
			Directory.CreateDirectory(OS.SystemPrePath);
			VIO.SaveTextFile(FileName, s);
			isChanged = false;
		}
	}
}
