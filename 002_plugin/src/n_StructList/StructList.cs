/*
 * Keeps struct type nodes in a growable array, indexed in the order they are added and searched by
 * linear scan on full name. GetIndex also follows link structs to the struct they point at.
 */
namespace n_StructList
{
	using n_StructNode;

	//结构体类型列表
	public static class StructList
	{
		public static int length;
		static StructNode[] NodeSet;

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
			if (length == NodeSet.Length) {
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = s;
			length++;
		}

		public static StructNode Get(int Index)
		{
			return NodeSet[Index];
		}

		//按全称查找, 不经过连接
		public static int GetDirectIndex(string Name)
		{
			for (int i = 0; i < length; i++) {
				if (NodeSet[i].Name == Name) {
					return i;
				}
			}
			return -1;
		}

		//按全称查找, link 结构体返回它指向的实际结构体, 没有连接时返回-1
		public static int GetIndex(string Name)
		{
			int Index = GetDirectIndex(n_Link.Link.Resolve(Name));
			// Each hop passes the target name through Link.Resolve first. At most 16 hops are
			// taken, so a cycle of links ends.
			for (int k = 0; k < 16 && Index != -1 && NodeSet[Index].RealRefType == "link"; k++) {
				Index = NodeSet[Index].TargetMemberName == null ? -1 : GetDirectIndex(n_Link.Link.Resolve(NodeSet[Index].TargetMemberName));
			}
			// If the chain still ends on a link after 16 hops, it counts as not found.
			return Index != -1 && NodeSet[Index].RealRefType == "link" ? -1 : Index;
		}
	}
}
