/*
 * Allocates addresses for each storage area (VdataList entry). Reset builds the tables,
 * ApplyVarAddress and FreeVarAddress mark and clear bytes first-fit, and Clear empties the marks
 * between functions. Number keeps each area's highest used offset across Clear calls.
 */
namespace n_AddressList
{
	using n_ET;
	using n_FunctionList;
	using n_VarType;
	using n_VdataList;
	using n_VdataNode;

	//各个虚拟数据类型(存储区)的地址分配表
	public static class AddressList
	{
		//[存储区] 已使用的字节数
		public static int[] Number;
		//[存储区] 静态变量的最高地址
		public static int[] StaticMaxAddr;
		//[存储区][函数] 局部变量的最高地址
		public static int[][] MaxUsedAddressList;
		//[存储区][函数] 函数使用的地址, 用空格隔开
		public static string[][] UsedAddressList;
		//[存储区][偏移] 是否已被占用
		public static bool[][] Address;

		//按虚拟数据类型列表和函数列表重新建立地址表
		public static void Reset()
		{
			int n = VdataList.length;
			Number = new int[n];
			StaticMaxAddr = new int[n];
			MaxUsedAddressList = new int[n][];
			UsedAddressList = new string[n][];
			Address = new bool[n][];
			for (int i = 0; i < n; i++) {
				VdataNode v = VdataList.Get(i);
				v.StartAddress = v.StartAddressConst;
				// StaticMaxAddr starts one below the area's first address, meaning nothing is used
				// yet.
				StaticMaxAddr[i] = v.StartAddressConst - 1;
				MaxUsedAddressList[i] = new int[FunctionList.length];
				UsedAddressList[i] = new string[FunctionList.length];
				for (int j = 0; j < FunctionList.length; j++) {
					MaxUsedAddressList[i][j] = -1;
					UsedAddressList[i][j] = "";
				}
				// There is one flag per byte from the start address to EndAddress inclusive.
				Address[i] = new bool[v.EndAddress - v.StartAddressConst + 1];
			}
		}

		//清除占用标志, 准备分配下一个函数的局部变量
		public static void Clear()
		{
			for (int i = 0; i < Address.Length; i++) {
				for (int j = 0; j < Address[i].Length; j++) {
					Address[i][j] = false;
				}
			}
		}

		//在类型的存储区中分配第一个足够大的空闲块, 返回地址
		public static int ApplyVarAddress(string Type)
		{
			string Store = VarType.GetStoreType(Type);
			int v = VdataList.GetIndex(Store);
			if (v == -1) {
				return -1;
			}
			int Size = VarType.GetSize(Type);
			bool[] Used = Address[v];
			// First-fit search. Example: Size 2 with flags [T,F,T,F,F] skips offset 0, skips past
			// the used byte at 2, and allocates offsets 3-4.
			for (int Start = 0; Start + Size <= Used.Length; Start++) {
				int k = 0;
				while (k < Size && !Used[Start + k]) {
					k++;
				}
				if (k < Size) {
					// The search jumps to the used byte it found, and the loop's increment moves
					// it one past.
					Start += k;
					continue;
				}
				for (k = 0; k < Size; k++) {
					Used[Start + k] = true;
				}
				if (Start + Size > Number[v]) {
					Number[v] = Start + Size;
				}
				return VdataList.Get(v).StartAddress + Start;
			}
			// When nothing fits, the error is shown and the area's start address is returned.
			ET.ShowError("存储空间不足: " + Store + " 需要 " + Size + " 字节");
			return VdataList.Get(v).StartAddress;
		}

		//释放一个变量占用的地址, Addr 为 ApplyVarAddress 的返回值
		public static void FreeVarAddress(string Type, int Addr)
		{
			int v = VdataList.GetIndex(VarType.GetStoreType(Type));
			// The offset is taken from StartAddress, the same base ApplyVarAddress added.
			int Start = Addr - VdataList.Get(v).StartAddress;
			for (int k = 0; k < VarType.GetSize(Type); k++) {
				Address[v][Start + k] = false;
			}
		}

		public static void RefreshMaxStaticUsedAddress(int VdataIndex, int LastAddr)
		{
			if (LastAddr > StaticMaxAddr[VdataIndex]) {
				StaticMaxAddr[VdataIndex] = LastAddr;
			}
		}
	}
}
