/*
 * Registers every function, parameter and static variable in the parse tree, giving each function
 * its number in tree order. Record walks the tree through Parse.DealWith, and 成员列表 handles each
 * member node, recursing into nested units and counting package switches into Deploy.ChipIndex.
 * FunctionNode's constructor copies that index, so each function is stamped with the package it
 * appears in. 函数 builds the FunctionNode, its parameter VarNodes and any interrupt or interface
 * binding, while 变量 settles array lengths and initial values before adding a static VarNode.
 */
namespace n_FunctionAndVar
{
	using n_ConstString;
	using n_ET;
	using n_FunctionList;
	using n_FunctionNode;
	using n_Interrupt;
	using n_Parse;
	using n_ParseNet;
	using n_StructList;
	using n_VarList;
	using n_VarNode;
	using n_VarType;
	using n_WordList;

	//扫描函数(形参, 中断向量, 接口函数的绑定名称)和静态变量, 函数按语法树中的顺序编号, 与 Deploy 的顺序相同
	public static class FunctionAndVar
	{
		/// <summary>
		/// Passed by ref into Parse.DealWith and Parse.Unit; 函数 and 变量 prefix every full name with
		/// its current value plus a dot.
		/// </summary>
		static string UnitName;

		public static void Record()
		{
			// The count must start at 0 for the first package, because each @设置当前包 node adds one
			// and FunctionNode reads the current value.
			n_Deploy.Deploy.ChipIndex = 0;
			Parse.DealWith(ref UnitName, 成员列表);
			// Reset again so code running after the scan sees package 0.
			n_Deploy.Deploy.ChipIndex = 0;
		}

		static void 成员列表(int Index)
		{
			// Entry 0 of a node is its kind tag, and the later entries are child node indexes
			// stored as text.
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int m = int.Parse(ParseNet.NodeSet[Index][i]);
				string[] n = ParseNet.NodeSet[m];
				if (n[0] == "@元件") {
					// Nested units are scanned with this same callback, so their members get the
					// nested unit name.
					Parse.Unit(ref UnitName, m, 成员列表);
				}
				else if (n[0] == "@设置当前包") {
					n_Deploy.Deploy.ChipIndex++;
				}
				else if (n[0] == "@函数") {
					函数(n);
				}
				else if (n[0] == "@变量定义") {
					变量(n);
				}
			}
		}

		static void 函数(string[] n)
		{
			// Mod[1] is the access/ref spec, Mod[2] the kind word or -1 for a plain function, and
			// Mod[3] the interrupt address or interface name, or -1.
			string[] Mod = ParseNet.NodeSet[int.Parse(n[1])];
			string Visit, Ref;
			Parse.GetMemberType(int.Parse(Mod[1]), out Visit, out Ref);
			string Kind = Mod[2] == "-1" ? "" : WordList.GetWord(int.Parse(Mod[2]));
			int w = int.Parse(n[3]);
			string Name = UnitName + "." + WordList.GetWord(w);
			// This equals the index FunctionList.Add will return below, so parameters can record
			// their owner before the node exists.
			int FunctionIndex = FunctionList.length;
			// A duplicate is only reported: it is still added, and the name lookup then points to
			// the later one.
			if (FunctionList.GetDirectIndex(Name) != -1) {
				ET.WriteParseError(w, "已经定义了同名的函数: " + Name);
			}
			string VarIndexList = null;
			int Size = 0;
			int f = int.Parse(n[5]);
			// n[5] is -1 when there are no parameters, leaving VarIndexList null and Size 0; each
			// parameter node sits at every second entry from 1.
			for (int i = 1; f != -1 && i < ParseNet.NodeSet[f].Length; i += 2) {
				string[] u = ParseNet.NodeSet[int.Parse(ParseNet.NodeSet[f][i])];
				VarNode v = new VarNode();
				v.SetTempValue(Parse.GetType(UnitName, int.Parse(u[1])), 1, int.Parse(u[2]));
				v.Name = WordList.GetWord(int.Parse(u[2]));
				v.ActiveType = "local";
				v.FunctionIndex = FunctionIndex;
				if (VarType.GetBaseSize(v.Type) == -1 && !v.Type.StartsWith("->")) {
					ET.WriteParseError(v.Location, "形参只能是基本数据类型或引用: " + v.Type);
					// A rejected parameter is left out of Size, VarList and VarIndexList.
					continue;
				}
				Size += VarType.GetSize(v.Type);
				int vi = VarList.Add(v);
				// For example, parameters stored at VarList indexes 12 and 13 give "12 13".
				VarIndexList = VarIndexList == null ? vi.ToString() : VarIndexList + " " + vi;
			}
			string ReturnType = Parse.GetType(UnitName, int.Parse(n[2]));
			if (ReturnType != "void" && VarType.GetBaseSize(ReturnType) == -1 && !ReturnType.StartsWith("->")) {
				ET.WriteParseError(w, "函数的返回值只能是基本数据类型或引用: " + ReturnType);
			}
			FunctionNode fn = new FunctionNode(Visit, "real", Kind, ReturnType, Name, VarIndexList, w, null);
			fn.VarSize = Size;
			if (Kind == "interface") {
				// The bound name is the Mod[3] word, or else the function's own name, with quotes
				// trimmed, so "print" in quotes becomes print.
				string t = Mod[3] == "-1" ? WordList.GetWord(w) : WordList.GetWord(int.Parse(Mod[3]));
				fn.RefValue = t.Trim('"');
			}
			FunctionList.Add(fn);
			if (Kind == "interrupt") {
				//中断函数总会运行, 它调用的函数也要生成
				fn.isUsed = true;
				// int.Parse needs the constant's value as decimal text; a missing address leaves
				// the function marked used but out of the vector table.
				string Addr = Mod[3] == "-1" ? null : ConstExpression.GetExpressionValue(int.Parse(Mod[3]), UnitName);
				if (Addr == null) {
					ET.WriteParseError(w, "中断函数需要指定中断地址, 例如 interrupt[0x0020]");
				}
				else {
					Interrupt.Add(int.Parse(Addr), FunctionIndex);
				}
			}
		}

		static void 变量(string[] n)
		{
			// n[1] is the access spec, n[2] the type, n[3] the name word and n[5] the initializer
			// node or -1.
			int w = int.Parse(n[3]);
			string Name = UnitName + "." + WordList.GetWord(w);
			if (VarList.GetDirectStaticIndex(Name) != -1) {
				ET.WriteParseError(w, "已经定义了同名的成员: " + Name);
				return;
			}
			string Visit, Ref;
			Parse.GetMemberType(int.Parse(n[1]), out Visit, out Ref);
			string Type = Parse.GetType(UnitName, int.Parse(n[2]));
			string Init = null;
			int e = int.Parse(n[5]);
			if (e != -1) {
				int Length = 0;
				// Length starts at 0 and GetInitValue counts the elements into it.
				Init = GetInitValue(e, ref Length);
				if (Type.StartsWith("[?")) {
					// An open length is taken from the initializer, so "[? uint8" with 5 values
					// becomes "[5 uint8".
					Type = "[" + Length + Type.Remove(0, 2);
				}
				else if (Type.StartsWith("[")) {
					// The count is the text between '[' and the first space; for "[8 uint8" with 3
					// values, five ",0" are appended to reach 8.
					int Count = int.Parse(Type.Remove(Type.IndexOf(' ')).Remove(0, 1));
					if (Count < Length) {
						ET.WriteParseError(w, "初值的个数超过了数组的长度: " + Name);
					}
					for (; Length < Count; Length++) {
						Init += ",0";
					}
				}
				// Non-array or non-ROM targets get an error, but the variable is still added.
				if (!Type.StartsWith("[") || !VarType.StoreTypeisVcode(Type)) {
					ET.WriteParseError(w, "只有存放在ROM(#.code)中的数组可以赋初值: " + Name);
				}
			}
			if (Type.StartsWith("[?")) {
				ET.WriteParseError(w, "数组的长度未确定: " + Name);
				// Length 1 stands in so the size check and VarNode setup can proceed after the
				// error.
				Type = "[1" + Type.Remove(0, 2);
			}
			int k = Type.IndexOf("struct ");
			// The size check only runs when there is no struct type or the struct is known.
			if (k != -1 && StructList.GetIndex(Type.Substring(k + 7)) == -1) {
				ET.WriteParseError(w, "未定义的结构体类型: " + Type.Substring(k + 7));
			}
			else if (VarType.GetSize(Type) <= 0) {
				ET.WriteParseError(w, "数组的长度应大于0: " + Name);
			}
			VarNode v = new VarNode();
			v.SetStaticValue(Name, Type, Visit, Ref, false, w, 0, -1);
			if (Init != null) {
				// ROM data carries its comma-separated initial values inside the address text.
				v.Address = "@code " + Init;
			}
			VarList.Add(v);
		}

		//数组的初值: 字符串或 [v1, v2, ...], 返回 "v1,v2,..."
		static string GetInitValue(int e, ref int Length)
		{
			// Only a terminal word can be a string literal; any other node gives "", which fails
			// the quote test.
			string Word = ParseNet.NodeSet[e][0] == "@终结词" ? WordList.GetWord(e) : "";
			if (Word.StartsWith("\"") || Word.StartsWith("@\"")) {
				int CodeType = 0;
				// StringCoder sets Length to the number of encoded values.
				return StringCoder.GetCode(Word, ref Length, ref CodeType, e);
			}
			if (ParseNet.NodeSet[e][0] != "@常量数组") {
				ET.WriteParseError(e, "数组的初值应为 [v1, v2, ...] 或字符串");
				// On error Length stays 0, so an open "[?" array still gets reported as
				// undetermined.
				return "0";
			}
			string[] l = ParseNet.NodeSet[int.Parse(ParseNet.NodeSet[e][2])];
			string s = "";
			for (int i = 1; i < l.Length; i += 2) {
				// An element that does not evaluate becomes "0" but still counts, so [1, 2, X]
				// gives "1,2,0" and Length 3.
				string v = ConstExpression.GetExpressionValue(int.Parse(l[i]), UnitName) ?? "0";
				s += (i == 1 ? "" : ",") + v;
				Length++;
			}
			return Length == 0 ? "0" : s;
		}
	}
}
