/*
 * Turns paths stored in a project into real paths, relative to the current project's directory or
 * to the module library directory.
 */
using System.IO;
using n_OS;

namespace n_CommonData
{
	//当前工程的公共数据: 工程目录和保存在工程里的文件路径的还原
	public static class CommonData
	{
		//当前打开的工程所在的目录, 以分隔符结尾; 没有打开工程时为空
		public static string GetBasePath()
		{
			return G.ccode == null ? "" : G.ccode.FilePath;
		}

		//把工程里保存的路径还原为实际路径:
		//"CurrentDir xxx" 相对工程目录, "ModuleLib xxx" 相对模块库目录, 其他的相对路径也按工程目录处理
		public static string Flag_GetRealPath(string path)
		{
			if (path == null)
			{
				return null;
			}
			// Backslashes become the platform separator first. "CurrentDir a.png" gives the
			// project directory plus "a.png"; an empty string is returned unchanged.
			path = path.Replace("\\", OS.PATH_S);
			if (path.StartsWith("CurrentDir "))
			{
				return GetBasePath() + path.Remove(0, 11);
			}
			if (path.StartsWith("ModuleLib "))
			{
				return OS.ModuleLibPath + path.Remove(0, 10);
			}
			if (path != "" && !Path.IsPathRooted(path))
			{
				return GetBasePath() + path;
			}
			return path;
		}
	}
}
