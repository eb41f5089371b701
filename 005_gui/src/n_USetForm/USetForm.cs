namespace n_USetForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class USetForm : System.Windows.Forms.Form
	{
	}
}
