/*
 * Init sets the two name prefixes to ui. and py.; Reset has an empty body.
 */
namespace n_PyConfig
{
	public static class Config
	{
		//访问linkboy程序中的变量和函数的前缀 (ui.x ui.f())
		public static string linkboy_ui;
		//调用虚拟机中Python函数的前缀 (py.f())
		public static string linkboy_py;
		public static void Init()
		{
			linkboy_ui = "ui.";
			linkboy_py = "py.";
		}
		public static void Reset()
		{
		}
	}
}
