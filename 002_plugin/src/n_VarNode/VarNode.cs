namespace n_VarNode
{
	//变量节点: 静态变量, 局部变量, 临时变量和常量
	public class VarNode
	{
		public string Name;			//变量全称, 例如 #.led.time
		public string Type;			//变量类型, 例如 uint8, [10 #.code uint8
		public string VisitType;		//访问性: public, private
		public string RealRefType;		//real: 实际变量, link: 引用(不占用空间)
		public string ActiveType;		//static, local, temp
		public string Address;			//null: 未分配; "@code v1,v2,...": ROM初值; 否则为十进制地址
		public string Value;			//常量的值
		public int Location;			//定义处的单词索引
		public int FunctionIndex;		//所在的函数, -1为全局
		public int ChipIndex;			//所在的芯片
		public int VarLevel;			//作用范围的层次
		public bool isConst;
		public bool IsOut;			//由外部指定, 重置时不清除
		public bool Useless;			//已经超出了作用范围

		public string OriginAddress;		//分配地址之前的地址信息
		public bool AddressSaved;

		public VarNode()
		{
			FunctionIndex = -1;
			Location = -1;
		}

		//设置为静态变量
		public void SetStaticValue(string vName, string vType, string vVisitType, string vRealRefType, bool visConst, int vLocation, int vVarLevel, int vFunctionIndex)
		{
			Name = vName;
			Type = vType;
			VisitType = vVisitType;
			RealRefType = vRealRefType;
			ActiveType = "static";
			isConst = visConst;
			Location = vLocation;
			VarLevel = vVarLevel;
			FunctionIndex = vFunctionIndex;
			ChipIndex = n_Deploy.Deploy.ChipIndex;
		}

		//设置为当前函数中的临时变量
		public void SetTempValue(string vType, int vVarLevel, int vLocation)
		{
			Name = "";
			Type = vType;
			VisitType = "private";
			RealRefType = "real";
			ActiveType = "temp";
			VarLevel = vVarLevel;
			Location = vLocation;
			FunctionIndex = n_Deploy.Deploy.FunctionIndex;
			ChipIndex = n_Deploy.Deploy.ChipIndex;
		}

		public override string ToString()
		{
			return ActiveType + " " + Type + " " + Name + " @" + Address + " F" + FunctionIndex + " L" + VarLevel;
		}
	}
}
