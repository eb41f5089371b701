namespace n_ParseNet
{
	using n_ET;

	//语法分析: 单词列表 -> 语法树 NodeSet
	//NodeSet[i][0] 为 "@节点类型", 后面是子节点的索引(十进制字符串)或 -1;
	//第 i 个单词就是第 i 个节点 (@终结词), 非终结节点排在所有单词之后
	public static class ParseNet
	{
		public static string[][] NodeSet;
		public static int RootIndex;

		public static void Init()
		{
			NodeSet = new string[0][];
			RootIndex = -1;
		}

		public static void Parse()
		{
			ET.ShowError("<ParseNet> 语法分析尚未实现");
		}
	}
}
