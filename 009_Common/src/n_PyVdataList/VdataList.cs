/*
 * Growable table of VdataNode entries with lookup by exact Name, returning the first match or -1.
 * Clear resets only the count.
 */
using n_PyVdataNode;

namespace n_PyVdataList
{
	public static class VdataList
	{
		static VdataNode[] NodeSet;
		public static int length;

		public static void Init()
		{
			NodeSet = new VdataNode[100];
			length = 0;
		}
		public static void Clear()
		{
			length = 0;
		}
		public static void Add(VdataNode v)
		{
			if (length == NodeSet.Length)
			{
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = v;
			length++;
		}
		public static VdataNode Get(int Index)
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
		public static bool isExist(string Name)
		{
			return GetDirectIndex(Name) != -1;
		}
	}
}
