/*
 * Keeps a table from a class index plus a method index within that class to a global slot number.
 * It is stored as three parallel arrays that share one length and double together when full. Init
 * must run before the first SetAddr.
 */
namespace n_PyFuncMap
{
	//类的方法表: 类序号, 类函数序号 -> 方法的函数对象所在的全局槽号
	public static class PyFuncMap
	{
		static int[] UnitList;
		static int[] FuncList;
		static int[] AddrList;
		public static int length;

		public static void Init()
		{
			UnitList = new int[100];
			FuncList = new int[100];
			AddrList = new int[100];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void SetAddr(int UnitIndex, int InnerFuncIndex, int Addr)
		{
			if (length == UnitList.Length)
			{
				System.Array.Resize(ref UnitList, length * 2);
				System.Array.Resize(ref FuncList, length * 2);
				System.Array.Resize(ref AddrList, length * 2);
			}
			UnitList[length] = UnitIndex;
			FuncList[length] = InnerFuncIndex;
			AddrList[length] = Addr;
			length++;
		}
		//返回全局槽号, 这个类没有这个方法时返回0
		public static int GetAddr(int UnitIndex, int InnerFuncIndex)
		{
			for (int i = 0; i < length; i++)
			{
				// Rows are scanned in insertion order, so when a pair was added twice the earlier
				// slot wins.
				if (UnitList[i] == UnitIndex && FuncList[i] == InnerFuncIndex) return AddrList[i];
			}
			return 0;
		}
	}
}
