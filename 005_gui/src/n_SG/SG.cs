/*
 * Static GDI+ drawing helpers for virtual controls and the simulation scene. Every call draws on
 * the shared Graphics g, so a caller must set it with SetObject first and restore it with
 * SetPreObject after drawing elsewhere. Coordinate helpers change g's transform cumulatively and
 * never reset it. Shape calls create and dispose their own pen or brush, while fonts come from a
 * prebuilt table.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace n_SG
{
	//虚拟控件和仿真场景的绘图工具, 所有绘制都画到当前的目标 g 上
	public static class SG
	{
		//当前的绘图目标
		public static Graphics g;

		//上一个绘图目标, 画离屏位图时暂存, 画完后用 SetPreObject 恢复
		static Graphics PreG;

		//仿真是否正在运行
		public static bool Running;

		//设置新的绘图目标, 原来的目标暂存起来
		public static void SetObject(Graphics gg)
		{
			// Only one previous target is kept, so a second SetObject before SetPreObject loses
			// the first saved target.
			PreG = g;
			g = gg;
		}

		//恢复到上一个绘图目标
		public static void SetPreObject()
		{
			g = PreG;
		}

		//平移坐标系
		public static void Transfer(float dx, float dy)
		{
			g.TranslateTransform(dx, dy);
		}

		//以 (cx,cy) 为中心旋转坐标系, 角度单位为度
		public static void Rotate(float cx, float cy, float angle)
		{
			// Translating to the centre, rotating and translating back makes the rotation pivot on
			// (cx, cy) rather than the origin. Scale and Swap use the same pattern.
			g.TranslateTransform(cx, cy);
			g.RotateTransform(angle);
			g.TranslateTransform(-cx, -cy);
		}

		//以 (cx,cy) 为中心缩放坐标系
		public static void Scale(float cx, float cy, float s)
		{
			g.TranslateTransform(cx, cy);
			g.ScaleTransform(s, s);
			g.TranslateTransform(-cx, -cy);
		}

		//以 (cx,cy) 为中心翻转坐标系, sx/sy 为 -1 时翻转对应的方向
		public static void Swap(float cx, float cy, float sx, float sy)
		{
			g.TranslateTransform(cx, cy);
			// A factor of -1 mirrors that axis about cx or cy; 1 leaves it unchanged.
			g.ScaleTransform(sx, sy);
			g.TranslateTransform(-cx, -cy);
		}

		//矩形
		public static class MRectangle
		{
			public static void Fill(Color c, float x, float y, float w, float h)
			{
				SolidBrush b = new SolidBrush(c);
				g.FillRectangle(b, x, y, w, h);
				b.Dispose();
			}

			public static void Draw(Color c, float PenWidth, float x, float y, float w, float h)
			{
				Pen p = new Pen(c, PenWidth);
				g.DrawRectangle(p, x, y, w, h);
				p.Dispose();
			}

			public static void FillRound(Color c, float rx, float ry, float x, float y, float w, float h)
			{
				GraphicsPath path = GetRoundPath(rx, ry, x, y, w, h);
				SolidBrush b = new SolidBrush(c);
				g.FillPath(b, path);
				b.Dispose();
				path.Dispose();
			}

			public static void DrawRound(Color c, float PenWidth, float rx, float ry, float x, float y, float w, float h)
			{
				GraphicsPath path = GetRoundPath(rx, ry, x, y, w, h);
				Pen p = new Pen(c, PenWidth);
				g.DrawPath(p, path);
				p.Dispose();
				path.Dispose();
			}

			//圆角矩形的路径, rx/ry 为圆角的横向和纵向半径
			static GraphicsPath GetRoundPath(float rx, float ry, float x, float y, float w, float h)
			{
				float dx = rx * 2;
				float dy = ry * 2;
				// Corner diameters are clamped to the box size, so rx 10 on a 15-wide box gives 15
				// and the arcs never pass the edges.
				if (dx > w) dx = w;
				if (dy > h) dy = h;
				GraphicsPath path = new GraphicsPath();
				// The arcs go clockwise from the top-left corner, 90 degrees each, and CloseFigure
				// joins them with straight sides.
				path.AddArc(x, y, dx, dy, 180, 90);
				path.AddArc(x + w - dx, y, dx, dy, 270, 90);
				path.AddArc(x + w - dx, y + h - dy, dx, dy, 0, 90);
				path.AddArc(x, y + h - dy, dx, dy, 90, 90);
				path.CloseFigure();
				return path;
			}
		}

		//文字
		public static class MString
		{
			//字体表, 下标为字号的10倍 (110 对应 11 号字)
			public static Font[] font;

			const int MaxSize = 1000;

			static MString()
			{
				Init();
			}

			public static void Init()
			{
				font = new Font[MaxSize + 1];
				// Font sizes must be positive, so slot 0 holds 0.1 pt; slots 1 to 1000 cover 0.1
				// to 100 pt in 0.1-pt steps.
				font[0] = new Font("微软雅黑", 0.1f);
				for (int i = 1; i <= MaxSize; i++)
				{
					font[i] = new Font("微软雅黑", i / 10f);
				}
			}

			static Font GetFont(float size)
			{
				// Size is truncated to tenths and clamped: 11.25 gives slot 112 (11.2 pt), and
				// anything above 100 pt uses 100 pt.
				int i = (int)(size * 10);
				if (i < 0) i = 0;
				if (i > MaxSize) i = MaxSize;
				return font[i];
			}

			//以 (x,y) 为中心绘制文字
			public static void DrawAtCenter(string s, Color c, float size, float x, float y)
			{
				if (s == null) return;
				Font f = GetFont(size);
				// The measured size is used to centre the text on (x, y).
				SizeF sz = g.MeasureString(s, f);
				SolidBrush b = new SolidBrush(c);
				g.DrawString(s, f, b, x - sz.Width / 2, y - sz.Height / 2);
				b.Dispose();
			}

			//以 (x,y) 为左上角绘制文字
			public static void DrawAtLeft(string s, Color c, float size, float x, float y)
			{
				if (s == null) return;
				SolidBrush b = new SolidBrush(c);
				g.DrawString(s, GetFont(size), b, x, y);
				b.Dispose();
			}
		}

		//位图
		public static class MBitmap
		{
			public static void Draw(Bitmap b, float x, float y)
			{
				g.DrawImage(b, x, y, b.Width, b.Height);
			}

			public static void Draw(Bitmap b, float x, float y, float w, float h)
			{
				g.DrawImage(b, x, y, w, h);
			}
		}

		//直线
		public static class MLine
		{
			public static void Draw(Color c, float PenWidth, float x1, float y1, float x2, float y2)
			{
				Pen p = new Pen(c, PenWidth);
				g.DrawLine(p, x1, y1, x2, y2);
				p.Dispose();
			}
		}
	}
}
