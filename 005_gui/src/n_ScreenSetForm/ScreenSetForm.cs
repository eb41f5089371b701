namespace n_ScreenSetForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class ScreenSetForm : System.Windows.Forms.Form
	{
	}
}
