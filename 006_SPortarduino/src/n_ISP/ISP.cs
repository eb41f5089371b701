namespace n_ISP
{
	//ISP下载的进度通知 (标题栏显示); 下载本身由控制中心加入
	public static class ISP
	{
		public delegate void deleISPStep(string Mes);
		public delegate void deleProgressStep(int Max, int Current);

		public static deleISPStep ISPStep;
		public static deleProgressStep ProgressStep;
	}
}
