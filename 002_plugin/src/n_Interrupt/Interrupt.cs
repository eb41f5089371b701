/*
 * Records each interrupt function with its vector address as declarations are scanned, then GetSet
 * builds the sorted vector table for the current chip. It also keeps a running stack byte count.
 * Reset must run before Add, because the arrays start out empty.
 */
namespace n_Interrupt
{
	using System;
	using n_Config;
	using n_FunctionList;

	//中断向量表和中断堆栈
	public static class Interrupt
	{
		//中断嵌套时使用的最大事件数(界面设置)
		public static int MaxNumber;

		//接口实参区的起始地址(非重入CPU)
		public static int StartAddrOfBaseCode;

		static int[] AddrList = new int[0];
		static int[] FuncList = new int[0];
		static int Length;
		static int StackNumber;

		public static void Reset()
		{
			// Room for 100 interrupt entries.
			AddrList = new int[100];
			FuncList = new int[100];
			Length = 0;
			StackNumber = 0;
			StartAddrOfBaseCode = 0;
		}

		//登记一个中断函数和它的向量地址
		public static void Add(int Addr, int FunctionIndex)
		{
			AddrList[Length] = Addr;
			FuncList[Length] = FunctionIndex;
			Length++;
		}

		//当前芯片的中断列表, 每项为 "向量地址 函数索引", 按地址排序, 没有时返回null
		public static string[] GetSet()
		{
			int ChipIndex = Config.GetChipIndex();
			int N = 0;
			int[] Addr = new int[Length];
			int[] Func = new int[Length];
			for (int i = 0; i < Length; i++) {
				int c = FunctionList.Get(FuncList[i]).ChipIndex;
				// A ChipIndex of -1 marks a function that belongs to every chip.
				if (c != -1 && c != ChipIndex) {
					continue;
				}
				Addr[N] = AddrList[i];
				Func[N] = FuncList[i];
				N++;
			}
			if (N == 0) {
				return null;
			}
			// Sorts the function indexes along with their addresses, so addresses 32 and 8 with
			// functions 4 and 7 give "8 7" then "32 4".
			Array.Sort(Addr, Func, 0, N);
			string[] Set = new string[N];
			for (int i = 0; i < N; i++) {
				Set[i] = Addr[i] + " " + Func[i];
			}
			return Set;
		}

		//中断函数的堆栈放在静态变量之上
		public static int GetStackNumber()
		{
			return StackNumber;
		}

		public static void AddStackNumber(int n)
		{
			StackNumber += n;
		}
	}
}
