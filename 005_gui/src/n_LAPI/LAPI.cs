/*
 * Init records that no remote-call interface exists by clearing GUIcoder.ExistLAPI.
 */
namespace n_LAPI
{
	//远程调用接口的状态: 启动时没有远程接口
	public static class LAPI
	{
		public static void Init()
		{
			n_GUIcoder.GUIcoder.ExistLAPI = false;
		}
	}
}
