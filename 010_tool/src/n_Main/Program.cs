/*
 * Shared message strings read by MusicForm, which shows ErrorMessage when it is non-empty and
 * otherwise TimeWarning.
 */
namespace n_Main
{
	//乐谱编辑的提示信息: 乐谱排版和绘制时记下出错和超出小节的提示, 由乐谱编辑窗口显示在状态栏中
	public static class Program
	{
		//不支持的音符分数或时值
		public static string ErrorMessage = "";

		//音符时值超出小节的提示, 为空表示没有
		public static string TimeWarning = "";

		public static void MusicError(string Mes)
		{
			ErrorMessage = Mes;
		}

		public static void MusicTimeWarning(string Mes)
		{
			TimeWarning = Mes;
		}
	}
}
