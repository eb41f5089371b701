/*
 * Holds each function's intermediate code as text, keyed by function index. SetFunctionIndex
 * chooses the target function, AddCode appends lines to it, and GetCode returns the collected
 * text.
 */
namespace n_FunctionCodeList
{
	using System.Text;

	//每个函数的中间代码
	public static class FunctionCodeList
	{
		static StringBuilder[] CodeList = new StringBuilder[0];
		static int FunctionIndex;

		public static void Clear()
		{
			// One slot per known function plus one; AddCode grows the array if a higher index is
			// set.
			CodeList = new StringBuilder[n_FunctionList.FunctionList.length + 1];
			FunctionIndex = 0;
		}

		public static void SetFunctionIndex(int Index)
		{
			FunctionIndex = Index;
		}

		//在当前函数的代码后添加一行, null表示当前函数结束
		public static void AddCode(string Code)
		{
			if (FunctionIndex >= CodeList.Length) {
				System.Array.Resize(ref CodeList, FunctionIndex + 1);
			}
			if (CodeList[FunctionIndex] == null) {
				CodeList[FunctionIndex] = new StringBuilder("");
			}
			// AddCode(null) still creates the buffer, so GetCode returns "" instead of null for a
			// function with no lines.
			if (Code != null) {
				CodeList[FunctionIndex].Append(Code + "\n");
			}
		}

		//函数的代码, 没有时返回null
		public static string GetCode(int Index)
		{
			if (Index >= CodeList.Length || CodeList[Index] == null) {
				return null;
			}
			return CodeList[Index].ToString();
		}
	}
}
