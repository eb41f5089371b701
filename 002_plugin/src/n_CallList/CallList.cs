/*
 * Records, for each function index, the names of the callees it uses as a space-separated string.
 * Clear must run after FunctionList is filled, since it sizes the table from it.
 */
namespace n_CallList
{
	//函数调用关系: 每个函数调用的子函数索引
	public static class CallList
	{
		static string[] FunctionCallList = new string[0];

		public static void Clear()
		{
			FunctionCallList = new string[n_FunctionList.FunctionList.length];
			for (int i = 0; i < FunctionCallList.Length; i++) {
				FunctionCallList[i] = "";
			}
		}

		public static void AddSubFunction(int Caller, string Callee)
		{
			// Padding both sides with spaces matches whole names only, so each callee is stored
			// once.
			if ((" " + FunctionCallList[Caller] + " ").IndexOf(" " + Callee + " ") == -1) {
				FunctionCallList[Caller] += Callee + " ";
			}
		}

		//返回子函数的索引, 用空格隔开, 没有时为""
		public static string GetSubFunction(int Index)
		{
			return FunctionCallList[Index];
		}
	}
}
