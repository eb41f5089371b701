/*
 * Keeps the list of class-function names; a name's position is its index. Clear must run before
 * use: it restores the built-in names at fixed indexes from 0. AddMethod appends each new method
 * name once. GetFuncIndex searches linearly and returns the position or -1.
 */
namespace n_PyByteCode
{
	//类函数表: 运算符和内置方法有固定的序号, 程序里的类定义的其他方法名依次排在后面
	//GET_CLASS_FUNCTION 的操作数就是这个序号
	public static class PyInnerFunc
	{
		static string[] BaseList = new string[] {
			"__init__",
			"__add__", "__sub__", "__power__", "__mul__", "__div__", "__d_div__", "__mod__",
			"__inp_add__", "__inp_sub__", "__inp_power__", "__inp_mul__", "__inp_div__", "__inp_d_div__", "__inp_mod__",
			"__cmp_s__", "__cmp_se__", "__cmp_e__", "__cmp_ne__", "__cmp_l__", "__cmp_le__",
			"__neg__", "and", "or", "not",
			"__iter__", "__next__", "__getitem__", "__setitem__",
			"append", "pop", "insert", "remove", "index", "count" };

		/// <summary>
		/// Starts with 256 slots and doubles its size when full.
		/// </summary>
		static string[] NameList = new string[256];
		public static int length;

		//回到只有内置函数的状态
		public static void Clear()
		{
			for (int i = 0; i < BaseList.Length; i++)
			{
				NameList[i] = BaseList[i];
			}
			length = BaseList.Length;
		}
		//记录类里定义的方法名
		public static void AddMethod(string Name)
		{
			// A duplicate name, including a built-in such as __init__, keeps its existing index.
			if (GetFuncIndex(Name) != -1) return;
			if (length == NameList.Length)
			{
				System.Array.Resize(ref NameList, length * 2);
			}
			NameList[length] = Name;
			length++;
		}
		//返回类函数的序号, 未知的返回-1
		public static int GetFuncIndex(string Name)
		{
			for (int i = 0; i < length; i++)
			{
				if (NameList[i] == Name) return i;
			}
			return -1;
		}
	}
}
