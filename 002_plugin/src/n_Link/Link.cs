/*
 * Collects connector aliases and chip start entries from the syntax tree, then rewrites names
 * through those aliases. Record walks nested units and counts package resets, so each start entry
 * carries its chip number. RecordStart later turns those entries into start functions. Resolve
 * replaces the longest aliased prefix of a name.
 */
namespace n_Link
{
	using System.Collections.Generic;
	using n_Config;
	using n_ET;
	using n_FunctionList;
	using n_Parse;
	using n_ParseNet;

	//连接器: 左端名称是右端名称的别名 (元件, 变量, 常量, 函数, 虚拟数据), #._start_ 连接到芯片的起始函数
	public static class Link
	{
		public const string StartName = "#._start_";

		static Dictionary<string, string> Alias = new Dictionary<string, string>();
		static List<int> StartNode = new List<int>();
		static List<int> StartChip = new List<int>();
		static List<string> StartUnit = new List<string>();
		static string UnitName;
		static int ChipIndex;

		public static void Clear()
		{
			Alias.Clear();
			StartNode.Clear();
			StartChip.Clear();
			StartUnit.Clear();
		}

		public static void Record()
		{
			ChipIndex = 0;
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
				else if (n[0] == "@设置当前包") {
					// Each package reset moves the start entries that follow it to the next chip
					// number.
					ChipIndex++;
				}
				else if (n[0] == "@连接器") {
					string Left = null, Right = null;
					int lp = 0, rp = 0;
					Parse.GetMemberNames(UnitName, int.Parse(n[1]), ref Left, ref lp);
					Parse.GetMemberNames(UnitName, int.Parse(n[3]), ref Right, ref rp);
					if (Left == StartName) {
						StartNode.Add(rp);
						StartChip.Add(ChipIndex);
						StartUnit.Add(Right);
					}
					else if (Alias.ContainsKey(Left) || Left == Right) {
						ET.WriteParseError(lp, "连接器的左端已经连接过或连接到自身: " + Left);
					}
					else {
						Alias.Add(Left, Right);
					}
				}
			}
		}

		//函数记录之后, 设置各个芯片的起始函数
		public static void RecordStart()
		{
			for (int i = 0; i < StartNode.Count; i++) {
				int f = FunctionList.GetIndex(StartUnit[i]);
				if (f == -1) {
					ET.WriteParseError(StartNode[i], "起始函数不存在: " + StartUnit[i]);
					continue;
				}
				Config.SetChipIndex(StartChip[i]);
				Config.SetStartFunction(f);
				FunctionList.Get(f).isUsed = true;
			}
			// After the loop the configuration points at chip 0 again.
			Config.SetChipIndex(0);
		}

		//把名称中的别名部分替换为连接的目标
		public static string Resolve(string Name)
		{
			// At most 16 substitutions are applied. Example: with #.a aliased to #.x.y, the name
			// #.a.b is trimmed to #.a, which matches, and becomes #.x.y.b. The next pass finds no
			// aliased prefix and returns that name.
			for (int k = 0; k < 16 && Alias.Count != 0; k++) {
				string p = Name;
				string t = null;
				while (!Alias.TryGetValue(p, out t)) {
					int d = p.LastIndexOf('.');
					// The name comes back unchanged once the shortest prefix, such as #.x, has
					// also been checked without a match.
					if (d <= 1) {
						return Name;
					}
					p = p.Remove(d);
				}
				Name = t + Name.Substring(p.Length);
			}
			return Name;
		}
	}
}
