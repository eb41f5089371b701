namespace n_UserFuncV1EXPForm
{
	//G.cs 中声明的窗体, 程序中还没有用到
	public class UserFuncV1EXPForm : System.Windows.Forms.Form
	{
	}
}
