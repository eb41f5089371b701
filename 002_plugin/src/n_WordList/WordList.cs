/*
 * Stores the lexer's words in four parallel arrays (text, line, column and file index) that always
 * share one index and grow together by doubling. Clear only resets the count, so indices restart
 * at 0 and old slots are overwritten.
 */
namespace n_WordList
{
	using System;

	//单词列表: 词法分析的结果, 每个单词记录所在的文件, 行和列
	public static class WordList
	{
		public static int length;

		static string[] Word;
		static int[] Line;
		static int[] Column;
		static int[] FileIndex;

		public static void Init()
		{
			Word = new string[1000];
			Line = new int[1000];
			Column = new int[1000];
			FileIndex = new int[1000];
			length = 0;
		}

		public static void Clear()
		{
			length = 0;
		}

		//添加一个单词, 返回单词的索引
		public static int Add(string vWord, int vLine, int vColumn, int vFileIndex)
		{
			// All four arrays are resized together, so an index stays valid in each of them.
			if (length == Word.Length) {
				Array.Resize(ref Word, length * 2);
				Array.Resize(ref Line, length * 2);
				Array.Resize(ref Column, length * 2);
				Array.Resize(ref FileIndex, length * 2);
			}
			Word[length] = vWord;
			Line[length] = vLine;
			Column[length] = vColumn;
			FileIndex[length] = vFileIndex;
			length++;
			return length - 1;
		}

		public static string GetWord(int Index)
		{
			// Unlike the other getters, this one checks against length and throws with the bad
			// index.
			if (Index < 0 || Index >= length) {
				throw new IndexOutOfRangeException("单词索引越界: " + Index);
			}
			return Word[Index];
		}

		//单词所在的行, 从0开始
		public static int GetLine(int Index)
		{
			return Line[Index];
		}

		public static int GetColumn(int Index)
		{
			return Column[Index];
		}

		public static int GetFileIndex(int Index)
		{
			return FileIndex[Index];
		}
	}
}
