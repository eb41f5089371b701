/*
 * Data holders for a structure and its members. The constructors set only access words, names and
 * locations. StructNode.Size stays -1, which VarType.GetSize returns as is, and a member's Type
 * stays null with Size and Offset at zero until assigned elsewhere.
 */
namespace n_PyStructNode
{
	//结构体节点 (Python程序里不会出现, 记录阶段在空表上运行)
	public class StructNode
	{
		public string ControlWord;
		public string RealRefType;
		public string Name;
		public MemberNode[] MemberList;
		public string UnitName;
		public int Location;
		public string TargetMemberName;
		//-1 表示还没有计算大小
		public int Size = -1;
		public string StoreType;

		public StructNode(string vControlWord, string vRealRefType, string vName, MemberNode[] vMemberList, string vUnitName, int vLocation)
		{
			ControlWord = vControlWord;
			RealRefType = vRealRefType;
			Name = vName;
			MemberList = vMemberList;
			UnitName = vUnitName;
			Location = vLocation;
		}
	}

	//结构体成员
	public class MemberNode
	{
		//类型, 解析前为null
		public string Type;
		public int TypeIndex;
		public string Name;
		public int Location;
		public int Size;
		public int Offset;

		public MemberNode(int vTypeIndex, string vName, int vLocation)
		{
			TypeIndex = vTypeIndex;
			Name = vName;
			Location = vLocation;
		}
	}
}
