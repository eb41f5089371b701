/*
 * Edits a monochrome dot image in a modal dialog and converts it to and from comma-separated page
 * bytes. RunBitmap sets the size boxes, decodes the text into Dots and blocks in ShowDialog. While
 * the dialog is open, clicks toggle cells and size changes reshape Dots. Only after OK is Dots
 * re-encoded and drawn into MPanel.back. Decode, Encode and ToBitmap are static and need no open
 * dialog.
 */
namespace n_LatticeForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//点阵图片的编辑窗口
	//数据格式: V1_RightDown,0,0,宽低字节,宽高字节,高,0,0,0,0, 之后每8行为一页, 每页从左到右每列一个字节 (最低位在上)
	public class LatticeForm : Form
	{
		/// <summary>
		/// Bitmap pixels per dot in ToBitmap. The editor instead draws each cell Cell pixels wide
		/// and fills one pixel less, leaving a grid gap.
		/// </summary>
		const int Dot = 4;
		const int Cell = 12;

		//编辑结果的图片
		public class LatticePanel : Panel
		{
			public Bitmap back;
		}
		public LatticePanel MPanel;

		NumericUpDown WBox, HBox;
		bool[,] Dots;
		/// <summary>
		/// Set only by the OK button, so closing the dialog any other way makes RunBitmap return
		/// false.
		/// </summary>
		bool Ok;

		public LatticeForm()
		{
			Text = "点阵图片";
			ClientSize = new Size(520, 460);
			StartPosition = FormStartPosition.CenterScreen;
			WBox = new NumericUpDown();
			WBox.SetBounds(10, 10, 70, 24);
			WBox.Minimum = 1;
			WBox.Maximum = 128;
			HBox = new NumericUpDown();
			HBox.SetBounds(90, 10, 70, 24);
			HBox.Minimum = 1;
			HBox.Maximum = 64;
			WBox.ValueChanged += delegate { ResizeDots((int)WBox.Value, (int)HBox.Value); };
			HBox.ValueChanged += delegate { ResizeDots((int)WBox.Value, (int)HBox.Value); };
			MPanel = new LatticePanel();
			MPanel.SetBounds(10, 40, 500, 370);
			MPanel.AutoScroll = true;
			MPanel.Paint += delegate(object s, PaintEventArgs e) { DrawGrid(e.Graphics); };
			MPanel.MouseDown += delegate(object s, MouseEventArgs e) {
				// Integer division maps pixels to a cell, e.g. a click at (30, 13) toggles Dots[2,
				// 1]. Clicks right of or below the grid are ignored.
				int x = e.X / Cell, y = e.Y / Cell;
				if (x < Dots.GetLength(0) && y < Dots.GetLength(1)) {
					Dots[x, y] = !Dots[x, y];
					MPanel.Invalidate();
				}
			};
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(430, 420, 80, 28);
			ok.Click += delegate { Ok = true; DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { WBox, HBox, MPanel, ok });
			Dots = new bool[8, 8];
		}

		void ResizeDots(int w, int h)
		{
			// Keeps the overlapping corner of the old grid. Growing adds cleared cells, and
			// shrinking drops the outer rows and columns.
			bool[,] n = new bool[w, h];
			for (int x = 0; x < w && x < Dots.GetLength(0); x++) {
				for (int y = 0; y < h && y < Dots.GetLength(1); y++) {
					n[x, y] = Dots[x, y];
				}
			}
			Dots = n;
			MPanel.Invalidate();
		}

		void DrawGrid(Graphics g)
		{
			for (int x = 0; x < Dots.GetLength(0); x++) {
				for (int y = 0; y < Dots.GetLength(1); y++) {
					g.FillRectangle(Dots[x, y] ? Brushes.Black : Brushes.WhiteSmoke, x * Cell, y * Cell, Cell - 1, Cell - 1);
				}
			}
		}

		//点阵数据 -> 点
		public static bool[,] Decode(int w, int h, string Value)
		{
			bool[,] d = new bool[w, h];
			if (Value == null || !Value.StartsWith("V1_RightDown")) {
				return d;
			}
			string[] s = Value.Replace("\n", "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			// Index 10 skips the ten header fields. A byte missing at the end reads as 0.
			int n = 10;
			for (int p = 0; p < (h + 7) / 8; p++) {
				for (int x = 0; x < w; x++, n++) {
					int b = n < s.Length ? int.Parse(s[n].Trim()) : 0;
					// Bit k is row p*8+k, with the lowest bit on top. For h = 10 the second page
					// uses only bits 0 and 1.
					for (int k = 0; k < 8 && p * 8 + k < h; k++) {
						d[x, p * 8 + k] = (b & (1 << k)) != 0;
					}
				}
			}
			return d;
		}

		//点 -> 点阵数据
		public static string Encode(bool[,] d)
		{
			int w = d.GetLength(0), h = d.GetLength(1);
			// Width is split into a low and a high byte. Example: a 16x16 grid with only d[3,12]
			// set gives width fields 16,0. On the second page its fourth byte is 16, since row 12
			// is bit 4 of that page.
			string s = "V1_RightDown,0,0," + w % 256 + "," + w / 256 + "," + h + ",0,0,0,0,\n";
			for (int p = 0; p < (h + 7) / 8; p++) {
				for (int x = 0; x < w; x++) {
					int b = 0;
					for (int k = 0; k < 8 && p * 8 + k < h; k++) {
						if (d[x, p * 8 + k]) b |= 1 << k;
					}
					s += b + ",";
				}
				s += "\n";
			}
			return s.TrimEnd('\n');
		}

		public static Bitmap ToBitmap(bool[,] d)
		{
			Bitmap b = new Bitmap(d.GetLength(0) * Dot, d.GetLength(1) * Dot);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Color.White);
			for (int x = 0; x < d.GetLength(0); x++) {
				for (int y = 0; y < d.GetLength(1); y++) {
					if (d[x, y]) g.FillRectangle(Brushes.Black, x * Dot, y * Dot, Dot, Dot);
				}
			}
			g.Dispose();
			return b;
		}

		public Bitmap GetBitmap(int w, int h, string Value)
		{
			return ToBitmap(Decode(w, h, Value));
		}

		//编辑点阵, 确定时更新宽高和数据并返回true
		public bool RunBitmap(string Value, ref int w, ref int h, ref string NewValue, ref string Value1)
		{
			Ok = false;
			// w must be 1..128 and h 1..64, or NumericUpDown throws. The resizes these assignments
			// trigger run before Decode replaces Dots, so they leave no trace in the edited image.
			WBox.Value = w;
			HBox.Value = h;
			Dots = Decode(w, h, Value);
			ShowDialog();
			if (!Ok) return false;
			w = Dots.GetLength(0);
			h = Dots.GetLength(1);
			NewValue = Encode(Dots);
			MPanel.back = ToBitmap(Dots);
			return true;
		}
	}
}
