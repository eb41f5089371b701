/*
 * Provides shared source text and temp-file helpers for the compiler tests and checks the front
 * end. One test confirms that Check records functions, variables and code for a program that uses
 * an include, a #define and every control statement. The other confirms that errors name their
 * word and line. Write rewrites sub/led.txt and calls FileLoadInit every time, so any test can
 * compile from a clean start.
 */
using System.IO;
using n_ET;
using n_FunctionList;
using n_VarList;
using Xunit;

namespace linkboy.Tests
{
	//编译器前端: 文件包含, 词法, 语法, 扫描成员, 展开语法树 (n_Compiler.Compiler.Check)
	public class CompilerFrontTests
	{
		/// <summary>
		/// led.txt is included right after "public led =", so led becomes a unit with time and On.
		/// On is recorded as function 0 and main0 as function 1.
		/// </summary>
		public const string Program =
			"#define $chip$ MEGA328\n" +
			"#setcpu $chip$\n" +
			"public led =\n" +
			"#include \"sub\\led.txt\"\n" +
			"int32 D1;\n" +
			"bool B1;\n" +
			"[#.code uint8*?] tab = [1, 2, 0x10];\n" +
			"void main0()\n" +
			"{\n" +
			"\tif( D1 > 3 ) { led.On(); } else { D1 = D1 + 1; }\n" +
			"\tloop( 5 ) { D1 -= 1; }\n" +
			"\twhile( !(B1) ) { B1 = true; }\n" +
			"\tswitch( led.time ) { case 1: D1 = 0; break; default: D1 = 2; }\n" +
			"\tagain:\n" +
			"\tif( D1 == 0 ) { goto again; }\n" +
			"\tloop { led.On(); }\n" +
			"}\n" +
			"#._start_ = main0;\n";

		//每个测试进程自己的临时目录 (同一台机器上可能同时运行几个测试进程)
		public static readonly string Dir = Path.Combine(Path.GetTempPath(), "lb-front-" + System.Diagnostics.Process.GetCurrentProcess().Id);

		//把源程序写到临时目录中, led.txt 在 sub 目录里
		public static string Write(string Source, string Name = "t.txt")
		{
			string dir = Dir;
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "led.txt"), "{\n\tpublic uint8 time;\n\tpublic void On() { time += 1; }\n}\n");
			File.WriteAllText(Path.Combine(dir, Name), Source);
			n_Compiler.Compiler.FileLoadInit();
			return Path.Combine(dir, Name);
		}

		/// <summary>
		/// Returns the ET text, which is empty when there are no errors.
		/// </summary>
		internal static string Check(string Source)
		{
			n_Compiler.Compiler.Check(Write(Source));
			return ET.Show();
		}

		[Fact]
		public void CheckRecordsUnitsFunctionsAndVariables()
		{
			Assert.Equal("", Check(Program));
			Assert.False(ET.isErrors());
			Assert.Equal("#.led.On", FunctionList.Get(0).FunctionName);
			Assert.Equal(1, FunctionList.GetIndex("#.main0"));
			Assert.Equal(1, n_Config.Config.GetStartFunction());
			Assert.Equal("MEGA328", n_Config.Config.GetCPU());
			Assert.Equal("uint8", VarList.Get(VarList.GetStaticIndex("#.led.time")).Type);
			Assert.Equal("[3 #.code uint8", VarList.Get(VarList.GetStaticIndex("#.tab")).Type);
			// A code-space table keeps its values after "@code" in the Address field, with 0x10
			// written as 16.
			Assert.Equal("@code 1,2,16", VarList.Get(VarList.GetStaticIndex("#.tab")).Address);
			string code = n_FunctionCodeList.FunctionCodeList.GetCode(1);
			Assert.StartsWith("#函数名称 f_1\n#语句层加\n小于 # ", code);
			Assert.Contains("#标号 u_1_again\n", code);
			Assert.Contains("#跳转 u_1_again\n", code);
			Assert.Contains("分支散转 # ", code);
			Assert.Contains("#函数调用 0\n", code);
			Assert.EndsWith("#跳转 s_6\n#标号 e_6\n#语句层减\n#返回\n", code);
		}

		[Fact]
		public void CheckReportsErrorsAtTheirWord()
		{
			// After 词 come 0, the line, the 0-based column and the word's length. break follows
			// one tab, so it is at column 1 with length 5.
			Assert.Equal("词 0 4 1 5 ,第4行有错: break语句不能独立出现 (" + Path.Combine(Dir, "t.txt") + ")",
				Check("#setcpu MEGA328\nvoid main0()\n{\n\tbreak;\n}\n#._start_ = main0;\n"));
			Assert.Contains("应定义一个连接器指向起始函数", Check("#setcpu MEGA328\nvoid main0() { }\n"));
			Assert.StartsWith("词 0 2 11 4 ,第2行有错: 字符串缺少结束的双引号", Check("#setcpu MEGA328\nvoid f() { \"abc\n"));
			Assert.StartsWith("词 0 2 15 1 ,第2行有错: 语法错误: 缺少 ;", Check("#setcpu MEGA328\nvoid f() { f() }\n"));
			Assert.Contains("未知的芯片类型: PIC16", Check("#setcpu PIC16\n"));
			Assert.Contains("未定义的变量: #.x", Check("#setcpu MEGA328\nvoid main0() { x = 1; }\n#._start_ = main0;\n"));
			Assert.Contains("未定义的变量: #.x", Check("#setcpu MEGA328\nvoid main0() { switch( x ) { case 1: break; } }\n#._start_ = main0;\n"));
			Assert.Contains("找不到包含的文件", Check("#include <nothing.txt>\n"));
		}
	}
}
