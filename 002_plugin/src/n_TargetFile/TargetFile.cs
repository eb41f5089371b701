/*
 * Holds the compile results for each chip: target file paths, their contents, and the Python-mode
 * program. The getters return null rather than throwing when nothing is compiled or the chip index
 * is past the end.
 */
namespace n_TargetFile
{
	//编译生成的目标文件
	public static class TargetFile
	{
		//各个芯片的目标文件路径
		public static string[] TargetFileList;
		//各个芯片的目标文件内容 (HEX文本等)
		public static string[] TargetHEXFileList;
		//Python模式下的目标程序
		public static string TargetPyFile;

		//第一个芯片的目标文件路径, 还没有编译时为null
		public static string GetTargetFilePath()
		{
			if (TargetFileList == null || TargetFileList.Length == 0) {
				return null;
			}
			return TargetFileList[0];
		}

		//芯片的目标文件内容
		public static string GetTargetFile(int ChipIndex)
		{
			if (TargetHEXFileList == null || ChipIndex >= TargetHEXFileList.Length) {
				return null;
			}
			return TargetHEXFileList[ChipIndex];
		}
	}
}
