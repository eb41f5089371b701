/*
 * Keeps the labels declared so far in a static array that grows on demand, where length counts the
 * live entries and isExist scans only those for a name within one function index.
 */
namespace n_LabelList
{
	using n_LabelNode;

	//用户定义的标号列表
	public static class LabelList
	{
		public static int length;
		static LabelNode[] NodeSet = new LabelNode[100];

		public static void Init()
		{
			NodeSet = new LabelNode[100];
			length = 0;
		}

		public static void Clear()
		{
			length = 0;
		}

		public static void Add(LabelNode n)
		{
			// When the array is full its capacity doubles, for example from 100 slots to 200.
			if (length == NodeSet.Length) {
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = n;
			length++;
		}

		//函数中是否已经定义了这个标号
		public static bool isExist(string Name, int FunctionIndex)
		{
			for (int i = 0; i < length; i++) {
				if (NodeSet[i].Name == Name && NodeSet[i].FunctionIndex == FunctionIndex) {
					return true;
				}
			}
			return false;
		}
	}
}
