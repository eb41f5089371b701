/*
 * Decides type compatibility from type names: which types are signed or integer, whether a value
 * converts without loss, and which overload type fits a target.
 */
namespace n_Operation
{
	using n_VarType;

	//运算的类型规则: 有符号类型, 整数类型, 隐式转换, 重载类型的选择
	public static class Operation
	{
		//从重载类型列表(例如 uint8,int8,bit)中选出最适合目标类型的类型
		public static string GetDoubleVarType(string Types, string Target)
		{
			// Returns an exact match first, then the first listed type that converts to Target
			// without loss, and otherwise the first entry.
			string[] t = Types.Split(',');
			for (int i = 0; i < t.Length; i++) {
				if (t[i] == Target) {
					return Target;
				}
			}
			for (int i = 0; i < t.Length; i++) {
				if (ImplicitOK(t[i], Target)) {
					return t[i];
				}
			}
			return t[0];
		}

		public static bool isSigned(string Type)
		{
			return Type.StartsWith("int") || Type == "fix";
		}

		//是否为整数类型 (包括 bit)
		public static bool isInteger(string Type)
		{
			return Type.StartsWith("int") || Type.StartsWith("uint") || Type == "bit";
		}

		//From 类型的值是否可以不丢失信息地转换为 To 类型
		public static bool ImplicitOK(string From, string To)
		{
			if (From == To) {
				return true;
			}
			if (!isInteger(From)) {
				return false;
			}
			int fs = VarType.GetBaseSize(From);
			int ts = VarType.GetBaseSize(To);
			// fix accepts only integer types whose base size is at most 2.
			if (To == "fix") {
				return fs <= 2;
			}
			if (!isInteger(To) || To == "bit") {
				return false;
			}
			if (From == "bit" || isSigned(From) == isSigned(To)) {
				return ts >= fs;
			}
			// Unsigned to signed needs a strictly larger size, and signed to unsigned of a
			// different type is always refused.
			return !isSigned(From) && ts > fs;
		}
	}
}
