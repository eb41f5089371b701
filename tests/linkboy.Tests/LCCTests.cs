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
			Assert.Equal("14 0A ", LCC.HexResult);
		}
	}
}
