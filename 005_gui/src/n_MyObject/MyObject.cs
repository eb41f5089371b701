/*
 * Abstract base of the canvas objects, holding position, size, name, selection and highlight
 * flags, and a 256-entry DataList. Subclasses supply drawing in three layers plus simulation and
 * highlight passes, and the per-object mouse handlers that MyObjectList calls. MouseIsInside and
 * RefreshPanelLocation share the same 10-pixel gap on the right, so the cursor can cross from the
 * object to its info panel without leaving it. Debug samples are kept in a 50-slot buffer and
 * plotted by DrawDebug.
 */
namespace n_MyObject
{
	using System;
	using System.Drawing;
	using n_MyObjectList;
	using n_MyPanel;
	using n_GroupList;

	//画布上所有对象的基类: 硬件模块, 变量, 描述框, 指令
	public abstract class MyObject
	{
		//为true时Name返回带分组前缀的全称 (生成代码时使用)
		public static bool GroupReplace = false;
		//粘贴的对象跟随鼠标移动的剩余次数
		public static int PasteMoveTime = 0;

		public int myX, myY;
		public int targetSX, targetSY;
		public bool AutoMove;

		/// <summary>
		/// Setting SX or SY moves the object and its target together; writing myX/myY changes only
		/// the current position.
		/// </summary>
		public int SX
		{
			get { return myX; }
			set { myX = value; targetSX = value; }
		}
		public int SY
		{
			get { return myY; }
			set { myY = value; targetSY = value; }
		}
		public int Width, Height;
		public int MidX { get { return SX + Width / 2; } }
		public int MidY { get { return SY + Height / 2; } }
		public int Angle;

		string v_Name;
		public string Name
		{
			get {
				// The group-prefixed name is used only when GroupReplace is on and the object has
				// both a group and a name; otherwise the plain name is returned.
				if (GroupReplace && GroupMes != null && v_Name != null) {
					return Group.GetFullName(GroupMes, v_Name);
				}
				return v_Name;
			}
			set { v_Name = value; }
		}
		public string GroupMes;

		public MyObjectList myObjectList;
		public int Index;
		public int ChipIndex;

		public int isNewTick;
		public bool isMousePress;
		public int Last_mX, Last_mY;
		public bool isMouseOnBase;
		public bool isSelect;
		public bool isHighLight;
		public bool IgnoreHighLight;
		public bool ignoreHit;
		public bool isMoved;
		public bool CanFloat;
		public bool GroupVisible;
		public bool Visible;
		public bool NeedPasteMove;

		public int ExXPadding, ExYHPadding, ExYLPadding, WidthPadding;

		public int[] DataList;
		public MyPanel VPanel;

		//调试数据曲线
		public bool DebugOpen;
		int[] DebugData;
		int DebugLength;
		static Pen DebugPen = new Pen(Color.OrangeRed, 2);

		protected MyObject()
		{
			Visible = true;
			GroupVisible = true;
			DataList = new int[256];
			DebugData = new int[50];
		}

		public abstract void Remove();
		public abstract bool MouseIsInEX(int mX, int mY);
		public abstract void Draw1(Graphics g);
		public abstract void Draw2(Graphics g);
		public abstract void Draw3(Graphics g);
		public abstract void DrawSim(Graphics g);
		public abstract void DrawHighLight(Graphics g);
		public abstract bool MouseDown1(int mX, int mY);
		public abstract void MouseUp1(int mX, int mY);
		public abstract int MouseMove1(int mX, int mY);

		public bool isVisible()
		{
			return Visible && GroupVisible;
		}

		//鼠标是否在对象上 (包括扩展区域, 到信息面板的10像素间隔和打开的信息面板)
		public bool MouseIsInside(int mX, int mY)
		{
			// The box runs horizontally from SX - ExXPadding to the panel's left edge, which is
			// the same sum RefreshPanelLocation uses. Vertically it runs from SY - ExYHPadding to
			// the bottom plus ExYLPadding.
			if (mX >= SX - ExXPadding && mX <= SX + Width + ExXPadding + WidthPadding + 10 &&
			    mY >= SY - ExYHPadding && mY <= SY + Height + ExYLPadding) {
				return true;
			}
			if (MouseIsInEX(mX, mY)) {
				return true;
			}
			// An open panel counts only while the object is highlighted.
			return isHighLight && VPanel != null && VPanel.MouseIsInside(mX, mY);
		}

		//信息面板放在对象的右边
		public void RefreshPanelLocation()
		{
			if (VPanel == null) {
				return;
			}
			VPanel.X = SX + Width + ExXPadding + WidthPadding + 10;
			VPanel.Y = SY - ExYHPadding;
		}

		//记录一个调试数据 (仿真或者调试时由运行中的程序发来)
		public void AddDebugData(int v)
		{
			// When all 50 slots are full, the oldest sample is shifted out, so the buffer holds
			// the latest values in arrival order.
			if (DebugLength == DebugData.Length) {
				Array.Copy(DebugData, 1, DebugData, 0, DebugLength - 1);
				DebugLength--;
			}
			DebugData[DebugLength] = v;
			DebugLength++;
		}

		//在对象旁边绘制最近的调试数据曲线
		public void DrawDebug(Graphics g, int x, int y)
		{
			if (!DebugOpen || DebugLength < 2) {
				return;
			}
			int min = DebugData[0];
			int max = DebugData[0];
			for (int i = 1; i < DebugLength; i++) {
				if (DebugData[i] < min) min = DebugData[i];
				if (DebugData[i] > max) max = DebugData[i];
			}
			int h = 40;
			int bx = x - 110;
			g.DrawRectangle(Pens.Silver, bx, y, 100, h);
			for (int i = 1; i < DebugLength; i++) {
				// Values scale so that min sits at the bottom edge y + h and max at the top y;
				// equal min and max draw a flat line at mid-height. Samples are 2 px apart, so 50
				// samples span 98 px of the 100-px box placed 110 px left of x.
				float y0 = y + h - (max == min ? h / 2 : (DebugData[i - 1] - min) * h / (float)(max - min));
				float y1 = y + h - (max == min ? h / 2 : (DebugData[i] - min) * h / (float)(max - min));
				g.DrawLine(DebugPen, bx + (i - 1) * 2, y0, bx + i * 2, y1);
			}
			// The newest value is printed under the box.
			g.DrawString(DebugData[DebugLength - 1].ToString(), n_GUIset.GUIset.Font9, Brushes.OrangeRed, bx, y + h);
		}
	}
}
