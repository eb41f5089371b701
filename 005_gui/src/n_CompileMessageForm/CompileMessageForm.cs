namespace n_CompileMessageForm
{
	//G.Init 中创建的窗体, 程序中还没有用到它的功能
	public class CompileMessageForm : System.Windows.Forms.Form
	{
	}
}
