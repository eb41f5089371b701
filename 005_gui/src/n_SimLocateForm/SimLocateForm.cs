namespace n_SimLocateForm
{
	//G.Init 中创建的窗体, 程序中还没有用到它的功能
	public class SimLocateForm : System.Windows.Forms.Form
	{
	}
}
