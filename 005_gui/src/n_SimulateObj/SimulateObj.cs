/*
 * Models one simulated part of a module: SetValue parses it from a comma-separated line, and it is
 * drawn in scaled module-local coordinates. Mouse presses and bound keys go through Press and
 * Release, which write the part's value into Owner.DataList at index Value1; types 0 and 100 never
 * take presses. Init must set the shared pen and brushes before the first Draw of a button-type
 * part.
 */
namespace n_SimulateObj
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_HardModule;

	//模块上的一个仿真部件 (模块文件中的一行 [Simulate])
	//格式: 类型,X,Y,宽,高,数据序号 (坐标相对模块中心, 原图尺寸)
	//类型 0: 指示灯, DataList[数据序号]不为0时点亮, 颜色为 DataList[3+部件序号]
	//类型 27: 消息区, 点击时 DataList[数据序号] 置1
	//类型 51: 按钮, 按下为1松开为0; 101: 开关, 每次按下切换; 102: 按钮, 按下为0松开为1
	//类型 100: 自定义色块, 颜色为 DataList[数据序号]
	public class SimulateObj
	{
		public int SimType;
		public int Value1;
		public Keys BindKey;

		HardModule Owner;
		int Index;
		float X, Y, W, H;
		bool isPress;
		SolidBrush LightBrush;

		static Pen KeyPen;
		static Brush KeyBrush;
		static Brush KeyPressBrush;

		public static void Init()
		{
			KeyPen = new Pen(Color.DimGray, 2);
			KeyBrush = new SolidBrush(Color.FromArgb(120, Color.White));
			KeyPressBrush = new SolidBrush(Color.FromArgb(160, Color.OrangeRed));
		}

		public SimulateObj(HardModule vOwner, int vIndex)
		{
			Owner = vOwner;
			Index = vIndex;
			BindKey = Keys.None;
			LightBrush = new SolidBrush(Color.Red);
		}

		public void SetValue(string Line)
		{
			// Six fields are expected; fewer raise an index error, and non-numeric fields raise a
			// parse exception.
			string[] s = Line.Split(',');
			SimType = int.Parse(s[0]);
			X = float.Parse(s[1]);
			Y = float.Parse(s[2]);
			W = float.Parse(s[3]);
			H = float.Parse(s[4]);
			Value1 = int.Parse(s[5]);
		}

		public void Reset()
		{
			isPress = false;
			if (SimType == 102) {
				// Type 102 rests at 1, so Reset restores its released value.
				Owner.DataList[Value1] = 1;
			}
		}

		public void Close()
		{
			isPress = false;
		}

		//指示灯颜色, 为0时使用红色
		public void SetColor(int c)
		{
			// Alpha is forced to 255 because Color.FromArgb(int) takes alpha from the top byte,
			// which a plain RGB value such as 0x00FF00 leaves at zero.
			LightBrush.Color = c == 0 ? Color.Red : Color.FromArgb(255, Color.FromArgb(c));
		}

		float S { get { return Owner.CScale; } }

		//在模块的局部坐标中绘制 (已经旋转)
		public void Draw(Graphics g, int MidX, int MidY)
		{
			float x = MidX + X * S;
			float y = MidY + Y * S;
			float w = W * S;
			float h = H * S;
			switch (SimType) {
				case 0:
					g.FillEllipse(LightBrush, x, y, w, h);
					break;
				case 100:
					LightBrush.Color = Color.FromArgb(255, Color.FromArgb(Owner.DataList[Value1]));
					g.FillRectangle(LightBrush, x, y, w, h);
					break;
				default:
					g.FillRectangle(isPress ? KeyPressBrush : KeyBrush, x, y, w, h);
					g.DrawRectangle(KeyPen, x, y, w, h);
					if (BindKey != Keys.None) {
						g.DrawString(BindKey.ToString(), n_GUIset.GUIset.Font9, Brushes.Black, x, y);
					}
					break;
			}
		}

		bool isInside(int x, int y)
		{
			// The bounds are scaled by CScale as in Draw: with X -10 and W 20 at scale 2, x from
			// -20 to 20 is accepted.
			return x >= X * S && x <= (X + W) * S && y >= Y * S && y <= (Y + H) * S;
		}

		//坐标为模块的局部坐标 (未旋转)
		public bool UserMouseDown(int x, int y)
		{
			// Types 0 and 100 and points outside the part return false without changing any state.
			if (SimType == 0 || SimType == 100 || !isInside(x, y)) {
				return false;
			}
			Press();
			return true;
		}

		public void UserMouseUp()
		{
			if (isPress) {
				Release();
			}
		}

		public void UserMouseMove(int x, int y)
		{
		}

		public void MyKeyDown(Keys k)
		{
			// The isPress guard drops key auto-repeat, so a held key toggles a type 101 part only
			// once.
			if (k == BindKey && !isPress) {
				Press();
			}
		}

		public void MyKeyUp(Keys k)
		{
			if (k == BindKey && isPress) {
				Release();
			}
		}

		void Press()
		{
			isPress = true;
			if (SimType == 101) {
				Owner.DataList[Value1] = Owner.DataList[Value1] == 0 ? 1 : 0;
			}
			else if (SimType == 102) {
				Owner.DataList[Value1] = 0;
			}
			else {
				Owner.DataList[Value1] = 1;
			}
		}

		void Release()
		{
			isPress = false;
			if (SimType == 51) {
				Owner.DataList[Value1] = 0;
			}
			else if (SimType == 102) {
				Owner.DataList[Value1] = 1;
			}
		}
	}
}
