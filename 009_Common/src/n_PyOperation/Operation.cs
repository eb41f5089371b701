/*
 * Precedence table read by ParseNet's 运算; the operator and level arrays must stay aligned entry by
 * entry.
 */
namespace n_PyOperation
{
	//双目运算符的优先级表 (数值大的先算), ** 为右结合
	public static class Operation
	{
		static string[] OperList;
		static int[] LevelList;
		//单目运算 not 和 - 的优先级
		public const int NotLevel = 3;
		/// <summary>
		/// Negation sits above * and / (6) but below ** (8), so -a*b reads as (-a)*b while -a**b
		/// reads as -(a**b).
		/// </summary>
		public const int NegLevel = 7;

		public static void LoadFile()
		{
			OperList = new string[] { "or", "and", "<", "<=", "==", "!=", ">", ">=", "+", "-", "*", "/", "//", "%", "**" };
			LevelList = new int[] { 1, 2, 4, 4, 4, 4, 4, 4, 5, 5, 6, 6, 6, 6, 8 };
		}
		//返回双目运算符的优先级, 不是双目运算符时返回 -1
		public static int GetLevel(string Oper)
		{
			for (int i = 0; i < OperList.Length; i++)
			{
				if (OperList[i] == Oper) return LevelList[i];
			}
			return -1;
		}
	}
}
