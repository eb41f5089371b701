/*
 * Plots up to three channels of integer samples as line traces over a grid, with each channel kept
 * in a 1000-slot ring filled through Decode. Changes only set NeedRefresh, and Draw rebuilds the
 * cached bitmap when that flag is set, then blits it. RefreshBaseData, which also runs at each
 * Linker.StartRun, sizes the bitmap and view from the control size, and vertical drags move the
 * zero line.
 */
using n_Common;
using n_SG;
using n_SG_MyControl;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace n_SG_MyWaveBox
{

	public class MyWaveBox : MyControl
	{
		public delegate void D_TouchDownEvent(object sender);
		public D_TouchDownEvent TouchDownEvent;

		private const int v_Number = 32;
		public int FontSize;	// 字体大小
		public const int CMD_AddValue=32;	// 添加数据

		public const int CMD_SetChannel = 33;
		public const int CMD_Font = 17;
		private const int MaxLength = 1000;
		private const int CNumber = 3;
		private int[][] DataBuffer;

		/// <summary>
		/// Next write slot per channel, which wraps to 0 after 999.
		/// </summary>
		private int[] Number;
		private int UserNumber;
		private int CurrentChannel;

		private Color[] ColorList;

		private int VisibleNumber;
		private int ZeroLineY;
		private int LastX;
		private int LastY;

		private Bitmap BackBitmap;
		private Graphics g;

		private bool NeedRefresh;


		public MyWaveBox(Color bc, int fs, Color fc, int x, int y, int w, int h)
			:base(x,y,w,h)
		{

			this.BackColor = bc;
			this.ForeColor = fc;
			this.FontSize = fs;

			this.DataBuffer = new int[CNumber][];
			for (int i = 0; i < DataBuffer.Length; i++)
			{
				this.DataBuffer[i] = new int[MaxLength];
			}

			this.Number = new int[CNumber];
			this.CurrentChannel = 0;
			this.UserNumber = CNumber;
			this.ColorList = new Color[CNumber];
			this.ColorList[0] = Color.OrangeRed;
			this.ColorList[1] = Color.Blue;
			this.ColorList[2] = Color.Green;
			this.VisibleNumber = 20;
			this.ZeroLineY = h / 2;

			this.NeedRefresh = false;

			// The starting values above are replaced at once by RefreshBaseData.
			n_Linker.Linker.StartRun += this.RefreshBaseData;
			RefreshBaseData();
		}

		public void RefreshBaseData()
		{
			this.ZeroLineY = this.DL_Height / 2;
			// One sample per 5 pixels, so a 200-pixel-wide box shows 40 samples.
			this.VisibleNumber = this.DL_Width / 5;
			this.BackBitmap = new Bitmap(DL_Width, DL_Height);
			this.g = Graphics.FromImage(BackBitmap);
			this.g.SmoothingMode = SmoothingMode.HighQuality;

			this.NeedRefresh = true;
		}

		public override void Draw()
		{
			int x = this.GetAbsoluteStaX();
			int y = this.GetAbsoluteStaY();

			if (NeedRefresh)
			{
				NeedRefresh = false;
				DrawData();
			}
			SG.MBitmap.Draw(this.BackBitmap, x, y);
		}

		private void DrawData()
		{
			SG.SetObject(this.g);

			SG.MRectangle.Fill(this.BackColor, 0, 0, this.DL_Width, this.DL_Height);
			int i = 1;
			// Grid lines run every 10 pixels both ways from the zero line, darker every tenth. The
			// loop ends only when both lines are off the bitmap, so a moved zero line still gets a
			// full grid: height 100 with zero at 50 stops after i 6, where y1 is -10 and y2 is
			// 110.
			while (true)
			{
				int y1 = this.ZeroLineY - i * 10;
				int y2 = this.ZeroLineY + i * 10;
				if (i % 10 == 0)
				{
					SG.MLine.Draw(Color.Gray, 1, 0, y1, this.DL_Width, y1);
					SG.MLine.Draw(Color.Gray, 1, 0, y2, this.DL_Width, y2);
				}
				else
				{
					SG.MLine.Draw(Color.Silver, 1, 0, y1, this.DL_Width, y1);
					SG.MLine.Draw(Color.Silver, 1, 0, y2, this.DL_Width, y2);
				}
				i++;
				if ((y1 < 0) && (y2 > this.DL_Height))
				{
					break;
				}
			}


			SG.MLine.Draw(Color.Black, 1, 0, this.ZeroLineY, this.DL_Width, this.ZeroLineY);

			// Channels are drawn from last to first, so channel 0 ends up on top.
			for (int c = UserNumber - 1; c >= 0; c--)
			{
				// Walks backwards from the newest sample, drawn at the left edge, and wraps
				// through slot 999. Slots never written hold 0 and plot on the zero line, and
				// values are subtracted from ZeroLineY, so positive samples rise.
				for (int x0 = Number[c] - 1, i0 = 0; i0 < this.VisibleNumber; i0++, x0--)
				{
					if (x0 < 0)
					{
						x0 = 999;
					}
					int x0b = x0 - 1;
					if (x0b < 0)
					{
						x0b = 999;
					}
					int y0 = DataBuffer[c][x0];
					int y0b = DataBuffer[c][x0b];
					int x = i0 * this.DL_Width / this.VisibleNumber;
					int xb = (i0 + 1) * this.DL_Width / this.VisibleNumber;
					SG.MLine.Draw(this.ColorList[c], 1, x, this.ZeroLineY - y0, xb, this.ZeroLineY - y0b);
				}

			}

			SG.SetPreObject();
		}


		public override bool TouchDown(int x, int y)
		{
			if (this.Contain(x, y))
			{
				this.isTouchDown = true;

				this.LastX = x;
				this.LastY = y;

				if (this.TouchDownEvent != null)
				{
					this.TouchDownEvent(this);
				}
			}
			else
			{
				this.isTouchDown = false;
			}
			return isTouchDown;
		}


		public override void TouchUp(int x, int y)
		{
			isTouchDown = false;
		}


		public override Boolean TouchMove(int x, int y)
		{
			if (isTouchDown)
			{
				this.ZeroLineY += y - this.LastY;
				this.LastX = x;
				this.LastY = y;

				this.NeedRefresh = true;
			}

			// Always reports the move as not consumed.
			return false;
		}

		public override void Decode(int Command, Byte[] Buffer)
		{
			if ((Command == 16) || (Command == CMD_Font)) //0x11
			{
				string s = DecodeGBK(Buffer);
				if (Command == CMD_Font)
				{
					System.Drawing.Font f = Common.GetFontFromString(s);
					this.FontSize = (int)f.Size;
				}
			}
			else if (Command == CMD_SetChannel)
			{
				// Channel numbers arrive 1-based and are clamped to 0..2: 1 selects slot 0, 0 also
				// gives 0, and 7 gives 2.
				this.CurrentChannel = SwitchData(Buffer, 4) - 1;
				if (this.CurrentChannel < 0)
				{
					this.CurrentChannel = 0;
				}
				if (this.CurrentChannel >= CNumber)
				{
					this.CurrentChannel = CNumber - 1;
				}
			}
			else if (Command == CMD_AddValue)
			{
				int d = SwitchData(Buffer, 4);
				// Advancing modulo 1000 means that after slot 999, writing resumes at 0 over the
				// oldest sample.
				this.DataBuffer[CurrentChannel][this.Number[CurrentChannel]] = d;
				this.Number[CurrentChannel]++;
				this.Number[CurrentChannel] %= MaxLength;

				this.NeedRefresh = true;
			}
			else
			{
				V_Decode(Command, Buffer);
				// After generic decoding, channel 0 takes the current ForeColor.
				this.ColorList[0] = this.ForeColor;
			}
		}

	}
}
