/*
 * Holds one user label: its source name, the generated label text, a level number and the index of
 * the function it belongs to.
 */
namespace n_LabelNode
{
	//用户定义的标号
	public class LabelNode
	{
		public string Name;		//源程序中的标号名
		public string Label;		//生成的标号
		public int VarLevel;
		public int FunctionIndex;

		public LabelNode(string vName, string vLabel, int vVarLevel, int vFunctionIndex)
		{
			Name = vName;
			Label = vLabel;
			VarLevel = vVarLevel;
			FunctionIndex = vFunctionIndex;
		}
	}
}
