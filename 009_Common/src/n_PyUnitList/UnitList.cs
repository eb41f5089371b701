/*
 * Table of class nodes keyed by full dotted name with linear lookup. Unit.Record clears it and
 * adds one entry per class, using isExist to reject a repeated name. GetIndex and GetDirectIndex
 * give the same result.
 */
using n_PyUnitNode;

namespace n_PyUnitList
{
	//类列表 (程序本身 "#" 不是类)
	public static class UnitList
	{
		static UnitNode[] NodeSet;
		public static int length;

		public static void Init()
		{
			NodeSet = new UnitNode[100];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void Add(UnitNode u)
		{
			if (length == NodeSet.Length)
			{
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = u;
			length++;
		}
		public static UnitNode Get(int Index)
		{
			return NodeSet[Index];
		}
		public static int GetDirectIndex(string Name)
		{
			for (int i = 0; i < length; i++)
			{
				if (NodeSet[i].UnitName == Name) return i;
			}
			return -1;
		}
		//Python没有元件连接, 和直接索引相同
		public static int GetIndex(string Name)
		{
			return GetDirectIndex(Name);
		}
		public static bool isExist(string Name)
		{
			return GetDirectIndex(Name) != -1;
		}
		public static string Show()
		{
			string re = "";
			for (int i = 0; i < length; i++)
			{
				// Each entry is formatted through UnitNode.ToString, giving lines such as 0
				// 类名:#.Foo.
				re += i + " " + NodeSet[i] + "\n";
			}
			return re;
		}
	}
}
