/*
 * Collects ROM constant lines per chip and counts their size. Add and GetSeg use the chip chosen
 * in Config, and Reset sets the chip count.
 */
namespace n_CodeData
{
	using System.Text;
	using n_Config;

	//存放在ROM中的常量数据, 每个芯片一个数据段, 每行为 "类型 v1,v2,..."
	public static class CodeData
	{
		//常量数据的总字节数
		public static int TotalByteNumber;

		static StringBuilder[] SegList = new StringBuilder[0];

		public static void Reset(int ChipNumber)
		{
			SegList = new StringBuilder[ChipNumber];
			for (int i = 0; i < ChipNumber; i++) {
				SegList[i] = new StringBuilder("");
			}
			TotalByteNumber = 0;
		}

		//向当前芯片的数据段添加一行
		public static void Add(string Data)
		{
			SegList[Config.GetChipIndex()].Append(Data + "\n");
			string[] Cut = Data.Split(' ');
			// The size is the value count times the base size of the type before the space.
			// Example: three values of a 2-byte type add 6.
			TotalByteNumber += Cut[1].Split(',').Length * n_VarType.VarType.GetBaseSize(Cut[0]);
		}

		//当前芯片的数据段, 没有时为""
		public static string GetSeg()
		{
			return SegList[Config.GetChipIndex()].ToString().TrimEnd('\n');
		}
	}
}
