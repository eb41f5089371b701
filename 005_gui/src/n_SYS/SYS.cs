namespace n_SYS
{
	//虚拟机的系统信息: 消息记录和仿真窗口的标题, 由仿真窗口读取显示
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
		}

		//设置仿真窗口的标题
		public static void SetTitle(string s)
		{
			Title = s;
		}
	}
}
