/*
 * Plain data record for one storage area. The constructor copies the start address into both start
 * fields, so the defined start stays available after StartAddress changes.
 */
namespace n_VdataNode
{
	//虚拟数据类型节点: 一段存储区, 例如 #.base (RAM), #.code (ROM)
	public class VdataNode
	{
		public string VisitType;
		public string RealRefType;
		public string Name;
		public string DataType;			//存储单元的类型
		public string AddrType;			//地址的类型
		public string TargetName;		//链接目标元件
		public string TargetMemberName;		//投射的虚拟数据类型
		public string UnitName;
		public bool AutoAllot;			//是否在地址范围内自动分配变量
		/// <summary>
		/// SuperASM subtracts this from a function's highest used address to get its frame length.
		/// </summary>
		public int StartAddress;		//分配局部变量时可以改为帧内的相对地址
		public int StartAddressConst;		//定义的起始地址
		/// <summary>
		/// For link areas created by Vdata this is -1.
		/// </summary>
		public int EndAddress;

		public VdataNode(string vVisitType, string vRealRefType, string vName, string vDataType, string vAddrType,
			string vTargetName, bool vAutoAllot, int vStartAddress, int vEndAddress, string vUnitName)
		{
			VisitType = vVisitType;
			RealRefType = vRealRefType;
			Name = vName;
			DataType = vDataType;
			AddrType = vAddrType;
			TargetName = vTargetName;
			AutoAllot = vAutoAllot;
			StartAddress = vStartAddress;
			StartAddressConst = vStartAddress;
			EndAddress = vEndAddress;
			UnitName = vUnitName;
		}
	}
}
