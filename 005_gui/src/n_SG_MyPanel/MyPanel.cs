/*
 * Hosts child MyControls in ten priority levels of 100 slots each, routes touch input to them and
 * can scroll its contents by dragging. A touch down tries levels from highest to lowest and,
 * within a level, the most recently added control first, and it stops at the first control that
 * accepts. In edit mode the hit control, or else the panel itself, becomes M.SelectedObj. Up and
 * move events go to every visible child, with coordinates shifted by V_StaX and V_StaY. Draw
 * paints levels from lowest to highest, so later levels sit on top, which matches the hit-test
 * order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using n_CommonData;
using n_SG;
using n_M;
using n_SYS;
using n_SG_MyControl;



namespace n_SG_MyPanel
{

	#region 类定义

	public class MyPanel:MyControl
	{
		public delegate void d_PreDrawEvent(MyPanel m);
		public delegate void d_TouchDown(object sender, int mx, int my);
		public delegate void d_TouchClick(object sender, int mx, int my);
		public delegate void d_TouchUp(object sender, int mx, int my);
		public delegate void d_TouchMove(object sender, int mx, int my);
		public d_TouchDown TouchDownEvent;
		public d_TouchUp TouchUpEvent;
		public d_TouchClick TouchClickEvent;
		public d_TouchMove TouchMoveEvent;
		public d_PreDrawEvent PreDrawEvent;

		/// <summary>
		/// Number of levels; TouchMove also uses this value as the 10-pixel drag threshold for
		/// TempisMoved.
		/// </summary>
		private const int MaxNumber = 10;	// 可以支持的最大级数
		private const int v_ButtonIndex=32;
		private const int v_MouseX=33;
		private const int v_MouseY=34;
		private int DL_MouseX;
		private int DL_MouseY;
		private Boolean DL_ButtonPress;	// 指示当前界面是不是按下状态
		public MyControl[][] ControlList;	// 控件数组，可以接收同时接收多个事件
		public int[] ControlListLength;	// 控件数组的长度

		//跟随触摸也被按下的控件
		private Boolean ObjectTouched;

		//控件是否可以移动
		public Boolean CanMoveX;
		public Boolean CanMoveY;
		//是否所有的都可以移动
		public Boolean AllMove;	
		private string v_ExtendValue; // 扩展数据

		private Bitmap BackBitmap;
		public Graphics g;
		//画布大小等于窗口大小
		public Boolean isBackGroud;

		private int LastX;
		private int LastY;

		/// <summary>
		/// Touch-down point that stays fixed during a drag, so TempisMoved can measure total travel
		/// from it.
		/// </summary>
		private int TempLastX;
		private int TempLastY;
		public Boolean TempisMoved;

		private const int CMD_SetImage=48;
		private MyControl tempSelected=null;

		public string ExtendValue
		{
			get{return this.v_ExtendValue;}
			set
			{
				// The image is reloaded only when the path differs from the current one.
				if (this.v_ExtendValue != value)
				{
					this.v_ExtendValue = value;
					// The path is tried as given, then relative to CommonData.GetBasePath(). The
					// loaded image is copied into a new Bitmap and disposed, so the file is not
					// held open, and g is recreated on the copy. If neither file exists the bitmap
					// is dropped and g is left unchanged.
					if (File.Exists(this.v_ExtendValue))
					{
						Image myImage;
						myImage= Image.FromFile(this.v_ExtendValue);
						this.BackBitmap= new Bitmap(myImage);
						myImage.Dispose();
						this.g = Graphics.FromImage(BackBitmap);
					}
					else if (File.Exists(CommonData.GetBasePath() + v_ExtendValue))
					{
						Image myImage;
						myImage = Image.FromFile(CommonData.GetBasePath() + v_ExtendValue);
						this.BackBitmap = new Bitmap(myImage);
						myImage.Dispose();
						this.g = Graphics.FromImage(this.BackBitmap);
					}
					else
					{
						this.BackBitmap = null;
					}
				}
			}
		}

		// 构造函数
		public MyPanel(int x,int y,int w,int h):base(x,y,w,h)
		{

			this.ControlListLength= new int[MaxNumber];
			this.ControlList = new MyControl[MaxNumber][];
			for(int i=0 ; i<MaxNumber ; ++i)
			{
				this.ControlList[i] = new MyControl[100];
				this.ControlListLength[i]= 0;
			}

			this.ObjectTouched = false;
			this.LastX = 0;
			this.LastY = 0;
			this.CanMoveX = false;
			this.CanMoveY = false;
			this.AllMove = false;
			this.tempSelected = null;

			this.TempLastX = 0;
			this.TempLastY = 0;
			this.TempisMoved = false;

			this.isBackGroud = false;
			this.v_ExtendValue="";
			this.FrameColor = Color.White;
		}

		// 增加子界面
		public int Add(int Level, MyControl c)
		{
			// Level must be 0 to 9, and each level holds at most 100 controls, so a 101st Add to
			// one level throws IndexOutOfRangeException. The return value is the control's slot
			// within its level.
			this.ControlList[Level][ControlListLength[Level]] = c;
			ControlListLength[Level]++;

			c.owner = this;
			return this.ControlListLength[Level] - 1;
		}

		// 清除某级子界面
		public void Clear(int Level)
		{
			for(int i=0 ; i<this.ControlListLength[Level] ; ++i)
			{
				this.ControlList[Level][i] = null;
			}
			this.ControlListLength[Level] = 0;
		}

		// hardware系统用来设置鼠标status时调用
		public void SetMouseLocation(int x, int y)
		{
			DL_MouseX = x;
			// When Y_Default is false the Y axis is inverted, so y 30 is stored as -30; the
			// pressed flag is a snapshot of isTouchDown at this call.
			if (Y_Default)
			{
				DL_MouseY = y;
			}
			else
			{
				DL_MouseY = 0 - y;
			}
			DL_ButtonPress = this.isTouchDown;
		}

		// 按下事件
		public override Boolean TouchDown(int x, int y)
		{
			// A background panel accepts touches anywhere, while any other panel refuses points
			// outside its bounds.
			if ((this.isBackGroud == false) && (!this.Contain(x, y)))
			{
				return false;
			}
			else
			{

				this.tempSelected = null;

				// TouchDownLevel accumulates ObjectTouched across levels, so it is reset before
				// the search, and children get coordinates relative to the scrolled origin.
				this.ObjectTouched = false;
				// 设定子界面触发控件的优先级，最后一个生成的优先级最高
				for (int i = MaxNumber - 1; i >= 0; --i)
				{
					if (TouchDownLevel(i, x - V_StaX, y - V_StaY) == true)
					{
						break;
					}
				}

				// Outside edit mode tempSelected can only be null or this panel.
				M.SelectedObj = this.tempSelected;

				this.isTouchDown = true;

				if (this.TouchDownEvent != null)
				{
					this.TouchDownEvent(this, x, y);
				}

				//当界面可以移动或者没有消息时才开始判断
				if ((this.AllMove == true) || (this.ObjectTouched == false))
				{
					//保存第一个被点击的点
					this.LastX = x;
					this.LastY = y;

					this.TempLastX = x;
					this.TempLastY = y;
					this.TempisMoved = false;
				}
				return true;
			}
		}

		// 触摸结束的事件
		public override void TouchUp(int x, int y)
		{
			// The panel's own events fire only if the touch went down on it, but every visible
			// child on every level gets TouchUp wherever it was pressed.
			if (this.isTouchDown)
			{
				if (this.TouchUpEvent != null)
				{
					this.TouchUpEvent(this, x, y);
				}

				if (this.TouchClickEvent != null)
				{
					this.TouchClickEvent(this, x, y);
				}
			}
			this.isTouchDown = false;
			for (int i = MaxNumber - 1; i >= 0; --i)
			{
				for (int j = 0; j < this.ControlListLength[i]; ++j)
				{
					if (!this.ControlList[i][j].Visible)
					{
						continue;
					}
					if (MyControl.EditEnable)
					{
						this.ControlList[i][j].EditTouchUp(x - V_StaX, y - V_StaY);
					}
					else
					{
						this.ControlList[i][j].TouchUp(x - V_StaX, y - V_StaY);
					}
				}
			}
		}

		// 移动事件
		public override Boolean TouchMove(int x, int y)
		{
			// In edit mode the selected object sees the move first, with unshifted coordinates,
			// and can consume it entirely.
			if (EditEnable)
			{
				if (M.SelectedObj != null)
				{
					if (M.SelectedObj.EditTouchMove(x, y))
					{
						return true;
					}
				}
			}

			//界面可以移动或者当前处于没有对象触发的状态
			if ((isTouchDown) && ((this.AllMove == true) || (this.ObjectTouched == false)))
			{
				//如果commoveX为真
				//界面移动
				if (CanMoveX == true)
				{
					// Each axis scrolls on its own, and LastX or LastY advances only on an axis
					// that may move.
					this.V_StaX += (x - this.LastX);
					this.LastX = x;
				}

				//如果Com_Move_Y为真
				//界面移动
				if (CanMoveY == true)
				{
					this.V_StaY += (y - this.LastY);
					this.LastY = y;
				}
			}

			// Manhattan travel above 10 pixels from the touch-down point marks a drag. Travel on a
			// fixed axis never counts, because LastX and LastY only move on scrollable axes. With
			// CanMoveX set and a start at x 100, x 106 gives 6 and false, while x 112 gives 12 and
			// true.
			if ((Math.Abs(this.TempLastX - this.LastX) + Math.Abs(this.TempLastY - this.LastY)) > MaxNumber)
			{
				this.TempisMoved = true;
			}
			else
			{
				this.TempisMoved = false;
			}

			// Scrolling above still happens when the finger leaves the panel; only delivery to
			// children and to TouchMoveEvent stops.
			if ((!this.isBackGroud) && (!this.Contain(x, y)))
			{
				return false;
			}

			// 设定子界面触发控件的优先级，最后一个生成的优先级最高
			for (int i = MaxNumber - 1; i >= 0; --i)
			{
				for (int j = 0; j < this.ControlListLength[i]; ++j)
				{
					if (!this.ControlList[i][j].Visible)
					{
						continue;
					}
					if (MyControl.EditEnable)
					{
						this.ControlList[i][j].EditTouchMove(x - V_StaX, y - V_StaY);
					}
					else
					{
						this.ControlList[i][j].TouchMove(x - V_StaX, y - V_StaY);
					}
				}
			}

			if (this.TouchMoveEvent != null)
			{
				this.TouchMoveEvent(this,x,y);
			}

			return true;
		}

		public override void Draw()
		{
			int x = this.GetAbsoluteStaX();
			int y = this.GetAbsoluteStaY();

			if (BackBitmap != null)
			{
				// A background panel draws its bitmap at the origin at full panel size, shifted
				// one panel height when the Y axis is not default, and without a frame.
				if (isBackGroud)
				{
					int ty=0;
					if(Y_Default==false)
					{
						ty=0-DL_Height;
					}

					SG.MBitmap.Draw(BackBitmap, 0, ty, DL_Width, DL_Height);
					
				}
				else
				{
					SG.MBitmap. Draw(BackBitmap, x, y,DL_Width,DL_Height);
					SG.MRectangle.Draw(this.FrameColor, 1 , x, y, DL_Width, DL_Height);
				}
			}
			else
			{
				// With no bitmap, a background panel draws nothing itself and any other panel
				// draws a rectangle in BackColor.
				if (!isBackGroud)
				{
					SG.MRectangle.Draw(this.BackColor, 1, x, y, DL_Width, DL_Height);
				}
			}

			//重画前调用的函数
			if (this.PreDrawEvent != null)
			{
				this.PreDrawEvent(this);
			}

			// 按照级数重画各个子控件
			for (int i = 0; i < MaxNumber; ++i)
			{
				DrawLevel(i);
			}

			if (MyControl.EditEnable)
			{
				if (M.SelectedObj != null)
				{
					M.SelectedObj.Draw1();
				}
			}
		}


		/// <summary>
		/// In edit mode the current selection is tested before any child on each level, so it keeps
		/// a touch it claims even when another control lies over it.
		/// </summary>
		protected Boolean TouchDownLevel(int Level, int x, int y)
		{
			if (MyControl.EditEnable)
			{
				if (M.SelectedObj != null)
				{
					if (M.SelectedObj.EditTouchDown(x, y))
					{
						this.tempSelected = M.SelectedObj;
						return true;
					}
				}
			}

			// 将最后生成的控件优先级最高
			for (int i = ControlListLength[Level] - 1; i >= 0; --i)
			{
				if (!ControlList[Level][i].Visible)
				{
					continue;
				}
				if (MyControl.EditEnable)
				{
					// In edit mode the hit control becomes the selection candidate, and the search
					// in this level stops at the first control that reports a hit.
					this.ObjectTouched |= ControlList[Level][i].EditTouchDown(x, y);
					if (this.ObjectTouched)
					{
						this.tempSelected = ControlList[Level][i];
					}
				}
				else
				{
					this.ObjectTouched |= ControlList[Level][i].TouchDown(x, y);
				}
				if (ObjectTouched)
				{
					break;
				}
				
			}

			// When no control was picked, the panel selects itself if the point lies inside it.
			if (this.tempSelected == null)
			{
				if (this.Contain(x, y))
				{
					this.tempSelected = this;
				}
			}

			return ObjectTouched;
		}

		// 重画子界面，在Draw()中被调用
		protected void DrawLevel(int Level)
		{
			for (int i = 0; i < this.ControlListLength[Level]; ++i)
			{
				if (!this.ControlList[Level][i].Visible)
				{
					continue;
				}
				this.ControlList[Level][i].Draw();
			}
		}


		public override void Decode(int Command, Byte[] Buffer)
		{
			// Command 16 passes the GBK-decoded text to SYS.SetTitle, CMD_SetImage uses it as an
			// image path through ExtendValue, and any other command goes to V_Decode.
			if (Command == 16)
			{
				string s = DecodeGBK(Buffer);
				SYS.SetTitle(s);
			}

			else if (Command == CMD_SetImage)
			{
				string s = DecodeGBK(Buffer);
				this.ExtendValue = s;
			}
			else
			{
				V_Decode(Command, Buffer);
			}
		}

		/// <summary>
		/// Unknown addresses are reported through VCodeReadError and read as 0.
		/// </summary>
		protected override int ExRead(int Addr)
		{
			switch (Addr)
			{
				case v_ButtonIndex:
					return GetInt(this.DL_ButtonPress);
				case v_MouseX:
					return this.DL_MouseX;
				case v_MouseY:
					return this.DL_MouseY;
				default:
					this.VCodeReadError(Addr);
					break;
			}
			return 0;
		}


	}

	#endregion 类定义
}
