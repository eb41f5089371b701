namespace n_PySysFlag
{
	//系统标志: <sys> addline / noline / innercall
	public static class PySysFlag
	{
		//是否在每条语句前加入 NEW_INS 行号
		public static bool AddLine;
		//下一个函数是否为内置调用函数
		public static bool InnerCall;
		public static void Clear()
		{
			AddLine = true;
			InnerCall = false;
		}
	}
}
