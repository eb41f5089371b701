/*
 * Holds one virtual data region as public fields copied from the constructor arguments in order.
 * StartAddress and EndAddress bound the region, and TargetMemberName is the only field the
 * constructor leaves unset.
 */
namespace n_PyVdataNode
{
	//虚拟数据类型节点 (Python程序里只有 #.base 和 #.code 两个)
	public class VdataNode
	{
		public string ControlWord;
		public string RealRefType;
		public string Name;
		public string DataType;
		public string RefType;
		public string TargetName;
		public bool ConstAddr;
		public long StartAddress;
		public long EndAddress;
		public string UnitName;
		public string TargetMemberName;

		public VdataNode(string vControlWord, string vRealRefType, string vName, string vDataType, string vRefType,
			string vTargetName, bool vConstAddr, long vStart, long vEnd, string vUnitName)
		{
			ControlWord = vControlWord;
			RealRefType = vRealRefType;
			Name = vName;
			DataType = vDataType;
			RefType = vRefType;
			TargetName = vTargetName;
			ConstAddr = vConstAddr;
			StartAddress = vStart;
			EndAddress = vEnd;
			UnitName = vUnitName;
		}
	}
}
