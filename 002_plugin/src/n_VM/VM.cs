namespace n_VM
{
	//仿真虚拟机的存储器: RAM(BASE) 和 代码区(ByteCodeList).
	//两个数组在 Init 时建立一次, 界面各处保存它们的引用, 按变量的编译地址直接读写 BASE;
	//每次运行时 AVM.Run 把字节码复制到 ByteCodeList 中并清零 BASE.
	public static class VM
	{
		public const int BaseSize = 0x10000;
		public const int CodeSize = 0x100000;

		public static byte[] BASE;
		public static byte[] ByteCodeList;

		public static void Init()
		{
			BASE = new byte[BaseSize];
			ByteCodeList = new byte[CodeSize];
		}
	}
}
