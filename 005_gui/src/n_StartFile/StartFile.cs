/*
 * Replaces the global project object G.ccode with a newly constructed CCode.
 */
namespace n_StartFile
{
	using n_CCode;

	//启动时的空白工程
	public static class StartFile
	{
		public static void Init()
		{
			G.ccode = new CCode();
		}
	}
}
