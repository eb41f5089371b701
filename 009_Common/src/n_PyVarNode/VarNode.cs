/*
 * Describes one variable. The constructor leaves Addr at -1 until VarList.Add assigns it and
 * clears isFunctionName. ToString shows name, address, scope and the function flag on one
 * tab-separated line.
 */
namespace n_PyVarNode
{
	//变量节点: 全局变量(Static)的地址是全局槽号, 从1开始; 局部变量的地址是函数帧里的序号, 从0开始
	public class VarNode
	{
		public string Name;
		//所在函数, 全局变量为 -1
		public int FunctionIndex;
		//定义位置(词或者节点序号)
		public int Location;
		public bool Static;
		public int Addr;
		//是否为函数名(函数对象存放在这个全局槽里)
		public bool isFunctionName;

		public VarNode(string vName, int vFunctionIndex, int vLocation, bool vStatic)
		{
			Name = vName;
			FunctionIndex = vFunctionIndex;
			Location = vLocation;
			Static = vStatic;
			Addr = -1;
			isFunctionName = false;
		}

		public override string ToString()
		{
			return "变量名:" + Name + "\t地址:" + Addr + (Static ? "\t全局" : "\t局部 函数:" + FunctionIndex) + (isFunctionName ? "\t函数" : "");
		}
	}
}
