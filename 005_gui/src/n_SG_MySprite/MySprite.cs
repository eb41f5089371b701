/*
 * Virtual control that draws a picture at the control's absolute position, stretched to its size.
 * When no picture was loaded it draws only a frame. It reports touches inside its bounds.
 */
namespace n_SG_MySprite
{
	using System.Drawing;
	using System.IO;
	using n_SG_MyControl;
	using n_SG;

	//角色控件: 界面控件模块 Sprite 的虚拟控件 (UIModule.myControl), 仿真开始时由 UIModule.CreateControl 创建.
	//画出 设置图片 (SpriteSetForm) 选择的图片 (模块的扩展参数, 以|分隔的列表中的第一个, 相对路径在工程目录中),
	//在控件的位置和大小上; 没有选择图片时只画边框
	public class MySprite : MyControl
	{
		Bitmap Image;

		public MySprite(string ImageList, int x, int y, int w, int h) : base(x, y, w, h)
		{
			// Only the first '|'-separated entry is used; a missing file leaves Image null.
			string path = n_CommonData.CommonData.Flag_GetRealPath(ImageList.Split('|')[0]);
			if (File.Exists(path)) {
				Bitmap b = new Bitmap(path);
				// The copy lets the file-backed bitmap be disposed, which releases GDI+'s lock on
				// the file.
				Image = new Bitmap(b);
				b.Dispose();
			}
		}

		public override void Draw()
		{
			if (!Visible) return;
			if (Image != null) SG.MBitmap.Draw(Image, GetAbsoluteStaX(), GetAbsoluteStaY(), DL_Width, DL_Height);
			else SG.MRectangle.Draw(FrameColor, 1, GetAbsoluteStaX(), GetAbsoluteStaY(), DL_Width, DL_Height);
		}

		public override bool TouchDown(int x, int y)
		{
			// A press outside the control clears isTouchDown; TouchMove reports containment
			// without changing it.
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
			V_Decode(Command, Buffer);
		}
	}
}
