/*
 * Records labels as name/PC pairs in parallel arrays that double when full. Lookups scan from the
 * first entry, and Show prints one tab-separated line per label.
 */
namespace n_PyLabelList
{
	//标号列表: 标号 -> 字节码序号(PC), 由汇编器填写
	public static class LabelList
	{
		static string[] NameList;
		static int[] PCList;
		public static int length;

		public static void Init()
		{
			NameList = new string[1000];
			PCList = new int[1000];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void Add(string Name, int PC)
		{
			if (length == NameList.Length)
			{
				System.Array.Resize(ref NameList, length * 2);
				System.Array.Resize(ref PCList, length * 2);
			}
			NameList[length] = Name;
			PCList[length] = PC;
			length++;
		}
		//返回标号的PC, 未定义的返回-1
		public static int GetPC(string Name)
		{
			for (int i = 0; i < length; i++)
			{
				// If a name was added twice, the first entry is found and the later PC is never
				// returned.
				if (NameList[i] == Name) return PCList[i];
			}
			return -1;
		}
		public static string Show()
		{
			string re = "";
			for (int i = 0; i < length; i++)
			{
				re += NameList[i] + "\t" + PCList[i] + "\n";
			}
			return re;
		}
	}
}
