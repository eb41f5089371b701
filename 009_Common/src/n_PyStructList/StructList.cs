/*
 * Growable table of StructNode entries looked up by exact Name. GetIndex forwards to
 * GetDirectIndex, and both return -1 when nothing matches. Clear keeps the array and resets only
 * the count.
 */
using n_PyStructNode;

namespace n_PyStructList
{
	public static class StructList
	{
		static StructNode[] NodeSet;
		public static int length;

		public static void Init()
		{
			NodeSet = new StructNode[100];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void Add(StructNode s)
		{
			if (length == NodeSet.Length)
			{
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = s;
			length++;
		}
		public static StructNode Get(int Index)
		{
			return NodeSet[Index];
		}
		public static int GetDirectIndex(string Name)
		{
			for (int i = 0; i < length; i++)
			{
				if (NodeSet[i].Name == Name) return i;
			}
			return -1;
		}
		public static int GetIndex(string Name)
		{
			return GetDirectIndex(Name);
		}
	}
}
