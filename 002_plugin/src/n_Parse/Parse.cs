/*
 * Walks the syntax tree built by ParseNet while tracking the dotted name of the current unit.
 * DealWith starts at the root with the name #. Unit extends the name for a nested unit and
 * restores it after its handler returns. The name and type helpers turn member references and type
 * nodes into full strings relative to that unit.
 */
namespace n_Parse
{
	using n_ParseNet;
	using n_WordList;

	//语法树的遍历: 成员列表, 元件, 成员名称
	//节点格式:
	//  成员列表  @成员列表 成员1 成员2 ...              (根节点为 ParseNet.RootIndex)
	//  元件      @元件 访问类型 名称 = { 成员列表 }     [1]访问类型词或-1 [2]名称词 [5]成员列表或-1
	//  成员名称  @变量 #. 名称 后缀列表                 [1]"#."词或-1 [2]名称词 [3]后缀列表(@点运算 . 名称 -1)
	public static class Parse
	{
		public delegate void MemberListHandle(int Index);

		//从根节点开始处理成员列表
		public static void DealWith(ref string UnitName, MemberListHandle Handle)
		{
			UnitName = "#";
			Handle(ParseNet.RootIndex);
		}

		//进入一个元件, 处理它的成员列表
		public static void Unit(ref string UnitName, int Index, MemberListHandle Handle)
		{
			string Outer = UnitName;
			// For example, inside #.a a unit named b gives #.a.b, and Outer restores #.a
			// afterwards so sibling units get the right prefix.
			UnitName = Outer + "." + WordList.GetWord(int.Parse(ParseNet.NodeSet[Index][2]));
			int List = int.Parse(ParseNet.NodeSet[Index][5]);
			if (List != -1) {
				Handle(List);
			}
			UnitName = Outer;
		}

		//取得成员引用的全称(例如 #.a.b)和最后一个名称所在的单词
		public static void GetMemberNames(string UnitName, int Index, ref string FullName, ref int WordPos)
		{
			string[] Node = ParseNet.NodeSet[Index];
			// A word node has the same index as its word, so the word is itself the last name.
			if (Node[0] == "@终结词") {
				FullName = UnitName + "." + WordList.GetWord(Index);
				WordPos = Index;
				return;
			}
			WordPos = int.Parse(Node[2]);
			// A -1 in slot 1 means there is no #. prefix, so the name is relative to the current
			// unit instead of the root.
			FullName = (Node[1] == "-1" ? UnitName : "#") + "." + WordList.GetWord(WordPos);
			int Next = int.Parse(Node[3]);
			if (Next == -1) {
				return;
			}
			for (int i = 1; i < ParseNet.NodeSet[Next].Length; i++) {
				int p = int.Parse(ParseNet.NodeSet[Next][i]);
				// WordPos ends at the last dotted name, which is where errors point.
				WordPos = int.Parse(ParseNet.NodeSet[p][2]);
				FullName += "." + WordList.GetWord(WordPos);
			}
		}

		//类型节点的类型字符串, 例如 uint8, #.code uint8, [10 #.base int16 (数组个数为?时是 [? ...), struct #.u.T, ->uint8
		public static string GetType(string UnitName, int Index)
		{
			string[] Node = ParseNet.NodeSet[Index];
			if (Node[0] == "@终结词") {
				return WordList.GetWord(Index);
			}
			if (Node[0] == "@结构体类型") {
				string v = null;
				int p = 0;
				GetMemberNames(UnitName, int.Parse(Node[2]), ref v, ref p);
				return "struct " + v;
			}
			if (Node[0] == "@引用类型") {
				return "->" + GetType(UnitName, int.Parse(Node[2]));
			}
			if (Node[0] == "@存储类型") {
				string v = null;
				int p = 0;
				GetMemberNames(UnitName, int.Parse(Node[1]), ref v, ref p);
				return v + " " + WordList.GetWord(int.Parse(Node[2]));
			}
			string e = GetType(UnitName, int.Parse(Node[2]));
			int c = int.Parse(Node[4]);
			string n = "?";
			// A missing count or a literal ? keeps ?, and an expression with no value gives 1.
			if (c != -1 && (ParseNet.NodeSet[c][0] != "@终结词" || WordList.GetWord(c) != "?")) {
				n = n_ConstString.ConstExpression.GetExpressionValue(c, UnitName) ?? "1";
			}
			return "[" + n + " " + e;
		}

		//由访问类型词取得访问性和引用类型: public, private, link
		public static void GetMemberType(int Index, out string VisitType, out string RealRefType)
		{
			VisitType = "private";
			RealRefType = "real";
			if (Index == -1) {
				return;
			}
			string Word = WordList.GetWord(Index);
			if (Word == "link") {
				VisitType = "public";
				RealRefType = "link";
			}
			else {
				// Any other word, such as public or private, becomes the visit type and keeps a
				// real reference type.
				VisitType = Word;
			}
		}
	}
}
