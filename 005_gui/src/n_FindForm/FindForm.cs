namespace n_FindForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class FindForm : System.Windows.Forms.Form
	{
	}
}
