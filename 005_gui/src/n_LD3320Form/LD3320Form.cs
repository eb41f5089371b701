namespace n_LD3320Form
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class LD3320Form : System.Windows.Forms.Form
	{
	}
}
