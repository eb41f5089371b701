/*
 * A dialog that draws the typed text in one pixel size and turns it into a black-and-white lattice
 * in LatticeForm's encoding. GetBitmap turns stored lattice data back into an image with the same
 * helpers.
 */
namespace n_FontForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_LatticeForm;

	//字体变量: 把输入的文字按选择的字体生成点阵 (数据格式同点阵图片, 所有文字横向排列)
	public class FontForm : Form
	{
		TextBox TextBox1;
		NumericUpDown SizeBox;
		bool Ok;

		public FontForm()
		{
			Text = "字体";
			ClientSize = new Size(360, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			TextBox1 = new TextBox();
			TextBox1.SetBounds(10, 10, 340, 24);
			SizeBox = new NumericUpDown();
			SizeBox.SetBounds(10, 45, 80, 24);
			SizeBox.Minimum = 8;
			SizeBox.Maximum = 64;
			SizeBox.Value = 16;
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(270, 75, 80, 28);
			ok.Click += delegate { Ok = true; DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { TextBox1, SizeBox, ok });
		}

		public Bitmap GetBitmap(int w, int h, string Value)
		{
			return LatticeForm.ToBitmap(LatticeForm.Decode(w, h, Value));
		}

		//生成文字的点阵, 确定时更新宽高和数据并返回true
		public bool RunBitmap(string Value, ref int w, ref int h, ref string NewValue)
		{
			// Ok is reset on every run, so closing the window without the button counts as a
			// cancel.
			Ok = false;
			ShowDialog();
			if (!Ok || TextBox1.Text == "") return false;
			int size = (int)SizeBox.Value;
			Font f = new Font("宋体", size, GraphicsUnit.Pixel);
			// The width allows one size-by-size square per character. For example, three
			// characters at 16 give a 48×16 bitmap.
			Bitmap b = new Bitmap(size * TextBox1.Text.Length, size);
			Graphics g = Graphics.FromImage(b);
			g.Clear(Color.White);
			g.DrawString(TextBox1.Text, f, Brushes.Black, 0, 0);
			g.Dispose();
			bool[,] d = new bool[b.Width, b.Height];
			for (int x = 0; x < b.Width; x++) {
				for (int y = 0; y < b.Height; y++) {
					// Pixels darker than half brightness become set points.
					d[x, y] = b.GetPixel(x, y).GetBrightness() < 0.5f;
				}
			}
			// w and h are changed only on success; on cancel the caller's values stay.
			w = b.Width;
			h = b.Height;
			NewValue = LatticeForm.Encode(d);
			return true;
		}
	}
}
