/*
 * Interprets simulator bytecode on a background thread. Run copies the program into
 * VM.ByteCodeList, clears VM.BASE, resets the registers and starts ThreadProc. The thread runs
 * InsPerTick steps per slice and checks Pending before each step. After each slice it raises the
 * timer vector and sleeps, so one slice tracks one real millisecond. Receive, called from the UI
 * side, fills per-channel ring buffers and sets pending bits under Lock, and opcode 41 drains
 * those buffers. RStack holds return addresses, saved FP values and interrupt frames. Exceptions
 * from Step stop the machine through the catch in ThreadProc.
 */
namespace n_Interface
{
	using System;
	using System.Diagnostics;
	using System.Text;
	using System.Threading;
	using n_VM;

	//仿真虚拟机的解释器, 在自己的线程中运行 VM.ByteCodeList 中的字节码 (指令集见 n_Decode/Decode.cs).
	//中断向量: 1 = 每1ms一次的定时器, 2+通道 = 该通道收到了字节; 中断不嵌套.
	//界面通过下面的委托接收发出的字节, 提供宿主服务(bind), 显示运行错误; 通过 Receive 送入字节.
	public static class AVM
	{
		public delegate void D_SendByte(int Channel, byte b);
		public delegate bool D_Bind(string Name);
		public delegate void D_Error(string Mes);

		//程序从通道发出一个字节
		public static D_SendByte SendByte;
		//宿主服务: 参数在 VM.BASE 的 FP+偏移处, 返回值写入 A; 不认识这个名称时返回 false
		public static D_Bind Bind;
		//运行出错, 虚拟机已停止
		public static D_Error ShowError;

		public const int TickVector = 1;
		public const int ReceiveVector = 2;
		public const int ChannelNumber = 8;
		//每个定时器周期(1ms)执行的指令数
		public const int InsPerTick = 10000;
		/// <summary>
		/// Vector v's code starts at byte v*5, enough room for one 5-byte jump.
		/// </summary>
		const int VectorSize = 5;
		/// <summary>
		/// One slot always stays empty to tell full from empty, so each buffer holds at most 4095
		/// bytes.
		/// </summary>
		const int RxSize = 4096;

		//寄存器
		public static int A, B, FP, PC;
		public static volatile bool isRunning;

		/// <summary>
		/// Set by opcode 43 to end the current slice early; the thread then waits out the rest of
		/// the millisecond.
		/// </summary>
		static bool Idle;
		static int[] RStack;
		static int RSP;
		static bool IntEnable;
		static bool InInt;
		/// <summary>
		/// Bit v requests vector v; it is changed under Lock because both threads write it.
		/// </summary>
		static volatile int Pending;
		static object Lock;
		static byte[][] RxBuffer;
		static int[] RxHead;
		static int[] RxTail;
		static Thread VMThread;
		static byte[] BASE;
		static byte[] Code;
		static int Length;

		public static void Init()
		{
			Lock = new object();
			RStack = new int[4096];
			RxBuffer = new byte[ChannelNumber][];
			for (int i = 0; i < ChannelNumber; i++) {
				RxBuffer[i] = new byte[RxSize];
			}
			RxHead = new int[ChannelNumber];
			RxTail = new int[ChannelNumber];
			isRunning = false;
		}

		//装入字节码并开始运行
		public static void Run(byte[] ByteCode, int CodeLength)
		{
			Stop();
			// The code area has a fixed size, and any program that does not fit is refused before
			// anything is cleared.
			if (CodeLength > VM.ByteCodeList.Length) {
				if (ShowError != null) ShowError("程序太大, 虚拟机的代码区只有 " + VM.ByteCodeList.Length + " 字节");
				return;
			}
			Array.Clear(VM.ByteCodeList, 0, VM.ByteCodeList.Length);
			Array.Copy(ByteCode, VM.ByteCodeList, CodeLength);
			Array.Clear(VM.BASE, 0, VM.BASE.Length);
			Code = VM.ByteCodeList;
			BASE = VM.BASE;
			Length = CodeLength;

			A = 0;
			B = 0;
			FP = 0;
			PC = 0;
			RSP = 0;
			IntEnable = true;
			InInt = false;
			Pending = 0;
			for (int i = 0; i < ChannelNumber; i++) {
				RxHead[i] = 0;
				RxTail[i] = 0;
			}
			isRunning = true;
			VMThread = new Thread(ThreadProc);
			VMThread.IsBackground = true;
			VMThread.Start();
		}

		public static void Stop()
		{
			isRunning = false;
			if (VMThread != null && VMThread != Thread.CurrentThread) {
				VMThread.Join(1000);
			}
			VMThread = null;
		}

		public static void Close()
		{
			Stop();
		}

		//界面向通道送入一个字节, 并请求该通道的接收中断; 缓冲区满时丢弃
		public static void Receive(int Channel, byte b)
		{
			lock (Lock) {
				// Head equal to Tail means empty; when advancing Tail would reach Head, the byte
				// is dropped, but the interrupt is still requested.
				int Next = (RxTail[Channel] + 1) % RxSize;
				if (Next != RxHead[Channel]) {
					RxBuffer[Channel][RxTail[Channel]] = b;
					RxTail[Channel] = Next;
				}
				Pending |= 1 << (ReceiveVector + Channel);
			}
		}

		static void ThreadProc()
		{
			Stopwatch Watch = Stopwatch.StartNew();
			long Tick = 0;
			try {
				while (isRunning) {
					Idle = false;
					for (int n = 0; n < InsPerTick && isRunning && !Idle; n++) {
						if (Pending != 0 && IntEnable && !InInt) {
							EnterInterrupt();
						}
						Step();
					}
					Tick++;
					lock (Lock) {
						Pending |= 1 << TickVector;
					}
					// Slices run minus real milliseconds elapsed; for example, 50 slices done in
					// 40 ms sleeps 10 ms, while a thread that has fallen behind skips the sleep
					// and catches up.
					long Wait = Tick - Watch.ElapsedMilliseconds;
					if (Wait > 0) {
						Thread.Sleep((int)Wait);
					}
				}
			}
			catch (Exception e) {
				//先报告错误再停止, 等待停止的一方可以立即读到错误
				if (ShowError != null) ShowError("虚拟机运行出错 (PC=" + PC + "): " + e.Message);
				isRunning = false;
			}
		}

		//进入编号最小的待处理中断
		static void EnterInterrupt()
		{
			int v = 0;
			lock (Lock) {
				// Called only while Pending is nonzero, so the scan stops at the lowest set bit,
				// and the timer (1) wins over channel 0 (2).
				while ((Pending & (1 << v)) == 0) {
					v++;
				}
				Pending &= ~(1 << v);
			}
			// The frame is A, B, PC, then a -1 marker, and Return pops it in reverse.
			Push(A);
			Push(B);
			Push(PC);
			Push(-1);
			InInt = true;
			PC = v * VectorSize;
		}

		static void Push(int v)
		{
			RStack[RSP] = v;
			RSP++;
		}

		static int Pop()
		{
			RSP--;
			return RStack[RSP];
		}

		//返回; 由中断进入的恢复 A,B; 主程序返回时停止运行
		static void Return()
		{
			// An empty return stack means the main program itself returned, so the machine stops.
			if (RSP == 0) {
				isRunning = false;
				return;
			}
			int x = Pop();
			if (x == -1) {
				PC = Pop();
				B = Pop();
				A = Pop();
				InInt = false;
			}
			else {
				PC = x;
			}
		}

		static int Get32(int i)
		{
			// A little-endian 32-bit operand.
			return Code[i] | (Code[i + 1] << 8) | (Code[i + 2] << 16) | (Code[i + 3] << 24);
		}

		//执行一条指令
		static void Step()
		{
			int pc = PC;
			if (pc < 0 || pc >= Length) {
				throw new Exception("程序地址超出了代码范围");
			}
			int Op = Code[pc];
			switch (Op) {
				case 0: //空操作
					PC = pc + 1;
					break;
				case 1: //跳转
					PC = Get32(pc + 1);
					break;
				// Opcodes 2, 8 and 9 all share Return, which tells an interrupt frame by its -1
				// marker.
				case 2: //中断未用跳转
				case 8: //返回
				case 9: //中断返回
					Return();
					break;
				case 3: //为真跳转
					PC = A != 0 ? Get32(pc + 1) : pc + 5;
					break;
				case 4: //为假跳转
					PC = A == 0 ? Get32(pc + 1) : pc + 5;
					break;
				case 5: //间接跳转
					PC = A;
					break;
				case 6: //调用
					// A call is 5 bytes (opcode plus 32-bit target), so execution resumes after
					// it; an indirect call is 1 byte.
					Push(pc + 5);
					PC = Get32(pc + 1);
					break;
				case 7: //间接调用
					Push(pc + 1);
					PC = A;
					break;
				case 10: //设置堆栈
					FP = Get32(pc + 1);
					PC = pc + 5;
					break;
				case 11: //堆栈递增
					FP += Get32(pc + 1);
					PC = pc + 5;
					break;
				case 12: //堆栈递减
					FP -= Get32(pc + 1);
					PC = pc + 5;
					break;
				case 13: //保护现场
					Push(FP);
					PC = pc + 1;
					break;
				case 14: //恢复现场
					FP = Pop();
					PC = pc + 1;
					break;
				case 15: //转移形参
					// Copies N bytes of BASE from the address on top of the return stack, without
					// popping it, to FP.
					Array.Copy(BASE, RStack[RSP - 1], BASE, FP, Get32(pc + 1));
					PC = pc + 5;
					break;
				case 16: //开中断
					IntEnable = true;
					PC = pc + 1;
					break;
				case 17: //关中断
					IntEnable = false;
					PC = pc + 1;
					break;
				case 43: //syscmd
					Idle = true;
					PC = pc + 1;
					break;
				case 18: //读
				case 19: //写
				case 20: //取址
					// A memory instruction is 8 bytes: opcode, register (0 is A, any other is B),
					// type, addressing mode and a 32-bit value.
					Memory(Op, Code[pc + 1], Code[pc + 2], Code[pc + 3], Get32(pc + 4));
					PC = pc + 8;
					break;
				case 21: //交换
					int t = A;
					A = B;
					B = t;
					PC = pc + 1;
					break;
				case 40: //发送
					if (SendByte != null) SendByte(Get32(pc + 1), (byte)A);
					PC = pc + 5;
					break;
				case 41: //接收
					int c = Get32(pc + 1);
					lock (Lock) {
						if (RxHead[c] == RxTail[c]) {
							A = -1;
						}
						else {
							A = RxBuffer[c][RxHead[c]];
							RxHead[c] = (RxHead[c] + 1) % RxSize;
						}
					}
					PC = pc + 5;
					break;
				case 42: //bind
					// A length byte is followed by the UTF-8 name; an unknown name throws, which
					// stops the machine through ThreadProc.
					string Name = Encoding.UTF8.GetString(Code, pc + 2, Code[pc + 1]);
					PC = pc + 2 + Code[pc + 1];
					if (Bind == null || !Bind(Name)) {
						throw new Exception("未定义的接口函数: " + Name);
					}
					break;
				default:
					// Arithmetic and compare ops are 2 bytes, the opcode and a type code.
					if (Op >= 22 && Op <= 39) {
						A = Operate(Op, Code[pc + 1]);
						PC = pc + 2;
						break;
					}
					throw new Exception("未知的指令码: " + Op);
			}
		}

		//读 写 取址
		static void Memory(int Op, int Reg, int Type, int Mode, int v)
		{
			int Addr = v;
			// Mode 1 is FP-relative, modes 2 and 3 use A or B as the address, and any other mode
			// uses v directly; opcode 20 loads the address itself.
			if (Mode == 1) Addr = FP + v;
			if (Mode == 2) Addr = A;
			if (Mode == 3) Addr = B;

			if (Op == 19) {
				Write(Addr, Type, Reg == 0 ? A : B);
				return;
			}
			int Value = Addr;
			if (Op == 18) {
				// In mode 4, a read loads v as an immediate, truncated to the type.
				Value = Mode == 4 ? Convert(v, Type) : Read(Addr, Type);
			}
			if (Reg == 0) A = Value;
			else B = Value;
		}

		/// <summary>
		/// Byte counts indexed by type code: 0 to 3 take 1 byte, 4 and 5 take 2, 6 and 7 take 3,
		/// and 8 to 10 take 4.
		/// </summary>
		static readonly int[] TypeSize = { 1, 1, 1, 1, 2, 2, 3, 3, 4, 4, 4 };

		//地址 >= 0x10000 时读代码区
		static int Read(int Addr, int Type)
		{
			byte[] Mem = BASE;
			// Reads at 0x10000 and above come from the code area, so ROM tables are readable;
			// writes always go to BASE.
			if (Addr >= 0x10000) {
				Mem = Code;
				Addr -= 0x10000;
			}
			int v = 0;
			// Assembles the value little-endian, reading from the highest byte down.
			for (int i = TypeSize[Type] - 1; i >= 0; i--) {
				v = (v << 8) | Mem[Addr + i];
			}
			return Convert(v, Type);
		}

		static void Write(int Addr, int Type, int v)
		{
			v = Convert(v, Type);
			for (int i = 0; i < TypeSize[Type]; i++) {
				BASE[Addr + i] = (byte)v;
				v >>= 8;
			}
		}

		static bool isUnsigned(int Type)
		{
			// Types 3, 5, 7, 9 and 10 are signed.
			return Type <= 2 || Type == 4 || Type == 6 || Type == 8;
		}

		//按类型截断并扩展符号
		static int Convert(int v, int Type)
		{
			switch (Type) {
				case 0:
				case 1: return v != 0 ? 1 : 0;
				case 2: return v & 0xFF;
				case 3: return (sbyte)v;
				case 4: return v & 0xFFFF;
				case 5: return (short)v;
				case 6: return v & 0xFFFFFF;
				// Sign-extends 24 bits, so 0x800000 becomes -8388608.
				case 7: return (v << 8) >> 8;
				default: return v;
			}
		}

		//A op B
		static int Operate(int Op, int Type)
		{
			int a = A;
			int b = B;
			bool u = isUnsigned(Type);
			bool f = Type == 10;
			long r;
			// Covers division and remainder, including fixed-point division.
			if ((Op == 25 || Op == 26) && b == 0) {
				throw new Exception("除数为0");
			}
			switch (Op) {
				case 22: r = (long)a + b; break;
				case 23: r = (long)a - b; break;
				// Type 10 keeps 10 fraction bits: 2048 (2.0) times 1536 (1.5) divided by 1024
				// gives 3072 (3.0).
				case 24: r = f ? (long)a * b / 1024 : (long)a * b; break;
				case 25: r = f ? (long)a * 1024 / b : (u ? (long)(uint)a / (uint)b : (long)a / b); break;
				case 26: r = u ? (long)(uint)a % (uint)b : (long)a % b; break;
				case 27: r = -(long)a; break;
				case 28: r = a & b; break;
				case 29: r = a | b; break;
				case 30: r = a ^ b; break;
				// Logical not for the 1-bit types, bitwise not for the others.
				case 31: r = Type <= 1 ? (a == 0 ? 1 : 0) : ~a; break;
				// C# masks shift counts to 5 bits, so counts of 32 or more, or negative ones, are
				// handled here explicitly.
				case 32: r = (uint)b >= 32 ? 0 : a << b; break;
				case 33:
					// Signed values shifted right by 32 or more keep only their sign, giving 0 or
					// -1.
					if ((uint)b >= 32) r = (u || a >= 0) ? 0 : -1;
					else r = u ? (long)((uint)a >> b) : a >> b;
					break;
				default:
					//比较, 结果为 bool
					int k = u ? ((uint)a).CompareTo((uint)b) : a.CompareTo(b);
					bool Yes;
					switch (Op) {
						case 34: Yes = k == 0; break;
						case 35: Yes = k != 0; break;
						case 36: Yes = k < 0; break;
						case 37: Yes = k <= 0; break;
						case 38: Yes = k > 0; break;
						default: Yes = k >= 0; break;
					}
					return Yes ? 1 : 0;
			}
			// The result is computed in 64 bits, then truncated and sign-extended to the operand
			// type.
			return Convert((int)r, Type);
		}
	}
}
