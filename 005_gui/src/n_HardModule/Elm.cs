/*
 * Maps a module's base image name to a circuit element type, and draws that element's image inside
 * the module's area. The image is mirrored when the module's ports are swapped and outlined in red
 * when the module is flagged as a circuit error. BASE holds the simulation engine's memory.
 */
namespace n_HardModule
{
	using System;
	using System.Drawing;

	//电路元件 (模块的 [EXMes] 为0/1/2的电路模块)
	public static class Elm
	{
		//元件的类型, 序号和电路驱动中写入内存的类型编号一致
		public enum E_CC_Type
		{
			/// <summary>
			/// Each member's number is its position in this list, so inserting or reordering
			/// members changes the numbers the members carry.
			/// </summary>
			None,
			VCC, GND, Power, Capacity, Inductance, Resister, DResister, D3Resister, Diode, LED,
			Triode, OP_Amp, Trans, OSC, Key, Input, Input1, PinInput, PinOutput, CMP,
			And, And3, AndNot, AndNot3, Or, Or3, OrNot, OrNot3, Not, Xor, Xnor,
			CP_D, CP_JK, M_D, T_RS, Lock8, QCount8, QCount8L, ROM8X8, DCD38
		}

		//仿真时电路引擎的内存
		public static byte[] BASE;

		//元件的图片来自模块文件, 没有公共资源需要创建
		public static void Init()
		{
		}

		//元件的类型由模块的基本名称决定: 名称为类型名, 可以带 C_ 前缀
		public static E_CC_Type GetCC_Type(string ImageName)
		{
			string n = ImageName;
			if (n.StartsWith("C_")) {
				n = n.Remove(0, 2);
			}
			E_CC_Type t;
			// Enum.TryParse is case-sensitive here and also accepts numeric text, so "C_3" yields
			// the member whose value is 3.
			if (Enum.TryParse(n, out t)) {
				return t;
			}
			return E_CC_Type.None;
		}

		//在模块的区域内绘制元件的图片和边框
		public static void DrawElm(HardModule m, Graphics g, int x, int y, int w, int h)
		{
			if (m.SwapPort) {
				// A negative width with x moved to the right edge makes DrawImage flip the image
				// horizontally within the same rectangle.
				g.DrawImage(m.SourceImage, x + w, y, -w, h);
			}
			else {
				g.DrawImage(m.SourceImage, x, y, w, h);
			}
			if (m.isCC_Error) {
				g.DrawRectangle(Pens.Red, x, y, w, h);
			}
		}
	}
}
