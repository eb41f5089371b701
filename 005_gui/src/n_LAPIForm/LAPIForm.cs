namespace n_LAPIForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class LAPIForm : System.Windows.Forms.Form
	{
	}
}
