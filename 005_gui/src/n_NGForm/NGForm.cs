namespace n_NGForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class NGForm : System.Windows.Forms.Form
	{
	}
}
