namespace n_Debug
{
	//提示信息: 画布上显示的警告, 生成代码时的冲突信息, 程序内部异常
	public static class Warning
	{
		//画布上显示给用户的警告, 为null时不显示
		public static string WarningMessage;

		//生成代码时发现的模块冲突, 为null时没有冲突
		public static string ClashMessage;

		public static void AddClashMessage(string Mes)
		{
			ClashMessage += Mes + "\n";
		}

		//编译错误 (无法对应到模块时), 在画布上提示
		public static void AddErrMessage(string Mes)
		{
			WarningMessage += Mes + "\n";
		}

		//程序内部异常, 在画布上提示
		public static void BUG(string Mes)
		{
			WarningMessage += "\n程序内部异常: " + Mes;
		}
	}
}
