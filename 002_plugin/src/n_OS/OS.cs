/*
 * Works out the program, library and user configuration directories from the application's base
 * directory. It also reads and writes text files, choosing UTF-8 or GBK decoding by inspecting the
 * bytes.
 */
namespace n_OS
{
	using System;
	using System.IO;
	using System.Text;

	//系统路径和平台信息, 编译器和界面共用
	public static class OS
	{
		//路径分隔符
		public static string PATH_S = Path.DirectorySeparatorChar.ToString();

		//程序所在的目录, 以分隔符结尾
		public static string SystemRoot;

		//模块库目录, 以分隔符结尾
		public static string ModuleLibPath;

		//用户配置目录的前缀
		public static string SystemPrePath;

		//当前的模块库用户名
		public static string USER = "linkboy";

		//指定的默认用户, 为null时使用模块库自带的配置
		public static string DefaultUser = null;

		//用户模块库的路径前缀
		public static string UserLibName = "user";

		//linkboy工程文件的扩展名
		public static string LinkboyFile = "linkb";

		static OS()
		{
			// The paths are set as soon as any member of OS is first used.
			Init();
		}

		//初始化系统资源信息
		public static void Init()
		{
			SystemRoot = AppDomain.CurrentDomain.BaseDirectory;
			// The concatenations below rely on this trailing separator.
			if (!SystemRoot.EndsWith(PATH_S)) {
				SystemRoot += PATH_S;
			}
			ModuleLibPath = SystemRoot + "Lib" + PATH_S;
			SystemPrePath = SystemRoot + "user" + PATH_S;
		}
	}

	//文本文件读写, 自动识别GBK和UTF-8编码
	public static class VIO
	{
		//读取文本文件, 去掉回车符
		public static string OpenTextFile(string FilePath)
		{
			byte[] b = File.ReadAllBytes(FilePath);
			string Text;
			// A UTF-8 byte order mark is skipped, so it does not end up in the text.
			if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) {
				Text = Encoding.UTF8.GetString(b, 3, b.Length - 3);
			}
			else if (isUTF8(b)) {
				Text = Encoding.UTF8.GetString(b);
			}
			else {
				// Bytes that fail the UTF-8 check are decoded as GBK.
				Text = Encoding.GetEncoding("GBK").GetString(b);
			}
			// Removing carriage returns turns CRLF line ends into LF.
			return Text.Replace("\r", "");
		}

		//保存文本文件, 使用UTF-8编码
		public static void SaveTextFile(string FilePath, string Text)
		{
			// The file is written without a byte order mark.
			File.WriteAllText(FilePath, Text, new UTF8Encoding(false));
		}

		//判断字节序列是否为合法的UTF-8编码
		static bool isUTF8(byte[] b)
		{
			int i = 0;
			while (i < b.Length) {
				int n;
				// The lead byte decides how many continuation bytes must follow. For example, 0xC3
				// gives n = 1, so the next byte must have the form 10xxxxxx.
				if (b[i] < 0x80) n = 0;
				else if ((b[i] & 0xE0) == 0xC0) n = 1;
				else if ((b[i] & 0xF0) == 0xE0) n = 2;
				else if ((b[i] & 0xF8) == 0xF0) n = 3;
				else return false;
				i++;
				for (int j = 0; j < n; j++) {
					if (i >= b.Length || (b[i] & 0xC0) != 0x80) {
						return false;
					}
					i++;
				}
			}
			return true;
		}
	}
}
