/*
 * Feeds small sources to the static LCC assembler and checks the accumulated ASMResult,
 * ParseResult and HexResult; each test calls Init, then Reset, before anything else.
 */
using n_LCC;
using Xunit;

namespace linkboy.Tests
{
	public class LCCTests
	{
		[Fact]
		public void ParseAppliesDefinedRuleAndLeavesOthers()
		{
			LCC.Init();
			LCC.Reset();
			LCC.SetParser("#定义 MOV @1 , @2\n\tLDI @1 @2\n\tOUT &x\n");
			Assert.Null(LCC.M_Parse("MOV r1 , 5 // load"));
			LCC.M_Parse("NOP");
			Assert.Equal("LDI r1 5\nOUT sys_label0_x\nNOP \n", LCC.ASMResult);
			Assert.Contains("未匹配: NOP", LCC.ParseResult);
		}

		[Fact]
		public void ToHexFileCalculatesConstantExpressions()
		{
			LCC.Init();
			LCC.Reset();
			Assert.Null(LCC.M_ToHexFile("(0x10 - 6) * 2"));
			Assert.Null(LCC.M_ToHexFile("0b101 + 20 / 4"));
			Assert.Null(LCC.M_ToHexFile("2 ^ 3 * 2"));
			// Results append: (0x10-6)*2 = 20 = 0x14, 0b101 + 20/4 = 10 = 0x0A, and 2^3*2 = 16 =
			// 0x10, so ^ acts as a power here.
			Assert.Equal("14 0A 10 ", LCC.HexResult);
		}

		[Fact]
		public void DefinedMacroReplacesItsName()
		{
			LCC.Init();
			LCC.Reset();
			string code = null;
			Assert.Null(LCC.M_GetLabel("# define LIMIT 0x20\nstart:\nLIMIT + 1\n", ref code));
			string line = code.Split('\n')[0];
			LCC.M_RepLabel(ref line);
			Assert.Null(LCC.M_ToHexFile(line));
			Assert.Equal("21 ", LCC.HexResult);
		}
	}
}
