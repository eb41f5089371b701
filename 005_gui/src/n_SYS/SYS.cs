namespace n_SYS
{
	//虚拟机的系统信息: 消息记录和仿真窗口的标题; 记录的消息同时加到画布的提示 (n_Debug.Warning) 中,
	//和虚拟机的运行错误 (AVM.ShowError, 见 SimForm.SimStart) 显示在同一处
	public static class SYS
	{
		//消息记录
		public static string Message;

		//仿真窗口的标题
		public static string Title;

		static SYS()
		{
			Init();
		}

		public static void Init()
		{
			Message = "";
			Title = "";
		}

		//添加一条消息
		public static void AddMessage(string s)
		{
			Message += s;
			n_Debug.Warning.WarningMessage += s;
		}

		//设置仿真窗口的标题
		public static void SetTitle(string s)
		{
			Title = s;
		}
	}
}
