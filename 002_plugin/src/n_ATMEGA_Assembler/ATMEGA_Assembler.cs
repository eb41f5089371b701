/*
 * Assembles AVR source text into Intel HEX in two passes over the same lines, sharing static state
 * between them. In pass 1 only PC advances, and labels are recorded through ASMLabel as word
 * addresses (PC/2). In pass 2 the bytes are written into Image and marked in Used. Because
 * EmitByte advances PC in both passes, every line must emit the same number of bytes each time,
 * even when it has errors; otherwise label addresses would not match. Errors are reported only in
 * pass 2, apart from duplicate labels. GetHex then turns the marked bytes, up to the high-water
 * mark Address, into records.
 */
using System;
using System.Text;

namespace n_ATMEGA_Assembler
{
	using n_ASMLabel;
	using n_ET;

	//AVR单片机(ATMEGA系列)汇编器: 把汇编程序文本转换为 Intel HEX 文本
	//标号的值为字地址; .org 的参数为字地址; 扫描两遍, 第一遍记录标号, 第二遍生成代码
	public static class ATMEGA_Assembler
	{
		//汇编后的程序尺寸(字节数)
		public static int Address;

		//最大程序空间: 256K字节 (MEGA2560)
		const int MaxSize = 0x40000;

		/// <summary>
		/// Image holds the output bytes and Used marks which bytes were written. Both are indexed
		/// by byte address and reallocated on every Assemble call. Used drives overlap detection
		/// and lets GetHex skip gaps.
		/// </summary>
		static byte[] Image;
		static bool[] Used;
		/// <summary>
		/// PC is a byte address. Labels, .org and jump targets work in word addresses, so they use
		/// PC/2 or multiply by 2.
		/// </summary>
		static int PC;			//当前的字节地址
		static int Pass;		//当前是第几遍扫描
		static int LabelNumber;
		static int ErrorNumber;
		static int LineIndex;
		static string Line;
		static bool LineError;	//每行只报告第一个错误

		//表达式分析
		static string Exp;
		/// <summary>
		/// Pos is the read position in Exp for the recursive-descent parser. Eval resets both
		/// before parsing.
		/// </summary>
		static int Pos;

		//无操作数的指令
		static string[] NoneName = {
			"nop", "ret", "reti", "sleep", "break", "wdr", "spm", "ijmp", "icall", "eijmp", "eicall",
			"sec", "clc", "sez", "clz", "sen", "cln", "sev", "clv", "ses", "cls", "seh", "clh", "set", "clt", "sei", "cli" };
		/// <summary>
		/// NoneCode is parallel to NoneName by index: Find returns a position in the name table,
		/// and that position is used in the code table. A new mnemonic must go at the same index in
		/// both arrays, and the same holds for every name/code pair below.
		/// </summary>
		static int[] NoneCode = {
			0x0000, 0x9508, 0x9518, 0x9588, 0x9598, 0x95A8, 0x95E8, 0x9409, 0x9509, 0x9419, 0x9519,
			0x9408, 0x9488, 0x9418, 0x9498, 0x9428, 0x94A8, 0x9438, 0x94B8, 0x9448, 0x94C8, 0x9458, 0x94D8, 0x9468, 0x94E8, 0x9478, 0x94F8 };

		//两个寄存器 Rd,Rr
		static string[] RRName = { "add", "adc", "sub", "sbc", "and", "or", "eor", "cp", "cpc", "cpse", "mov", "mul" };
		/// <summary>
		/// Rd goes into bits 4-8. Rr is split, with its bit 4 going to bit 9 and its low four bits
		/// to bits 0-3. Example: add r1,r17 gives 0x0C00|0x10|0x200|0x1 = 0x0E11.
		/// </summary>
		static int[] RRCode = { 0x0C00, 0x1C00, 0x1800, 0x0800, 0x2000, 0x2800, 0x2400, 0x1400, 0x0400, 0x1000, 0x2C00, 0x9C00 };

		//一个寄存器 Rd, 指令等于 Rd,Rd 的两寄存器指令
		static string[] SameName = { "lsl", "rol", "tst", "clr" };
		/// <summary>
		/// Each of these is the two-register form with Rd written into both fields, so lsl r3
		/// encodes exactly like add r3,r3.
		/// </summary>
		static int[] SameCode = { 0x0C00, 0x1C00, 0x2000, 0x2400 };

		//一个寄存器 Rd
		static string[] RName = { "com", "neg", "swap", "inc", "asr", "lsr", "ror", "dec", "push", "pop" };
		static int[] RCode = { 0x9400, 0x9401, 0x9402, 0x9403, 0x9405, 0x9406, 0x9407, 0x940A, 0x920F, 0x900F };

		//寄存器(r16-r31)和立即数 Rd,K
		static string[] RKName = { "subi", "sbci", "andi", "ori", "sbr", "cpi", "ldi", "cbr" };
		/// <summary>
		/// sbr reuses the ori code, and cbr reuses the andi code with the constant inverted in
		/// Instruction.
		/// </summary>
		static int[] RKCode = { 0x5000, 0x4000, 0x7000, 0x6000, 0x6000, 0x3000, 0xE000, 0x7000 };

		//条件分支(brbs/brbc的别名)
		static string[] BranchName = {
			"brcs", "brlo", "breq", "brmi", "brvs", "brlt", "brhs", "brts", "brie",
			"brcc", "brsh", "brne", "brpl", "brvc", "brge", "brhc", "brtc", "brid" };
		/// <summary>
		/// Aliases share one code. The low three bits select the SREG bit, and 0x0400 selects
		/// branch-if-clear instead of branch-if-set.
		/// </summary>
		static int[] BranchCode = {
			0xF000, 0xF000, 0xF001, 0xF002, 0xF003, 0xF004, 0xF005, 0xF006, 0xF007,
			0xF400, 0xF400, 0xF401, 0xF402, 0xF403, 0xF404, 0xF405, 0xF406, 0xF407 };

		//寄存器的位 Rd,b
		static string[] RBName = { "bld", "bst", "sbrc", "sbrs" };
		static int[] RBCode = { 0xF800, 0xFA00, 0xFC00, 0xFE00 };

		//IO口的位 A,b
		static string[] ABName = { "cbi", "sbic", "sbi", "sbis" };
		static int[] ABCode = { 0x9800, 0x9900, 0x9A00, 0x9B00 };

		//汇编一个程序, 返回 Intel HEX 文本; 出错时返回 null, 错误信息写入ET
		public static string Assemble(string Source)
		{
			// The label table is created on first use only; after that it is just cleared.
			if (ASMLabel.NodeSet == null)
			{
				ASMLabel.Init();
			}
			ASMLabel.Clear();
			LabelNumber = 0;
			ErrorNumber = 0;
			Address = 0;
			Image = new byte[MaxSize];
			Used = new bool[MaxSize];

			string[] Lines = Source.Split('\n');
			// PC restarts at 0 on each pass. Pass 2 therefore sees the same addresses that pass 1
			// used when recording labels.
			for (Pass = 1; Pass <= 2; Pass++)
			{
				PC = 0;
				for (LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
				{
					Line = Lines[LineIndex];
					LineError = false;
					DealLine(Line);
				}
			}
			// ErrorNumber counts pass-2 errors plus duplicate labels found in pass 1. Any error
			// gives null rather than partial HEX.
			if (ErrorNumber != 0)
			{
				return null;
			}
			return GetHex();
		}

		//处理一行: 标号, 伪指令或指令
		static void DealLine(string Text)
		{
			// Everything after the first ';' is discarded before the line is trimmed.
			int n = Text.IndexOf(';');
			if (n != -1)
			{
				Text = Text.Remove(n);
			}
			Text = Text.Trim();
			if (Text == "")
			{
				return;
			}
			n = Text.IndexOf(':');
			// The text before the first ':' counts as a label only if it is a valid name. Example:
			// "loop: rjmp loop" defines loop and leaves "rjmp loop". A line holding only a label
			// emits nothing.
			if (n != -1 && isName(Text.Remove(n).Trim()))
			{
				if (Pass == 1)
				{
					AddLabel(Text.Remove(n).Trim());
				}
				Text = Text.Remove(0, n + 1).Trim();
				if (Text == "")
				{
					return;
				}
			}
			string Mn = Text;
			string[] Ops = new string[0];
			// The mnemonic ends at the first space or tab. The rest is split on commas and each
			// operand is trimmed. With no whitespace, Ops stays empty.
			for (n = 0; n < Text.Length; n++)
			{
				if (Text[n] == ' ' || Text[n] == '\t')
				{
					Mn = Text.Remove(n);
					Ops = Text.Remove(0, n + 1).Split(',');
					for (int i = 0; i < Ops.Length; i++)
					{
						Ops[i] = Ops[i].Trim();
					}
					break;
				}
			}
			Mn = Mn.ToLower();
			if (Mn == ".org")
			{
				Ops = Check(Ops, 1);
				// The .org operand is a word address from 0 to 0x1FFFF, doubled to get the byte
				// PC. Example: .org 0x20 sets PC to 0x40.
				PC = (int)Value(Ops[0], 0, MaxSize / 2 - 1) * 2;
			}
			else if (Mn == ".db")
			{
				// An empty .db is checked against one operand, so it reports a count error and is
				// padded with "0".
				Ops = Check(Ops, Ops.Length == 0 ? 1 : Ops.Length);
				for (int i = 0; i < Ops.Length; i++)
				{
					EmitByte(DataByte(Ops[i]));
				}
				// An odd byte count is padded with a zero byte to keep PC word aligned. Example:
				// .db 1,2,3 emits four bytes.
				if (Ops.Length % 2 != 0)
				{
					EmitByte(0);
				}
			}
			else if (Mn == ".dw")
			{
				Ops = Check(Ops, Ops.Length == 0 ? 1 : Ops.Length);
				for (int i = 0; i < Ops.Length; i++)
				{
					// The range allows signed and unsigned 16-bit values. EmitWord keeps the low
					// 16 bits, so -1 is stored as FF FF.
					EmitWord((int)Value(Ops[i], -32768, 65535));
				}
			}
			else
			{
				Instruction(Mn, Ops);
			}
		}

		//.db 的一个数据: 数值, 或者 &L/&H/&E 加标号(标号字地址的第0/1/2字节)
		static int DataByte(string Op)
		{
			// "&L", "&H" or "&E" followed by a label selects byte 0, 1 or 2 of the label's word
			// address. Example: a label at word 0x1234 gives 0x34 for &L and 0x12 for &H. Values
			// from -128 to 255 are accepted, and EmitByte's cast stores -1 as 0xFF.
			if (Op.StartsWith("&") && Op.Length > 2)
			{
				int Shift = 0;
				switch (Op[1])
				{
					case 'L': Shift = 0; break;
					case 'H': Shift = 8; break;
					case 'E': Shift = 16; break;
					default: Error("数据格式错误: " + Op); return 0;
				}
				return (int)((LabelValue(Op.Remove(0, 2)) >> Shift) & 0xFF);
			}
			return (int)Value(Op, -128, 255);
		}

		//汇编一条指令
		static void Instruction(string Mn, string[] Ops)
		{
			int i, d, r, k;

			// The name tables are tried in order and the first match wins. Mnemonics not in any
			// table fall through to the switch below.
			i = Find(NoneName, Mn);
			if (i != -1)
			{
				// Only the count is checked here; the word is emitted even when operands were
				// given.
				Check(Ops, 0);
				EmitWord(NoneCode[i]);
				return;
			}
			i = Find(RRName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 2);
				d = Reg(Ops[0], 0, 31);
				r = Reg(Ops[1], 0, 31);
				EmitWord(RRCode[i] | d << 4 | (r & 0x10) << 5 | (r & 0x0F));
				return;
			}
			i = Find(SameName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 1);
				d = Reg(Ops[0], 0, 31);
				EmitWord(SameCode[i] | d << 4 | (d & 0x10) << 5 | (d & 0x0F));
				return;
			}
			i = Find(RName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 1);
				EmitWord(RCode[i] | Reg(Ops[0], 0, 31) << 4);
				return;
			}
			i = Find(RKName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 2);
				// Only r16-r31 are accepted, so d&0x0F fits bits 4-7. K is split into its high
				// nibble at bits 8-11 and its low nibble at bits 0-3. Example: ldi r16,0x5A gives
				// 0xE000|0x500|0x00|0xA = 0xE50A.
				d = Reg(Ops[0], 16, 31);
				k = (int)Value(Ops[1], -128, 255);
				if (Mn == "cbr")
				{
					// For cbr, the complement is cut down to 8 bits by the masks in the next line.
					// Example: cbr r16,0x0F encodes K as 0xF0.
					k = ~k;
				}
				EmitWord(RKCode[i] | (k & 0xF0) << 4 | (d & 0x0F) << 4 | (k & 0x0F));
				return;
			}
			i = Find(BranchName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 1);
				// The signed word offset is limited to 7 bits and placed in bits 3-9.
				EmitWord(BranchCode[i] | (Relative(Ops[0], 7) & 0x7F) << 3);
				return;
			}
			i = Find(RBName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 2);
				EmitWord(RBCode[i] | Reg(Ops[0], 0, 31) << 4 | (int)Value(Ops[1], 0, 7));
				return;
			}
			i = Find(ABName, Mn);
			if (i != -1)
			{
				Ops = Check(Ops, 2);
				EmitWord(ABCode[i] | (int)Value(Ops[0], 0, 31) << 3 | (int)Value(Ops[1], 0, 7));
				return;
			}
			switch (Mn)
			{
				case "brbs":
				case "brbc":
					Ops = Check(Ops, 2);
					k = (int)Value(Ops[0], 0, 7);
					EmitWord((Mn == "brbs" ? 0xF000 : 0xF400) | (Relative(Ops[1], 7) & 0x7F) << 3 | k);
					break;
				case "rjmp":
				case "rcall":
					Ops = Check(Ops, 1);
					EmitWord((Mn == "rjmp" ? 0xC000 : 0xD000) | (Relative(Ops[0], 12) & 0x0FFF));
					break;
				case "jmp":
				case "call":
					Ops = Check(Ops, 1);
					k = (int)Value(Ops[0], 0, 0x3FFFFF);
					// The 22-bit word address is split. Bits 17-21 go to bits 4-8 of the first
					// word, bit 16 goes to bit 0, and the low 16 bits form the second word.
					// Example: jmp 0x12345 emits 0x940D then 0x2345.
					EmitWord((Mn == "jmp" ? 0x940C : 0x940E) | (k >> 17) << 4 | (k >> 16) & 1);
					EmitWord(k & 0xFFFF);
					break;
				case "bset":
				case "bclr":
					Ops = Check(Ops, 1);
					EmitWord((Mn == "bset" ? 0x9408 : 0x9488) | (int)Value(Ops[0], 0, 7) << 4);
					break;
				case "ser":
					Ops = Check(Ops, 1);
					// ser is ldi Rd,0xFF, so only r16-r31 are allowed.
					EmitWord(0xEF0F | (Reg(Ops[0], 16, 31) & 0x0F) << 4);
					break;
				case "in":
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 0, 31);
					k = (int)Value(Ops[1], 0, 63);
					// I/O address bits 4-5 move to bits 9-10 and bits 0-3 stay in place.
					EmitWord(0xB000 | (k & 0x30) << 5 | d << 4 | (k & 0x0F));
					break;
				case "out":
					Ops = Check(Ops, 2);
					k = (int)Value(Ops[0], 0, 63);
					r = Reg(Ops[1], 0, 31);
					EmitWord(0xB800 | (k & 0x30) << 5 | r << 4 | (k & 0x0F));
					break;
				case "adiw":
				case "sbiw":
					Ops = Check(Ops, 2);
					// Only the pairs starting at r24, r26, r28 and r30 are valid. (d-24)/2 gives
					// 0-3 for bits 4-5, and K bits 4-5 go to bits 6-7. Example: adiw r26,1 gives
					// 0x9611.
					d = Reg(Ops[0], 24, 30);
					if (d % 2 != 0)
					{
						Error("寄存器应为 r24,r26,r28,r30: " + Ops[0]);
					}
					k = (int)Value(Ops[1], 0, 63);
					EmitWord((Mn == "adiw" ? 0x9600 : 0x9700) | (k & 0x30) << 2 | (d - 24) / 2 << 4 | (k & 0x0F));
					break;
				case "movw":
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 0, 31);
					r = Reg(Ops[1], 0, 31);
					if (d % 2 != 0 || r % 2 != 0)
					{
						Error("movw 的寄存器应为偶数号: " + Ops[0] + "," + Ops[1]);
					}
					// Register pairs are encoded by pair number. Example: movw r2,r4 gives
					// 0x0100|0x10|0x2 = 0x0112.
					EmitWord(0x0100 | d / 2 << 4 | r / 2);
					break;
				case "muls":
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 16, 31);
					r = Reg(Ops[1], 16, 31);
					EmitWord(0x0200 | (d & 0x0F) << 4 | (r & 0x0F));
					break;
				case "mulsu":
				case "fmul":
				case "fmuls":
				case "fmulsu":
					Ops = Check(Ops, 2);
					// These multiplies accept only r16-r23, so each register is encoded in three
					// bits.
					d = Reg(Ops[0], 16, 23);
					r = Reg(Ops[1], 16, 23);
					k = Mn == "mulsu" ? 0x0300 : Mn == "fmul" ? 0x0308 : Mn == "fmuls" ? 0x0380 : 0x0388;
					EmitWord(k | (d & 0x07) << 4 | (r & 0x07));
					break;
				case "lds":
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 0, 31);
					EmitWord(0x9000 | d << 4);
					// The second word holds the 16-bit data address.
					EmitWord((int)Value(Ops[1], 0, 0xFFFF));
					break;
				case "sts":
					Ops = Check(Ops, 2);
					k = (int)Value(Ops[0], 0, 0xFFFF);
					EmitWord(0x9200 | Reg(Ops[1], 0, 31) << 4);
					EmitWord(k);
					break;
				case "ld":
				case "ldd":
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 0, 31);
					EmitWord(Pointer(Ops[1]) | d << 4);
					break;
				case "st":
				case "std":
					Ops = Check(Ops, 2);
					k = Pointer(Ops[0]);
					// The st forms are the matching ld encodings plus 0x0200 (the store direction
					// bit), with the source register in bits 4-8.
					EmitWord(k | 0x0200 | Reg(Ops[1], 0, 31) << 4);
					break;
				case "lpm":
				case "elpm":
					// Without operands the R0 form is emitted. Otherwise k becomes 0 or 2 for lpm
					// or elpm, plus 1 for Z+. Example: elpm r5,Z+ gives 0x9004|3|0x50 = 0x9057.
					k = Mn == "lpm" ? 0 : 2;
					if (Ops.Length == 0)
					{
						EmitWord(Mn == "lpm" ? 0x95C8 : 0x95D8);
						break;
					}
					Ops = Check(Ops, 2);
					d = Reg(Ops[0], 0, 31);
					string z = Ops[1].Replace(" ", "").ToLower();
					if (z == "z+")
					{
						k++;
					}
					else if (z != "z")
					{
						Error("应为 Z 或 Z+: " + Ops[1]);
					}
					EmitWord(0x9004 | k | d << 4);
					break;
				default:
					Error("未知的汇编指令: " + Mn);
					break;
			}
		}

		//X/Y/Z 指针操作数, 返回 ld 指令的编码(不含寄存器); st 指令为此值加 0x0200
		static int Pointer(string Op)
		{
			// Spaces and tabs are removed first, so "y + 5" matches.
			string t = Op.Replace(" ", "").Replace("\t", "");
			string s = t.ToLower();
			switch (s)
			{
				case "x": return 0x900C;
				case "x+": return 0x900D;
				case "-x": return 0x900E;
				case "y": return 0x8008;
				case "y+": return 0x9009;
				case "-y": return 0x900A;
				case "z": return 0x8000;
				case "z+": return 0x9001;
				case "-z": return 0x9002;
			}
			// For "y+q" or "z+q", q from 0 to 63 is scattered into bit 13, bits 10-11 and bits
			// 0-2. Example: y+10 gives 0x8008|0x400|2 = 0x840A.
			if (s.Length > 2 && (s[0] == 'y' || s[0] == 'z') && s[1] == '+')
			{
				int q = (int)Value(t.Remove(0, 2), 0, 63);
				return (s[0] == 'y' ? 0x8008 : 0x8000) | (q & 0x20) << 8 | (q & 0x18) << 7 | (q & 0x07);
			}
			Error("指针寄存器错误: " + Op);
			return 0;
		}

		//相对跳转的偏移(字): 标号或表达式为目标字地址, ".+n"/".-n" 为相对下一条指令的字节偏移
		static int Relative(string Op, int Bits)
		{
			// A "." operand is a byte offset from the next instruction and must be even. Any other
			// operand is a target word address, taken relative to the word after this one.
			// Example: rjmp at byte 0x10 (word 8) to word 4 gives 4-9 = -5, encoded as 0xFFB. In
			// pass 1 an unknown label reads as 0 and any range error stays silent.
			long k;
			if (Op.StartsWith("."))
			{
				k = Eval(Op.Remove(0, 1));
				if (k % 2 != 0)
				{
					Error("跳转偏移应为偶数: " + Op);
				}
				k = k / 2;
			}
			else
			{
				k = Eval(Op) - (PC / 2 + 1);
			}
			// The limit is the signed range of Bits bits: 7 bits allow -64 to 63, and 12 bits
			// allow -2048 to 2047.
			long Max = (1 << (Bits - 1)) - 1;
			if (k > Max || k < -Max - 1)
			{
				Error("跳转目标超出范围: " + Op + " (偏移 " + k + " 字, 应为 " + (-Max - 1) + "~" + Max + ")");
				return 0;
			}
			return (int)k;
		}

		//寄存器 r0-r31, 限定在 Min-Max 之间
		static int Reg(string Op, int Min, int Max)
		{
			string s = Op.ToLower();
			int n = -1;
			// The accepted form is r or R followed by one or two digits. Anything else leaves n at
			// -1 and reports an error.
			if (s.Length >= 2 && s.Length <= 3 && s[0] == 'r' && Char.IsDigit(s[1]) && (s.Length == 2 || Char.IsDigit(s[2])))
			{
				n = Int32.Parse(s.Remove(0, 1));
			}
			if (n < 0 || n > 31)
			{
				Error("寄存器错误: " + Op);
				// Min is returned on failure so the encoding still uses a value inside the field.
				return Min;
			}
			if (n < Min || n > Max)
			{
				Error("寄存器超出范围: " + Op + " (应为 r" + Min + "~r" + Max + ")");
				return Min;
			}
			return n;
		}

		//表达式的值, 限定在 Min-Max 之间
		static long Value(string Op, long Min, long Max)
		{
			long v = Eval(Op);
			if (v < Min || v > Max)
			{
				Error("数值超出范围: " + Op + " = " + v + " (应为 " + Min + "~" + Max + ")");
				return 0;
			}
			return v;
		}

		//检查操作数个数, 返回有 Number 个元素的操作数表
		static string[] Check(string[] Ops, int Number)
		{
			if (Ops.Length == Number)
			{
				return Ops;
			}
			Error("操作数个数错误, 应为 " + Number + " 个");
			// Missing operands are padded with "0" and extras are dropped. Callers can then index
			// exactly Number operands and still emit the same number of words.
			string[] r = new string[Number];
			for (int i = 0; i < Number; i++)
			{
				r[i] = i < Ops.Length ? Ops[i] : "0";
			}
			return r;
		}

		static int Find(string[] Names, string Mn)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				if (Names[i] == Mn)
				{
					return i;
				}
			}
			return -1;
		}

		//添加标号, 值为当前的字地址
		static void AddLabel(string Name)
		{
			// The duplicate is reported through Report rather than Error, because Error stays
			// silent in pass 1, which is when labels are added.
			if (ASMLabel.GetValue(Name) != -1)
			{
				Report("标号重复定义: " + Name);
				return;
			}
			if (LabelNumber == ASMLabel.NodeSet.Length)
			{
				Array.Resize(ref ASMLabel.NodeSet, LabelNumber * 2);
			}
			// The value is stored as text holding the current word address.
			ASMLabel.AddNode(Name, (PC / 2).ToString());
			LabelNumber++;
		}

		static long LabelValue(string Name)
		{
			int v = ASMLabel.GetValue(Name);
			if (v == -1)
			{
				Error("未定义的标号: " + Name);
				return 0;
			}
			return v;
		}

		//写入一个字(小端)
		static void EmitWord(int w)
		{
			// The word is written low byte first. Example: 0x940C is stored as 0C 94.
			EmitByte(w & 0xFF);
			EmitByte((w >> 8) & 0xFF);
		}

		static void EmitByte(int b)
		{
			// In pass 2 the byte is stored only if it is inside MaxSize and not already written.
			// Address keeps the end of the highest written byte. PC advances in every case.
			if (Pass == 2)
			{
				if (PC >= MaxSize)
				{
					Error("程序超出存储空间: " + MaxSize + " 字节");
				}
				else if (Used[PC])
				{
					Error("程序地址重叠: 字地址 " + PC / 2);
				}
				else
				{
					Image[PC] = (byte)b;
					Used[PC] = true;
					if (PC + 1 > Address)
					{
						Address = PC + 1;
					}
				}
			}
			PC++;
		}

		//第一遍扫描时标号还不全, 只在第二遍报告错误
		static void Error(string Mes)
		{
			if (Pass == 2)
			{
				Report(Mes);
			}
		}

		static void Report(string Mes)
		{
			// Only the first error of a line is shown and counted. DealLine resets LineError for
			// each line.
			if (LineError)
			{
				return;
			}
			LineError = true;
			ErrorNumber++;
			ET.ShowError(Mes + " (汇编第" + (LineIndex + 1) + "行: " + Line.Trim() + ")");
		}

		//---------------------------------------------------------------
		//表达式: + - * / ( ), 数值(十进制, 0x十六进制, 0b二进制), 标号(字地址), low() high()
		static long Eval(string s)
		{
			// Parsing is recursive descent, Sum → Product → Unary → Atom, which gives * and /
			// precedence over + and -. Any characters left after the expression are an error.
			Exp = s;
			Pos = 0;
			long v = Sum();
			Skip();
			if (Pos < Exp.Length)
			{
				Error("表达式错误: " + s);
				return 0;
			}
			return v;
		}

		static long Sum()
		{
			long v = Product();
			for (Skip(); Pos < Exp.Length && (Exp[Pos] == '+' || Exp[Pos] == '-'); Skip())
			{
				char c = Exp[Pos];
				Pos++;
				long r = Product();
				v = c == '+' ? v + r : v - r;
			}
			return v;
		}

		static long Product()
		{
			long v = Unary();
			for (Skip(); Pos < Exp.Length && (Exp[Pos] == '*' || Exp[Pos] == '/'); Skip())
			{
				char c = Exp[Pos];
				Pos++;
				long r = Unary();
				if (c == '*')
				{
					v = v * r;
				}
				else if (r == 0)
				{
					// On division by zero the left value is kept. Otherwise long division
					// truncates toward zero, so -7/2 gives -3.
					Error("表达式中除数为0: " + Exp);
				}
				else
				{
					v = v / r;
				}
			}
			return v;
		}

		static long Unary()
		{
			Skip();
			if (Pos < Exp.Length && Exp[Pos] == '-')
			{
				Pos++;
				// Unary signs nest, so "--3" gives 3.
				return -Unary();
			}
			if (Pos < Exp.Length && Exp[Pos] == '+')
			{
				Pos++;
				return Unary();
			}
			return Atom();
		}

		static long Atom()
		{
			Skip();
			if (Pos >= Exp.Length)
			{
				Error("表达式错误: " + Exp);
				return 0;
			}
			char c = Exp[Pos];
			if (c == '(')
			{
				Pos++;
				long v = Sum();
				Close();
				return v;
			}
			int Start = Pos;
			if (Char.IsDigit(c))
			{
				// Letters are taken along with the digits, so 0x1F and 0b101 reach Number whole.
				while (Pos < Exp.Length && Char.IsLetterOrDigit(Exp[Pos]))
				{
					Pos++;
				}
				return Number(Exp.Substring(Start, Pos - Start));
			}
			if (isNameChar(c) && c != '.')
			{
				while (Pos < Exp.Length && isNameChar(Exp[Pos]))
				{
					Pos++;
				}
				string Name = Exp.Substring(Start, Pos - Start);
				Skip();
				if (Pos < Exp.Length && Exp[Pos] == '(')
				{
					string f = Name.ToLower();
					Pos++;
					long v = Sum();
					Close();
					// low() and high() take bytes 0 and 1 of the value. Example: high(0x1234)
					// gives 0x12.
					if (f == "low")
					{
						return v & 0xFF;
					}
					if (f == "high")
					{
						return (v >> 8) & 0xFF;
					}
					Error("未知的函数: " + Name);
					return 0;
				}
				return LabelValue(Name);
			}
			Error("表达式错误: " + Exp);
			// Pos jumps to the end so parsing stops at the unreadable character.
			Pos = Exp.Length;
			return 0;
		}

		static void Close()
		{
			Skip();
			if (Pos < Exp.Length && Exp[Pos] == ')')
			{
				Pos++;
			}
			else
			{
				Error("表达式缺少右括号: " + Exp);
			}
		}

		static void Skip()
		{
			while (Pos < Exp.Length && (Exp[Pos] == ' ' || Exp[Pos] == '\t'))
			{
				Pos++;
			}
		}

		//数值: 十进制, 0x十六进制, 0b二进制
		static long Number(string s)
		{
			string t = s.ToLower();
			string Digits = "0123456789";
			int Base = 10;
			if (t.Length > 2 && t.StartsWith("0x"))
			{
				Digits = "0123456789abcdef";
				Base = 16;
				t = t.Remove(0, 2);
			}
			else if (t.Length > 2 && t.StartsWith("0b"))
			{
				Digits = "01";
				Base = 2;
				t = t.Remove(0, 2);
			}
			// The digit count is limited to 32 binary, 8 hex or 10 decimal digits. Example: "0x"
			// alone is read as decimal and fails on 'x'.
			bool ok = t.Length <= (Base == 2 ? 32 : Base == 16 ? 8 : 10);
			long v = 0;
			for (int i = 0; i < t.Length; i++)
			{
				if (Digits.IndexOf(t[i]) == -1)
				{
					ok = false;
				}
				v = v * Base + Digits.IndexOf(t[i]);
			}
			if (!ok)
			{
				Error("数值格式错误: " + s);
				return 0;
			}
			return v;
		}

		static bool isNameChar(char c)
		{
			// Name characters are letters, digits, '_', '.' and anything above 127.
			return Char.IsLetterOrDigit(c) || c == '_' || c == '.' || c > 127;
		}

		static bool isName(string s)
		{
			// A name must be non-empty and must not start with a digit or '.'.
			if (s == "" || Char.IsDigit(s[0]) || s[0] == '.')
			{
				return false;
			}
			for (int i = 0; i < s.Length; i++)
			{
				if (!isNameChar(s[i]))
				{
					return false;
				}
			}
			return true;
		}

		//---------------------------------------------------------------
		//生成 Intel HEX: 每行16字节, 超过64K时加扩展段地址记录
		static string GetHex()
		{
			// Bytes up to Address are scanned and unused bytes skipped. Each data record is a run
			// of up to 16 consecutive used bytes that does not cross a 64K boundary. When the 64K
			// block changes, a type 02 record is emitted first. Example: at byte 0x10000 it writes
			// :020000021000EC.
			StringBuilder Out = new StringBuilder("");
			int Segment = 0;
			int i = 0;
			while (i < Address)
			{
				if (!Used[i])
				{
					i++;
					continue;
				}
				if ((i >> 16) != Segment)
				{
					Segment = i >> 16;
					byte[] s = { (byte)(Segment << 4), 0 };
					Record(Out, 0, 2, s, 0, 2);
				}
				int n = 1;
				while (n < 16 && i + n < Address && Used[i + n] && ((i + n) & 0xFFFF) != 0)
				{
					n++;
				}
				Record(Out, i & 0xFFFF, 0, Image, i, n);
				i += n;
			}
			// An end-of-file record ends the text.
			Out.Append(":00000001FF\n");
			return Out.ToString();
		}

		static void Record(StringBuilder Out, int Addr, int Type, byte[] Data, int Start, int Length)
		{
			// The checksum is the two's complement of the low byte of the sum of the length,
			// address bytes, type and data. Example: bytes 0C 94 at address 0 sum to 0xA2, giving
			// checksum 0x5E.
			int Sum = Length + (Addr >> 8) + (Addr & 0xFF) + Type;
			Out.Append(":" + Length.ToString("X2") + Addr.ToString("X4") + Type.ToString("X2"));
			for (int i = 0; i < Length; i++)
			{
				Out.Append(Data[Start + i].ToString("X2"));
				Sum += Data[Start + i];
			}
			Out.Append(((-Sum) & 0xFF).ToString("X2") + "\n");
		}
	}
}
