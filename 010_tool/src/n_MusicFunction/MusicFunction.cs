namespace n_MusicFunction
{
	//乐谱音符的换算.
	//音调 Tone 是半音序号 (和 MIDI 音符号相同), 60 是中音 "1", 每 12 个半音一个八度, 0 是休止符.
	//时值 Time 以全音符的 1/128 为单位, 32 是四分音符
	public static class MusicFunction
	{
		//一个八度里每个半音对应的简谱数字, 和是否要画降号
		static int[] Number = { 1, 2, 2, 3, 3, 4, 5, 5, 6, 6, 7, 7 };
		static int[] Flat = { 0, 1, 0, 1, 0, 0, 1, 0, 1, 0, 1, 0 };

		//音符的八度: 5 为中音不画点, 6 以上在数字上方画点, 4 以下在数字下方画点
		public static int GetLevel(int Tone)
		{
			if(Tone == 0) {
				return 5;
			}
			return Tone / 12;
		}

		//音符的简谱数字 (休止符为 0), lev 不为 0 表示降半音
		public static int GetSimpleNumer(int Tone, ref int lev)
		{
			if(Tone == 0) {
				lev = 0;
				return 0;
			}
			lev = Flat[Tone % 12];
			return Number[Tone % 12];
		}

		//音符在乐谱中占的格数: 数字一格, 附点一格, 二分以上的音符每拍一条延长线
		public static int NumberOfTime(int Time)
		{
			switch(Time) {
				case 3:
				case 6:
				case 12:
				case 24:
				case 48:
				case 64:
					return 2;
				case 96:
					return 3;
				case 128:
					return 4;
				default:
					return 1;
			}
		}
	}
}
