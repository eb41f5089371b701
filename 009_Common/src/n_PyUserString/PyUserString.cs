/*
 * Collects string constants in insertion order. Add returns a name built from the entry's index,
 * so after Clear the first string is PYVM_STR_0 again, and GetCode reads an entry back by that
 * index.
 */
namespace n_PyUserString
{
	//程序里的字符串常量, 每个字符串是一个名为 PYVM_STR_<n> 的字节数组
	public static class PyUserString
	{
		static string[] CodeList;
		public static int length;

		public static void Init()
		{
			CodeList = new string[100];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		//加入字符串的字节列表 "97,98,0", 返回字符串的名字
		public static string Add(string Code)
		{
			if (length == CodeList.Length)
			{
				System.Array.Resize(ref CodeList, length * 2);
			}
			CodeList[length] = Code;
			length++;
			return GetName(length - 1);
		}
		public static string GetName(int Index)
		{
			return "PYVM_STR_" + Index;
		}
		public static string GetCode(int Index)
		{
			return CodeList[Index];
		}
	}
}
