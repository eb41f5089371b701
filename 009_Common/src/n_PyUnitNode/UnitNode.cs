/*
 * Records a class's full name and the word index of its name; ToString supplies the text that
 * UnitList.Show prints.
 */
namespace n_PyUnitNode
{
	//类节点
	public class UnitNode
	{
		//全名, 如 "#.Foo"
		public string UnitName;
		//类名所在的词
		public int WordIndex;

		public UnitNode(string vUnitName, int vWordIndex)
		{
			UnitName = vUnitName;
			WordIndex = vWordIndex;
		}

		public override string ToString()
		{
			return "类名:" + UnitName;
		}
	}
}
