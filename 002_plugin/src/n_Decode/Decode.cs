/*
 * linkboy 仿真虚拟机(CPU "VM")的汇编器: VM汇编文本 -> 字节码 ByteCodeList[0..BCLength), 即 .vex 文件的内容.
 * 解释执行见 n_Interface.AVM, 存储器见 n_VM.VM.
 *
 * 机器: 寄存器 A, B (32位), FP (帧基址), PC (代码字节地址). RAM 为 VM.BASE[0..0xFFFF], 小端.
 *   地址 >= 0x10000 表示代码区: 读 0x10000+n 得到 ByteCodeList[n] (与 Box.GetStaticVarAddr 一致);
 *   Box 的 CODE 数据从第 160 字节开始(32条5字节的向量跳转之后), 所以 VM 的 #.code 存储区应从 160 开始分配.
 *   调用/返回地址和现场保存在虚拟机内部的返回栈中, 不占 RAM.
 * 源文本: 每行一条, ';' 之后为注释, 空格或TAB分隔; 数值为十进制(可带负号)或 0x 十六进制, 也可以是标号(=代码地址).
 * 类型 T: bit bool uint8 int8 uint16 int16 uint24 int24 uint32 int32 fix(32位定点数, 1.0=1024).
 *   bit/bool 占一字节, 取值 0/1. 读入寄存器时按 T 截断并扩展符号; 运算结果也按 T 截断.
 * 操作数 X: N 绝对地址 | FP+N 帧内地址(FP+N) | *A, *B 以寄存器为指针 | #N 立即数(只用于 读/取址).
 *
 * 操作码 指令              说明
 *  0 空操作
 *  1 跳转 L                 PC=L
 *  2 中断未用跳转           未用的中断向量, 长度与 跳转 相同, 执行时立即中断返回
 *  3 为真跳转 L             A!=0 时跳转
 *  4 为假跳转 L             A==0 时跳转
 *  5 间接跳转               PC=A
 *  6 调用 L                 压入返回地址, PC=L
 *  7 间接调用               调用 A 中的代码地址
 *  8 返回                   返回栈为空(主程序返回)时虚拟机停止运行
 *  9 中断返回               同 返回; 由中断进入时恢复 A,B 并允许下一个中断
 * 10 设置堆栈 N             FP=N
 * 11 堆栈递增 N             FP+=N
 * 12 堆栈递减 N             FP-=N
 * 13 保护现场               FP 压入返回栈
 * 14 恢复现场               从返回栈弹出 FP
 * 15 转移形参 N             把 最近一次保护现场保存的FP 处的 N 字节复制到 FP 处
 * 16 开中断  17 关中断       (运行开始时中断是开的)
 * 18 读 R T X               R=X 处类型 T 的值 (R 为 A 或 B)
 * 19 写 R T X               把 R 按类型 T 写入 X (X 不能是立即数)
 * 20 取址 R X               R=X 的地址 (FP+N 给出绝对地址; #N 给出 N)
 * 21 交换                   交换 A 和 B
 * 22 加 T  23 减 T  24 乘 T  25 除 T  26 余 T      A=A op B; T 为 fix 时 乘/除 按 1024 缩放;
 *                            无符号类型按无符号除; 除数为0时停止运行并报错
 * 27 负 T                   A=-A
 * 28 与 T  29 或 T  30 异或 T
 * 31 非 T                   bool/bit: A=(A==0); 其他: 按位取反
 * 32 左移 T  33 右移 T       A=A<<B, A>>B (有符号类型为算术右移)
 * 34 等于 T  35 不等于 T  36 小于 T  37 小于等于 T  38 大于 T  39 大于等于 T
 *                            比较 A 和 B (T 决定有无符号), A=1 或 0
 * 40 发送 C                 把 A 的低字节从通道 C 发出 (AVM.SendByte)
 * 41 接收 C                 A=通道 C 收到的下一个字节, 没有时 A=-1
 * 42 bind NAME              调用宿主服务 NAME (接口函数的 RefValue, 到行尾); 参数在当前帧 FP+偏移处,
 *                            返回值放在 A (AVM.Bind)
 * 43 syscmd                 让出本毫秒剩余的执行时间 (仿真时界面程序的调度循环每圈执行一次, 空闲时不占满处理器)
 * 伪指令: 标号 L | CODE v1,v2,... (字节 -128..255, 或 &L标号 &H标号 &E标号 = 标号地址的第0/1/2字节)
 *         指令对齐 (补0到4字节边界) | 结束 (其后的文本被忽略)
 * 编码: 操作码1字节; L/N/C 为4字节小端; T 为1字节(类型序号); 读/写/取址 为 操作码,R(0=A,1=B),T,方式,4字节值
 *       (方式 0绝对 1帧 2*A 3*B 4立即数); bind 为 操作码,名称字节数,UTF-8名称. 跳转等5字节, 所以向量n在 n*5 处.
 * 中断向量 (Box 的第一条 跳转 之后第 n 行): 1 = 每 1ms 的定时器; 2+C = 通道 C 收到字节 (C=0..7).
 * 约定的通道: 0 仿真界面控件(n_Linker), 1 串口, 2 ESP8266.
 * 建议的调用约定: 调用者把实参写到 FP+本帧大小+形参偏移, 堆栈递增 本帧大小, 调用 f, 堆栈递减 本帧大小; 返回值在 A.
 *   中断函数: 保护现场, 设置堆栈 自己的栈区, (转移形参 N,) 函数体, 恢复现场, 中断返回; A,B 由虚拟机在进入中断时保存.
 */
namespace n_Decode
{
	using System;
	using System.Text;
	using n_ET;

	public static class Decode
	{
		//汇编结果
		public static byte[] ByteCodeList;
		public static int BCLength;

		//指令名称, 序号就是操作码
		public static readonly string[] InsName = {
			"空操作", "跳转", "中断未用跳转", "为真跳转", "为假跳转", "间接跳转", "调用", "间接调用", "返回", "中断返回",
			"设置堆栈", "堆栈递增", "堆栈递减", "保护现场", "恢复现场", "转移形参", "开中断", "关中断",
			"读", "写", "取址", "交换",
			"加", "减", "乘", "除", "余", "负", "与", "或", "异或", "非", "左移", "右移",
			"等于", "不等于", "小于", "小于等于", "大于", "大于等于",
			"发送", "接收", "bind", "syscmd" };

		//指令格式: 0 无操作数, 1 一个数值, 2 类型, 3 寄存器+类型+操作数, 4 寄存器+操作数, 5 bind, 6 中断未用跳转
		const int K_NONE = 0, K_VALUE = 1, K_TYPE = 2, K_MEM = 3, K_ADDR = 4, K_BIND = 5, K_BLANK = 6;
		static readonly int[] InsKind = {
			K_NONE, K_VALUE, K_BLANK, K_VALUE, K_VALUE, K_NONE, K_VALUE, K_NONE, K_NONE, K_NONE,
			K_VALUE, K_VALUE, K_VALUE, K_NONE, K_NONE, K_VALUE, K_NONE, K_NONE,
			K_MEM, K_MEM, K_ADDR, K_NONE,
			K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE,
			K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE, K_TYPE,
			K_VALUE, K_VALUE, K_BIND, K_NONE };

		//数据类型, 序号就是指令中的类型码
		public static readonly string[] TypeName = {
			"bit", "bool", "uint8", "int8", "uint16", "int16", "uint24", "int24", "uint32", "int32", "fix" };

		static string[] LabelName;
		static int[] LabelAddr;
		static int LabelNumber;

		static bool Emit;	//第二遍: 输出字节码并报告错误
		static int Addr;
		static int LineIndex;
		static string Line;
		static int ErrorLine;	//已经报告了错误的行 (一行只报告第一个错误, 如 CODE 行中同一个标号的 &L 和 &H)

		//汇编一段VM汇编文本, 结果在 ByteCodeList 和 BCLength 中, 错误记录在 ET 中
		public static void Assemble(string Source)
		{
			string[] Lines = Source.Replace("\r", "").Split('\n');
			LabelName = new string[100];
			LabelAddr = new int[100];
			LabelNumber = 0;
			ErrorLine = -1;

			Emit = false;
			Pass(Lines);
			ByteCodeList = new byte[Addr];
			BCLength = Addr;

			Emit = true;
			Pass(Lines);
		}

		static void Pass(string[] Lines)
		{
			Addr = 0;
			for (LineIndex = 0; LineIndex < Lines.Length; LineIndex++) {
				Line = Lines[LineIndex];
				int x = Line.IndexOf(';');
				if (x != -1) {
					Line = Line.Remove(x);
				}
				Line = Line.Replace('\t', ' ').Trim(' ');
				if (Line == "") {
					continue;
				}
				string[] Cut = Line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				string Name = Cut[0];
				string Rest = Line.Remove(0, Name.Length).Trim(' ');

				if (Name == "结束") {
					break;
				}
				if (Name == "标号") {
					if (Cut.Length != 2) {
						Error("标号格式错误");
					}
					else if (!Emit) {
						AddLabel(Cut[1]);
					}
					continue;
				}
				if (Name == "指令对齐") {
					while (Addr % 4 != 0) {
						Put(0);
					}
					continue;
				}
				if (Name == "CODE") {
					string[] Data = Rest.Split(',');
					for (int i = 0; i < Data.Length; i++) {
						Put(GetCodeByte(Data[i].Trim(' ')));
					}
					continue;
				}
				int Op = -1;
				for (int i = 0; i < InsName.Length; i++) {
					if (InsName[i] == Name) {
						Op = i;
						break;
					}
				}
				if (Op == -1) {
					Error("未知的指令: " + Name);
					continue;
				}
				Instruction(Op, Cut, Rest);
			}
		}

		//汇编一条指令
		static void Instruction(int Op, string[] Cut, string Rest)
		{
			int Kind = InsKind[Op];
			if (Kind == K_BIND) {
				byte[] b = Encoding.UTF8.GetBytes(Rest);
				if (b.Length == 0 || b.Length > 255) {
					Error("bind 的名称长度应为1到255字节");
				}
				Put(Op);
				Put(b.Length);
				for (int i = 0; i < b.Length; i++) {
					Put(b[i]);
				}
				return;
			}
			int[] N = { 1, 2, 2, 4, 3, 1, 1 };
			if (Cut.Length != N[Kind]) {
				Error("操作数个数错误");
			}
			Put(Op);
			switch (Kind) {
				case K_VALUE:
					Put32(GetValue(Cut, 1));
					break;
				case K_BLANK:
					Put32(0);
					break;
				case K_TYPE:
					Put(GetType(Cut, 1));
					break;
				case K_MEM:
					Put(GetReg(Cut, 1));
					Put(GetType(Cut, 2));
					Operand(Cut, 3, Op == 19);
					break;
				case K_ADDR:
					Put(GetReg(Cut, 1));
					Put(0);
					Operand(Cut, 2, false);
					break;
			}
		}

		//操作数: 方式字节和4字节的值
		static void Operand(string[] Cut, int i, bool NoImmediate)
		{
			string s = i < Cut.Length ? Cut[i] : "";
			if (s == "*A" || s == "*B") {
				Put(s == "*A" ? 2 : 3);
				Put32(0);
				return;
			}
			int Mode = 0;
			if (s.StartsWith("FP+")) {
				Mode = 1;
				s = s.Remove(0, 3);
			}
			else if (s.StartsWith("#")) {
				Mode = 4;
				s = s.Remove(0, 1);
				if (NoImmediate) {
					Error("不能写入立即数");
				}
			}
			Put(Mode);
			Put32(GetValue(s));
		}

		static int GetReg(string[] Cut, int i)
		{
			if (i < Cut.Length && Cut[i] == "A") return 0;
			if (i < Cut.Length && Cut[i] == "B") return 1;
			Error("寄存器应为 A 或 B");
			return 0;
		}

		static int GetType(string[] Cut, int i)
		{
			for (int t = 0; i < Cut.Length && t < TypeName.Length; t++) {
				if (TypeName[t] == Cut[i]) {
					return t;
				}
			}
			Error("未知的数据类型");
			return 0;
		}

		static int GetValue(string[] Cut, int i)
		{
			return GetValue(i < Cut.Length ? Cut[i] : "");
		}

		//数值或标号
		static int GetValue(string s)
		{
			if (s == "") {
				Error("缺少操作数");
				return 0;
			}
			if (s[0] == '-' || (s[0] >= '0' && s[0] <= '9')) {
				long v = 0;
				bool ok;
				if (s.StartsWith("0x") || s.StartsWith("0X")) {
					ok = long.TryParse(s.Remove(0, 2), System.Globalization.NumberStyles.HexNumber, null, out v);
				}
				else {
					ok = long.TryParse(s, out v);
				}
				if (!ok || v < int.MinValue || v > uint.MaxValue) {
					Error("数值格式错误: " + s);
				}
				return (int)v;
			}
			for (int i = 0; i < LabelNumber; i++) {
				if (LabelName[i] == s) {
					return LabelAddr[i];
				}
			}
			Error("未定义的标号: " + s);
			return 0;
		}

		//CODE 行中的一个字节
		static int GetCodeByte(string s)
		{
			if (s.StartsWith("&L")) return GetValue(s.Remove(0, 2)) & 0xFF;
			if (s.StartsWith("&H")) return (GetValue(s.Remove(0, 2)) >> 8) & 0xFF;
			if (s.StartsWith("&E")) return (GetValue(s.Remove(0, 2)) >> 16) & 0xFF;
			int v = GetValue(s);
			if (v < -128 || v > 255) {
				Error("字节数据超出范围: " + s);
			}
			return v & 0xFF;
		}

		static void AddLabel(string Name)
		{
			for (int i = 0; i < LabelNumber; i++) {
				if (LabelName[i] == Name) {
					Emit = true;
					Error("标号重复定义: " + Name);
					Emit = false;
					return;
				}
			}
			if (LabelNumber == LabelName.Length) {
				Array.Resize(ref LabelName, LabelNumber * 2);
				Array.Resize(ref LabelAddr, LabelNumber * 2);
			}
			LabelName[LabelNumber] = Name;
			LabelAddr[LabelNumber] = Addr;
			LabelNumber++;
		}

		static void Put(int b)
		{
			if (Emit) {
				ByteCodeList[Addr] = (byte)b;
			}
			Addr++;
		}

		static void Put32(int v)
		{
			Put(v);
			Put(v >> 8);
			Put(v >> 16);
			Put(v >> 24);
		}

		//只在第二遍报告错误, 第一遍只计算长度和标号地址
		static void Error(string Mes)
		{
			if (Emit && ErrorLine != LineIndex) {
				ErrorLine = LineIndex;
				ET.ShowError("虚拟机汇编错误, 第" + (LineIndex + 1) + "行: " + Mes + " <" + Line + ">");
			}
		}
	}
}
