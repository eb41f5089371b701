using System.Diagnostics;
using System.IO;
using n_ATMEGA_Assembler;
using n_ET;
using Xunit;

namespace linkboy.Tests
{
	/// <summary>
	/// Each Ins entry is "source|what avr-objdump prints". Addresses in the expected text are byte
	/// addresses, while labels and .org count words: high(t0)+1 is 0x02 because t0 is word 0x100.
	/// </summary>
	public class AtmegaAssemblerTests
	{
		//"源指令|avr-objdump的反汇编" (没有 | 时两者相同)
		static readonly string[] Ins = {
			"nop", "ret", "reti", "sleep", "break", "wdr", "spm", "ijmp", "icall", "eijmp", "eicall",
			"sei", "cli", "sec", "clt", "bset 2|sen", "bclr 7|cli",
			"add r1, r31", "adc r16, r17", "sub r2, r3", "sbc r4, r5", "and r6, r7", "or r8, r9", "eor r10, r11",
			"cp r12, r13", "cpc r14, r15", "cpse r16, r17", "mov r18, r19", "mul r20, r21",
			"lsl r24|add r24, r24", "rol r25|adc r25, r25", "tst r26|and r26, r26", "clr r27|eor r27, r27", "ADD R3, r3|add r3, r3",
			"com r0", "neg r1", "swap r2", "inc r3", "asr r4", "lsr r5", "ror r6", "dec r7", "push r28", "pop r29",
			"subi r16, 0x01", "sbci r17, 0xFF", "andi r18, 0x0F", "ori r19, 0xF0", "cpi r20, 0x7F", "LDI r21, 0x80",
			"ser r22|ldi r22, 0xFF", "sbr r23, 3|ori r23, 0x03", "cbr r24, 3|andi r24, 0xFC", "ldi r25, -1|ldi r25, 0xFF",
			"ldi r16, (3+4)*2-1|ldi r16, 0x0D", "ldi r17, high(0x1234)|ldi r17, 0x12", "ldi r18, high(t0)+1|ldi r18, 0x02",
			"ldi r19, low(t0 + 5)|ldi r19, 0x05", "ldi r20, 100/3|ldi r20, 0x21", "ldi r21, -(2)|ldi r21, 0xFE", "ldi r26, 0b101|ldi r26, 0x05",
			"t1: brcs .+2", "brlo .-2|brcs .-2", "breq .+0", "brne t1|brne .-8", "brmi .+126", "brpl .-128", "brvs .+2", "brvc .+2",
			"brlt .+2", "brge .+2", "brhs .+2", "brhc .+2", "brts .+2", "brtc .+2", "brie .+2", "brid .+2",
			"brcc .+2", "brsh .+2|brcc .+2", "brbs 1, .+4|breq .+4", "brbc 6, .-2|brtc .-2",
			"rjmp .+0", "rcall .-4096", "rjmp t1|rjmp .-46", "jmp 0x100|jmp 0x200", "call far|call 0x10000", "call t1|call 0x27a",
			"bst r24, 3", "bld r0, 7", "sbrc r1, 0", "sbrs r31, 6",
			"sbi 0x05, 5", "cbi 0x1f, 0", "sbic 0x09, 1", "sbis 0x03, 7", "in r24, 0x3f", "out 0x3d, r28",
			"adiw r24, 0x01", "sbiw r30, 0x3f", "movw r24, r30",
			"muls r16, r31", "mulsu r16, r23", "fmul r17, r18", "fmuls r19, r20", "fmulsu r21, r22",
			"lds r24, 0x0100", "sts 0xFFFF, r25",
			"ld r0, X", "ld r1, X+", "ld r2, -X", "ld r3, Y", "ld r4, Y+", "ld r5, -Y", "ld r6, Z", "ld r7, Z+", "ld r8, -Z",
			"ldd r9, Y+1", "ldd r10, z + 63|ldd r10, Z+63",
			"st X, r0", "st x+, r1", "st -X, r2", "st Y, r3", "st Y+, r4", "st -Y, r5", "st Z, r6", "st Z+, r7", "st -Z, r8",
			"std Y+2, r9", "std Z+32, r10",
			"lpm", "lpm r16, Z", "lpm r17, Z+", "elpm", "elpm r18, Z", "elpm r19, Z+",
		};

		//用 Box 生成的形式加上各种指令汇编, 用 avr-objdump 核对
		[Fact]
		public void AssemblesBoxOutputAndInstructionSet()
		{
			string src = ".org 0\njmp fmain\n.org 2\njmp f_1\n.org 0x0040\n.db 1,2,3\n.db &Lf_1,&Hf_1,&Ef_1,0,255,-1,0x10\n.dw 0x1234, t0 ;表\n" +
				"fmain:\nldi r31,1\nldi r30,0\nldi r26,0\nfinit0:\ncpi r31,8\nbrne finit1\njmp finitok\nfinit1:\nst z+,r26\njmp finit0\n" +
				"finitok:\nout 0x3d,r28\ncall f_1\njmp fmain\n\n.org 0x100\n\tt0:\nf_1:\n";
			// Only the source half of each entry is assembled; the half after | is only compared.
			foreach (string s in Ins)
				src += s.Split('|')[0] + "\n";
			// Word 0x8000 is byte 0x10000, past 64K. This forces an extended segment address
			// record into the hex and makes "call far" encode 0x10000.
			src += ".org 0x8000\nfar: ret\n";

			// ET keeps its error list in static state, so it is cleared before each assembly.
			ET.Clear();
			string hex = ATMEGA_Assembler.Assemble(src);
			Assert.False(ET.isErrors());
			// Address is in bytes after the last instruction: ret at 0x10000 plus 2.
			Assert.Equal(0x10002, ATMEGA_Assembler.Address);
			// Type 02 record with segment 0x1000 (times 16 gives 0x10000); checksum 0x100 -
			// (02+10) = 0xEC.
			Assert.Contains(":020000021000EC\n", hex);
			Assert.EndsWith(":00000001FF\n", hex);

			// avr-objcopy and avr-objdump must be on PATH; Run fails the test on a non-zero exit
			// code.
			string dir = CompilerFrontTests.Dir;
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "t.hex"), hex);
			Run("avr-objcopy", "-I ihex -O binary t.hex t.bin", dir);
			byte[] bin = File.ReadAllBytes(Path.Combine(dir, "t.bin"));
			// jmp fmain encodes word 0x48, which is byte 0x90. ".org 2" puts the second jmp at
			// byte 4, and f_1 at word 0x100 encodes as 00 01.
			Assert.Equal(new byte[] { 0x0C, 0x94, 0x48, 0x00, 0x0C, 0x94, 0x00, 0x01 }, Sub(bin, 0, 8));
			// Each .db row is padded to an even length: 1,2,3 gets a 0 and the 7-byte row gets one
			// more. &L/&H/&E of f_1 (word 0x100) give 00,01,00, and -1 gives 255.
			Assert.Equal(new byte[] { 1, 2, 3, 0, 0x00, 0x01, 0x00, 0, 255, 255, 0x10, 0, 0x34, 0x12, 0x00, 0x01 }, Sub(bin, 0x80, 16));
			Assert.Equal(new byte[] { 0x08, 0x95 }, Sub(bin, 0x10000, 2));

			//反汇编: 地址 -> 指令
			string dump = Run("avr-objdump", "-m avr5 -D t.hex", dir);
			var map = new System.Collections.Generic.Dictionary<int, string>();
			// objdump lines look like "  90:\t<bytes>\t<mnemonic>\t<operands>". Headers and lines
			// without the address field are skipped.
			foreach (string l in dump.Split('\n'))
			{
				string[] c = l.Split('\t');
				int addr;
				if (c.Length >= 3 && c[0].EndsWith(":") && int.TryParse(c[0].Trim().TrimEnd(':'), System.Globalization.NumberStyles.HexNumber, null, out addr))
					map[addr] = Norm(string.Join(" ", c, 2, c.Length - 2));
			}
			Assert.Equal("jmp0x90", map[0]);
			// fmain at 0x90 is followed by three ldi and a cpi, which puts brne at 0x98. brne .+4
			// jumps over the 4-byte jmp to st at 0x9E.
			Assert.Equal("brne.+4", map[0x98]);
			Assert.Equal("stz+,r26", map[0x9E]);
			// The Ins lines follow label f_1, at word 0x100 = byte 0x200.
			int a = 0x200;
			foreach (string s in Ins)
			{
				string[] p = s.Split('|');
				string want = Norm(p[p.Length - 1]);
				// objdump shows no labels, so "t1:" is dropped from the expected text.
				if (want.Contains(":")) want = want.Substring(want.IndexOf(':') + 1);
				Assert.True(map.ContainsKey(a), "no instruction at " + a.ToString("x") + " for " + s);
				Assert.Equal(want, map[a]);
				// jmp, call, lds and sts take two words; every other entry takes one.
				a += want.StartsWith("jmp") || want.StartsWith("call") || want.StartsWith("lds") || want.StartsWith("sts") ? 4 : 2;
			}
		}

		//错误: 报告出错的指令和行, 返回 null
		[Fact]
		public void ReportsErrorsWithTheLine()
		{
			// Pairs of source and expected message. brne reaches about ±64 words and rjmp ±2048,
			// so jumping back from .org 64 / .org 2048 to word 0 is out of range. ldi takes
			// r16–r31 only.
			string[] cases = {
				"nop\nfoo r1, r2", "未知的汇编指令: foo (汇编第2行: foo r1, r2)",
				"rjmp nowhere", "未定义的标号: nowhere",
				"a: nop\n.org 64\nbrne a", "跳转目标超出范围: a",
				"a: nop\n.org 2048\nrjmp a", "跳转目标超出范围: a",
				"ldi r5, 1", "寄存器超出范围: r5",
				"ldi r16, 256", "数值超出范围: 256",
				"a:\na:", "标号重复定义: a",
				"st q, r1", "指针寄存器错误: q",
			};
			for (int i = 0; i < cases.Length; i += 2)
			{
				ET.Clear();
				// Message is static; it is reset so Contains sees only this case's errors.
				i_Compiler.Compiler.Message = "";
				Assert.Null(ATMEGA_Assembler.Assemble(cases[i]));
				Assert.True(ET.isErrors());
				Assert.Contains(cases[i + 1], i_Compiler.Compiler.Message);
			}
		}

		/// <summary>
		/// Drops the "; ..." note objdump appends, all blanks, and case, so "ADD R3, r3" and "z +
		/// 63" match objdump's output.
		/// </summary>
		static string Norm(string s)
		{
			int n = s.IndexOf(';');
			if (n != -1) s = s.Remove(n);
			return s.Replace(" ", "").Replace("\t", "").ToLower();
		}

		static byte[] Sub(byte[] b, int start, int n)
		{
			byte[] r = new byte[n];
			System.Array.Copy(b, start, r, 0, n);
			return r;
		}

		static string Run(string exe, string args, string dir)
		{
			var psi = new ProcessStartInfo(exe, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
			using (Process p = Process.Start(psi))
			{
				string o = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
				return o;
			}
		}
	}
}
