namespace n_VexLoaderForm
{
	//VEX下载窗口的进度通知 (标题栏显示); 下载窗口本身由控制中心加入
	public class VexLoaderForm : System.Windows.Forms.Form
	{
		public delegate void deleProgressStep(int Max, int Current);
		public static deleProgressStep ProgressStep;
	}
}
