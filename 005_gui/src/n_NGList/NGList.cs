/*
 * Static store for programming records, each a date with six instruction-category counts, plus the
 * six-entry HList. ClearHist replaces HList with VLength zeros, so VLength must match the count
 * fields in Node.
 */
namespace n_NGList
{
	using System;

	//编程记录: 每条记录为一个日期和各类指令的使用次数, 用于成绩图表 (CNGPanel)
	public static class NGList
	{
		public class Node
		{
			public DateTime DT { get; set; }
			public int Oper { get; set; }
			public int Bool { get; set; }
			public int Logic { get; set; }
			public int Value { get; set; }
			public int Func { get; set; }
			public int Flow { get; set; }
		}

		public static Node[] node;
		public static int NLength;
		//每条记录中次数的个数
		public static int VLength = 6;
		public static int[] HList = new int[6];

		public static void ClearHist()
		{
			HList = new int[VLength];
		}
	}
}
