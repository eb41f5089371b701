/*
 * Runs the Python compiler on source placed in Compiler.SimTempSource and checks the stack code,
 * tables and error messages it produces. The static constructor calls FileLoadInit once before any
 * test. Check leaves its listing in Deploy.Result, while Compile returns the table text, or null
 * when ET holds errors.
 */
using System.Linq;
using n_PyCompiler;
using n_PyDeploy;
using n_PyET;
using Xunit;

namespace linkboy.Tests
{
	public class PyCompilerTests
	{
		static PyCompilerTests()
		{
			Compiler.FileLoadInit();
		}

		static string Lines(string text)
		{
			// Trims lines, drops blank ones and joins with '/', so an expected listing matches as
			// one substring whatever the indentation.
			return string.Join("/", text.Split('\n').Select(l => l.Trim()).Where(l => l != ""));
		}

		[Theory]
		[InlineData("a = 1\nif a < 2:\n    b = 1\nelif a == 2:\n    b = 2\nelse:\n    b = 3\n", "POP_JUMP_IF_FALSE ifelse_1/NEW_INS 2/LOAD_CONST 1/STORE_GLOBAL 3/JUMP_FORWARD ifend_1/ifelse_1:/NEW_INS 3/NEW_INS 3/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 17/LOAD_CONST 2/CALL_FUNCTION 2/POP_JUMP_IF_FALSE ifelse_2/NEW_INS 4/LOAD_CONST 2/STORE_GLOBAL 3/JUMP_FORWARD ifend_2/ifelse_2:/NEW_INS 5/NEW_INS 6/LOAD_CONST 3/STORE_GLOBAL 3/ifend_2:/ifend_1:")]
		[InlineData("<sys> noline\n变量 = ui.t\nui.f(变量)\n", "__main__:/LOAD_GLOBAL_C #addr+t/STORE_GLOBAL 2/LOAD_CONST #addr+f/LOAD_GLOBAL 2/CALL_FUNCTION_C 1/POP_TOP/LOAD_NONE")]
		public void CheckTurnsPythonIntoStackCode(string source, string code)
		{
			Compiler.SimTempSource = source;
			Compiler.Check("test.py");
			// ET.Show() is the failure message, so a compile error appears in the test output.
			Assert.False(ET.isErrors(), ET.Show());
			Assert.Contains(code, Lines(Deploy.Result));
		}

		[Fact]
		public void CompileResolvesLabelsAndBuildsTables()
		{
			Compiler.SimTempSource = "a = 1\nif a:\n    a = 2\nelse:\n    a = 3\nwhile a:\n    a = f(a)\ndef f(x):\n    return \"ab\"\n";
			string text = Compiler.Compile("test.py");
			Assert.False(ET.isErrors(), ET.Show());
			string[] code = text.Split('\n');
			// Finds the line ending in the jump, reads the second number after its last '['
			// (before "//") as the target pc, and returns the instruction after the last tab of
			// line code[pc].
			System.Func<string, string> target = ins =>
			{
				string line = code.First(l => l.EndsWith("\t" + ins));
				int pc = int.Parse(line.Remove(line.IndexOf("//")).Split('[').Last().Split(',')[1]);
				return code[pc].Remove(0, code[pc].LastIndexOf('\t') + 1);
			};
			Assert.StartsWith("[]#.code uint16 PYVM_Code = [\t0,0,\t//0\tNEW_INS 0", text);
			Assert.Equal("NEW_INS 3", target("POP_JUMP_IF_FALSE ifelse_1"));
			Assert.Equal("SETUP_LOOP while_loop_end_2", target("JUMP_FORWARD ifend_1"));
			Assert.Equal("NEW_INS 5", target("JUMP_ABSOLUTE while_start_2"));
			Assert.Equal("LOAD_NONE", target("POP_JUMP_IF_FALSE while_loop_else_2"));
			Assert.Contains("\t3,1,0,35,\t//", text);
			Assert.Contains("\t2,26,1,65535\t//函数 f\n", text);
			Assert.Contains("[]#.code uint8 PYVM_STR_0 = [97,98,0];", text);
		}

		/// <summary>
		/// Each case pairs a source with the message that names its failing line, counted from 1.
		/// </summary>
		[Theory]
		[InlineData("x = y\n", "第1行有错: 变量尚未初始化:y")]
		[InlineData("a = 1\nfoo(a)\n", "第2行有错: 未定义的函数:foo")]
		[InlineData("a = 1\nb.m()\n", "第2行有错: 未定义的变量:b")]
		[InlineData("if 1:\n    a = 1\n  b = 2\n", "第3行有错: 缩进不一致")]
		[InlineData("a = 1\n    b = 2\n", "第2行有错: 意外的缩进")]
		[InlineData("while 1:\nb = 2\n", "第2行有错: 这里需要缩进的语句块")]
		public void ErrorsNameTheLine(string source, string error)
		{
			Compiler.SimTempSource = source;
			// Compile returns null whenever an error was reported.
			Assert.Null(Compiler.Compile("test.py"));
			Assert.True(ET.isErrors());
			Assert.Contains(error, ET.Show());
		}
	}
}
