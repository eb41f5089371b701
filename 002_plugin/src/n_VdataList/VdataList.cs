/*
 * Keeps storage-area nodes in a growable array indexed by insertion order and searched by linear
 * scan.
 */
namespace n_VdataList
{
	using n_VdataNode;

	//虚拟数据类型列表
	public static class VdataList
	{
		public static int length;
		static VdataNode[] NodeSet;

		public static void Init()
		{
			NodeSet = new VdataNode[100];
			length = 0;
		}

		public static void Clear()
		{
			length = 0;
		}

		public static int Add(VdataNode v)
		{
			if (length == NodeSet.Length) {
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = v;
			length++;
			return length - 1;
		}

		public static VdataNode Get(int Index)
		{
			return NodeSet[Index];
		}

		public static int GetDirectIndex(string Name)
		{
			for (int i = 0; i < length; i++) {
				if (NodeSet[i].Name == Name) {
					return i;
				}
			}
			return -1;
		}

		//按名称查找, 引用类型的虚拟数据返回它投射的目标
		public static int GetIndex(string Name)
		{
			// Recurses through link areas until it reaches a real area or a link with no target.
			// If the named target does not exist, the next lookup returns -1.
			int Index = GetDirectIndex(Name);
			if (Index != -1 && NodeSet[Index].RealRefType == "link" && NodeSet[Index].TargetMemberName != null) {
				return GetIndex(NodeSet[Index].TargetMemberName);
			}
			return Index;
		}

		/// <summary>
		/// Checks the name as written, without following links, so a link area counts as existing.
		/// </summary>
		public static bool isExist(string Name)
		{
			return GetDirectIndex(Name) != -1;
		}
	}
}
