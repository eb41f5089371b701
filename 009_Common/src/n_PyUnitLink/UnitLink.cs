/*
 * Holds a Record step whose body is empty, so calling it changes nothing.
 */
namespace n_PyUnitLink
{
	public static class UnitLink
	{
		//Python程序里没有元件连接和常量定义, 这个记录阶段不需要做任何事
		public static void Record()
		{
		}
	}
}
