/*
 * Splits the merged source into words line by line, adding each word to WordList with its original
 * file, line and column taken from Include's tables. Block comments can span lines through
 * InComment. The first unrecognised character or unclosed quote is reported through ET and stops
 * cutting.
 */
namespace n_Accidence
{
	using n_CharType;
	using n_COper;
	using n_ET;
	using n_Include;
	using n_WordList;

	//词法分析: 把源程序切分为单词, 记录每个单词所在的文件, 行和列
	//单词: 名称(可以是汉字), #名称, #. , 数值, 'c', "字符串" (可带 (unicode) 后缀, @"..." 不转义), oper.lst 中的运算符
	public static class Accidence
	{
		public static void CutSource(string Source)
		{
			WordList.Clear();
			if (Source == null) {
				return;
			}
			string[] Lines = Source.Split('\n');
			bool InComment = false;
			for (int n = 0; n < Lines.Length; n++) {
				// Lines beyond Include's tables keep file 0 and their own index as the line
				// number.
				int File = 0;
				int LineNo = n;
				if (n < Include.LineLength) {
					File = Include.LineFile[n];
					LineNo = Include.LineNumber[n];
				}
				string L = Lines[n];
				int i = 0;
				while (i < L.Length) {
					char c = L[i];
					if (InComment) {
						int e = L.IndexOf("*/", i);
						if (e == -1) {
							break;
						}
						InComment = false;
						i = e + 2;
						continue;
					}
					if (c == ' ' || c == '\t' || c == '\r') {
						i++;
						continue;
					}
					int s = i;
					if (c == '/' && i + 1 < L.Length && L[i + 1] == '/') {
						break;
					}
					if (c == '/' && i + 1 < L.Length && L[i + 1] == '*') {
						InComment = true;
						i += 2;
						continue;
					}
					if (CharType.isLetter(c) || (c == '#' && i + 1 < L.Length && CharType.isLetter(L[i + 1]))) {
						i++;
						while (i < L.Length && CharType.isLetterOrNumber(L[i])) {
							i++;
						}
					}
					else if (c == '#' && i + 1 < L.Length && L[i + 1] == '.') {
						i += 2;
					}
					else if (CharType.isNumber(c)) {
						// A '.' is kept inside a number only when a digit follows, so "3.14" is
						// one word.
						while (i < L.Length && (CharType.isLetterOrNumber(L[i]) || (L[i] == '.' && i + 1 < L.Length && CharType.isNumber(L[i + 1])))) {
							i++;
						}
					}
					else if (c == '"' || c == '\'' || (c == '@' && i + 1 < L.Length && L[i + 1] == '"')) {
						char q = c == '@' ? '"' : c;
						i += c == '@' ? 2 : 1;
						while (i < L.Length && L[i] != q) {
							// A backslash skips the next character, except in @"..." strings.
							i += (L[i] == '\\' && c != '@') ? 2 : 1;
						}
						if (i >= L.Length) {
							int w = WordList.Add(L.Substring(s), LineNo, s, File);
							ET.WriteParseError(w, q == '"' ? "字符串缺少结束的双引号" : "字符常量缺少结束的单引号");
							return;
						}
						i++;
						// A "(unicode)" right after a closing double quote becomes part of the
						// string word.
						if (q == '"' && string.CompareOrdinal(L, i, "(unicode)", 0, 9) == 0) {
							i += 9;
						}
					}
					else {
						int Len = 3;
						// The longest operator is matched first, from three characters down to
						// one.
						while (Len > 0 && (i + Len > L.Length || !COper.isExist(L.Substring(i, Len)))) {
							Len--;
						}
						if (Len == 0) {
							int w = WordList.Add(c.ToString(), LineNo, s, File);
							ET.WriteParseError(w, "无法识别的字符: " + c);
							return;
						}
						i += Len;
					}
					WordList.Add(L.Substring(s, i - s), LineNo, s, File);
				}
			}
		}
	}
}
