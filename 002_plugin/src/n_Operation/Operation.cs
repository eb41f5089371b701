namespace n_Operation
{
	using n_ET;

	//运算的类型规则
	public static class Operation
	{
		public static void LoadFile()
		{
		}

		//从重载类型列表(例如 uint8,int8,bit)中选出最适合目标类型的类型
		public static string GetDoubleVarType(string Types, string Target)
		{
			ET.ShowError("<GetDoubleVarType> 尚未实现: " + Types + " -> " + Target);
			return Types.Split(',')[0];
		}
	}
}
