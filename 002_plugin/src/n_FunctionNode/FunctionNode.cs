namespace n_FunctionNode
{
	//函数节点
	public class FunctionNode
	{
		public string VisitType;		//public, private
		public string RealRefType;
		public string InterType;		//interrupt, callback, interface, task, 其他为普通函数
		public string ReturnType;		//返回值类型, void 表示没有返回值
		public string FunctionName;		//函数全称, 例如 #.led.On
		public string VarIndexList;		//形参在变量列表中的索引, 用空格隔开, 没有形参时为null
		public string RefValue;			//接口函数的绑定信息
		public int WordIndex;			//函数名所在的单词索引
		public int ChipIndex;			//所在的芯片, -1为所有芯片
		public int InterruptSpaceNumber;	//中断函数的堆栈空间, -1为缺省值
		public int VarSize;			//形参占用的字节数

		public bool isUsed;			//是否被调用
		public bool Dealed;			//遍历调用关系时的处理标志
		public bool isInter;			//是否在中断中被调用
		public bool isFast;			//中断函数不保护现场

		public FunctionNode(string vVisitType, string vRealRefType, string vInterType, string vReturnType,
			string vFunctionName, string vVarIndexList, int vWordIndex, string vRefValue)
		{
			VisitType = vVisitType;
			RealRefType = vRealRefType;
			InterType = vInterType;
			ReturnType = vReturnType;
			FunctionName = vFunctionName;
			VarIndexList = vVarIndexList;
			WordIndex = vWordIndex;
			RefValue = vRefValue;
			ChipIndex = n_Deploy.Deploy.ChipIndex;
			InterruptSpaceNumber = -1;
		}
	}
}
