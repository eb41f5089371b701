/*
 * Handles connectors whose left end is a struct, then lays out every real struct. Record first
 * walks the unit tree to point link structs at their targets. It then runs repeated passes that
 * give each member a type string, a size and an offset. A struct that holds a not-yet-sized struct
 * by value is put off until a later pass.
 */
namespace n_StructLink
{
	using n_ET;
	using n_Parse;
	using n_ParseNet;
	using n_StructList;
	using n_StructNode;
	using n_VarType;

	//结构体的连接器 (link 结构体 -> 目标结构体), 然后计算各个结构体的成员类型, 偏移和大小
	public static class StructLink
	{
		static string UnitName;

		public static void Record()
		{
			Parse.DealWith(ref UnitName, 成员列表);
			StandardStructList();
		}

		static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
				if (ParseNet.NodeSet[Pos][0] == "@元件") {
					Parse.Unit(ref UnitName, Pos, 成员列表);
				}
				else if (ParseNet.NodeSet[Pos][0] == "@连接器") {
					连接器(Pos);
				}
			}
		}

		//@连接器 左 =或-> 右 ;  左端是结构体时, 它必须是 link 结构体
		static void 连接器(int Index)
		{
			string LeftName = null, RightName = null;
			int lp = 0, rp = 0;
			Parse.GetMemberNames(UnitName, int.Parse(ParseNet.NodeSet[Index][1]), ref LeftName, ref lp);
			Parse.GetMemberNames(UnitName, int.Parse(ParseNet.NodeSet[Index][3]), ref RightName, ref rp);
			int LeftIndex = StructList.GetDirectIndex(LeftName);
			// Connectors whose left end is not a struct are not handled here.
			if (LeftIndex == -1) {
				return;
			}
			if (StructList.Get(LeftIndex).RealRefType != "link") {
				ET.WriteParseError(lp, "连接器的左端必须为引用类型元件: " + LeftName);
				return;
			}
			StructList.Get(LeftIndex).TargetMemberName = RightName;
		}

		//标准化结构体列表: 成员的类型, 偏移, 结构体的大小和存储区; 成员是还没有计算大小的结构体时, 下一轮再计算
		public static void StandardStructList()
		{
			bool Again = true;
			for (int Round = 0; Again; Round++) {
				// Passes 0 to 20 may run, and reaching a 22nd pass is reported. For example, a
				// struct that holds itself by value never gets a size.
				if (Round > 20) {
					ET.WriteLineError(0, 0, "结构体定义的层数过大,或者您的程序中出现结构体的递归定义");
					return;
				}
				Again = false;
				for (int i = 0; i < StructList.length; i++) {
					StructNode s = StructList.Get(i);
					// Structs that already have a size are skipped, and link structs get no layout
					// here.
					if (s.Size != -1 || s.RealRefType == "link") {
						continue;
					}
					int Offset = 0;
					string BaseType = null;
					bool Wait = false;
					for (int j = 0; j < s.MemberList.Length && !Wait; j++) {
						MemberNode m = s.MemberList[j];
						if (m.Type == null) {
							m.Type = Parse.GetType(s.UnitName, m.TypeIndex);
						}
						// struct can appear inside a longer type such as an array, so it is
						// searched for anywhere, and k + 7 skips the word struct and its space.
						int k = m.Type.IndexOf("struct ");
						if (k != -1) {
							int t = StructList.GetIndex(m.Type.Substring(k + 7));
							if (t == -1) {
								ET.WriteParseError(m.Location, "未定义的结构体类型: " + m.Type.Substring(k + 7));
								// Size 0 marks the struct as finished, so later passes skip it.
								s.Size = 0;
								break;
							}
							// A reference (->) to a struct does not need its size, so only members
							// held by value wait.
							if (StructList.Get(t).Size == -1 && !m.Type.StartsWith("->")) {
								Wait = true;
								Again = true;
								break;
							}
						}
						string StoreType = VarType.GetStoreType(m.Type);
						if (j == 0) {
							BaseType = StoreType;
						}
						else if (BaseType != StoreType) {
							ET.WriteParseError(m.Location, "结构体中的所有成员必须在同一种元件类型中: " + BaseType + " <-- " + StoreType);
						}
						m.Size = VarType.GetSize(m.Type);
						m.Offset = Offset;
						// Offsets are packed without gaps: sizes 1, 2 and 4 give offsets 0, 1 and
						// 3 and a struct size of 7.
						Offset += m.Size;
					}
					if (!Wait && s.Size == -1) {
						s.Size = Offset;
						s.StoreType = BaseType;
					}
				}
			}
		}
	}
}
