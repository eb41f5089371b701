/*
 * Optimizer entry points; Compiler calls Init during setup and Reset before each run, and every
 * body is empty.
 */
namespace n_PyOpti
{
	public static class Opti
	{
		/// <summary>
		/// 优化器初始化
		/// </summary>
		public static void Init()
		{
		}
		public static void Reset()
		{
		}
		
		
		
		public static void Run()
		{
		}
		
		public static void SetSubUsed(int FuncIndex)
		{
		}
	}
}
