/*
 * Collects constant definitions in two phases. First, Parse.DealWith walks the member tree through
 * 成员列表, which registers each constant in VarList with the pending value "I <expression node>" and
 * remembers its VarList index and its unit. Second, a loop evaluates the pending values again and
 * again until a whole pass changes nothing, so a constant may use one defined later. Anything
 * still pending at the end is reported. A local package counter follows the "@设置当前包" nodes and is
 * copied to Deploy.ChipIndex.
 */
namespace n_Const
{
	using System.Collections.Generic;
	using n_ConstString;
	using n_ET;
	using n_Parse;
	using n_ParseNet;
	using n_VarList;
	using n_VarNode;
	using n_WordList;

	//扫描常量定义: 先登记所有常量(值为 "I 节点" 表示尚未求值), 再反复求值直到全部确定, 因此常量可以引用后面定义的常量
	public static class Const
	{
		static string UnitName;
		static int ChipIndex;
		/// <summary>
		/// VarIndex and Unit are parallel lists: entry i holds a constant's VarList index and the
		/// unit whose scope its expression is evaluated in.
		/// </summary>
		static List<int> VarIndex = new List<int>();
		static List<string> Unit = new List<string>();

		public static void Record()
		{
			VarIndex.Clear();
			Unit.Clear();
			ChipIndex = 0;
			Parse.DealWith(ref UnitName, 成员列表);
			bool Changed = true;
			// Each change turns one pending value into a final value, and nothing ever becomes
			// pending again, so the loop ends. Example: A = B + 1 written before B = 2. In pass 1,
			// A returns null and B becomes 2. In pass 2, A becomes 3. Pass 3 changes nothing.
			while (Changed) {
				Changed = false;
				for (int i = 0; i < VarIndex.Count; i++) {
					VarNode v = VarList.Get(VarIndex[i]);
					if (!v.Value.StartsWith("I ")) {
						continue;
					}
					// Strips the "I " prefix. What remains is the parse node index of the
					// expression.
					int e = int.Parse(v.Value.Remove(0, 2));
					string Value = ConstExpression.GetExpressionValue(e, Unit[i]);
					// A null result leaves the constant pending, to be tried again in the next
					// pass.
					if (Value == null) {
						continue;
					}
					// An out-of-range value is reported but still stored, and it counts as a
					// change.
					if (ConstExpression.GetRealValue(Value, v.Type) == null) {
						ET.WriteParseError(v.Location, "常量超出类型的范围: " + Value + " " + v.Type);
					}
					v.Value = Value;
					Changed = true;
				}
			}
			// Any value still pending here could not be evaluated in any pass.
			for (int i = 0; i < VarIndex.Count; i++) {
				VarNode v = VarList.Get(VarIndex[i]);
				if (v.Value.StartsWith("I ")) {
					ET.WriteParseError(v.Location, "常量的值无法确定: " + v.Name);
				}
			}
		}

		static void 成员列表(int Index)
		{
			// Field 0 of a node is its kind, and the child node indices start at field 1.
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int m = int.Parse(ParseNet.NodeSet[Index][i]);
				string[] n = ParseNet.NodeSet[m];
				if (n[0] == "@元件") {
					Parse.Unit(ref UnitName, m, 成员列表);
				}
				else if (n[0] == "@设置当前包") {
					// The pre-increment means the first package switch selects chip 1; chip 0 is
					// the part before any switch.
					n_Deploy.Deploy.ChipIndex = ++ChipIndex;
				}
				else if (n[0] == "@常量定义") {
					int w = int.Parse(n[4]);
					string Name = UnitName + "." + WordList.GetWord(w);
					// A duplicate name is reported and skipped, so the constant is never
					// registered.
					if (VarList.GetDirectStaticIndex(Name) != -1) {
						ET.WriteParseError(w, "已经定义了同名的成员: " + Name);
						continue;
					}
					string Visit, Ref;
					Parse.GetMemberType(int.Parse(n[1]), out Visit, out Ref);
					VarNode v = new VarNode();
					// Copies the local counter into Deploy.ChipIndex right before the node is
					// built, keeping it in step with this walk.
					n_Deploy.Deploy.ChipIndex = ChipIndex;
					v.SetStaticValue(Name, Parse.GetType(UnitName, int.Parse(n[3])), Visit, "real", true, w, 0, -1);
					// Only the expression node index is stored here; the value is computed later
					// in Record.
					v.Value = "I " + n[6];
					v.Address = "const";
					VarIndex.Add(VarList.Add(v));
					Unit.Add(UnitName);
				}
			}
		}
	}
}
