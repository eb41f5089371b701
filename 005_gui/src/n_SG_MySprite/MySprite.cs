namespace n_SG_MySprite
{
	using System;
	using System.Drawing;
	using n_SG_MyControl;
	using n_SG;

	//角色控件: 显示图片列表中的一张图片
	//寄存器 32 写入当前图片序号; 指令 16 设置图片列表 (GBK字符串, 以|分隔的图片路径)
	public class MySprite : MyControl
	{
		public const int CMD_SetImageList = 16;
		public const int Reg_ImageIndex = 32;

		public Bitmap[] ImageList;
		public int ImageIndex;

		public MySprite(int x, int y, int w, int h) : base(x, y, w, h)
		{
			ImageList = new Bitmap[0];
		}

		public void SetImageList(string List)
		{
			string[] s = List.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			ImageList = new Bitmap[s.Length];
			for (int i = 0; i < s.Length; i++) {
				ImageList[i] = new Bitmap(n_CommonData.CommonData.Flag_GetRealPath(s[i]));
			}
			ImageIndex = 0;
		}

		public override void Draw()
		{
			if (!Visible) return;
			if (ImageIndex >= 0 && ImageIndex < ImageList.Length) {
				SG.MBitmap.Draw(ImageList[ImageIndex], GetAbsoluteStaX(), GetAbsoluteStaY(), DL_Width, DL_Height);
			}
			else {
				SG.MRectangle.Draw(FrameColor, 1, GetAbsoluteStaX(), GetAbsoluteStaY(), DL_Width, DL_Height);
			}
		}

		public override bool TouchDown(int x, int y)
		{
			isTouchDown = Contain(x, y);
			return isTouchDown;
		}

		public override void TouchUp(int x, int y)
		{
			isTouchDown = false;
		}

		public override bool TouchMove(int x, int y)
		{
			return Contain(x, y);
		}

		public override void Decode(int Command, byte[] Buffer)
		{
			if (Command == CMD_SetImageList) {
				SetImageList(DecodeGBK(Buffer));
			}
			else {
				V_Decode(Command, Buffer);
			}
		}

		protected override int ExRead(int Addr)
		{
			if (Addr == Reg_ImageIndex) return ImageIndex;
			return base.ExRead(Addr);
		}

		protected override void ExWrite(int Addr, int Data)
		{
			if (Addr == Reg_ImageIndex) ImageIndex = Data;
			else base.ExWrite(Addr, Data);
		}
	}
}
