/*
 * Registers every struct definition in the unit tree into StructList under its full dotted name.
 * It reports a struct name already used in the same unit and duplicate member names, and it stores
 * a projection target when one is given. Member types are kept only as type node indices for
 * StructLink to resolve.
 */
namespace n_Struct
{
	using n_ET;
	using n_Parse;
	using n_ParseNet;
	using n_StructList;
	using n_StructNode;
	using n_WordList;

	//扫描结构体定义: 访问 struct 名称 { 类型 成员; ... } [-> 目标结构体] ;
	//link 结构体可以没有成员, 它由投射 (-> 目标) 或连接器 (名称 -> 目标;) 指向实际的结构体
	public static class Struct
	{
		static string UnitName;

		public static void Record()
		{
			Parse.DealWith(ref UnitName, 成员列表);
		}

		static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
				if (ParseNet.NodeSet[Pos][0] == "@元件") {
					Parse.Unit(ref UnitName, Pos, 成员列表);
				}
				else if (ParseNet.NodeSet[Pos][0] == "@结构体定义") {
					结构体(Pos);
				}
			}
		}

		static void 结构体(int Index)
		{
			string ControlWord, Type;
			// Slot 1 is the access word: link gives a link reference type, and anything else gives
			// real.
			Parse.GetMemberType(int.Parse(ParseNet.NodeSet[Index][1]), out ControlWord, out Type);

			int NameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			string Name = UnitName + "." + WordList.GetWord(NameIndex);
			if (StructList.GetDirectIndex(Name) != -1) {
				ET.WriteParseError(NameIndex, "当前的名称空间已经有同名的结构体类型: " + Name);
				return;
			}
			// Slot 4 is the member table node, and its slot 2 holds the member list.
			int List = int.Parse(ParseNet.NodeSet[int.Parse(ParseNet.NodeSet[Index][4])][2]);
			if (ParseNet.NodeSet[List].Length == 1 && Type == "real") {
				ET.WriteParseError(NameIndex, "结构体的成员不能为空: " + Name);
				return;
			}
			MemberNode[] MemberList = new MemberNode[ParseNet.NodeSet[List].Length - 1];
			string TempMark = ",";
			for (int i = 1; i < ParseNet.NodeSet[List].Length; i++) {
				int Pos = int.Parse(ParseNet.NodeSet[List][i]);
				int c = int.Parse(ParseNet.NodeSet[Pos][2]);
				string Content = WordList.GetWord(c);
				// TempMark holds the names seen so far between commas, such as ,a,b, after two
				// members, so a second b is found as ,b,. The duplicate is reported but still
				// added.
				if (TempMark.IndexOf("," + Content + ",") != -1) {
					ET.WriteParseError(c, "结构体的这个成员已经定义过: " + Content);
				}
				TempMark += Content + ",";
				MemberList[i - 1] = new MemberNode(int.Parse(ParseNet.NodeSet[Pos][1]), Content, c);
			}
			StructNode Node = new StructNode(ControlWord, Type, Name, MemberList, UnitName, NameIndex);
			StructList.Add(Node);

			//投射处理
			int ProjectIndex = int.Parse(ParseNet.NodeSet[Index][5]);
			if (ProjectIndex != -1) {
				string Target = null;
				int Pos = 0;
				Parse.GetMemberNames(UnitName, int.Parse(ParseNet.NodeSet[ProjectIndex][2]), ref Target, ref Pos);
				// A projection on a struct that is not link is reported, but the target is still
				// stored.
				if (Type != "link") {
					ET.WriteParseError(int.Parse(ParseNet.NodeSet[ProjectIndex][1]), "连接器的左端必须为引用类型成员: " + Name);
				}
				Node.TargetMemberName = Target;
			}
		}
	}
}
