namespace n_PyLoaderForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class PyLoaderForm : System.Windows.Forms.Form
	{
	}
}
