/*
 * Walks the parsed unit tree and registers each unit under a dotted full name. A package marker
 * adds a chip and advances the chip counter. A CPU setting checks the CPU name, selects the
 * current chip and sets its CPU. Record starts at chip 0 and selects chip 0 again at the end.
 */
namespace n_Unit
{
	using n_Config;
	using n_CPUType;
	using n_ET;
	using n_Parse;
	using n_ParseNet;
	using n_UnitList;
	using n_WordList;

	//扫描元件定义和芯片设置: #setcpu 设置当前芯片的CPU, #resetcompiler 开始下一个芯片
	public static class Unit
	{
		static string UnitName;
		static int ChipIndex;

		public static void Record()
		{
			ChipIndex = 0;
			Parse.DealWith(ref UnitName, 成员列表);
			Config.SetChipIndex(0);
		}

		static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++) {
				int m = int.Parse(ParseNet.NodeSet[Index][i]);
				string[] n = ParseNet.NodeSet[m];
				if (n[0] == "@元件") {
					string Name = UnitName + "." + WordList.GetWord(int.Parse(n[2]));
					// A duplicate name is reported but still added, so the later unit takes over
					// the name's index in UnitList.
					if (UnitList.GetIndex(Name) != -1) {
						ET.WriteParseError(int.Parse(n[2]), "已经定义了同名的元件: " + Name);
					}
					UnitList.Add(Name);
					Parse.Unit(ref UnitName, m, 成员列表);
				}
				else if (n[0] == "@设置当前包") {
					Config.AddChip();
					ChipIndex++;
				}
				else if (n[0] == "@设置芯片") {
					int w = int.Parse(n[2]);
					string CPU = WordList.GetWord(w);
					if (!CPUType.isExist(CPU)) {
						ET.WriteParseError(w, "未知的芯片类型: " + CPU);
					}
					Config.SetChipIndex(ChipIndex);
					Config.SetCPU(CPU);
				}
			}
		}
	}
}
