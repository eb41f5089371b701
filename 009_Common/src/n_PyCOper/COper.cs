/*
 * Holds the operator and delimiter strings. LoadFile must run before isExist, which looks for an
 * exact match by linear search.
 */
namespace n_PyCOper
{
	//运算符和分隔符表, 词法分析时按最长匹配
	public static class COper
	{
		public static string[] COperList = null;
		public static void LoadFile()
		{
			COperList = new string[] {
				"**=", "//=",
				"**", "//", "+=", "-=", "*=", "/=", "%=", "==", "!=", "<=", ">=",
				"+", "-", "*", "/", "%", "=", "<", ">", "(", ")", "[", "]", ",", ":", ".", ";" };
		}
		//判断此操作是否有效
		public static bool isExist(string Oper)
		{
			for (int i = 0; i < COperList.Length; i++)
			{
				if (COperList[i] == Oper) return true;
			}
			return false;
		}
	}
}
