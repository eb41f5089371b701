namespace n_SG_MySprite
{
	using n_SG_MyControl;
	using n_SG;

	//角色控件: 界面控件模块 Sprite 的虚拟控件 (UIModule.myControl). 程序中还没有创建它的地方,
	//Sprite 的图片设置窗口 (SpriteSetForm) 只用到这个类型; 这里是一个只有通用属性和边框的控件
	public class MySprite : MyControl
	{
		public MySprite(int x, int y, int w, int h) : base(x, y, w, h)
		{
		}

		public override void Draw()
		{
			if (!Visible) return;
			SG.MRectangle.Draw(FrameColor, 1, GetAbsoluteStaX(), GetAbsoluteStaY(), DL_Width, DL_Height);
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
			V_Decode(Command, Buffer);
		}
	}
}
