/*
 * Holds the compiler's settings as static state: the path of the compiler's data directory, and
 * for each chip (package) a CPU name and a start-function index, kept in fixed arrays of 32 slots.
 * Init must run first because it allocates those arrays, and Reset then returns everything to a
 * single chip at index 0. Every per-chip setter and getter acts on the current chip index, which
 * AddChip or SetChipIndex moves. The CPU-dependent queries (reentrancy, interrupt protection, code
 * pointer type) are all derived from GetCPU.
 */
namespace n_Config
{
	using System;
	using n_OS;

	//编译器的配置: 数据文件路径, 各个芯片(包)的CPU类型和起始函数
	public static class Config
	{
		//标号的前缀, 后面跟着序号
		public static class PreLabel
		{
			public const string Function = "f_";
			public const string FunctionInterEnd = "fe_";
			public const string Label = "u_";
			public const string Continue = "c_";
			public const string Head = "h_";
			public const string End = "e_";
			public const string Start = "s_";
			public const string Else = "el_";
			public const string Case = "ca_";
			public const string Default = "d_";
			public const string Switchlist = "sw_";
		}

		/// <summary>
		/// Sets the size of the per-chip arrays, so every chip index used must stay below 32.
		/// </summary>
		const int MaxChipNumber = 32;

		//编译器数据文件所在的目录, 以分隔符结尾
		public static string Path_compiler;

		//芯片(包)的数目
		public static int ChipNumber;

		//是否检查多线程访问冲突
		public static bool DealLockError = false;

		/// <summary>
		/// The current chip. Every per-chip read and write goes through this index.
		/// </summary>
		static int ChipIndex;
		static string[] CPUList;
		static int[] StartFunctionList;

		public static void Init()
		{
			// Joins the system root, "compiler" and the path separator, so the result ends with a
			// separator.
			Path_compiler = OS.SystemRoot + "compiler" + OS.PATH_S;
			CPUList = new string[MaxChipNumber];
			StartFunctionList = new int[MaxChipNumber];
			// Reset writes into the arrays, so it must come after they are allocated.
			Reset();
		}

		public static void Reset()
		{
			ChipNumber = 1;
			ChipIndex = 0;
			for (int i = 0; i < MaxChipNumber; i++) {
				CPUList[i] = null;
				StartFunctionList[i] = -1;
			}
		}

		//增加一个芯片(包), 并设为当前芯片
		public static void AddChip()
		{
			ChipNumber++;
			// Makes the new chip current. Example: after Reset ChipNumber is 1, and one AddChip
			// gives ChipNumber 2 and ChipIndex 1.
			ChipIndex = ChipNumber - 1;
		}

		public static void SetChipIndex(int Index)
		{
			ChipIndex = Index;
		}

		public static int GetChipIndex()
		{
			return ChipIndex;
		}

		public static void SetCPU(string CPU)
		{
			CPUList[ChipIndex] = CPU;
		}

		//当前芯片的CPU类型
		public static string GetCPU()
		{
			if (CPUList[ChipIndex] == null) {
				// A chip with no CPU set yields "", so the StartsWith and equality tests below
				// need no null check.
				return "";
			}
			return CPUList[ChipIndex];
		}

		//多芯片工程中目标文件名的后缀
		public static string GetChipName()
		{
			// Example: chip index 2 gives "_2".
			return "_" + ChipIndex;
		}

		public static void SetStartFunction(int FunctionIndex)
		{
			StartFunctionList[ChipIndex] = FunctionIndex;
		}

		//当前芯片的起始函数在函数列表中的索引, 没有连接时为-1
		public static int GetStartFunction()
		{
			return StartFunctionList[ChipIndex];
		}

		//中断时是否需要保护接口实参区(非重入的CPU)
		public static bool isProtectBaseCodeVarAtInt()
		{
			// Always the opposite of isReentrant, because both test the same "MCS" prefix.
			return GetCPU().StartsWith("MCS");
		}

		//函数是否可重入(局部变量在堆栈帧中)
		public static bool isReentrant()
		{
			return !GetCPU().StartsWith("MCS");
		}

		//代码地址的数据类型
		public static string GetFunctionPointType()
		{
			string CPU = GetCPU();
			// Only these three CPU names give 32-bit code addresses. Every other name, including
			// the empty one, gives uint16.
			if (CPU == "LPC1114" || CPU == "PC80X86" || CPU == "VM") {
				return "uint32";
			}
			return "uint16";
		}
	}
}
