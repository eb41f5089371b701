/*
 * Supplies the source text to the compiler. When SimTempSource is set it is returned instead of
 * reading a file. The path given is kept for GetPath, whatever file index is asked for.
 */
using System.IO;
using n_PyET;

namespace n_PyInclude
{
	//读取Python源程序
	public static class Include
	{
		//源文件路径, 错误信息里显示
		static string FilePath;

		public static void Init()
		{
			FilePath = "";
		}
		public static void Close()
		{
		}
		//返回源程序, 如果设置了 SimTempSource 就用它(界面里的Python代码), 否则读文件
		public static string IncludeAllFile(string Path)
		{
			FilePath = Path;
			if (n_PyCompiler.Compiler.SimTempSource != null)
			{
				return n_PyCompiler.Compiler.SimTempSource;
			}
			if (Path == null || !File.Exists(Path))
			{
				ET.ShowError("找不到文件: " + Path);
				return null;
			}
			// Line endings are normalised to \n.
			return File.ReadAllText(Path).Replace("\r\n", "\n");
		}
		public static string GetPath(int FileIndex)
		{
			return FilePath;
		}
	}
}
