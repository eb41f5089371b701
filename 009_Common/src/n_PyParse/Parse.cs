/*
 * Walks the syntax tree from ParseNet while UnitName tracks the current namespace. It starts as
 * "#" at the root, gains ".Name" on entering a class and is restored after that class's members
 * are handled, so nested classes give names like "#.A.B".
 */
using n_PyParseNet;
using n_PyWordList;

namespace n_PyParse
{
	//语法树的访问
	public static class Parse
	{
		public delegate void MemberListHandle(int Index);

		//从程序的成员列表开始分析, 名称空间为 "#"
		public static void DealWith(ref string UnitName, MemberListHandle h)
		{
			UnitName = "#";
			h(ParseNet.RootIndex);
		}

		//进入一个类: 名称空间加上类名, 分析它的成员列表后恢复
		public static void Unit(ref string UnitName, int Index, MemberListHandle h)
		{
			string OldName = UnitName;
			// Slot 3 of an @元件 node holds the class-name word and slot 6 its member list.
			UnitName = OldName + "." + WordList.GetWord(int.Parse(ParseNet.NodeSet[Index][3]));
			h(int.Parse(ParseNet.NodeSet[Index][6]));
			UnitName = OldName;
		}

		//成员名节点 a.b.c 转换成全名 UnitName.a.b.c, WordIndex 为第一个词
		public static void GetMemberNames(string UnitName, int Index, out string Name, out int WordIndex)
		{
			Name = UnitName;
			WordIndex = -1;
			// A word index is a single name; otherwise the names sit in odd slots between dots, so
			// a.b gives UnitName.a.b with WordIndex at a.
			if (Index < WordList.length)
			{
				Name += "." + WordList.GetWord(Index);
				WordIndex = Index;
				return;
			}
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i += 2)
			{
				int w = int.Parse(ParseNet.NodeSet[Index][i]);
				Name += "." + WordList.GetWord(w);
				if (WordIndex == -1) WordIndex = w;
			}
		}

		//成员的访问类型: public/private 和 real/link
		public static void GetMemberType(int Index, out string ControlWord, out string Type)
		{
			ControlWord = "public";
			Type = "real";
			if (Index == -1) return;
			// A word index or -1 keeps the defaults. Within a node, the last public/private word
			// and the last real/link word win.
			for (int i = 1; Index >= WordList.length && i < ParseNet.NodeSet[Index].Length; i++)
			{
				int w = int.Parse(ParseNet.NodeSet[Index][i]);
				if (w == -1 || w >= WordList.length) continue;
				string Word = WordList.GetWord(w);
				if (Word == "public" || Word == "private") ControlWord = Word;
				if (Word == "real" || Word == "link") Type = Word;
			}
		}

		//类型节点的类型名
		public static string GetType(string UnitName, int Index)
		{
			int w = ParseNet.GetFirstWord(Index);
			if (w < 0 || w >= WordList.length) return null;
			return WordList.GetWord(w);
		}
	}
}
