namespace n_ServiceForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class ServiceForm : System.Windows.Forms.Form
	{
	}
}
