/*
 * Works on type strings of the form "<store> <base>" or "struct <name>". The last space separates
 * the storage part from the base type, whose byte size comes from a fixed table. Structure sizes
 * come from StructList and can still be -1.
 */
using n_PyStructList;

namespace n_PyVarType
{
	//变量类型: 类型字符串为 "<虚拟数据类型> <基本类型>" 或者 "struct <结构体名>"
	public static class VarType
	{
		public const string VBase = "#.base";

		public static class BaseType
		{
			public static bool isUint(string Type)
			{
				return Type == "uint8" || Type == "uint16" || Type == "uint24" || Type == "uint32";
			}
		}

		public static bool isBase(string Type)
		{
			return GetBaseSize(Type) != -1;
		}
		public static string CreatVdataType(string Vdata, string Type)
		{
			return Vdata + " " + Type;
		}
		//类型的字节数, 还没有计算大小的结构体为 -1
		public static int GetSize(string Type)
		{
			if (Type.StartsWith("struct "))
			{
				// A structure name that is not in StructList also gives -1, the same value as an
				// unsized structure.
				int Index = StructList.GetIndex(Type.Split(' ')[1]);
				if (Index == -1) return -1;
				return StructList.Get(Index).Size;
			}
			// Example: "#.base uint16" keeps uint16 and gives 2, while a string with no space is
			// looked up whole.
			return GetBaseSize(Type.Remove(0, Type.LastIndexOf(' ') + 1));
		}
		//存储类型 (虚拟数据类型部分)
		public static string GetStoreTypeonce(string Type)
		{
			int Index = Type.LastIndexOf(' ');
			// "#.base int32" gives "#.base", and "uint8" with no space comes back unchanged.
			if (Index == -1) return Type;
			return Type.Remove(Index);
		}
		public static bool StoreTypeisSame(string Type1, string Type2)
		{
			return Type1 == Type2;
		}
		static int GetBaseSize(string Type)
		{
			switch (Type)
			{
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
				// Any name not in the table, including a struct type, gives -1, which makes isBase
				// false.
				default:
					return -1;
			}
		}
	}
}
