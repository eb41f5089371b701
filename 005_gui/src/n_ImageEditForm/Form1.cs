namespace n_ImageEditForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class Form1 : System.Windows.Forms.Form
	{
	}
}
