namespace n_ScreenForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class ScreenForm : System.Windows.Forms.Form
	{
	}
}
