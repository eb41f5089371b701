/*
 * Reads one object of the Python VM heap from the byte image PyVar.BASE and draws it as a
 * coloured, labelled box at (SX, SY). Deal must run before Draw to fill the fields.
 */
namespace n_PyVar
{
	using System;
	using System.Drawing;
	using n_Data;

	//Python虚拟机堆中的一个对象: 标记, 类型 (0,1整数 2布尔 3字符串 4列表), 层次, 数值或者长度和堆地址
	public class PyRAM
	{
		public float SX, SY;
		public float Width = 100, Height = 20;
		public int Mark, Type, Level;
		public long Value;
		public int Length, HeapOffset;
		public bool isNull;

		//读取对象引用指向的内容
		public void Deal(int ObjRef)
		{
			// Reference 0 means null, and Draw then draws nothing.
			isNull = ObjRef == 0;
			if (isNull) {
				return;
			}
			// The record is read at PyVar.RAMAddr plus the reference. Mark is at +0, type is the
			// low byte of +2 and level is at +4. Strings and lists then have a length at +6 and a
			// heap offset at +8; other types have a 32-bit value at +6.
			int Addr = PyVar.RAMAddr + ObjRef;
			Mark = (int)Data.GetUint16(PyVar.BASE, Addr);
			Type = (int)Data.GetUint16(PyVar.BASE, Addr + 2) & 0xff;
			Level = (int)Data.GetUint16(PyVar.BASE, Addr + 4);
			if (Type == 3 || Type == 4) {
				Length = (int)Data.GetUint16(PyVar.BASE, Addr + 6);
				HeapOffset = (int)Data.GetUint16(PyVar.BASE, Addr + 8);
			}
			else {
				Value = Data.GetInt32(PyVar.BASE, Addr + 6);
			}
		}

		public void Draw(Graphics g)
		{
			if (isNull) {
				return;
			}
			string Text;
			Brush b;
			switch (Type) {
				case 2: Text = Value != 0 ? "True" : "False"; b = Brushes.SandyBrown; break;
				case 3: Text = "str 长度:" + Length; b = Brushes.YellowGreen; break;
				case 4: Text = "list 长度:" + Length; b = Brushes.Plum; break;
				// Types 0 and 1, and any unknown type, show the number.
				default: Text = Value.ToString(); b = Brushes.CornflowerBlue; break;
			}
			g.FillRectangle(b, SX, SY, Width, Height);
			g.DrawRectangle(Pens.DimGray, SX, SY, Width, Height);
			g.DrawString(Text, n_GUIset.GUIset.Font12, Brushes.Black, SX + 3, SY);
		}
	}
}
