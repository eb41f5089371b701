using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using n_GPanel;
using n_Map;
using n_mainForm;
using n_OS;
using n_ShopForm;
using n_Trans;
using Xunit;

namespace linkboy.Tests
{
	//80.GameBox on its shipped history/ tree: root (280x180) with 学堂 (-0.22,0.05) and 小铺 (0.22,0.05)
	public class GameBoxTests
	{
		/// <summary>
		/// ShopBox is set before the main form is built; the click test expects Program.ShopBox to
		/// be the form that shows.
		/// </summary>
		static MainForm Start()
		{
			OS.Init();
			n_mainForm.Program.ShopBox = new ShopForm();
			var f = new MainForm();
			f.Show();
			// Lets the form handle its show and layout messages before a test reads the panel
			// size.
			Application.DoEvents();
			return f;
		}

		//the panel raises the event as WinForms does
		static void Mouse(string ev, MouseButtons b, Point p, int delta = 0)
		{
			// Invokes the protected On<ev> handler, so the panel reacts as it would to a real
			// event with a click count of 1.
			typeof(Control).GetMethod("On" + ev, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(MainForm.myGPanel, new object[] { new MouseEventArgs(b, 1, p.X, p.Y, delta) });
		}

		//screen point of a map centred at (px,py) of the root map
		static Point At(double px, double py)
		{
			GPanel p = MainForm.myGPanel;
			// k converts a fraction of the root image to screen pixels. With k = 1 and a 280-wide
			// image, px = 0.22 lies 61 px right of centre (61.6 truncated).
			double k = Trans.GetFZTrans(0) * p.Rootmap.Scale;
			return new Point(p.Width / 2 + (int)(px * p.Rootmap.BackImg.Width * k), p.Height / 2 + (int)(py * p.Rootmap.BackImg.Height * k));
		}

		static void Click(Point p)
		{
			// Same order as a real click: move, then press, then release.
			Mouse("MouseMove", MouseButtons.None, p);
			Mouse("MouseDown", MouseButtons.Left, p);
			Mouse("MouseUp", MouseButtons.Left, p);
		}

		[Fact]
		public void DrawsTheRootMapWithItsChildMaps()
		{
			var f = Start();
			GPanel p = MainForm.myGPanel;
			var bmp = new Bitmap(p.Width, p.Height);
			//the first paint finds the map to start from, the second draws
			p.DrawToBitmap(bmp, new Rectangle(0, 0, p.Width, p.Height));
			p.DrawToBitmap(bmp, new Rectangle(0, 0, p.Width, p.Height));
			// The mask drops alpha, so only RGB is compared.
			Func<Point, int> rgb = q => bmp.GetPixel(q.X, q.Y).ToArgb() & 0xffffff;
			// Samples the root background above the children and the centre of each child map.
			Assert.Equal(new[] { 0xdfe9f3, 0xbfe3c0, 0xf6d5a8 }, new[] { rgb(At(0, -0.4)), rgb(At(-0.22, 0.05)), rgb(At(0.22, 0.05)) });
			f.Close();

			//a map folder of eleven child maps (学堂 eleven times)
			string h = OS.SystemRoot + "history" + OS.PATH_S, dir = Path.Combine(Path.GetTempPath(), "lb-map-" + System.Diagnostics.Process.GetCurrentProcess().Id) + OS.PATH_S;
			// i = 0 is the map folder itself with the root mes.txt. Folders 1..11 are copies of
			// 学堂.
			for (int i = 0; i <= 11; i++) {
				string d = i == 0 ? dir : dir + i + OS.PATH_S;
				Directory.CreateDirectory(d);
				File.Copy(h + (i == 0 ? "" : "学堂" + OS.PATH_S) + "mes.txt", d + "mes.txt", true);
				File.Copy(h + "back.png", d + "back.png", true);
			}
			// Splitting on '\n' leaves an empty piece after the last newline, hence the -1.
			Assert.Equal(12, new Map(null, dir, 1E14, 0, 0, 0, 0).GetConfig(0).Split('\n').Length - 1);
			Directory.Delete(dir, true);
		}

		//the dot list: a dot for each 10x10 cell whose middle is not the background, drawn scaled into the root map's rectangle
		[Fact]
		public void DotListDrawsTheCellsThatAreNotBackground()
		{
			// A 40x20 image is 4x2 cells of 10. The black square fills only cell (2,1), so there
			// is one dot.
			var img = new Bitmap(40, 20);
			using (Graphics g = Graphics.FromImage(img)) {
				g.Clear(Color.White);
				g.FillRectangle(Brushes.Black, 20, 10, 10, 10);
			}
			n_DotList.World.Init(img);
			Assert.Equal(1, n_DotList.World.DotNumber);
			var bmp = new Bitmap(80, 40);
			using (Graphics g = Graphics.FromImage(bmp))
				n_DotList.World.Draw(g, 0, 0, 80, 40);
			// Drawn at double scale, cell (2,1) covers x 40..60 and y 20..40. (50,30) is its
			// middle; (10,10) lies in an empty cell and stays transparent.
			Assert.NotEqual(0, bmp.GetPixel(50, 30).A);
			Assert.Equal(0, bmp.GetPixel(10, 10).A);
			Assert.Equal(1, n_DotList.World.Tick);
		}

		[Fact]
		public void WheelZoomsAboutTheMousePoint()
		{
			var f = Start();
			GPanel p = MainForm.myGPanel;
			double x, y, x1, y1;
			Map.SelMap = null;
			double z = GPanel.CamZ;
			// The world point under (300,200) must be the same before and after the zoom.
			Trans.GetWorldTrans(300 - p.Width / 2, 200 - p.Height / 2, 0, out x, out y);
			Mouse("MouseWheel", MouseButtons.None, new Point(300, 200), -120);
			Trans.GetWorldTrans(300 - p.Width / 2, 200 - p.Height / 2, 0, out x1, out y1);
			// One notch back (delta -120) multiplies CamZ by 1.3.
			Assert.Equal(z * 1.3, GPanel.CamZ);
			Assert.Equal(0, (x1 - x) * Trans.GetFZTrans(0), 3);
			Assert.Equal(0, (y1 - y) * Trans.GetFZTrans(0), 3);
			f.Close();
		}

		[Fact]
		public void ClickOpensWhatTheMapNames()
		{
			var f = Start();
			string cwd = Environment.CurrentDirectory;
			string log = OS.SystemRoot + "stubs.log";
			// The old log is removed so the wait below sees only this run's entry.
			File.Delete(log);
			//as Program.Main: the programs a map starts lie in the program's folder
			Environment.CurrentDirectory = OS.SystemRoot;
			try
			{
				Click(At(0.22, 0.05));
				ShopForm shop = n_mainForm.Program.ShopBox;
				Assert.True(shop.Visible);
				Assert.Equal("小铺", shop.Text);
				Assert.Contains(shop.Controls.Cast<Control>(), c => c.Text == "linkboy 电子小铺: 开发板, 传感器和配件");
				shop.Close();
				Assert.False(shop.Visible);

				Click(At(-0.22, 0.05));
				// Waits up to 10 s (100 x 100 ms) for the started program to write the log.
				for (int i = 0; i < 100 && !File.Exists(log); i++)
					Thread.Sleep(100);
				Assert.Equal("sdc.exe", File.ReadAllText(log).Trim());
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
				f.Close();
			}
		}
	}
}
