/*
 * Provides an empty Clear, so calling it has no effect.
 */
namespace n_PyCDebug
{
	public static class Debug
	{
		public static void Clear()
		{
		}
	}
}
