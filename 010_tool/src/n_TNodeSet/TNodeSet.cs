/*
 * Holds one track's notes in a growable TNodeList, where only the first TNodeListLength entries
 * count, and converts them to and from a comma-separated code stream. Open and Save share the
 * record layout: 254 DoEqual TimeTick, 253 packed PiN/Fen, 127 volume, 126 with one ignored value,
 * then tone,time pairs with 128 added to a tied tone. Layout is incremental: StartRefreshSize
 * resets the cursor, and RefreshSizeOk positions one note per call until it returns true. That
 * fills the positions and bar flags that Draw and the notes' own Draw rely on. The selection is
 * static and shared by all tracks.
 */
using System;
using n_Node;
using n_Main;
using n_MusicFunction;
using n_SG;
using System.Drawing;

namespace n_TNodeSet
{
	///<summary>乐谱音符集合</summary>
	public class TNodeSet
	{
		#region 变量定义
		
		private static TNode v_SelectedTNode;
		public TNode[] TNodeList;
		public int TNodeListLength;
		public int PlayIndex;
		public int Volume;
		#endregion
		
		#region 列表事件定义
		/// <summary>
		/// Called on every SelectedTNode assignment, including null.
		/// </summary>
		public static D_SelChanged d_SelChanged;
		public delegate void D_SelChanged();

		
		public static TNode SelectedTNode{
			set{
				v_SelectedTNode = value;
				if ( d_SelChanged != null){
					d_SelChanged();
				}
			}
			get{
				return v_SelectedTNode;
			}
		}
		#endregion
		
		public int NumberPerLine;
		public int Channel;
		/// <summary>
		/// Also resets the shared TNode.PiN and Fen to 4 and clears the selection, which affects
		/// every track.
		/// </summary>
		public TNodeSet( int i)
		{
			TNodeList = new TNode[500];
			TNodeListLength = 0;
			Channel = i ;
			SelectedTNode = null;
			NumberPerLine = 7;
			TNode.PiN = 4;
			TNode.Fen = 4;
			PlayIndex = -1;
		}
		
		
		/// <summary>
		/// 保存一个音轨的乐谱
		/// </summary>
		public string Save()
		{
			// Example output with PiN=4, Fen=4: "254,d,t,253,68,127,v,126,0," followed by pairs. A
			// tied tone 5 of time 32 adds "133,32,".
			string Text = "";
			Text = Text + "254," + TNode.DoEqual + "," + TNode.TimeTick + ",";
			Text = Text + "253," + (TNode.Fen * 16 + TNode.PiN) + ",";
			Text = Text + "127," + Volume + ",";
			Text = Text + "126," + 0 + ",";
			//保存所有音符
			for ( int i=0;i<TNodeListLength;i++){
				Text = Text + (TNodeList[i].LianYin?128+TNodeList[i].Tone:TNodeList[i].Tone)+","+TNodeList[i].Time+","; 
			}
			return Text;
		}
		
		#region 打开和目录
		public int CX;
		int CY,CI,Percent,cent,JNumber;
		bool isfirst,isfirstclm;
		public bool isPerNoteEnd;
		/// <summary>
		/// Old files have 6 subtracted from every non-zero tone before the tie bit is split off.
		/// </summary>
		public void Open(string Text, bool Old)
		{
			string [] Num = Text.TrimEnd(new char[]{','}).Split(new char[]{','});
			Clear();
			
			for ( int i=0;i<Num.Length;i++){
				Num[i] = Num[i].Trim(new char[]{'\n'});
				if ( Num[i].StartsWith("0x")){
					Num[i] = int.Parse( Num[i].Remove(0,2) , System.Globalization.NumberStyles.HexNumber ).ToString();
				}
			}
			
			for ( int i=0;i<Num.Length;i++){
				int n = int.Parse(Num[i]);
				// Each record is chosen by its first value, and any value that is not a header
				// code starts a tone,time pair.
				if ( n == 254){
					TNode.DoEqual = int.Parse(Num[i+1]);
					TNode.TimeTick = int.Parse(Num[i+2]);
					i+=2;
				}else if ( n == 253){
					int pf = int.Parse(Num[i+1]);
					TNode.PiN = pf % 16;
					TNode.Fen = pf / 16;
					i++;
				}else if ( n == 127){
					Volume = int.Parse(Num[i+1]);
					i++;
				}else if ( n == 126){
					i++;
				}else{
					int t = int.Parse(Num[i+1]);
					if ( Old && n != 0){
						n -= 6;
					}
					// Example: 133 splits into tone 5 with the tie flag set.
					AddEnd ( n & 127 , t,(n & 128) != 0);
					i++;
				}
			}
		}
		
		/// <summary>
		/// Only the count is reset; the old TNode references stay in the array until they are
		/// overwritten.
		/// </summary>
		public void Clear()
		{
			TNodeListLength = 0;
			SelectedTNode = null;
		}
		#endregion
		
		#region 添加删除
		/// <summary>
		/// 添加一个和音到指定位置
		/// </summary>
		public void Add( int ToneIndex , int Time)
		{
			for ( int i=0;i<TNodeListLength;i++){
				if ( TNodeList[i] == SelectedTNode){
					
					if (TNodeListLength == TNodeList.Length) Array.Resize(ref TNodeList, TNodeList.Length * 2);
					TNodeListLength ++;
				
					for ( int j=TNodeListLength-2;j>i;j--){
						TNodeList[j+1] = TNodeList[j];	
					}
					
					TNodeList[i+1] = new TNode ( this,ToneIndex , Time); 
					SelectedTNode = TNodeList[i+1];
					return;
				}
			}	

		}
		
		/// <summary>
		/// 添加一个和音到最后
		/// </summary>
		public void AddEnd( int ToneIndex , int Time,bool ly)
		{
			if (TNodeListLength == TNodeList.Length) Array.Resize(ref TNodeList, TNodeList.Length * 2);
			TNodeList[TNodeListLength] = new TNode ( this,ToneIndex , Time); 
			TNodeList[TNodeListLength].LianYin = ly;
			TNodeListLength ++;
		}
		
		/// <summary>
		/// 删除选中的和音symbol
		/// </summary>
		public void Delete()
		{
			for ( int i=0;i<TNodeListLength;i++){
				if ( TNodeList[i] == SelectedTNode){
					
					for ( int j=i;j<TNodeListLength-1;j++){
						TNodeList[j] = TNodeList[j+1];	
					}
					
					TNodeListLength --;
				
					if ( i >= TNodeListLength){
						SelectedTNode = null;	
					}else{
						SelectedTNode = TNodeList[i];	
					}	
					return;
				}
			}			
		}		
		#endregion
		#region 重新计算大小和位置
		/// <summary>
		/// Each channel's first row starts 50 pixels lower than the previous channel's.
		/// </summary>
		public void StartRefreshSize()
		{
			
			CI = 0;
			CX = 20;
			CY = 50+50*Channel;
			
			isfirst = true;
			isfirstclm = true;
			Percent = TNode.GetPercent();
			cent = 0;
			Program.MusicTimeWarning("");
			JNumber = 0;

		}
		/// <summary>
		/// Width is 13 pixels per column from MusicFunction.NumberOfTime. Overrunning the bar marks
		/// a time error, carries the excess into the next bar and adds a gap column. Exactly
		/// filling it marks isEnd and makes the next note open a bar. Every NumberPerLine bars the
		/// row wraps 120 pixels down. Example: Percent 128 with times 64 and 64 gives the second
		/// note Cent 64 and isEnd.
		/// </summary>
		public bool RefreshSizeOk()
		{
		
			if ( CI<TNodeListLength){
			TNodeList[CI].TimeError = false;
			TNodeList[CI].Cent = cent;
			int wd = 13 * MusicFunction.NumberOfTime(TNodeList[CI].Time);
				
			cent += TNodeList[CI].Time;
			if(cent>Percent){
					Program.MusicTimeWarning("第"+CI+"个音符时值超出了一个小节, 如果需要跨小节演奏同一音符, 请拆分成两个音符, 并设置好第一个音的连音标志");
					TNodeList[CI].TimeError = true;
					cent-=Percent;
					wd+=13;
					JNumber ++ ;
					if ( JNumber % NumberPerLine == 0){
						CY += 120;
						CX = 20;
					}
			}
			
			TNodeList[CI].isFirst = isfirst;
			TNodeList[CI].isEnd = false;
			TNodeList[CI].isFirstColumn = isfirstclm;
			
			isfirst = false;
			isfirstclm = false;
			
			TNodeList[CI].X = CX;
			TNodeList[CI].Y = CY;
			TNodeList[CI].Width = wd;
			TNodeList[CI].Height = 50;
			
			CX += wd;
			
			if ( cent >=  Percent){
				cent-=Percent;
				CX+=13;
				
				JNumber++;
				TNodeList[CI].isEnd = true;
				isPerNoteEnd = true;
				isfirst = true;

				if ( JNumber % NumberPerLine == 0){
						CY += 120;
						CX = 20;
						isfirstclm = true;
					}
			}else{
				isPerNoteEnd = false;
			}
			}
			
			CI++;
			if ( CI>=TNodeListLength){
				isPerNoteEnd = true;
				return true;
			}
			
			return false;
			
			
		}
		#endregion
		#region 鼠标事件转发
		/// <summary>
		/// If several notes report hover, the last one in list order wins.
		/// </summary>
		public TNode MouseDown(PointF p)
		{
			TNode Node = null;
			for ( int i=0;i<TNodeListLength;i++){
				bool Ok = TNodeList[i].MouseDown(p);
				if ( Ok){
					Node = TNodeList[i];
				}
			}
			return Node;
		}
		
		public void MouseUp(PointF p)
		{
			for ( int i=0;i<TNodeListLength;i++){
				TNodeList[i].MouseUp(p);
			}
		}
		
		public void MouseMove(PointF p)
		{
			for ( int i=0;i<TNodeListLength;i++){
				TNodeList[i].MouseMove(p);
			}
		}
		#endregion
		
		/// <summary>
		/// A run of tied notes remembers its first note and draws the curve when the next untied
		/// note, or the last note, is reached. If that note starts a row, two half-curves are drawn
		/// instead. The selected note is painted again at the end so its highlight stays on top.
		/// </summary>
		public void Draw()
		{
			TNode Note1 = null;
			for(int i=0;i<TNodeListLength;i++){
				if ( TNodeList[i].LianYin&&i!=TNodeListLength-1){
					if ( Note1 == null){
						Note1 = TNodeList[i];
					}
				}else{
					if ( Note1!=null){
						int x01 = Note1.X+6;
						int y01 = Note1.Y+7;
						int x02 = x01+20;
						int y02 = y01-4;
						if ( TNodeList[i].isFirstColumn){
							SG.g.DrawBezier(Pens.Black , x01,y01,x01+3,y01-4,x02-5,y02,x02,y02);
							x02 = TNodeList[i].X+6;
							y02 = TNodeList[i].Y+7;
							x01 = x02-20;
							y01 = y02-4;
							SG.g.DrawBezier(Pens.Black , x01,y01,x01+5,y01,x02-3,y02-4,x02,y02);	
						}else{
							SG.g.DrawBezier(Pens.Black , x01,y01,x01+3,y01-4,TNodeList[i].X+6-3,TNodeList[i].Y+7-4,TNodeList[i].X+6,TNodeList[i].Y+7);
						}
						Note1 = null;
					}
				}	
				TNodeList[i].Draw( false , i == PlayIndex);	
			}
			if ( SelectedTNode != null)
				SelectedTNode.Draw( true , false);
		}
	}
}
