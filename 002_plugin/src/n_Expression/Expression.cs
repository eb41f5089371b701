namespace n_Expression
{
	using n_ET;
	using n_FunctionCodeList;

	//表达式的中间代码生成
	public static class Expression
	{
		//在当前函数的代码后添加一条中间代码
		public static void AddIns(string Ins)
		{
			FunctionCodeList.AddCode(Ins);
		}

		//生成表达式的代码, 返回结果变量的索引, 出错时返回-1
		public static int 表达式(int Index)
		{
			ET.WriteParseError(Index, "<表达式> 尚未实现");
			return -1;
		}

		public static int 读取宏变量(int VarIndex)
		{
			ET.ShowError("<读取宏变量> 尚未实现");
			return -1;
		}

		public static int 读取方法(int VarIndex)
		{
			ET.ShowError("<读取方法> 尚未实现");
			return -1;
		}

		public static int 双目解析运算(string Oper, int Left, int Right)
		{
			ET.ShowError("<双目解析运算> 尚未实现: " + Oper);
			return -1;
		}

		public static int 创建引用(int VarIndex)
		{
			ET.ShowError("<创建引用> 尚未实现");
			return -1;
		}

		public static int 隐式转换(string ToType, int VarIndex, string FromType)
		{
			ET.ShowError("<隐式转换> 尚未实现: " + FromType + " -> " + ToType);
			return -1;
		}

		public static void 赋值运算(int Target, int Source)
		{
			ET.ShowError("<赋值运算> 尚未实现");
		}

		public static void WriteBack()
		{
		}
	}
}
