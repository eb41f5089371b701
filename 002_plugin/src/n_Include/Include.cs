/*
 * Turns one source file into a single preprocessed text, recursing through included files and the
 * chip's system file. Each emitted line gets a matching entry in LineFile and LineNumber, so a
 * position in the output maps back to its file and line. #define lines are recorded and emitted as
 * blank lines. Their macros apply to every later line, including lines in files included
 * afterwards, because the define lists are shared for the whole run.
 */
namespace n_Include
{
	using System.IO;
	using System.Text;
	using System.Collections.Generic;
	using n_Config;
	using n_ET;
	using n_OS;
	using n_UseFileList;

	//文件包含和预处理: #include <库文件> 或 "相对文件", #define 替换, 第一个 #setcpu 之后加入芯片的系统定义文件
	//结果是一个源程序文本, 每一行所在的文件和行号记录在 LineFile/LineNumber 中
	public static class Include
	{
		public static int[] LineFile;
		public static int[] LineNumber;
		public static int LineLength;

		static StringBuilder Out;
		static List<string> DefineName;
		static List<string> DefineValue;
		static bool CPUAdded;
		static int Depth;

		public static void Init()
		{
			LineFile = new int[1000];
			LineNumber = new int[1000];
			LineLength = 0;
		}

		//读取源文件和它包含的所有文件, 出错时返回null
		public static string IncludeAllFile(string Path)
		{
			UseFileList.Clear();
			LineLength = 0;
			Out = new StringBuilder("");
			DefineName = new List<string>();
			DefineValue = new List<string>();
			CPUAdded = false;
			Depth = 0;

			// Text already held in SimTempSource is used in place of the file, but Path is still
			// registered so errors name it.
			string Text = n_Compiler.Compiler.SimTempSource;
			int FileIndex = UseFileList.Add(Path);
			if (Text == null) {
				if (Path == null || !File.Exists(Path)) {
					ET.ShowError("找不到源文件: " + Path);
					return null;
				}
				Text = VIO.OpenTextFile(Path);
			}
			AddText(Text, FileIndex);
			return Out.ToString();
		}

		static void AddText(string Text, int FileIndex)
		{
			string[] Lines = Text.Replace("\r", "").Split('\n');
			string Dir = UseFileList.GetPath(FileIndex);
			// Quoted includes are resolved against this directory.
			Dir = string.IsNullOrEmpty(Dir) ? "" : Path.GetDirectoryName(Dir);
			for (int i = 0; i < Lines.Length; i++) {
				string Line = Replace(Lines[i]);
				string t = Line.Trim(' ', '\t');
				if (t.StartsWith("#define ") || t.StartsWith("#define\t")) {
					// Skips "#define" and its separator, then splits off the name, so "#define N
					// 10" gives N and "10", and "#define FLAG" gives an empty value.
					string[] Cut = t.Substring(8).Trim(' ', '\t').Split(new char[] { ' ', '\t' }, 2);
					DefineName.Add(Cut[0]);
					DefineValue.Add(Cut.Length > 1 ? Cut[1].Trim(' ', '\t') : "");
					// The blank line keeps the line numbers of the rest of the file aligned.
					AddLine("", FileIndex, i);
					continue;
				}
				if (t.StartsWith("#include")) {
					string Name = t.Remove(0, 8).Trim(' ', '\t');
					// Finds the closing > or " after the opening one, so <lib/a.txt> gives
					// lib/a.txt.
					int e = Name.IndexOfAny(new char[] { '>', '"' }, 1);
					if (Name.Length < 2 || e == -1 || (Name[0] != '<' && Name[0] != '"')) {
						ET.WriteLineError(FileIndex, i, "#include 的文件名格式错误: " + t);
						continue;
					}
					string File1 = Name.Substring(1, e - 1).Replace('\\', '/').Replace("/", OS.PATH_S);
					string Full;
					if (Name[0] == '"') {
						Full = Path.Combine(Dir, File1);
					}
					else {
						// Angle-bracket includes try the module library first and fall back to the
						// compiler directory.
						Full = OS.ModuleLibPath + File1;
						if (!File.Exists(Full)) {
							Full = Config.Path_compiler + File1;
						}
					}
					// The #include line itself is not emitted; the included file's lines take its
					// place, each with its own mapping.
					AddFile(Full, FileIndex, i);
					continue;
				}
				AddLine(Line, FileIndex, i);
				// Only the first #setcpu counts, and its system file is spliced in right after
				// that line; a missing system file is skipped without error.
				if (!CPUAdded && t.StartsWith("#setcpu")) {
					CPUAdded = true;
					string CPU = t.Remove(0, 7).Trim(' ', '\t', ';');
					string Full = Config.Path_compiler + "system" + OS.PATH_S + CPU + ".txt";
					if (File.Exists(Full)) {
						AddFile(Full, FileIndex, i);
					}
				}
			}
		}

		static void AddFile(string Full, int FromFile, int FromLine)
		{
			if (!File.Exists(Full)) {
				ET.WriteLineError(FromFile, FromLine, "找不到包含的文件: " + Full);
				return;
			}
			// Depth is checked before it is raised, so files can be nested up to 21 levels below
			// the main file.
			if (Depth > 20) {
				ET.WriteLineError(FromFile, FromLine, "文件包含的层次过多: " + Full);
				return;
			}
			Depth++;
			AddText(VIO.OpenTextFile(Full), UseFileList.Add(Full));
			Depth--;
		}

		static void AddLine(string Line, int FileIndex, int Number)
		{
			if (LineLength == LineFile.Length) {
				// Both arrays double together so the file and line entries stay paired.
				System.Array.Resize(ref LineFile, LineLength * 2);
				System.Array.Resize(ref LineNumber, LineLength * 2);
			}
			LineFile[LineLength] = FileIndex;
			LineNumber[LineLength] = Number;
			LineLength++;
			Out.Append(Line + "\n");
		}

		//宏替换: $名称$ 直接替换, 其他名称只替换完整的单词
		static string Replace(string Line)
		{
			// Defines apply in the order they were declared, so a later macro sees the output of
			// earlier ones.
			for (int d = 0; d < DefineName.Count; d++) {
				string n = DefineName[d];
				if (n.StartsWith("$")) {
					Line = Line.Replace(n, DefineValue[d]);
					continue;
				}
				int i = Line.IndexOf(n);
				while (i != -1) {
					int e = i + n.Length;
					bool Whole = (i == 0 || !n_CharType.CharType.isLetterOrNumber(Line[i - 1])) &&
						(e == Line.Length || !n_CharType.CharType.isLetterOrNumber(Line[e]));
					// Plain names are replaced only as whole words and never on #define lines; for
					// LED defined as P1, "LED+LEDX" becomes "P1+LEDX".
					if (Whole && !Line.TrimStart(' ', '\t').StartsWith("#define")) {
						Line = Line.Remove(i, n.Length).Insert(i, DefineValue[d]);
						// Searching resumes after the inserted text, so a value that contains the
						// name is not expanded again.
						e = i + DefineValue[d].Length;
					}
					i = Line.IndexOf(n, e);
				}
			}
			return Line;
		}
	}
}
