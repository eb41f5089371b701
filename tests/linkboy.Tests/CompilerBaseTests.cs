/*
 * Tests the compiler's parts one at a time: constant parsing and range checks, string encoding,
 * error formatting, expansion of assembly macro rules and marking of reachable functions. Each
 * test first resets the static tables, because the compiler keeps its state in static lists that
 * other tests also fill.
 */
using System.IO;
using n_Config;
using n_ConstString;
using n_ET;
using n_FunctionList;
using n_FunctionNode;
using n_UseFileList;
using n_WordList;
using Xunit;

namespace linkboy.Tests
{
	public class CompilerBaseTests
	{
		//编译器的表格都为空, 单词列表中只有一个词
		static void ResetTables()
		{
			Config.Init();
			ET.Clear();
			WordList.Init();
			UseFileList.Init();
			UseFileList.Add("t.txt");
			// With one word and one file name in the tables, error messages have something to
			// resolve against, which is why t.txt appears in them.
			WordList.Add("x", 2, 0, 0);
			FunctionList.Init();
			n_VarList.VarList.Init();
			n_VdataList.VdataList.Init();
		}

		static void AddFunctions(int n)
		{
			for (int i = 0; i < n; i++)
				FunctionList.Add(new FunctionNode("public", "real", "", "void", "#.f" + i, null, 0, null));
		}

		[Fact]
		public void ConstantsAndStrings()
		{
			ResetTables();
			string type = null;
			Assert.Equal("4660", ConstString.GetValue(ref type, "0x1234", 0));
			Assert.Equal("uint16,int16", type);
			Assert.Equal("5", ConstString.GetValue(ref type, "0b0000_0101", 0));
			Assert.Equal("uint8,int8", type);
			Assert.Equal("1", ConstString.GetValue(ref type, "1", 0));
			Assert.Equal("uint8,int8,bit", type);
			// Fixed-point constants are scaled by 1024, so 1.5 becomes 1536.
			Assert.Equal("1536", ConstString.GetValue(ref type, "1.5", 0));
			Assert.Equal("fix", type);
			Assert.Equal("10", ConstString.GetValue(ref type, "10s", 0));
			Assert.Equal("uint32,int32", type);
			Assert.Equal("65", ConstString.GetValue(ref type, "'A'", 0));
			Assert.Equal("9", ConstString.GetValue(ref type, "'\\t'", 0));
			Assert.False(ET.isErrors());
			ConstString.GetValue(ref type, "0x123", 0);
			Assert.Contains("十六进制常量的数值符号数目要求为", ET.Show());

			// A negative value becomes its unsigned bit pattern in the given width, and a value
			// outside the type's range gives null.
			Assert.Equal("255", ConstExpression.GetRealValue("-1", "int8"));
			Assert.Equal("65535", ConstExpression.GetRealValue("-1", "int16"));
			Assert.Null(ConstExpression.GetRealValue("256", "uint8"));
			Assert.Null(ConstExpression.GetRealValue("2", "bit"));

			int length = 0, codeType = -1;
			// Without a suffix, the encoding is bytes plus a trailing 0: A, the two bytes of 中,
			// the newline and the terminator, so length is 5. The (unicode) suffix keeps each
			// character as one code and sets codeType to 2.
			Assert.Equal("65,214,208,10,0", StringCoder.GetCode("\"A中\\n\"", ref length, ref codeType, 0));
			Assert.Equal(5, length);
			Assert.Equal(0, codeType);
			Assert.Equal("97,9,0", StringCoder.GetCode("\"a\\t\"", ref length, ref codeType, 0));
			Assert.Equal("65,20013,0", StringCoder.GetCode("\"A中\"(unicode)", ref length, ref codeType, 0));
			Assert.Equal(2, codeType);
		}

		[Fact]
		public void ErrorLinesPointAtTheWord()
		{
			ResetTables();
			Assert.False(ET.isErrors());
			ET.WriteLineError(0, 6, "y");
			Assert.True(ET.isErrors());
			// The line argument is 0-based, and the message shows it plus one.
			Assert.Equal("行 0 7,0-第7行有错: y (t.txt)", ET.Show());
			ET.Clear();
			ET.WriteParseError(99, "z");
			Assert.True(ET.isErrors());
			Assert.Contains("出错点: 99", i_Compiler.Compiler.Message);
		}

		[Fact]
		public void MacroExpandsRulesWithParametersAndLabels()
		{
			ResetTables();
			string dir = CompilerFrontTests.Dir;
			// The same rule file goes into every CPU folder, so LoadFile finds it whichever folder
			// the configured chip uses.
			foreach (string cpu in new[] { "MCS51", "ATMEGA", "SPCE061A", "CORTEX M0", "VM" }) {
				Directory.CreateDirectory(Path.Combine(dir, "CPU", cpu));
				File.WriteAllText(Path.Combine(dir, "CPU", cpu, "asmoper.lst"),
					"# 跳转 L\n\trjmp L // 跳转\n\n# 加一 A B\nlds r16,A+1\ninc r16\nbrne @label\nsts B,r16\n@label:\n# 函数调用 F\ncall F\n# END\n<end>\n# 忽略 X\n");
			}
			Config.Path_compiler = dir + Path.DirectorySeparatorChar;
			Config.SetCPU("MEGA328");
			AddFunctions(3);
			n_Macro.Macro.LoadFile();
			// The expected output shows how expansion works. Parameters are substituted by
			// position, and A+1 with A = 256 becomes 257. A function index becomes f_N, and each
			// @label gets a unique name (l1_, l3_). Inline assembly text passes through without a
			// header line.
			string[] asm = n_Macro.Macro.DeployMacro(new[] { "跳转 e_3\n加一 256 300\n内嵌汇编 nop\n函数调用 2\n加一 10 11\n" });
			//界面只在启动时读取一次规则文件: 换回编译器自己的规则
			Config.Init();
			n_Macro.Macro.LoadFile();
			Assert.Equal(
				";------------------------- 跳转 e_3\n rjmp e_3 \n" +
				";------------------------- 加一 256 300\nlds r16,257\ninc r16\nbrne l1_\nsts 300,r16\nl1_:\n" +
				"nop\n" +
				";------------------------- 函数调用 f_2\ncall f_2\n" +
				";------------------------- 加一 10 11\nlds r16,11\ninc r16\nbrne l3_\nsts 11,r16\nl3_:\n", asm[0]);
			Assert.False(ET.isErrors());
		}

		[Fact]
		public void OptiMarksOnlyReachableFunctions()
		{
			ResetTables();
			AddFunctions(4);
			n_CallList.CallList.Clear();
			n_CallList.CallList.AddSubFunction(0, "1");
			n_CallList.CallList.AddSubFunction(1, "3");
			Config.SetStartFunction(0);
			// From start function 0 the calls 0→1 and 1→3 are followed, so function 2, which
			// nothing calls, stays unused.
			n_Opti.Opti.Run();
			Assert.True(FunctionList.Get(0).isUsed);
			Assert.True(FunctionList.Get(1).isUsed);
			Assert.False(FunctionList.Get(2).isUsed);
			Assert.True(FunctionList.Get(3).isUsed);
		}
	}
}
