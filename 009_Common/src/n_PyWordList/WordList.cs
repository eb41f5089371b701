/*
 * Holds the lexer output as three parallel arrays of text, line and column that share one length
 * and double together when full. GetWord range-checks and throws outside 0..length-1, while
 * GetLine and GetColumn index the arrays directly. ParseNet and Parse treat any index below length
 * as a word.
 */
namespace n_PyWordList
{
	//词法列表: 每个词的文字, 行号(从0开始)和列号
	public static class WordList
	{
		static string[] Words;
		static int[] Lines;
		static int[] Columns;
		public static int length;

		public static void Init()
		{
			Words = new string[1000];
			Lines = new int[1000];
			Columns = new int[1000];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void Add(string Word, int Line, int Column)
		{
			if (length == Words.Length)
			{
				System.Array.Resize(ref Words, length * 2);
				System.Array.Resize(ref Lines, length * 2);
				System.Array.Resize(ref Columns, length * 2);
			}
			Words[length] = Word;
			Lines[length] = Line;
			Columns[length] = Column;
			length++;
		}
		public static string GetWord(int Index)
		{
			if (Index < 0 || Index >= length) throw new System.IndexOutOfRangeException("词序号超出范围: " + Index);
			return Words[Index];
		}
		public static int GetLine(int Index)
		{
			return Lines[Index];
		}
		public static int GetColumn(int Index)
		{
			return Columns[Index];
		}
		//Python程序只有一个源文件
		public static int GetFileIndex(int Index)
		{
			// Every word reports file 0, matching the single path that Include keeps for GetPath.
			return 0;
		}
		public static string Show()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < length; i++)
			{
				// Lines are stored from 0 and printed from 1.
				sb.Append(i + "\t" + (Lines[i] + 1) + "\t" + Words[i] + "\n");
			}
			return sb.ToString();
		}
	}
}
