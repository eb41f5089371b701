/*
 * Shows a row of color swatches, one for each pen in PortPenList.ForeLinePen, only while a port is
 * selected for wiring. Clicking a swatch sets that port's ColorIndex. ResetLocation reads the
 * canvas panel's height and the recycler's position, so both must exist when it runs.
 */
namespace n_LineColorBox
{
	using System;
	using System.Drawing;
	using n_HardModule;

	//导线颜色选择框: 连线时点击一种颜色, 正在连接的导线使用这种颜色 (屏幕坐标, 回收站上方)
	public class LineColorBox
	{
		const int Per = 16;
		int SX, SY;
		int MouseOnIndex;

		public LineColorBox()
		{
			SX = 10;
			SY = 0;
			MouseOnIndex = -1;
		}

		public void ResetLocation()
		{
			// The row sits Per plus 10 pixels above a point 100 pixels up from the panel bottom,
			// left-aligned with the recycler.
			SY = G.CGPanel.Height - 100 - Per - 10;
			SX = G.CGPanel.myRecycler.SX;
		}

		bool Show()
		{
			return G.CGPanel.myModuleList.SelectPort != null;
		}

		public void Draw(Graphics g)
		{
			if (!Show()) return;
			for (int i = 0; i < PortPenList.ForeLinePen.Length; i++) {
				// Swatches are Per - 2 pixels square with a 2-pixel gap; the hovered swatch and
				// the port's current color get a black outline.
				g.FillRectangle(PortPenList.ForeLinePen[i].Brush, SX + i * Per, SY, Per - 2, Per - 2);
				if (i == MouseOnIndex || i == G.CGPanel.myModuleList.SelectPort.ColorIndex) {
					g.DrawRectangle(Pens.Black, SX + i * Per - 1, SY - 1, Per, Per);
				}
			}
		}

		int GetIndex(int mX, int mY)
		{
			if (mY < SY || mY >= SY + Per || mX < SX) return -1;
			// The column is found by division: with SX 10, x 45 gives (45 - 10) / 16 = 2, and
			// positions right of the last swatch return -1.
			int i = (mX - SX) / Per;
			return i < PortPenList.ForeLinePen.Length ? i : -1;
		}

		public void MouseMove(int mX, int mY)
		{
			MouseOnIndex = Show() ? GetIndex(mX, mY) : -1;
		}

		public bool MouseDown(int mX, int mY)
		{
			if (!Show()) return false;
			int i = GetIndex(mX, mY);
			if (i == -1) return false;
			G.CGPanel.myModuleList.SelectPort.ColorIndex = i;
			return true;
		}
	}
}
