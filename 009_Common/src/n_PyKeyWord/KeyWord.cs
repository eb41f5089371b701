/*
 * Holds the fixed list of reserved words and answers membership by linear, case-sensitive
 * comparison; Init must fill the list before isKeyWord is called.
 */
namespace n_PyKeyWord
{
	//Python关键字表
	public static class KeyWord
	{
		static string[] WordList;
		public static void Init()
		{
			WordList = new string[] {
				"if", "elif", "else", "while", "for", "in", "def", "class", "return",
				"break", "continue", "pass", "raise", "and", "or", "not", "True", "False" };
		}
		//判断此词是否是关键字
		public static bool isKeyWord(string name)
		{
			for (int i = 0; i < WordList.Length; i++)
			{
				if (name == WordList[i]) return true;
			}
			return false;
		}
	}
}
