namespace n_PyCDebug
{
	public static class Debug
	{
		//是否运行时额外显示消息
		public static bool ShowMessage = false;
		public static void Clear()
		{
			ShowMessage = false;
		}
	}
}
