/*
 * Holds plain data types for module pins: a direction enum, BasePort with the fields read for one
 * pin or bus, the port currently selected in the editor, and the byte array that serves as the
 * user program's memory during simulation.
 */
namespace n_UserModule
{
	//针脚的方向
	public enum E_DirType
	{
		NONE, UP, DOWN, LEFT, RIGHT
	}

	//模块文件中读出的一个针脚或者总线 ([端口] / [总线])
	public class BasePort
	{
		public string Name;
		public string FuncType;
		public string FuncName;
		public string Style;
		public string SubPortConfig;
		public E_DirType DirType;
		public float X, Y;
		public string ExtValue;

		public BasePort(string vName, string vFuncType, string vFuncName, string vStyle, string vSubPortConfig,
		                E_DirType vDirType, float vX, float vY, string vExtValue)
		{
			Name = vName;
			FuncType = vFuncType;
			FuncName = vFuncName;
			Style = vStyle;
			SubPortConfig = vSubPortConfig;
			DirType = vDirType;
			X = vX;
			Y = vY;
			ExtValue = vExtValue;
		}
	}

	//模块编辑器中的针脚列表
	public class UserPortList
	{
		public static UserPort SelectedPort;
	}

	//仿真时用户程序的内存 (由虚拟机设置)
	public static class UserModule
	{
		public static byte[] BASE;
	}
}
