namespace n_VarType
{
	using n_ET;
	using n_StructList;

	//变量类型: 类型字符串的格式为 [数组长度 ... 虚拟数据类型 元素类型, 例如:
	//  uint8                  存放在 #.base 中的 uint8 变量
	//  #.code uint8           存放在 #.code 中的 uint8 变量
	//  [10 #.code uint8       存放在 #.code 中的 uint8 数组, 10 个元素
	//  [4 [10 #.base int16    二维数组
	//  struct #.u.T           结构体 (存放在结构体成员所在的存储区中), 例如 [8 struct #.OS0.TCB 为结构体数组
	//  ->T                    引用: 存放 T 类型变量的地址 (代码地址的类型), 例如 ->uint8, ->struct #.GUI.icon
	public static class VarType
	{
		public const string VBase = "#.base";
		public const string VCode = "#.code";

		//元素类型在类型字符串中开始的位置: struct 或 -> 开始的部分都属于元素类型, 否则是最后一个词
		static int ElementStart(string[] Cut)
		{
			for (int i = 0; i < Cut.Length; i++) {
				if (Cut[i] == "struct" || Cut[i].StartsWith("->")) {
					return i;
				}
			}
			return Cut.Length - 1;
		}

		//类型的存储区(虚拟数据类型)名称
		public static string GetStoreType(string Type)
		{
			string[] Cut = Type.Split(' ');
			int e = ElementStart(Cut);
			for (int i = 0; i < e; i++) {
				if (Cut[i].StartsWith("#")) {
					return Cut[i];
				}
			}
			if (Cut[e] == "struct") {
				int s = StructList.GetIndex(Cut[e + 1]);
				if (s != -1 && StructList.Get(s).StoreType != null) {
					return StructList.Get(s).StoreType;
				}
			}
			return VBase;
		}

		//元素类型
		public static string GetElementType(string Type)
		{
			string[] Cut = Type.Split(' ');
			int e = ElementStart(Cut);
			return string.Join(" ", Cut, e, Cut.Length - e);
		}

		//类型是否存放在只读的代码区中
		public static bool StoreTypeisVcode(string Type)
		{
			string Store = GetStoreType(Type);
			return Store == VCode || Store.EndsWith(".code");
		}

		//在虚拟数据类型 Vdata 中存放 Element 类型
		public static string CreatVdataType(string Vdata, string Element)
		{
			return Vdata + " " + Element;
		}

		//基本类型的字节数, 不是基本类型时返回-1
		public static int GetBaseSize(string Type)
		{
			switch (Type) {
				case "bit":
				case "bool":
				case "uint8":
				case "int8":
					return 1;
				case "uint16":
				case "int16":
					return 2;
				case "uint24":
				case "int24":
					return 3;
				case "uint32":
				case "int32":
				case "fix":
					return 4;
				default:
					return -1;
			}
		}

		//类型占用的字节数, 结构体未定义时为0
		public static int GetSize(string Type)
		{
			string[] Cut = Type.Split(' ');
			int e = ElementStart(Cut);
			int Size;
			if (Cut[e].StartsWith("->")) {
				Size = GetBaseSize(n_Config.Config.GetFunctionPointType());
			}
			else if (Cut[e] == "struct") {
				int s = StructList.GetIndex(Cut[e + 1]);
				Size = s == -1 || StructList.Get(s).Size < 0 ? 0 : StructList.Get(s).Size;
			}
			else {
				Size = GetBaseSize(Cut[e]);
			}
			if (Size == -1) {
				ET.ShowError("<VarType.GetSize> 未知的数据类型: " + Type);
				return 0;
			}
			for (int i = 0; i < e; i++) {
				if (Cut[i].StartsWith("[")) {
					Size *= int.Parse(Cut[i].Remove(0, 1));
				}
			}
			return Size;
		}
	}
}
