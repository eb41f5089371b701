namespace n_FlashForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class FlashForm : System.Windows.Forms.Form
	{
	}
}
