/*
 * Grows a path array by doubling and returns each path's position as its index. Clear only resets
 * the count, so indices restart at 0.
 */
namespace n_UseFileList
{
	//源程序用到的文件列表, 由文件包含时填写
	public static class UseFileList
	{
		public static int length;
		static string[] PathList;

		public static void Init()
		{
			PathList = new string[1000];
			length = 0;
		}

		public static void Clear()
		{
			length = 0;
		}

		//添加一个文件, 返回文件的索引
		public static int Add(string Path)
		{
			if (length == PathList.Length) {
				System.Array.Resize(ref PathList, length * 2);
			}
			PathList[length] = Path;
			length++;
			return length - 1;
		}

		public static string GetPath(int Index)
		{
			return PathList[Index];
		}
	}
}
