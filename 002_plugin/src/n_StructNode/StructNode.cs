/*
 * StructNode holds one struct type with its member list, its size and the storage area its members
 * use. MemberNode holds one member's type index, size and byte offset from the start of the
 * struct.
 */
namespace n_StructNode
{
	//结构体类型: 名称为全称, 例如 #.OS0.TCB; link 结构体是一个接口, 由投射或连接器指向实际的结构体 (TargetMemberName)
	public class StructNode
	{
		public string ControlWord;		//public, private
		public string RealRefType;		//real, link
		public string Name;
		public MemberNode[] MemberList;
		public string UnitName;			//定义所在的元件, 成员类型中的名称相对于它
		public int Location;
		public string TargetMemberName;
		public int Size = -1;			//-1: 还没有计算大小
		public string StoreType;		//成员所在的存储区, 没有成员时为null

		/// <summary>
		/// Size stays at -1, and StoreType and TargetMemberName stay null, because the constructor
		/// does not set them.
		/// </summary>
		public StructNode(string vControlWord, string vRealRefType, string vName, MemberNode[] vMemberList, string vUnitName, int vLocation)
		{
			ControlWord = vControlWord;
			RealRefType = vRealRefType;
			Name = vName;
			MemberList = vMemberList;
			UnitName = vUnitName;
			Location = vLocation;
		}

		//按名称查找成员, 没有时返回null
		public MemberNode GetMember(string vName)
		{
			// When member names repeat, the first match wins. MemberList must not be null, because
			// its Length is read.
			for (int i = 0; i < MemberList.Length; i++) {
				if (MemberList[i].Name == vName) {
					return MemberList[i];
				}
			}
			return null;
		}
	}

	//结构体成员: 类型在计算大小时确定, 偏移为相对于结构体起始地址的字节数
	public class MemberNode
	{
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
