namespace n_SuperASM
{
	using n_ET;

	//把函数的中间代码转换为宏指令, 分配局部变量和临时变量的地址, 结果添加到 Malloc.Result
	public static class SuperASM
	{
		public static void Run(int FunctionIndex, string Code)
		{
			ET.ShowError("<SuperASM> 中间代码转换尚未实现");
		}
	}
}
