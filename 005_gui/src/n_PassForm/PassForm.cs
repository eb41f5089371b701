namespace n_PassForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class PassForm : System.Windows.Forms.Form
	{
	}
}
