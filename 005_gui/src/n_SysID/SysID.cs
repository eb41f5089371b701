/*
 * Keeps a per-user identifier in id.ser under the application data folder. Init creates the folder
 * and file if missing and reuses trimmed non-empty content. Otherwise it builds an ID from the
 * current time and a random number and saves it; GetInfo returns null before Init.
 */
using System;
using System.IO;
using n_OS;


namespace n_SysID
{
    static class SysID
    {
		private static string ID;
		private static string AppDataPath;

		public static void Init()
		{
			//首先判断目录是否正确
			string basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
				+ OS.PATH_S+"AutoSystemSoftIdentV1"+OS.PATH_S;

			AppDataPath =basePath + "id.ser";

			if (!Directory.Exists(basePath))
			{
				Directory.CreateDirectory(basePath);
			}

			if (!File.Exists(AppDataPath))
			{
				File.Create(AppDataPath).Close();
			}

			string text = File.ReadAllText(AppDataPath).Trim();
			if (text != "")
			{
				ID = text;
			}
			else
			{
				Random random = new Random(DateTime.Now.Millisecond);
				ID = DateTime.Now.ToString() + " " + random.Next(-99999999, 99999999);
				File.WriteAllText(AppDataPath, ID);
			}

		}

		public static string GetInfo()
		{
			return ID;
		}

    }
}
