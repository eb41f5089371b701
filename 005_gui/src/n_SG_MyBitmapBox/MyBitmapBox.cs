/*
 * Simulates a dot-matrix display as a grid of PerWidth-pixel cells: LineNumber columns by
 * AreaNumber pages, where each page is eight rows held in one byte. Commands arrive through
 * Decode, which writes bytes into ImageBuffer and flags them in ChangeList. DrawData repaints only
 * the flagged bytes into the off-screen BackBitmap, and Draw copies that bitmap to the screen each
 * frame. RefreshBaseData rebuilds the bitmap, the grid lines and both buffers, once at
 * construction and again on every Linker.StartRun.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using n_SG;
using n_Linker;

namespace n_SG_MyBitmapBox
{
	public class MyBitmapBox : n_SG_MyControl.MyControl
	{

		/// <summary>
		/// Register address answered by ExRead with the byte latched by CMD_SetAddr.
		/// </summary>
		private const int v_MapValue = 16;
		private const int CMD_Clear = 17;
		private const int CMD_SetValue = 18;
		private const int CMD_SetAddr = 19;
		/// <summary>
		/// Byte copied out of ImageBuffer by CMD_SetAddr, or 0 if that address was out of range.
		/// </summary>
		private int DL_MapValue;

		private System.Drawing.Brush BackBrush, ForeBrush;
		private System.Drawing.Bitmap BackBitmap;
		private System.Drawing.Graphics g;
		private bool NeedRefresh;
		private int CurrentArea;
		private int CurrentLine;
		/// <summary>
		/// Indexed [column, page]. Bit 0 of a byte is the top row of its page and bit 7 the bottom
		/// row.
		/// </summary>
		private int[,] ImageBuffer;
		/// <summary>
		/// Dirty flags. DrawData repaints only the bytes set here and then clears them.
		/// </summary>
		private bool[,] ChangeList;
		public int LineNumber;
		public int AreaNumber;
		int PerWidth;

		public MyBitmapBox(Color bc,Color fc, int x, int y, int w, int h) : base(x, y, w, h)
		{
			BackColor = bc;
			ForeColor = fc;
			PerWidth = 8;
			CurrentArea = 0;
			CurrentLine = 0;
			NeedRefresh = false;
			Linker.StartRun += RefreshBaseData;

			RefreshBaseData();
		}


		public void RefreshBaseData()
		{
			BackBrush = new System.Drawing.SolidBrush(BackColor);
			ForeBrush = new System.Drawing.SolidBrush(ForeColor);

			BackBitmap = new Bitmap(DL_Width, DL_Height);
			g = Graphics.FromImage(BackBitmap);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
			g.Clear(Color.Transparent);


			// Subtracting 1 keeps room for the closing grid line. With a width of 130 and PerWidth
			// 8, there are 129/8 = 16 columns and offsetDX = (130-128)/2 = 1.
			LineNumber = (DL_Width - 1)/ PerWidth;
			// Whole cell rows are counted first, then grouped into pages of eight. Rows left over
			// that do not fill a page are dropped, so a height of 100 gives 12 rows and 1 page.
			AreaNumber = ((DL_Height - 1) / PerWidth)/8;

			ImageBuffer = new int[LineNumber, AreaNumber];
			ChangeList = new bool[LineNumber, AreaNumber];

			int offsetDX = (DL_Width - LineNumber*PerWidth)/2;
			int offsetDY = (DL_Height - AreaNumber * 8* PerWidth)/2;

			// LineNumber+1 vertical lines bound LineNumber columns. The horizontal loop below does
			// the same for AreaNumber*8 rows.
			for (int i = 0; i < (LineNumber + 1); i++)
			{
				int x = (offsetDX + i * PerWidth);
				g.DrawLine(Pens.Gray, x, offsetDY, x, offsetDY + AreaNumber * 8 * PerWidth);
			}

			for (int i = 0; i < (AreaNumber*8 + 1); i++)
			{
				int y = (offsetDY + i * PerWidth);
				g.DrawLine(Pens.Gray, offsetDX, y, offsetDX + LineNumber * PerWidth, y);
			}

			ClearImage();

			NeedRefresh = true;
		}

		/// <summary>
		/// Zeroes every byte and flags it as changed, then repaints at once. While SG is not
		/// running and the grid has room, it writes a fixed pattern into columns 1–6 of page 0.
		/// </summary>
		private void ClearImage()
		{
			for (int i = 0; i < LineNumber; i++)
			{
				for (int j = 0; j < AreaNumber; j++)
				{
					ImageBuffer[i, j] = 0;
					ChangeList[i, j] = true;
				}
			}

			if (!SG.Running && LineNumber >= 8 && AreaNumber >= 1)
			{
			ImageBuffer[1, 0] = 0b00100100;
			ImageBuffer[2, 0] = 0b01000000;
			ImageBuffer[3, 0] = 0b10000000;
			ImageBuffer[4, 0] = 0b10000000;
			ImageBuffer[5, 0] = 0b01000000;
			ImageBuffer[6, 0] = 0b00100100;
			}
			DrawData();
		}

		/// <summary>
		/// Pending changes from Decode are painted into BackBitmap before it is copied out.
		/// </summary>
		public override void Draw()
		{
			int ax = (GetAbsoluteStaX());
			int ay = (GetAbsoluteStaY());

			if (NeedRefresh)
			{
				NeedRefresh = false;
				DrawData();
			}

			SG.MBitmap.Draw(BackBitmap, ax, ay);
		}

		/// <summary>
		/// The repaint is bracketed by SG.SetObject(g) and SG.SetPreObject(). Each cell is inset by
		/// one pixel so the grid lines stay visible. For example, d = 0b101 at column 2, page 1
		/// fills rows 8 and 10 of column 2 with ForeBrush and rows 9 and 11–15 with BackBrush.
		/// </summary>
		private void DrawData()
		{
			SG.SetObject(g);

			int offsetDX = (DL_Width - LineNumber * PerWidth) / 2;
			int offsetDY = (DL_Height - AreaNumber * 8* PerWidth) / 2;

			for (int i = 0; i < LineNumber; i++)
			{
				for (int j = 0; j < AreaNumber; j++)
				{
					if (!ChangeList[i, j]) continue;
					ChangeList[i, j] = false;
					int d = ImageBuffer[i, j];

					for (int m = 0; m < 8; m++)
					{
						int rx = i;
						int ry = j * 8 + m;

						rx =  (offsetDX + rx * PerWidth) + 1;
						ry =  (offsetDY + ry * PerWidth) + 1;

						if ((d & 0x01) != 0)
						{
							g.FillRectangle(ForeBrush, rx, ry, PerWidth - 1, PerWidth - 1);
						}
						else
						{
							g.FillRectangle(BackBrush, rx, ry, PerWidth - 1, PerWidth - 1);
						}
						d = d >> 1;
					}
				}
			}
			SG.SetPreObject();
		}

		/// <summary>
		/// The control ignores touches.
		/// </summary>
		public override bool TouchDown(int x, int y)
		{
			return false;
		}

		public override void TouchUp(int x, int y)
		{
			isTouchDown = false;
		}

		public override bool TouchMove(int x, int y)
		{
			return false;
		}
		/// <summary>
		/// The payload starts at Buffer[4]. For CMD_SetValue, bytes 4–5 give the column (low byte
		/// first), byte 6 the page and byte 7 the value. Bytes 44, 1, 0, 255 would set column 300,
		/// page 0 to all eight pixels lit. Out-of-range addresses are ignored.
		/// </summary>
		public override void Decode(int Command, byte[] Buffer)
		{
			switch (Command)
			{
				case CMD_Clear:
					ClearImage();
					break;
				case CMD_SetValue:
					{
						int a = Buffer[4];
						int b = Buffer[4+1];
						int c = Buffer[4+2];
						int d = Buffer[4+3];
						int line = a + b * 256;
						if (line >= LineNumber || c >= AreaNumber)
						{
							break;
						}
						ImageBuffer[line, c] = d;
						ChangeList[line, c] = true;
						NeedRefresh = true;
						break;

					}
				// Latches the current byte at the given column and page, so a later read of
				// v_MapValue returns it. The value is not refreshed if that byte changes
				// afterwards.
				case CMD_SetAddr:
					{
						int a = Buffer[4];
						int b = Buffer[4 + 1];
						int c = Buffer[4 + 2];
						CurrentLine =a +256 *b;

						CurrentArea = c;
						if (CurrentLine < LineNumber && CurrentArea < AreaNumber)
						{
							DL_MapValue = ImageBuffer[CurrentLine, CurrentArea];
						}
						else
						{
							DL_MapValue = 0;
						}

						break;
					}
				// Other commands go to the shared register protocol in the base class.
				default: V_Decode(Command, Buffer); break;
			}
		}

		/// <summary>
		/// Only v_MapValue is readable here. Any other address is logged as a read error and
		/// returns 0.
		/// </summary>
		protected override int ExRead(int Addr)
		{
			int a = Addr;
			switch (a)
			{
				case v_MapValue: return DL_MapValue;
				default: VCodeReadError(Addr); break;
			}
			return 0;
		}
	}
}
