/*
 * Shares a single static flag between compiler stages; Clear sets it back to false.
 */
namespace n_PyParam
{
	public static class Param
	{
		//下一个函数是否被使用
		public static bool function_used;
		public static void Clear()
		{
			function_used = false;
		}
	}
}
