namespace n_RemoForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class RemoForm : System.Windows.Forms.Form
	{
	}
}
