/*
 * Represents one note of a track and paints it in numbered notation through the SG drawing
 * helpers: the digit, a flat sign, underline bars, dots or trailing dashes chosen from Time, bar
 * lines and octave dots. X, Y, Width, Height, Cent and the isFirst/isEnd flags are filled in by
 * the owning TNodeSet's layout pass, which must run before Draw reads them. The static DoEqual,
 * TimeTick, PiN and Fen are shared by every note and track, and GetPercent turns PiN and Fen into
 * a bar length. VersionConvert, in the same file, parses a comma-separated list of decimal or
 * 0x-hex codes into Node records and rewrites them as "V1" text.
 */
using System;
using n_SG;
using n_Main;
using n_MusicFunction;
using n_TNodeSet;
using System.Drawing;
namespace n_Node
{
	/// <summary>
	/// All units
	/// </summary>
	public class TNode
	{		
		/// <summary>
		/// Point size of the digit; the flat sign uses this size minus 3.
		/// </summary>
		private const int FonfSize = 11;
		private const int PerDLineHeigh = 3;
		
		/// <summary>
		/// Horizontal width of one time column; dots and continuation dashes are offset by
		/// multiples of this.
		/// </summary>
		public const int PerWidth = 13;
		public const int PerHeight = 50;
		/// <summary>
		/// Vertical spacing between stacked octave dots in DrawLevel.
		/// </summary>
		private const int PerLevelHeight = 5;
		
		/// <summary>
		/// When set, every note also gets a silver outline of its box.
		/// </summary>
		public static bool DebugMode;	
		
		public TNodeSet owner;
		public int X , Y , Width , Height;
		public int Tone;
		public int Time;
		public int Cent;
		/// <summary>
		/// Shared by all notes and tracks. TNodeSet.Open writes them from the 254 and 253 records
		/// and TNodeSet.Save writes them back.
		/// </summary>
		public static int DoEqual , TimeTick , PiN , Fen;
		/// <summary>
		/// Saved by TNodeSet as tone + 128, and starts a tie curve in TNodeSet.Draw.
		/// </summary>
		public bool LianYin;
		
		#region 控制参数
		/// <summary>
		/// Set by the layout pass when this note runs past the end of a bar; Draw then paints the
		/// note red.
		/// </summary>
		public bool TimeError;
		public bool isFirstColumn;
		public bool isFirst;
		public bool isEnd;
		
		#endregion
		
		/// <summary>
		/// Hover state, updated only by MouseMove and reported by MouseDown.
		/// </summary>
		bool MouseOn;
		Color fc;
		public TNode( TNodeSet o,int to,int ti)
		{
			owner = o;
			Tone = to;
			Time = ti;
			
			MouseOn = false;
			TimeError = false;
			LianYin = false;
			
			fc = Color.Black;
		}
		#region 显示
		/// <summary>
		/// Bar length in time units, where a Fen-th note is 128/Fen units, times PiN beats.
		/// Example: Fen=4, PiN=4 gives 32*4=128. Any Fen not a power of two up to 128 is reported
		/// through Program.MusicError, and the method still returns 0.
		/// </summary>
		public static int GetPercent()
		{
			int a = 0;
			if ( Fen == 1)a = 128;
			if ( Fen == 2)a = 64;
			if ( Fen == 4)a = 32;
			if ( Fen == 8)a = 16;
			if ( Fen == 16)a =8;
			if ( Fen == 32)a =4;
			if ( Fen == 64)a =2;
			if ( Fen == 128)a =1;
			if ( a==0){
				Program.MusicError("不支持的音符分数:"+Fen);
			}
			return a * PiN;

		}
		
		/// <summary>
		/// s means this note is selected, and isPlay means it is the current playback note. The
		/// colour is red on a time error, otherwise black for channel 0 and orchid for other
		/// channels.
		/// </summary>
		public void Draw( bool s,bool isPlay)
		{
			if ( TimeError){
				fc = Color.Red;
			}else{
				if ( owner.Channel == 0){
					fc  = Color.Black;
				}else{
					fc  = Color.MediumOrchid;
				}
			}
			
			
			// xx is the digit's centre column, yy its vertical middle, and yy2 the top of the
			// underline stack.
			int xx = X+6+1;
			int yy = Y+Height/2;
			int yy2 = Y+Height-15;
			
			int P = GetPercent();
			if ( DebugMode){
				SG.MRectangle.Draw(Color.Silver,1,X,Y,Width,Height);
			}
			// The selection fill replaces the hover and play fills, so a selected note never shows
			// those.
			if ( s){
				SG.MRectangle.Fill(Color.LightSteelBlue , X , Y , Width , Height);
				SG.MRectangle.Draw(Color.Blue,1,X,Y,Width,Height);
			}else{
				if ( MouseOn){
					SG.MRectangle.Fill(Color.Silver , X , Y , Width , Height);
				}
				if ( isPlay){
					SG.MRectangle.Fill(Color.LightBlue , X , Y , Width , Height);
					SG.MRectangle.Draw(Color.Blue,1,X,Y,Width,Height);
				}
			}
			
			int Level = MusicFunction.GetLevel(Tone);
			
			
			int lev = 0;
            // lev is set by reference. Any non-zero value draws a smaller flat sign up and to the
            // left of the digit.
            int number = MusicFunction.GetSimpleNumer(Tone, ref lev);
            SG.MString.DrawAtCenter(number.ToString(), fc, 
                FonfSize, xx-1, yy);
            if (lev != 0)//如果是降音，要画一个降号
			{
					SG.MString.DrawAtCenter("♭", fc, FonfSize-3, xx-7, yy-5);
			}
			int yy1 = yy - 2;
			int yy3 = yy1 + 2;
			int numberm = PerWidth;
			// A Time of 32 is the bare digit, and each halving adds one underline (16 one, 8 two,
			// down to 1 with five). The 1.5x values 3, 6, 12, 24 and 48 repeat the underlines one
			// column to the right and add a dot there. The values 64, 96 and 128 add one, two or
			// three dashes.
			switch( Time){
				case 1:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+6);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+9);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+12);
					break;
				case 2:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+6);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+9);
					break;
				case 3:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+6);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+9);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+6);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+9);
					SG.MString.DrawAtCenter(".", fc , FonfSize,xx+numberm,yy3);
					break;
				case 4:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+6);
					break;
				case 6:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+6);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+6);
					SG.MString.DrawAtCenter(".", fc , FonfSize,xx+numberm,yy3);
					break;
				case 8:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					break;
				case 12:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2+3);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2+3);
					SG.MString.DrawAtCenter(".", fc , FonfSize,xx+numberm,yy3);
					break;
				case 16:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					break;
				case 24:
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx+PerWidth , yy2);
					SG.MString.DrawAtCenter("―", fc , FonfSize , xx , yy2);
					SG.MString.DrawAtCenter(".", fc , FonfSize,xx+numberm,yy3);
					break;
				case 32:
					break;
				case 48:
					SG.MString.DrawAtCenter(".", fc , FonfSize,xx+numberm,yy3);
					break;
				case 64:
					// Cent is where the note starts inside the bar. If one more 32-unit beat
					// reaches the bar length, a bar line is drawn before the dash. Example: P=128,
					// Cent=96, Time=64 gives 128 >= 128, so a line goes in column 1 and the dash
					// in column 2.
					if ( Cent + 32 >= P){
						DrawLine(xx-1+13,yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*2, yy);
						
					}
					else{
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13, yy);
					}
					break;
				case 96:
					if ( Cent + 32 >= P){
						DrawLine(xx-1+13,yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*2, yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*3, yy);
					}
					else{
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13, yy);
						if ( Cent + 64 >= P){
							DrawLine(xx-1+13*2,yy);
							SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*3, yy);
						}else{
							SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*2, yy);
						}
					}
					break;
				case 128:
					if ( Cent + 32 >= P){
						DrawLine(xx-1+13,yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*2, yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*3, yy);
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*4, yy);
					}
					else{
						SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13, yy);
						if ( Cent + 64 >= P){
							DrawLine(xx-1+13*2,yy);
							SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*3, yy);
							SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*4, yy);
						}else{
							SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*2, yy);
							if ( Cent + 96 >= P){
								DrawLine(xx-1+13*3,yy);
								SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*4, yy);
							}
							else{
								SG.MString.DrawAtCenter("-", fc , FonfSize , xx-1+13*3, yy);
							}
						}
					}
					break;
				default:
					Program.MusicError("不支持的时值: "+Time);
					break;
			}
			// A note that opens a bar gets a bar line just left of it, and the first bar of a row
			// gets two more lines further left.
			if ( isFirst){
				if ( isFirstColumn)
				{
					DrawLine(X-8,yy);
					DrawLine(X-9,yy);
				}
				DrawLine(X-6,yy);
			}

			// The octave dots are drawn last, over the digit and underlines.
			DrawLevel(Level);
			
		}
		
		/// <summary>
		/// Level 5 draws nothing. Higher levels stack dots upward from Y+FonfSize, and lower levels
		/// stack them downward below the underlines. Example: Level 3 with Time 8 gives add=2, so
		/// yy=Y+36 and two dots at Y+36 and Y+41.
		/// </summary>
		private void DrawLevel(int Level)
		{
			if( Level == 5){
				return;
			}
			
			int xx = X+6+2;
				
			if ( Level > 5){
				int Lev = Level - 5;
				for ( int i=0;i<Lev;i++)
				{
					SG.MString.DrawAtCenter(".", fc , FonfSize , xx , Y+FonfSize-i*PerLevelHeight);
				}
			}else{
				int add;
				
				if ( Time<2)add=5;
				else if ( Time<4)add=4;
				else if ( Time<8)add=3;
				else if ( Time<16)add=2;
				else if ( Time<32)add=1;
				else add=0;
				

				int yy  = Y+30+add*PerDLineHeigh;
				int Lev = 5 - Level;
				for ( int i=0;i<Lev;i++)
				{
					SG.MString.DrawAtCenter(".", fc , FonfSize , xx , yy+i*PerLevelHeight);
				}
			}
		}
		
		/// <summary>
		/// The bar line is shifted one pixel left, and its vertical reach depends on the channel:
		/// channel 0 reaches further down, other channels further up.
		/// </summary>
		private void DrawLine( int x, int y)
		{
			if ( owner.Channel == 0)
				SG.MLine.Draw(Color.Black,1,x-1,y-15,x-1,y+25);
			else
				SG.MLine.Draw(Color.Black,1,x-1,y-25,x-1,y+15);
		}
		#endregion
		
		/// <summary>
		/// The point is ignored. The result is the hover state left by the last MouseMove.
		/// </summary>
		public bool MouseDown(PointF p)
		{
			return MouseOn;
		}
		
		public void MouseUp(PointF p)
		{
		}
		
		public void MouseMove(PointF p)
		{
			// Half-open bounds, so a point on the right or bottom edge belongs to the neighbouring
			// box.
			if (p.X >= X && p.X<X+Width && p.Y>=Y&&p.Y<Y+Height){
				MouseOn = true;
			}else{
				MouseOn = false;
			}
		}
	}
}
namespace n_VersionConvert
{
	public static class VersionConvert
	{
		/// <summary>
		/// One decoded record: an opcode in Type with up to two operands.
		/// </summary>
		private class Node
		{
			public const int t_结束乐谱1 = 0xff;
			public const int t_结束乐谱0 = 0x00;
			
			public const int t_发出音符 = 0xfe;
			public const int t_延音 = 0xfd;
			public const int t_延时时值 = 0xfc;
			public const int t_设置音色 = 0xfb;
			public const int t_设置时值单位 = 0xfA;
			public const int t_设置移调偏移 = 0xf9;
			public const int t_设置音节时值 = 0xf8;
			public const int t_设置音量 = 0xf6;
			
			public const int t_连音开始 = 0xf5;
			public const int t_连音结束 = 0xf4;
			public int Type;
			public int Value1,Value2;
			
			public Node( int t)
			{
				Type = t;
			}
		}
		
		/// <summary>
		/// Filled by DecodeArray and read by Convert, so Convert depends on the DecodeArray that
		/// ran just before it.
		/// </summary>
		private static Node[] ToneList ;
		private static int ToneNumber;
		
		public static string GetVersion(string text)
		{
			if ( text.StartsWith("V1 "))
				return "V1";
			else
				return "V0";
		}
		
		/// <summary>
		/// Returns the text between "V1 " and the first ';'. Example: "V1 Song;abc" gives "Song".
		/// Text without the prefix comes back whole.
		/// </summary>
		public static string GetTitle(string text)
		{
			if ( text.StartsWith("V1 ")){
				text = text.Remove(0,3);
				int i = text.IndexOf(";");
				if ( i == -1){
					return text;
				}else{
					return text.Remove(i);	
				}
			}
			else
				return text;
		}
		
		/// <summary>
		/// Returns the part after the first ';' of a "V1 " text, and "" in every other case.
		/// </summary>
		public static string GetMes(string text)
		{
			if ( text.StartsWith("V1 ")){
				text = text.Remove(0,3);
				int i = text.IndexOf(";");
				if ( i == -1){
					return "";
				}else{
					return text.Remove(0,i+1);	
				}
				
			}
			else
				return "";
		}
		
		/// <summary>
		/// Decodes the code list and prefixes the converted codes with a "V1" title line.
		/// </summary>
		public static string Get( string m)
		{
			ToneList = new Node[500];
			
			DecodeArray(m);
			
			return "V1 我的音乐\n"+Convert();
		}
		
		
		private static void DecodeArray( string m)
		{
			if ( m == ""){
				return;
			}
			
			// Newlines and tabs become spaces, then surrounding spaces and commas are trimmed.
			// Example: "0xfe, 60,\n" splits into "0xfe" and "60".
			string am =m.Replace('\n',' ').Replace('\t',' ').Trim(new char[]{' '}).Trim(new char[]{','});
			string[] sl = am.Split(new char[]{','});
			int Length = sl.Length;
			int[] l = new int[Length] ;
			ToneList = new Node[Math.Max(Length, 500)];
			
			// Tokens starting with "0x" are parsed as hex and others as decimal. A token that is
			// neither makes int.Parse throw.
			for ( int i=0;i<sl.Length;i++){
				sl[i] = sl[i].Trim(new char[]{' '});
				if ( sl[i].StartsWith("0x")){
					l[i] = int.Parse( sl[i].Remove(0,2) , System.Globalization.NumberStyles.HexNumber );
				}else{
					l[i] = int.Parse(sl[i]);
				}
			}
			
			ToneNumber = 0;
			// Each opcode consumes itself plus 0, 1 or 2 operands. Unknown codes skip one entry
			// and produce no Node.
			for ( int i=0;i<Length;){
				int t = l[i];
				Node Item = new Node(t);
				//发出音符一个字节
				switch( t){
					case Node.t_结束乐谱0:
					case Node.t_结束乐谱1:
					case Node.t_延音:
					case Node.t_连音开始:
					case Node.t_连音结束:
						i++;
						ToneList[ToneNumber] = Item;
						ToneNumber++;
						break;
					case Node.t_发出音符:
					case Node.t_延时时值:
					case Node.t_设置时值单位:
					case Node.t_设置移调偏移:
					case Node.t_设置音色:
					case Node.t_设置音量:
						Item.Value1 = l[i+1];
						i+=2;
						ToneList[ToneNumber] = Item;
						ToneNumber++;
						break;
					case Node.t_设置音节时值:
						Item.Value1 = l[i+1];
						Item.Value2 = l[i+2];
						i+=3;
						ToneList[ToneNumber] = Item;
						ToneNumber++;
						break;
					default:
						i++;
						break;
				}
			}

		}
		
		/// <summary>
		/// Walks the records until an end marker and emits note and delay values as comma-separated
		/// codes. Timbre, transpose and tie markers are skipped.
		/// </summary>
		private static string Convert()
		{
			
			int DefTimeUnit = 25;
			int DefVolume = 127;
			
			string Msg = "";
			
			int isShortChange = -1;
			int BufNote = 0;
			
			for (int i=0;i<ToneNumber;i++)
			{
				int type = ToneList[i].Type;
				if ( type == Node.t_结束乐谱1 || type == Node.t_结束乐谱0){
					break;	
				}else if ( type == Node.t_发出音符){
					Msg = Msg+ToneList[i].Value1+",";
					BufNote = ToneList[i].Value1;
				}else if ( type == Node.t_设置音量){
					DefVolume = ToneList[i].Value1;
				}else if ( type == Node.t_设置时值单位){
					DefTimeUnit = ToneList[i].Value1;
				}else if ( type == Node.t_延时时值){
					// A t_延音 record only sets a flag. The next delay then re-emits the last note
					// first. Example: fe 60, fc 8, fd, fc 8 gives "60,8,60,8,".
					if ( isShortChange == Node.t_延音){
						Msg = Msg+BufNote+",";
						isShortChange = -1;
					}
					Msg = Msg+ToneList[i].Value1+",";
				}else if ( type == Node.t_设置音色 ||
					type == Node.t_设置移调偏移){
					continue;
				}else if ( type == Node.t_连音开始 ||
					type == Node.t_连音结束 ){
					continue;
				}else if ( type == Node.t_延音){
					isShortChange = Node.t_延音;
				}else if ( type == Node.t_设置音节时值){
					// Packed as Value1 + Value2*16, matching TNodeSet.Open, which reads the low 4
					// bits as PiN and the rest as Fen. Example: 4 and 4 give "253,68,".
					Msg+="253,"+(ToneList[i].Value1+ToneList[i].Value2*16)+",";
				}

			}
			
			
			return Msg;
		}
		
	}
}
