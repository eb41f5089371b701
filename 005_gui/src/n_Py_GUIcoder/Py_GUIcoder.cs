/*
 * Builds the Python program text for a canvas. It starts with the user code from
 * ConvertUserPythonCode, then appends each event instruction and each user function in canvas
 * order, skipping event functions that have a Target.
 */
namespace n_Py_GUIcoder
{
	using n_ImagePanel;
	using n_MyObject;
	using n_MyIns;
	using n_EventIns;
	using n_UserFunctionIns;
	using n_GUIcoder;

	//Python模式 (GUIcoder.isPyMode): 画布上的事件和自定义功能转换成Python程序
	public static class Py_GUIcoder
	{
		//Python加载器使用的主控源程序
		public static string CSource;

		public static string Py_GetSysCode(ImagePanel p)
		{
			string Code = GUIcoder.ConvertUserPythonCode(0, p.myModuleList);
			foreach (MyObject mo in p.myModuleList) {
				if (mo is EventIns || mo is UserFunctionIns && !(((UserFunctionIns)mo).isEvent && ((UserFunctionIns)mo).Target != null)) {
					Code += GUIcoder.ConvertOneMyInsForRealPython(0, (MyIns)mo);
				}
			}
			return Code;
		}
	}
}
