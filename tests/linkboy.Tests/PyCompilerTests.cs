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
			return string.Join("/", text.Split('\n').Select(l => l.Trim()).Where(l => l != ""));
		}

		[Theory]
		[InlineData("a = 1\nb = -a + 2 * 3 ** 2\na += b\n", "__main__:/NEW_INS 0/LOAD_CONST 1/STORE_GLOBAL 2/NEW_INS 1/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 21/CALL_FUNCTION 1/GET_CLASS_FUNCTION 1/LOAD_CONST 2/GET_CLASS_FUNCTION 4/LOAD_CONST 3/GET_CLASS_FUNCTION 3/LOAD_CONST 2/CALL_FUNCTION 2/CALL_FUNCTION 2/CALL_FUNCTION 2/STORE_GLOBAL 3/NEW_INS 2/LOAD_GLOBAL_CMP 2/GET_CLASS_FUNCTION 8/LOAD_GLOBAL 3/CALL_FUNCTION 2/POP_TOP/LOAD_NONE/RETURN_VALUE")]
		[InlineData("a = 1\nif a < 2:\n    b = 1\nelif a == 2:\n    b = 2\nelse:\n    b = 3\n", "POP_JUMP_IF_FALSE ifelse_1/NEW_INS 2/LOAD_CONST 1/STORE_GLOBAL 3/JUMP_FORWARD ifend_1/ifelse_1:/NEW_INS 3/NEW_INS 3/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 17/LOAD_CONST 2/CALL_FUNCTION 2/POP_JUMP_IF_FALSE ifelse_2/NEW_INS 4/LOAD_CONST 2/STORE_GLOBAL 3/JUMP_FORWARD ifend_2/ifelse_2:/NEW_INS 5/NEW_INS 6/LOAD_CONST 3/STORE_GLOBAL 3/ifend_2:/ifend_1:")]
		[InlineData("i = 0\nwhile i < 3:\n    i = i + 1\nelse:\n    i = 9\n", "SETUP_LOOP while_loop_end_1/while_start_1:/NEW_INS 1/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 15/LOAD_CONST 3/CALL_FUNCTION 2/POP_JUMP_IF_FALSE while_loop_else_1/NEW_INS 2/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 1/LOAD_CONST 1/CALL_FUNCTION 2/STORE_GLOBAL 2/while_end_1:/JUMP_ABSOLUTE while_start_1/while_loop_else_1:/NEW_INS 4/LOAD_CONST 9/STORE_GLOBAL 2/while_loop_end_1:")]
		[InlineData("for x in [1, 2]:\n    break\nelse:\n    x = 0\n", "__main__:/LOAD_CONST 1/LOAD_CONST 2/BUILD_LIST 2/GET_CLASS_FUNCTION 25/CALL_FUNCTION 1/SETUP_LOOP while_loop_end_1/while_start_1:/NEW_INS 0/GET_CLASS_FUNCTION_SAVE 26/CALL_FUNCTION 1/JUMP_IF_ERROR while_loop_else_1/STORE_GLOBAL 2/JUMP_ABSOLUTE while_break_1/while_end_1:/JUMP_ABSOLUTE while_start_1/while_loop_else_1:/NEW_INS 3/LOAD_CONST 0/STORE_GLOBAL 2/while_loop_end_1:/POP_TOP/while_break_1:/POP_TOP")]
		[InlineData("a = 1\ndef f(x):\n    return x*2\nb = f(a)\n", "__main__:/NEW_INS 0/LOAD_CONST 1/STORE_GLOBAL 3/NEW_INS 3/LOAD_GLOBAL 2/LOAD_GLOBAL 3/CALL_FUNCTION 1/STORE_GLOBAL 4/LOAD_NONE/RETURN_VALUE/f:/NEW_INS 2/LOAD_FAST 0/GET_CLASS_FUNCTION 4/LOAD_CONST 2/CALL_FUNCTION 2/RETURN_VALUE/LOAD_NONE/RETURN_VALUE")]
		[InlineData("class Foo:\n    def __init__(self, v):\n        self.v = v\n    def get(self):\n        return self.v\nf = Foo(3)\nc = f.get()\n", "__main__:/NEW_INS 5/LOAD_GLOBAL 2/LOAD_NONE/LOAD_CONST 3/CALL_FUNCTION 2/STORE_GLOBAL 4/NEW_INS 6/LOAD_GLOBAL 4/GET_CLASS_FUNCTION 35/CALL_FUNCTION 1/STORE_GLOBAL 5/LOAD_NONE/RETURN_VALUE/Foo.__init__:/LOAD_CONST #addr+PYVM.New_Class/CALL_FUNCTION_C 0/POP_TOP/NEW_INS 2/LOAD_FAST 0/LOAD_CONST 34/LOAD_FAST 1/STORE_DOT/POP_TOP/LOAD_FAST 0/RETURN_VALUE/Foo.get:/NEW_INS 4/LOAD_FAST 0/LOAD_CONST 34/LOAD_DOT/RETURN_VALUE")]
		[InlineData("l = [1, 2]\nl[0] = l[1]\n", "LOAD_CONST 1/LOAD_CONST 2/BUILD_LIST 2/STORE_GLOBAL 2/NEW_INS 1/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 28/LOAD_CONST 0/LOAD_GLOBAL 2/GET_CLASS_FUNCTION 27/LOAD_CONST 1/CALL_FUNCTION 2/CALL_FUNCTION 3/POP_TOP")]
		[InlineData("s = \"ab\"\nt = 'c'\n", "NEW_INS 0/LOAD_STRING 3/LOAD_STRING #addrw0+PYVM_STR_0/STORE_GLOBAL 2/NEW_INS 1/LOAD_STRING 2/LOAD_STRING #addrw0+PYVM_STR_1/STORE_GLOBAL 3")]
		[InlineData("<sys> noline\n变量 = ui.t\nui.f(变量)\n", "__main__:/LOAD_GLOBAL_C #addr+t/STORE_GLOBAL 2/LOAD_CONST #addr+f/LOAD_GLOBAL 2/CALL_FUNCTION_C 1/POP_TOP/LOAD_NONE")]
		public void CheckTurnsPythonIntoStackCode(string source, string code)
		{
			Compiler.SimTempSource = source;
			Compiler.Check("test.py");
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
			Assert.Null(Compiler.Compile("test.py"));
			Assert.True(ET.isErrors());
			Assert.Contains(error, ET.Show());
		}
	}
}
