/*
 * Splits source text into tokens in WordList, each with its line and column. Outside brackets,
 * each non-blank line's indentation is measured against a stack of open widths. A deeper line
 * produces '{', and each closed level produces one '}'. Inside round or square brackets, lines
 * continue the same logical line. Each logical line ends with ';', and at end of input every open
 * level gets a '}'. COper.LoadFile must have run first. On the first error the method logs through
 * ET and stops.
 */
using n_PyWordList;
using n_PyCOper;
using n_PyET;

namespace n_PyAccidence
{
	//词法分析: 把Python源程序切成词, 逻辑行的结尾变成 ";" , 缩进变成 "{" 和 "}"
	public static class Accidence
	{
		//源程序
		public static string Source;

		public static void Init()
		{
			Source = null;
		}

		public static void CutSource(string Src)
		{
			Source = Src;
			WordList.Clear();
			string[] Lines = Src.Replace("\r", "").Split('\n');
			int[] IndentStack = new int[200];
			int IndentTop = 0;
			IndentStack[0] = 0;
			//括号的层数, 括号里面换行不算逻辑行结束
			int Depth = 0;
			bool LineHasWord = false;
			int i = 0;
			for (i = 0; i < Lines.Length; i++)
			{
				string L = Lines[i];
				int c = 0;
				if (Depth == 0)
				{
					int Width = 0;
					while (c < L.Length && (L[c] == ' ' || L[c] == '\t'))
					{
						// Tabs advance to the next multiple of 8. Example: two spaces then a tab
						// gives width 8; a tab then a space gives 9.
						Width = L[c] == '\t' ? (Width / 8 + 1) * 8 : Width + 1;
						c++;
					}
					//空行和注释行
					if (c == L.Length || L[c] == '#')
					{
						continue;
					}
					// Only one level can open per line, but any number can close. Example: with
					// stack 0,4,8, a width of 0 emits two '}'.
					if (Width > IndentStack[IndentTop])
					{
						IndentTop++;
						IndentStack[IndentTop] = Width;
						WordList.Add("{", i, c);
					}
					while (Width < IndentStack[IndentTop])
					{
						IndentTop--;
						WordList.Add("}", i, c);
					}
					// Closing to a width that was never pushed is an error. Example: width 2
					// against stack 0,4 pops to 0 and mismatches.
					if (Width != IndentStack[IndentTop])
					{
						ET.WriteLineError(0, i, "缩进不一致, 和前面的任何一层缩进都对不上");
						return;
					}
				}
				while (c < L.Length)
				{
					char ch = L[c];
					if (ch == ' ' || ch == '\t')
					{
						c++;
						continue;
					}
					if (ch == '#')
					{
						break;
					}
					int Start = c;
					string Word;
					if (char.IsLetter(ch) || ch == '_')
					{
						while (c < L.Length && (char.IsLetterOrDigit(L[c]) || L[c] == '_')) c++;
						Word = L.Substring(Start, c - Start);
					}
					else if (ch >= '0' && ch <= '9')
					{
						// Numbers take letters, digits and underscores, so forms like 0x1F stay
						// one word. A dot is included only when a digit follows it, so 1.5 is one
						// word.
						while (c < L.Length && (char.IsLetterOrDigit(L[c]) || L[c] == '_' ||
							(L[c] == '.' && c + 1 < L.Length && L[c + 1] >= '0' && L[c + 1] <= '9'))) c++;
						Word = L.Substring(Start, c - Start);
					}
					else if (ch == '"' || ch == '\'')
					{
						c++;
						while (c < L.Length && L[c] != ch)
						{
							// A backslash skips the next character, so an escaped quote does not
							// end the string. A string cannot span lines.
							if (L[c] == '\\') c++;
							c++;
						}
						if (c >= L.Length)
						{
							ET.WriteLineError(0, i, "字符串缺少结束的引号");
							return;
						}
						c++;
						Word = L.Substring(Start, c - Start);
						if (ch == '\'')
						{
							Word = SingleToDouble(Word);
						}
					}
					else
					{
						Word = null;
						// Tries three, then two, then one character, so **= is not split into **
						// and =.
						for (int n = 3; n > 0 && Word == null; n--)
						{
							if (c + n <= L.Length && COper.isExist(L.Substring(c, n)))
							{
								Word = L.Substring(c, n);
							}
						}
						if (Word == null)
						{
							ET.WriteLineError(0, i, "未知的字符: " + ch);
							return;
						}
						c += Word.Length;
						// Only round and square brackets change Depth, and a stray closer never
						// makes it negative.
						if (Word == "(" || Word == "[") Depth++;
						if ((Word == ")" || Word == "]") && Depth > 0) Depth--;
					}
					WordList.Add(Word, i, Start);
					LineHasWord = true;
				}
				//逻辑行结束
				if (Depth == 0 && LineHasWord)
				{
					// A ';' already written at the end of the line is not doubled.
					if (WordList.GetWord(WordList.length - 1) != ";")
					{
						WordList.Add(";", i, L.Length);
					}
					LineHasWord = false;
				}
			}
			// After the loop i equals Lines.Length, so i - 1 is the last line's index.
			if (LineHasWord)
			{
				WordList.Add(";", i - 1, 0);
			}
			while (IndentTop > 0)
			{
				IndentTop--;
				WordList.Add("}", i - 1, 0);
			}
		}

		//把 'abc' 写成 "abc"
		static string SingleToDouble(string Word)
		{
			// Rewrites the body so it keeps its meaning inside double quotes. An escaped single
			// quote loses its backslash, other escapes are copied as two characters, and bare
			// double quotes gain one. Example: 'it\'s' becomes "it's".
			string Text = "\"";
			for (int k = 1; k < Word.Length - 1; k++)
			{
				if (Word[k] == '\\' && Word[k + 1] == '\'')
				{
					Text += "'";
					k++;
				}
				else if (Word[k] == '\\')
				{
					Text += Word.Substring(k, 2);
					k++;
				}
				else if (Word[k] == '"')
				{
					Text += "\\\"";
				}
				else
				{
					Text += Word[k];
				}
			}
			return Text + "\"";
		}
	}
}
