namespace n_VarType
{
	using n_ET;

	//变量类型: 类型字符串的格式为 [数组长度 ... 虚拟数据类型 元素类型, 例如:
	//  uint8                  存放在 #.base 中的 uint8 变量
	//  #.code uint8           存放在 #.code 中的 uint8 变量
	//  [10 #.code uint8       存放在 #.code 中的 uint8 数组, 10 个元素
	//  [4 [10 #.base int16    二维数组
	public static class VarType
	{
		public const string VBase = "#.base";
		public const string VCode = "#.code";

		//类型的存储区(虚拟数据类型)名称
		public static string GetStoreType(string Type)
		{
			string[] Cut = Type.Split(' ');
			for (int i = 0; i < Cut.Length; i++) {
				if (Cut[i].StartsWith("#")) {
					return Cut[i];
				}
			}
			return VBase;
		}

		//元素类型
		public static string GetElementType(string Type)
		{
			return Type.Remove(0, Type.LastIndexOf(' ') + 1);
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

		//类型占用的字节数
		public static int GetSize(string Type)
		{
			string[] Cut = Type.Split(' ');
			int Size = GetBaseSize(Cut[Cut.Length - 1]);
			if (Size == -1) {
				ET.ShowError("<VarType.GetSize> 未知的数据类型: " + Type);
				return 0;
			}
			for (int i = 0; i < Cut.Length - 1; i++) {
				if (Cut[i].StartsWith("[")) {
					Size *= int.Parse(Cut[i].Remove(0, 1));
				}
			}
			return Size;
		}
	}
}
