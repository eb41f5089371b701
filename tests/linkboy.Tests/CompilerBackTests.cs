/*
 * Drives the compiler back end all the way through. Source is written with the front-end helpers
 * and compiled to Intel HEX for each chip, or to VM bytecode. The HEX is disassembled with
 * avr-objdump, and the bytecode runs on the AVM while Get reads variables straight out of VM.BASE.
 * RunVm, Get and RunBoth share the static compiler, VarList and VM state, so Get only reflects the
 * most recent compile and run. Error cases go through CompilerFrontTests.Check and compare the
 * line-numbered messages in ET.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using n_ET;
using n_Interface;
using n_VarList;
using n_VM;
using Xunit;

namespace linkboy.Tests
{
	//编译器后端: n_Compiler.Compiler.Compile 生成 AVR 的 Intel HEX (avr-objdump 核对) 和 VM 的字节码 (在 AVM 上运行)
	public class CompilerBackTests
	{
		/// <summary>
		/// Returns one HEX string per chip section, with the first entry null when the target is
		/// VM. The whole result is null when compilation fails, as the storage and bind cases below
		/// show.
		/// </summary>
		static string[] Compile(string Source)
		{
			return n_Compiler.Compiler.Compile(CompilerFrontTests.Write(Source), false);
		}

		//avr-objdump 反汇编 HEX
		static string Dump(string Hex)
		{
			string f = Path.Combine(CompilerFrontTests.Dir, "t.hex");
			File.WriteAllText(f, Hex);
			// -m avr5 selects the ATmega instruction set, and -D disassembles every section, so
			// the text covers the whole HEX image.
			ProcessStartInfo p = new ProcessStartInfo("avr-objdump", "-m avr5 -D " + f);
			p.RedirectStandardOutput = true;
			p.UseShellExecute = false;
			using (Process x = Process.Start(p)) {
				string s = x.StandardOutput.ReadToEnd();
				x.WaitForExit();
				Assert.Equal(0, x.ExitCode);
				return s;
			}
		}

		//HEX 的每条记录的校验和正确; 启动跳转之后的代码中没有非法指令
		internal static void CheckHex(string Hex)
		{
			// Each record is ':' followed by hex byte pairs, and the sum of all pairs, checksum
			// included, must be a multiple of 256. For the end record :00000001FF the sum is 0 + 0
			// + 0 + 1 + 0xFF = 256.
			foreach (string r in Hex.Trim().Split('\n')) {
				int Sum = 0;
				for (int i = 1; i < r.Trim().Length; i += 2)
					Sum += Convert.ToInt32(r.Substring(i, 2), 16);
				Assert.True(r.StartsWith(":") && Sum % 256 == 0, r);
			}
			string d = Dump(Hex);
			// Address 0 must hold a jmp (bytes 0c 94), and its target is taken from the
			// "jmp\t0x..." text. The target is rewritten as lowercase hex without leading zeros to
			// match objdump's address column. Everything from that address on must disassemble
			// without "????", and the vector table before it is not checked.
			int s = d.IndexOf("   0:\t0c 94 ");
			Assert.True(s != -1, d);
			string Start = d.Substring(d.IndexOf("jmp\t0x", s) + 4).Split('\t', ' ')[0];
			int Code = d.IndexOf(" " + Convert.ToInt32(Start, 16).ToString("x") + ":\t");
			Assert.True(Code != -1, Start);
			Assert.DoesNotContain("????", d.Substring(Code));
		}

		[Fact]
		public void AvrProgramBecomesHexForEachChip()
		{
			// Two #setcpu sections separated by #resetcompiler give two HEX images. The assertion
			// below expects the vector 0x0020 interrupt's jmp at byte address 0x40, twice the
			// vector number.
			string[] hex = Compile(CompilerFrontTests.Program + "interrupt[0x0020] void T0() { D1 += 1; }\n" +
				"#resetcompiler\n#setcpu MEGA328\nuint8 b;\nvoid main1() { b = 2; }\n#._start_ = main1;\n");
			Assert.False(ET.isErrors(), ET.Show() + i_Compiler.Compiler.Message);
			Assert.Equal(2, hex.Length);
			CheckHex(hex[0]);
			CheckHex(hex[1]);
			Assert.Contains("\n  40:\t0c 94 ", Dump(hex[0]));
			Assert.NotEqual(hex[0], hex[1]);

			// A 3000-byte array is larger than the ATmega328's RAM, so Compile returns null and
			// the message names the #.base space.
			Assert.Null(Compile("#setcpu MEGA328\n[uint8*3000] big;\nvoid main0() { big[1] = 2; }\n#._start_ = main0;\n"));
			Assert.Contains("存储空间不足: #.base 需要 3000 字节", i_Compiler.Compiler.Message);
			//接口函数只在 VM 上有宿主服务
			Assert.Null(Compile("#setcpu MEGA328\ninterface[\"add\"] int32 hostadd(int32 a);\nint32 h;\nvoid main0() { h = hostadd(1); }\n#._start_ = main0;\n"));
			Assert.Contains("未知的汇编指令: bind", i_Compiler.Compiler.Message);
		}

		//在 VM 上运行, 等到主函数返回(或 Stop 为 true 时等到 ticks>=20 再关闭, 关闭后程序不再运行)
		static void RunVm(string Source, bool Stop = false)
		{
			// For VM the first entry is null and the bytecode sits in n_Decode.Decode. AVM.Run
			// starts it while this thread polls every 10 ms for up to about 5 s.
			string[] r = Compile(Source);
			Assert.False(ET.isErrors(), ET.Show() + i_Compiler.Compiler.Message);
			Assert.Null(r[0]);
			AVM.Init();
			VM.Init();
			AVM.Run(n_Decode.Decode.ByteCodeList, n_Decode.Decode.BCLength);
			for (int i = 0; i < 500 && AVM.isRunning && !(Stop && Get("ticks") >= 20); i++)
				Thread.Sleep(10);
			// With Stop set, the program ends in an endless loop, so it must still be running
			// here. After Close, two ticks readings taken 20 ms apart must be equal, which shows
			// the timer interrupt no longer fires.
			if (Stop) {
				Assert.True(AVM.isRunning);
				AVM.Close();
				long t = Get("ticks");
				Thread.Sleep(20);
				Assert.Equal(t, Get("ticks"));
			}
			Assert.False(AVM.isRunning);
		}

		//变量的值 (按类型的字节数, 有符号类型扩展符号)
		static long Get(string Name)
		{
			// Reads the bytes little-endian by walking from the highest address down, then
			// sign-extends signed types. For an int8 holding 0x80, x = 128 ≥ 1 << 7, so the result
			// is 128 − 256 = −128.
			n_VarNode.VarNode v = VarList.Get(VarList.GetStaticIndex("#." + Name));
			int a = int.Parse(v.Address);
			int n = n_VarType.VarType.GetSize(v.Type);
			long x = 0;
			for (int k = n - 1; k >= 0; k--)
				x = x * 256 + VM.BASE[a + k];
			return n_Operation.Operation.isSigned(v.Type) && x >= 1L << (8 * n - 1) ? x - (1L << (8 * n)) : x;
		}

		//界面生成的程序用到的写法: unit 名称 { } (电路部分), 仿真的调度循环中的 #asm "syscmd" (让出本毫秒剩余的时间)
		[Fact]
		public void VmRunsLoopsCallsAndTimerInterrupt()
		{
			// The host binding handles only the name "add". It stores the sum of the two int32
			// arguments at FP and FP + 4 into A and returns true only when that sum is nonzero.
			// With sum = 1993, host becomes 40 + 1993 = 2033.
			AVM.Bind = n => n == "add" && (AVM.A = BitConverter.ToInt32(VM.BASE, AVM.FP) + BitConverter.ToInt32(VM.BASE, AVM.FP + 4)) != 0;
			RunVm("#setcpu VM\nuint16 count;\nint32 sum;\nuint8 res;\nuint16 ticks;\nint32 host;\nunit U { public uint32 n; }\n" +
				"int16 twice(int16 x, int8 y) { return x * 2 + y; }\ninterface[\"add\"] int32 hostadd(int32 a, int32 b);\n" +
				"interrupt[1] void tick() { ticks += 1; }\n" +
				"void main0()\n{\n\tloop( 10 ) { count += 1; }\n\tif( count == 10 ) { res = 1; } else { res = 2; }\n" +
				"\tsum = twice(1000, -7);\n\thost = hostadd(40, sum);\n\tloop { U.n += 1; #asm \"syscmd\" }\n}\n#._start_ = main0;\n", true);
			Assert.Equal(10, Get("count"));
			Assert.Equal(1, Get("res"));
			Assert.Equal(1993, Get("sum"));
			Assert.Equal(2033, Get("host"));
			// U.n may lead ticks by at most two, because every pass of its loop yields the rest of
			// the millisecond to the timer. More than 10 shows that the loop ran across several
			// ticks.
			Assert.True(Get("ticks") >= 3);
			Assert.True(Get("U.n") > 10 && Get("U.n") <= Get("ticks") + 2, Get("U.n") + " " + Get("ticks"));
		}

		/// <summary>
		/// Each statement pushes a type to its limit or its sign. For example, u8 gives 250 + 10 =
		/// 260 mod 256 = 4 and i8 gives 127 + 1 = −128. u32 gives 0xFFFFFFFF * 2 = 0xFFFFFFFE, and
		/// fix gives 1.5 * −2.25 = −3.375, stored scaled by 1024 as −3456.
		/// </summary>
		const string Expressions = "uint8 u8;\nint8 i8;\nuint16 u16;\nint16 i16;\nuint24 u24;\nuint32 u32;\nint32 i32;\n" +
			"fix fm;\nfix fd;\nbool lt;\nbool ltu;\nint16 shr;\nuint16 shl;\nint32 chain;\nint32 asum;\nuint8 ledn;\nbool logic;\nuint8 bits;\n" +
			"uint8 rem;\nbool bit5;\nint32 conv;\nint24 i24;\nint32 w24;\nuint32 ud;\n[uint8*5] arr;\n[#.code int16*?] tab = [100, -200, 300];\n" +
			"public led = { public uint8 n; public void On(uint8 k) { n = n + k; } }\n" +
			"int32 f3(int32 x) { return x + 1; }\nint32 f2(int32 x) { return f3(x) * 2; }\nint32 f1(int32 x) { return f2(x) - 3; }\n" +
			"void main0()\n{\n" +
			"\tu8 = 250; u8 = u8 + 10;\n\ti8 = 127; i8 += 1;\n\tu16 = 65535; u16 += 2;\n\ti16 = -32768; i16 -= 1;\n" +
			"\tu24 = 0xFFFFFF; u24 += 1;\n\tu32 = 0xFFFFFFFF; u32 = u32 * 2;\n\tud = u32 / 3;\n\ti24 = -8388608; w24 = i24;\n\ti32 = -7; i32 = i32 / 2;\n\trem = u8 + 13; rem %= 5;\n" +
			"\tfm = 1.5; fm = fm * -2.25;\n\tfd = 10.0; fd = fd / 4.0;\n\tconv = (int32)(fd * 3);\n" +
			"\tlt = i8 < 0;\n\tltu = u32 < 5;\n\tshr = -256; shr = shr >> 4;\n\tshl = 3; shl = shl << 10;\n" +
			"\tchain = f1(5);\n\tuint8 i;\n\tfor( i = 0; i < 5; i += 1 ) { arr[i] = i * 3; }\n" +
			"\tfor( i = 0; i < 5; i++ ) { asum = asum + arr[i]; }\n\tfor( i = 0; i < 3; i++ ) { asum += tab[i]; }\n\tasum += [1000, 2000][i - 2];\n" +
			"\tled.On(7); led.On(5); ledn = led.n;\n\tlogic = !(u8 == 4) || (i16 > 0 && true);\n" +
			"\tbits.5(bit) = 1; bits.0(bit) = 1; bits.5(bit) = bits.0(bit);\n\tbit5 = bits.5(bit) == 1;\n}\n#._start_ = main0;\n";

		[Fact]
		public void ExpressionsInEveryTypeRunOnVmAndCompileForAvr()
		{
			// Names and values pair up by position. ud = 0xFFFFFFFE / 3 = 1431655764, shr = −256
			// >> 4 = −16 (arithmetic shift), shl = 3 << 10 = 3072 and chain = (5 + 1) * 2 − 3 = 9.
			// asum = 30 + (100 − 200 + 300) + 2000 = 2230, because i is 3 after the loop and so
			// selects index 1.
			RunBoth(Expressions, "u8 i8 u16 i16 u24 u32 i32 rem fm fd conv lt ltu shr shl chain asum ledn logic bits bit5 ud w24",
				4, -128, 1, 32767, 0, 0xFFFFFFFE, -3, 2, -3456, 2560, 7, 1, 0, -16, 3072, 9, 2230, 12, 1, 33, 1, 1431655764, -8388608);
		}

		//VM 上运行, 读回变量的值; 同一个程序为 AVR 编译; 出错的程序报告在出错的行
		static void RunBoth(string Source, string Names, params long[] Value)
		{
			// Runs the source on the VM and compares each named variable. It then recompiles the
			// same source for MEGA328 and only checks that the first HEX image is well formed.
			RunVm("#setcpu VM\n" + Source);
			string[] Name = Names.Split(' ');
			for (int i = 0; i < Name.Length; i++)
				Assert.True(Value[i] == Get(Name[i]), Name[i] + " = " + Get(Name[i]));
			CheckHex(Compile("#setcpu MEGA328\n" + Source)[0]);
		}

		static string CheckErrors(string Body)
		{
			return CompilerFrontTests.Check("#setcpu VM\nint32 a;\nuint8 x;\nint16 y;\nstruct S { uint8 a; }\nstruct S s1;\n->uint8 r;\n" +
				"f0 = { public uint8 g() { return 1; } public void h(uint8 k) { } }\nvoid main0()\n{\n" + Body + "}\n#._start_ = main0;\n");
		}

		[Fact]
		public void RepeatAndUserFlowRunOnVmAndAvr()
		{
			// a = 0 + 1 + 2 + 3 + 4 = 10, and n stops at 5 through break. m takes the values 0, 2
			// and 4 and ends at 6 after the third step. The user flow runs enter before the body
			// (so b = 1) and leave after it, giving lock0.c = 1 + 10 = 11.
			RunBoth("int32 a;\nuint8 n;\nuint8 m;\nuint8 b;\nlock0 = { public uint8 c; public void enter() { c += 1; } public void leave() { c += 10; } }\n" +
				"void main0()\n{\n\tuint8 i;\n\t反复执行 初始化 i = 0 直到 i == 5 每次 i += 1 { a += i; }\n" +
				"\t反复执行 7 次 { n += 1; if( n == 5 ) { break; } }\n\t反复执行 初始化 m = 0 每次 m += 2 3 次 { continue; }\n" +
				"\tlock0 { b = lock0.c; }\n}\n#._start_ = main0;\n", "a n m b lock0.c", 10, 5, 6, 1, 11);

			string e = CheckErrors("\t反复执行 直到 a == 1 3 次 { }\n\tnolock { }\n");
			Assert.Contains("第11行有错: <获取流程辅助语句> 当前控制语句中已经定义了条件语句", e);
			Assert.Contains("第12行有错: 未找到自定义流程的 enter 函数", e);
		}

		[Fact]
		public void StructsAndReferencesRunOnVmAndAvr()
		{
			// cnt refers to AppTCB[2].e_res_count, which is set to 7 and then bumped by 5 through
			// that reference, giving 12. sum = 100 − 3 + 5 = 102 and a1 = 9 + 7 = 16. w2 reads
			// 1234 because GUI.cur refers to P1 itself.
			RunBoth("OS0 = {\n\tpublic struct TCB { uint8 id; ->uint8 e_res_count; [uint8*3] buf; int16 w; }\n" +
				"\tpublic [struct TCB*4] AppTCB;\n\tpublic uint8 CurrentTaskIndex;\n}\nstruct Pt { int16 x; int16 y; struct OS0.TCB t; }\n" +
				"GUI = { link struct icon { } public ->struct icon cur; }\nGUI.icon -> Pt;\n" +
				"struct Pt P1;\nuint8 cnt;\nuint8 cnt2;\nint16 sum;\nuint8 a1;\nint16 w2;\n" +
				"->struct Pt getp() { return P1; }\nvoid bump(->uint8 c) { c += 5; }\nvoid main0()\n{\n" +
				"\tOS0.CurrentTaskIndex = 2;\n\tOS0.AppTCB[OS0.CurrentTaskIndex].e_res_count -> cnt;\n\tOS0.AppTCB[2].e_res_count = 7;\n" +
				"\tOS0.AppTCB[1].buf[2] = 9;\n\ta1 = OS0.AppTCB[1].buf[2] + OS0.AppTCB[2].e_res_count;\n" +
				"\tP1.x = 100; P1.y = -3;\n\tGUI.cur -> getp();\n\tsum = GUI.cur.x + GUI.cur.y;\n\tGUI.cur.t.w = 1234;\n\tw2 = P1.t.w;\n" +
				"\tbump(cnt2);\n\tbump(OS0.AppTCB[2].e_res_count);\n\tstruct Pt lp;\n\tlp.x = 5;\n\tsum += lp.x;\n}\n#._start_ = main0;\n",
				"cnt cnt2 sum a1 w2", 12, 5, 102, 16, 1234);

			string e = CheckErrors("\ts1.b = 1;\n\tx -> y;\n\tr -> y;\n\tr -> 5;\n\ts1 = s1;\n");
			Assert.Contains("第11行有错: 结构体没有这个成员: #.S.b", e);
			Assert.Contains("第12行有错: 引用连接运算 -> 的左边应为引用类型的变量: uint8", e);
			Assert.Contains("第13行有错: 引用类型不匹配: ->uint8 不能指向 int16", e);
			Assert.Contains("第14行有错: 引用类型不匹配: ->uint8 不能指向表达式的值", e);
			Assert.Contains("第15行有错: 结构体不能整体赋值", e);
			Assert.Contains("第2行有错: 未定义的结构体类型: #.Q", CompilerFrontTests.Check("#setcpu VM\nstruct Q q1;\n"));
		}

		[Fact]
		public void MethodsAreReadByCallingThem()
		{
			// A method named without parentheses is read as a call. count returns 3 * 2 = 6, plus
			// 1000 gives 1006, and bit 2 of 6 (binary 110) is 1.
			RunBoth("led = { uint8 n; public void On(uint8 k) { n += k; } public uint8 count() { return n * 2; } public bool lit() { return n != 0; } }\n" +
				"uint8 c1;\nint32 c2;\nbool b1;\nuint8 c3;\nvoid main0()\n{\n\tled.On(3);\n\tc1 = led.count;\n\tc2 = led.count + 1000;\n" +
				"\tif( led.lit ) { b1 = true; }\n\tc3 = led.count.2(bit);\n}\n#._start_ = main0;\n", "c1 c2 b1 c3", 6, 1006, 1, 1);

			string e = CheckErrors("\tf0.g = 2;\n\tf0.h;\n");
			Assert.Contains("第11行有错: 赋值运算的左边应为RAM中的变量", e);
			Assert.Contains("第12行有错: 函数调用缺少括号: #.f0.h", e);
		}

		[Fact]
		public void TypeErrorsPointAtTheirLine()
		{
			// A string literal has type [4 #.code uint8: its three characters plus the terminating
			// 0.
			string e = CompilerFrontTests.Check("#setcpu VM\nint32 x;\nbool b;\nvoid main0()\n{\n\tx = \"abc\";\n\tled.Off();\n\tb = x + 1;\n\tx = b;\n}\n#._start_ = main0;\n");
			Assert.Contains("第6行有错: 类型不匹配: [4 #.code uint8 不能转换为 int32", e);
			Assert.Contains("第7行有错: 未定义的函数: #.led.Off", e);
			Assert.Contains("第8行有错: 类型不匹配: int32 不能转换为 bool", e);
			Assert.Contains("第9行有错: 类型不匹配: bool 不能转换为 int32", e);
		}
	}
}
