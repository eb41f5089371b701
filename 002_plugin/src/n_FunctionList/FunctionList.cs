/*
 * Stores FunctionNodes in insertion order, so the array index is the function number, alongside a
 * name-to-index dictionary. Init must run before Add or any lookup. GetIndex passes the name
 * through Link.Resolve before the exact lookup.
 */
namespace n_FunctionList
{
	using System.Collections.Generic;
	using n_FunctionNode;

	//函数列表, 函数按语法树中的顺序编号
	public static class FunctionList
	{
		public static int length;
		static FunctionNode[] NodeSet;
		static Dictionary<string, int> NodeDic;

		public static void Init()
		{
			NodeSet = new FunctionNode[1000];
			NodeDic = new Dictionary<string, int>();
			length = 0;
		}

		public static void Clear()
		{
			// The array is kept; later Add calls overwrite its slots from index 0.
			NodeDic.Clear();
			length = 0;
		}

		public static int Add(FunctionNode f)
		{
			if (length == NodeSet.Length) {
				// Capacity starts at 1000 in Init and doubles when full.
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = f;
			NodeDic[f.FunctionName] = length;
			length++;
			return length - 1;
		}

		public static FunctionNode Get(int Index)
		{
			return NodeSet[Index];
		}

		public static int GetDirectIndex(string Name)
		{
			int Index;
			if (NodeDic.TryGetValue(Name, out Index)) {
				return Index;
			}
			return -1;
		}

		//按全称查找函数, 没有时返回-1
		public static int GetIndex(string Name)
		{
			if (Name == null) {
				return -1;
			}
			return GetDirectIndex(n_Link.Link.Resolve(Name));
		}
	}
}
