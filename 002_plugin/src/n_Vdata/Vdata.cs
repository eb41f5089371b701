/*
 * Scans the parsed unit tree for storage-area definitions and adds them to VdataList under dotted
 * full names. A range definition evaluates its start and end as constant expressions and becomes a
 * real area with automatic allocation. Any other form becomes a link area whose target name is
 * read from the parse node. Duplicate names and bad ranges are reported and skipped.
 */
namespace n_Vdata
{
	using n_ConstString;
	using n_ET;
	using n_Parse;
	using n_ParseNet;
	using n_VdataList;
	using n_VdataNode;
	using n_WordList;

	//扫描虚拟数据类型(存储区)定义: vdata 名称 = ( 起始地址, 结束地址 ); 或 link vdata 名称 = 目标存储区;
	public static class Vdata
	{
		static string UnitName;

		public static void Record()
		{
			Parse.DealWith(ref UnitName, 成员列表);
		}

		static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int m = int.Parse(ParseNet.NodeSet[Index][i]);
				string[] n = ParseNet.NodeSet[m];
				if (n[0] == "@元件") {
					Parse.Unit(ref UnitName, m, 成员列表);
				}
				else if (n[0] == "@虚拟数据定义") {
					int w = int.Parse(n[3]);
					string Name = UnitName + "." + WordList.GetWord(w);
					if (VdataList.isExist(Name)) {
						ET.WriteParseError(w, "已经定义了同名的虚拟数据类型: " + Name);
						continue;
					}
					string Visit, Ref;
					Parse.GetMemberType(int.Parse(n[1]), out Visit, out Ref);
					int r = int.Parse(n[5]);
					if (ParseNet.NodeSet[r][0] == "@地址范围") {
						string s = ConstExpression.GetExpressionValue(int.Parse(ParseNet.NodeSet[r][2]), UnitName);
						string e = ConstExpression.GetExpressionValue(int.Parse(ParseNet.NodeSet[r][4]), UnitName);
						// The definition is rejected if either expression fails to evaluate or the
						// start is above the end; a start equal to the end is accepted.
						if (s == null || e == null || long.Parse(s) > long.Parse(e)) {
							ET.WriteParseError(w, "虚拟数据类型的地址范围错误: " + Name);
							continue;
						}
						// The address type is uint32 when the end is above 65535 and uint16
						// otherwise; an end of 65535 gives uint16 and 65536 gives uint32.
						VdataList.Add(new VdataNode(Visit, "real", Name, "uint8", long.Parse(e) > 65535 ? "uint32" : "uint16", UnitName, true, int.Parse(s), int.Parse(e), UnitName));
					}
					else {
						string Target = null;
						int p = 0;
						Parse.GetMemberNames(UnitName, r, ref Target, ref p);
						// Link areas get start 0, end -1 and no automatic allocation.
						VdataNode v = new VdataNode(Visit, "link", Name, "uint8", "uint16", UnitName, false, 0, -1, UnitName);
						v.TargetMemberName = Target;
						VdataList.Add(v);
					}
				}
			}
		}
	}
}
