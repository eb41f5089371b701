/*
 * Holds the compiler switches as static flags, and Clear sets all four back to false.
 */
namespace n_Param
{
	//编译参数和系统标志
	public static class Param
	{
		//系统标志名: 进入和退出互锁区
		public const string Safe = "safe";
		public const string Unsafe = "unsafe";

		//下一个函数标记为被调用
		public static bool function_used;
		//静态分配流程语句的临时变量
		public static bool UserspaceOn;
		//测试模式
		public static bool TestOn;
		//当前处于互锁区
		public static bool isSafe;

		public static void Clear()
		{
			function_used = false;
			UserspaceOn = false;
			TestOn = false;
			isSafe = false;
		}
	}
}
