namespace n_LIDEForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class LIDEForm : System.Windows.Forms.Form
	{
	}
}
