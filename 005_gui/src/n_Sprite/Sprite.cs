/*
 * Holds a simulated picture object with a list of images loaded from '|'-separated paths. Draw
 * shows the image at IIndex, or a red crossed box when that image is absent. The simulated program
 * writes and reads position, angle, scale, image index and hit flag through numbered addresses;
 * values are scaled by FixScale and Y is negated. RunStep sets an Event bit when the sprite lies
 * outside the camera rectangle. LeftMouseMove computes hover flags, LeftMouseDown latches them as
 * press flags, and LeftMouseUp clears them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;

namespace n_Sprite
{
	public class Sprite : n_SOblect.SObject , ICloneable 
	{
		#region 成员定义
		private string v_NotHitList = "";
		public string NotHitList
		{
			get{ return v_NotHitList;}
			set{ v_NotHitList = value;}
		}
		/// <summary>
		/// Address numbers used by DataReceiveError, DataRead and ResetSimVar; DataRead also
		/// answers address 14 with Event.
		/// </summary>
		private const int Addr_MidX     =  1;
		private const int Addr_MidY     =  2;
		private const int Addr_MidZ     =  3;
		public  const int Addr_Sysbool  = 12;
		public  const int Addr_Sysmes   = 13;
		
		private const int Addr_Angle    = 16;
		private const int Addr_Scale    = 17;
		private const int Addr_Opacity  = 18;
		private const int Addr_ImageIndex=19;
		private const int Addr_IgnoreHit=20;
		private const int Addr_RunStep  =21;
		
		#endregion
		#region
		
		/// <summary>
		/// Parallel arrays of 50 entries; the first ILength entries are in use, and IIndex picks
		/// the one that is drawn.
		/// </summary>
		public string[]           ImagePathList    = new string[50];
		public Bitmap[]           ImageList        = new Bitmap[50];
		public int                ILength          = 0;
		public int                IIndex           = 0;
		
		#endregion
		/// <summary>
		/// On an Addr_Scale write, Width and Height become InitWidth and InitHeight times Scale;
		/// ResetSimVar captures the Init values.
		/// </summary>
		private float Scale=1;
		private float InitWidth=0;
		private float InitHeight=0;
		#region
		
		private const int SizeDragWidth = 15;
		/// <summary>
		/// 0 for none, otherwise 1 to 4 for the corners at (SX,SY), (SX+Width,SY),
		/// (SX+Width,SY+Height) and (SX,SY+Height).
		/// </summary>
		private int MouseOnSizeDragIndex;
		/// <summary>
		/// DragIndex latches the hovered handle on mouse down, and the Drag fields keep the press
		/// point and size from that moment for DragSizeBox.
		/// </summary>
		private int DragIndex =0;
		private float DragX;
		private float DragY;
		private float DragSX;
		private float DragSY;
		private float DragWidth;
		private float DragHeight;
		
		#endregion
		#region
		
		private static Pen RolPen1;
		private static Bitmap arrow;
		
		/// <summary>
		/// Builds the shared pen and loads the arrow image from Resource/gui/GameBox under
		/// SystemRoot; DrawCoor needs arrow to be set before it runs.
		/// </summary>
		public static void SpriteInit()
			{
			AdjustableArrowCap bigArrow = new AdjustableArrowCap(6f, 6f, true);
			RolPen1 = new Pen(Color.SlateGray, 1);
			RolPen1.CustomEndCap = bigArrow;

			arrow = new Bitmap(n_OS.OS.SystemRoot + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GameBox" + n_OS.OS.PATH_S + "a.png");
			}
		#endregion
		
		public Sprite(n_HardModule.HardModule o, int idx) : base(o, idx)
			{
			Width = 300;
			Height = 300;
			RolX = 0;
			RolY = 0;
			imgAngle = 45;
			NotHitIndex =-1;
			NotHitList = "";
			Z = 0;
			Scale = 1;
			EnableHit = true;
			ImagePathList  = new string[50];
			ImageList      = new Bitmap[50];
			ILength        = 0;
			IIndex         = 0;
			MouseOnSizeDragIndex = 0;
			DragIndex = 0;
			}
		#region
		public object Clone()
			{
			// MemberwiseClone is shallow, so the clone shares the image arrays with this sprite.
			return this.MemberwiseClone();
			}
		
		/// <summary>
		/// Joins the used paths with '|'; for example, a.png and b.png give a.png|b.png, which is
		/// the form SetImageList splits again.
		/// </summary>
		public string GetImagePathList()
			{
			string ss = "";
			for(int i=0; i<ILength; i++)
				{
				ss = ss + ImagePathList[i] + "|";
				}
			return ss.TrimEnd('|');
			}
		
		public void SetImageList(string pathlist)
			{
			ClearImage();
			if(pathlist == null)
				{
				return;
				}
			// An empty string splits into one empty element, so one empty path is still passed to
			// AddImage.
			string[] SplitList = pathlist.Split('|');
			for(int i=0; i<SplitList.Length; i++)
				{
				AddImage(SplitList[i]);
				}
			}
		
		public void AddImage(string ImagePath)
			{
			string ImagePath1 = ImagePath;
			ImagePath = n_CommonData.CommonData.Flag_GetRealPath(ImagePath);
			if(File.Exists(ImagePath))
				{
				Bitmap b2 = new Bitmap(ImagePath);
				// Copying into a new Bitmap and disposing the file-backed one releases the file,
				// which GDI+ keeps locked while a Bitmap made from it is alive.
				ImageList[ILength] = new Bitmap(b2);
				b2.Dispose();
				}
			else
				{
				ImageList[ILength] = null;
				}
			ImagePathList[ILength] = ImagePath1;
			ILength ++;
			}
		
		public void ClearImage()
			{
			ILength = 0;
			IIndex  = 0;
			}
		
		public void SetImage(int i)
			{
			IIndex = i;
			}
		#endregion
		
		
		/// <summary>
		/// Applies a value written by the simulated program. Values are divided by FixScale and Y
		/// is negated, which DataRead reverses. Only X and Y writes return a hit result; every
		/// other address returns false.
		/// </summary>
		public bool DataReceiveError(int addr, int data)
			{
			if(addr == Addr_MidX)
				{
				MidX = data / n_ConstString.ConstString.FixScale;
				return XExistHit;
				}
			else if(addr == Addr_MidY)
				{
				MidY = (0 - data) / n_ConstString.ConstString.FixScale;
				return YExistHit;
				}
			else if(addr == Addr_MidZ)
				{
				Z = data / n_ConstString.ConstString.FixScale;
				}
			else if(addr == Addr_Angle)
				{
				Angle = data / n_ConstString.ConstString.FixScale;
				}
			else if(addr == Addr_ImageIndex)
				{
				IIndex = data;
				}
			else if(addr == Addr_Scale)
				{
				// Example: data of twice FixScale makes Scale 2, so a sprite that was 300 wide at
				// ResetSimVar becomes 600 wide.
				Scale = data / n_ConstString.ConstString.FixScale;
				Width = InitWidth * Scale;
				Height = InitHeight * Scale;
				}
			else if(addr == Addr_RunStep)
				{
				// MidX and MidY are stepped by the dx, dy that n_RA.RA.GetXY returns for the
				// current Angle and length L.
				float L=data / n_ConstString.ConstString.FixScale;
				float dx=0;
				float dy=0;
				n_RA.RA.GetXY(out dx, out dy, Angle, L);
				MidX += dx;
				MidY += dy;
				}
			else if(addr == Addr_IgnoreHit)
				{
				IgnoreHit = (data == 0) ? false : true;
				}
			else
				{
				}
			return false;
			}
		
		/// <summary>
		/// Values are multiplied by FixScale and truncated to int, with Y negated back; addresses
		/// without a case, Addr_RunStep among them, read 0.
		/// </summary>
		public int DataRead(int addr)
			{
			if(addr == Addr_MidX)
				{
				return (int)(MidX * n_ConstString.ConstString.FixScale);
				}
			else if(addr == Addr_MidY)
				{
				return 0 - (int)(MidY * n_ConstString.ConstString.FixScale);
				}
			else if(addr == Addr_MidZ)
				{
				return (int)(Z * n_ConstString.ConstString.FixScale);
				}
			else if(addr == Addr_Angle)
				{
				return (int)(Angle * n_ConstString.ConstString.FixScale);
				}
			else if(addr == Addr_ImageIndex)
				{
				return IIndex ;
				}
			else if(addr == Addr_Scale)
				{
				return (int)(Scale * n_ConstString.ConstString.FixScale);
				}
			else if(addr == 14)
				{
				return Event;
				}
			else if(addr == Addr_IgnoreHit)
				{
				return (IgnoreHit == true) ? 1 : 0;
				}
			return 0;
			}
		
		/// <summary>
		/// The current size becomes the base for Scale, and MidX, MidY and Angle are stored times
		/// 1000 in Owner.DataList. NotHitList is resolved to a module index, and DebugMes gets a
		/// log line when the module is not found.
		/// </summary>
		public override void ResetSimVar()
			{
			InitWidth = Width;
			InitHeight = Height;
			Owner.DataList[Addr_MidX] = (int)(MidX * 1000);
			Owner.DataList[Addr_MidY] = (int)(MidY * 1000);
			Owner.DataList[Addr_Angle] = (int)(Angle * 1000);
			if(NotHitList != "")
				{
				n_MyObject.MyObject mo = G.CGPanel.myModuleList.GetModuleFromName(NotHitList);
				if(mo != null)
					{
					NotHitIndex = mo.Index;
					}
				else
					{
					n_SimPanel.SimPanel.DebugMes += "<Sprite.ResetSimVar> 没找到模块: " + NotHitList + "\n";
					}
				}
			}
		
		public override void RunStep(Bitmap Back, float DotNumber, float ix, float iy)
			{
			if(IgnXY)
				{
				return;
				}
				
			float sx = 0;
			float sy = 0;
			// sx, sy come from the camera corner at minus half its size; cx comes from the corner
			// plus half the width, and ey from the corner plus half the height.
			GetWorldTransEage(n_SimPanel.SimPanel.CamMidX - n_SimPanel.SimPanel.CamWidth / 2f, n_SimPanel.SimPanel.CamMidY - n_SimPanel.SimPanel.CamHeight / 2f, out sx, out sy);
			float cx = 0;
			float cy = 0;
			GetWorldTransEage(n_SimPanel.SimPanel.CamMidX + n_SimPanel.SimPanel.CamWidth / 2f, n_SimPanel.SimPanel.CamMidY - n_SimPanel.SimPanel.CamHeight / 2f, out cx, out cy);
			float ex = 0;
			float ey = 0;
			GetWorldTransEage(n_SimPanel.SimPanel.CamMidX - n_SimPanel.SimPanel.CamWidth / 2f, n_SimPanel.SimPanel.CamMidY + n_SimPanel.SimPanel.CamHeight / 2f, out ex, out ey);
				
			// The sprite counts as outside when MidX or MidY lies more than Width or Height past
			// that rectangle; the bit is set with OR and is not cleared here.
			if(MidX + Width < sx || MidX - Width > cx || MidY + Height< sy || MidY - Height > ey)
				{
				Event |= 0x0400;
				}
				else
				{
				}
			}

		/// <summary>
		/// Moves x away from t by the factor 1000 / (Z - CamZ): with x = t + 10 and Z - CamZ = 500,
		/// it returns t + 20.
		/// </summary>
		private float Ttrans(float x, float t)
			{
			return (t + (x - t) * 1000f / (Z - n_SimPanel.SimPanel.CamZ));
			}
		
		public override void Draw(Graphics g)
			{
			if(!Visible)
				{
				return;
				}
			if(IgnXY)
				{
				return;
				}
				
			if(Z - n_SimPanel.SimPanel.CamZ < n_SimPanel.SimPanel.CamFocusDis)
				{
				return;
				}
			
			// gs1 brackets the whole drawing and gs2 brackets the image, outline and handles, so
			// the arrow and angle knob are drawn after gs2 is restored.
			GraphicsState gs1 = g.Save();
			n_SG.SG.Scale(n_SimPanel.SimPanel.CamMidX, n_SimPanel.SimPanel.CamMidY, GetFZTrans());
			n_SG.SG.Rotate(MidX, MidY, -Angle);
			g.SmoothingMode = SmoothingMode.HighQuality; 
			g.InterpolationMode = InterpolationMode.Default;
			g.PixelOffsetMode = PixelOffsetMode.Half;

			GraphicsState gs2 = g.Save();
			n_SG.SG.Rotate(SX + Width / 2f, SY + Height / 2f, -imgAngle);
			// An index at or past ILength, or a null slot, draws a red box with both diagonals.
			if(IIndex < this.ILength)
				{
				if(ImageList[IIndex] == null)
					{
					g.DrawRectangle(Pens.Red, SX, SY, Width, Height);
					g.DrawLine(Pens.Red, SX, SY, SX + Width, SY + Height);
					g.DrawLine(Pens.Red, SX + Width, SY, SX, SY + Height);
					}
				else
					{
					float w1 = Width;
					float h1 = Height;
					g.DrawImage(ImageList[IIndex], SX - (w1 - Width) / 2, SY - (h1 - Height) / 2, w1, h1);
					}
				}
			else
				{
					g.DrawRectangle(Pens.Red, SX, SY, Width, Height);
					g.DrawLine(Pens.Red, SX, SY, SX + Width, SY + Height);
					g.DrawLine(Pens.Red, SX + Width, SY, SX, SY + Height);
				}
			if(IgnXY == false)
				{
				if(Selected || isMousePress || isMouseOn || isRolOn || isRolPress)
					{
					// Blue, drawn one pixel larger, takes precedence over black for a selected
					// sprite and slate gray for hover or press.
					if(isHit)
						g.DrawRectangle(Pens.Blue, SX-1, SY-1, Width+2, Height+2);
					else if(Selected)
						{
						g.DrawRectangle(Pens.Black, SX, SY, Width, Height);
						}
					else
						{
						g.DrawRectangle(Pens.SlateGray, SX, SY, Width, Height);
						}
					if(EnableSize)
						{
						DrawSizeDrag(g);
						}
					if(EnableRolXY)
						{
						DrawRolXY(g);
						}
					}
				}
			g.Restore(gs2);
				
			bool DrawCoorFlag = false;
			DrawCoorFlag = (Selected || isMousePress || isMouseOn || isRolOn);
			DrawCoorFlag = DrawCoorFlag || isRolPress;
			if(DrawCoorFlag)
				{
				DrawCoor(g);

				if(EnableAngle)
					{
					// The knob is a 20-pixel circle centred at (MidX + d - 10, MidY); for a 300 by
					// 300 sprite, d is 150. It is red while hovered or pressed and silver
					// otherwise.
					float d = (Width + Height) / 4;
					
					if(isRolPress)
						{
						g.FillEllipse(Brushes.White, MidX + d - 20, MidY - 10, 20, 20);
						g.DrawEllipse(Pens.Red, MidX + d - 20, MidY - 10, 20, 20);
						
						}
					else if(isRolOn)
						{
						g.FillEllipse(Brushes.White, MidX + d - 20, MidY - 10, 20, 20);
						g.DrawEllipse(Pens.Red, MidX + d - 20, MidY - 10, 20, 20);
						}
					else
						{
						g.FillEllipse(Brushes.White, MidX + d - 20, MidY - 10, 20, 20);
						g.DrawEllipse(Pens.Silver, MidX + d - 20, MidY - 10, 20, 20);
						}
					}
				}
			
			g.Restore(gs1);
			}
		
		/// <summary>
		/// Draws the four corner squares in GetDragIndex order; the hovered one is white with a red
		/// border.
		/// </summary>
		private void DrawSizeDrag(Graphics g)
			{
			if(MouseOnSizeDragIndex == 1)
				{
				g.FillRectangle(Brushes.White, SX, SY, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.Red, SX, SY, SizeDragWidth, SizeDragWidth);
				}
			else
				{
				g.FillRectangle(Brushes.WhiteSmoke, SX, SY, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.SlateGray, SX, SY, SizeDragWidth, SizeDragWidth);
				}
				
			if(MouseOnSizeDragIndex == 2)
				{
				g.FillRectangle(Brushes.White, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.Red, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
				}
			else
				{
				g.FillRectangle(Brushes.WhiteSmoke, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.SlateGray, SX + Width - SizeDragWidth, SY, SizeDragWidth, SizeDragWidth);
				}
				
			if(MouseOnSizeDragIndex == 3)
				{
				g.FillRectangle(Brushes.White, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.Red, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				}
			else
				{
				g.FillRectangle(Brushes.WhiteSmoke, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.SlateGray, SX + Width - SizeDragWidth, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				}
				
			if(MouseOnSizeDragIndex == 4)
				{
				g.FillRectangle(Brushes.White, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.Red, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				}
			else
				{
				g.FillRectangle(Brushes.WhiteSmoke, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				g.DrawRectangle(Pens.SlateGray, SX, SY + Height - SizeDragWidth, SizeDragWidth, SizeDragWidth);
				}
				
			}
		private void DrawCoor(Graphics g)
			{
			// Arrow width is a quarter of Width + Height, and its height keeps the image's aspect.
			// For a 300 by 300 sprite and a 40 by 20 image, w = 150 and h = 75, drawn from (MidX -
			// 37.5, MidY - 37.5).
			float w = (Width + Height) / 4;
			float h = arrow.Height * w / arrow.Width;
			g.DrawImage(arrow, MidX - h / 2, MidY - h / 2, w, h);
			}
		private void DrawRolXY(Graphics g)
			{
			// The radius is an eighth of the shorter side and the circle is centred in the
			// rectangle; 300 by 200 gives a 50-pixel circle.
			float sw = Width;
			if(sw > Height)
				{
				sw = Height;
				}
			sw /= 8;
			if(isRolMoveOn || isRolMovePress)
				{
				g.FillEllipse(Brushes.White, SX + Width / 2 - sw, SY + Height / 2 - sw, sw * 2, sw * 2);
				g.DrawEllipse(Pens.Red, SX + Width / 2 - sw, SY + Height / 2 - sw, sw * 2, sw * 2);
				}
			else
				{
				g.FillEllipse(Brushes.WhiteSmoke, SX + Width / 2 - sw, SY + Height / 2 - sw, sw * 2, sw * 2);
				g.DrawEllipse(Pens.SlateGray, SX + Width / 2 - sw, SY + Height / 2 - sw, sw * 2, sw * 2);
				}
			}

		#region 让鼠标事件分布到各个子对象里 完成
		/// <summary>
		/// Press flags copy the hover flags set by the last LeftMouseMove, and the screen point is
		/// kept for later deltas. On a size handle, the point passes through GetWorldTrans and
		/// ImgTrans as in LeftMouseMove, so DragSizeBox compares points of the same kind.
		/// </summary>
		public override bool LeftMouseDown(float eX, float eY)
			{
			if(!Visible)
				{
				return false;
				}
			
			isMousePress = isMouseOn;
			isRolPress   = isRolOn;
			isRolMovePress = isRolMoveOn;
			isImgRolPress = isImgRolOn;
			if(isMousePress || isRolPress || isRolMovePress)
				{
				Last_mX = eX;
				Last_mY = eY;
				}
			//以下是控制尺寸的效果
				
			GetWorldTrans(eX, eY, out eX, out eY);
			if(MouseOnSizeDragIndex != 0)
				{
				ImgTrans(eX, eY, out eX, out eY, true);
				DragIndex = MouseOnSizeDragIndex;
				DragX = eX;
				DragY = eY;
				DragSX = SX;
				DragSY = SY;
				DragWidth = Width;
				DragHeight = Height;
				}
			
			return (isMousePress || isRolPress);
			}
		public override void LeftMouseUp(float eX, float eY)
			{
			if(!Visible)
				{
				return;
				}
			DragIndex = 0;
			isMousePress   = false;
			isRolPress     = false;
			isRolMovePress = false;
			isImgRolPress = false;
			
			GetWorldTrans(eX, eY, out eX, out eY);
			}
		
		/// <summary>
		/// Hover state and the handle under the pointer are worked out first. An active size drag
		/// takes over and returns true. Otherwise one press mode applies, in this order: rotation,
		/// image rotation, moving the rotation point, moving the body.
		/// </summary>
		public override bool LeftMouseMove(float eX, float eY, bool MoveAll)
			{
			if(!Visible)
				{
				return false;
				}
			float mX=0, mY=0;
			GetWorldTrans(eX, eY, out mX, out mY);
			MouseIsInside(mX, mY);
			float mX1 =0, mY1 = 0;
			ImgTrans(mX, mY, out mX1, out mY1, true);
			
			MouseIsInsideRol(mX1, mY1);

			GetDragIndex(mX1, mY1);	//尺寸拖曳
			if(DragSizeBox(mX1, mY1))
				{
				return true;
				}
				
			float dx, dy, D, ang;
			isMouseOn |= MoveAll;
			if(isRolPress)
				{
				dx = 0;
				dy = 0;
				GetScreenTrans(MidX, MidY, out dx, out dy);
				
				dx = eX - dx;
				dy = eY - dy;
				D = (float)Math.Sqrt(dx * dx + dy * dy);
				
				if(D < 0.001f)
					{
					D = 0.001f;
					}
				ang = (float)Math.Acos(dx / D);
				// acos gives 0 to 180 degrees, and pointers with dy > 0 are mirrored so the angle
				// covers 0 to 360; for example, dx = 0 and dy = -10 give 90.
				if(dy > 0)
					{
					ang = (float)Math.PI * 2 - ang;
					}
				
				Angle = 180 * ang / (float)Math.PI;
				}
				
			else if(isImgRolPress)
				{
				dx = 0;
				dy = 0;
				GetScreenTrans(SX + Width / 2, SY + Height / 2, out dx, out dy);
				
				dx = eX - dx;
				dy = eY - dy;
				D = (float)Math.Sqrt(dx * dx + dy * dy);
				
				if(D < 0.001f)
					{
					D = 0.001f;
					}
				// Here the angle is measured from -dy. For example, dx = 10 and dy = 0 give 90
				// degrees, mirrored to 270. Angle is then subtracted so that imgAngle is relative
				// to the sprite.
				ang = (float)Math.Acos(-dy / D); //锁定是画布旋转角度一致
				if(dx > 0)
					{
					ang = (float)Math.PI * 2 - ang;
					}
				
				imgAngle = 180 * ang / (float)Math.PI;
				imgAngle -= Angle;
				if(ang < 0)
					{
					ang += 360;
					}
				}
			else if(isRolMovePress)
				{
				float cx = 0;
				float cy = 0;
				GetWorldTrans(eX, eY, out cx, out cy); //由于屏幕有杂乱背景，因此用世界系
				
				float lx=0, ly = 0;
				GetWorldTrans(Last_mX, Last_mY, out lx, out ly);
				
				RolX += cx - lx;
				RolY += cy - ly;
				}
			else if(isMousePress)
				{
				SX += (eX - Last_mX) * GetZTrans();
				SY += (eY - Last_mY) * GetZTrans();
				}
			else
				{
				}
				
			Last_mX = eX;
			Last_mY = eY;
			return (isMousePress | isRolPress);
			}
		
		/// <summary>
		/// Size changes by twice the pointer offset from the press point, growing toward the held
		/// corner; dragging corner 3 by dx = 10 from width 300 gives 320. Neither side goes below
		/// 30.
		/// </summary>
		private bool DragSizeBox(float mX, float mY)
			{
			if(DragIndex == 1)
				{
				float dx = mX - DragX;
				float dy = mY - DragY;
				Width  = DragWidth - dx*2;
				Height = DragHeight - dy*2;
				}
			if(DragIndex == 2)
				{
				float dx = mX - DragX;
				float dy = mY - DragY;
				Width  = DragWidth + dx*2;
				Height = DragHeight - dy*2;
				}
			if(DragIndex == 3)
				{
				float dx = mX - DragX;
				float dy = mY - DragY;
				Width  = DragWidth + dx*2;
				Height = DragHeight + dy*2;
				}
			if(DragIndex == 4)
				{
				float dx = mX - DragX;
				float dy = mY - DragY;
				Width  = DragWidth - dx*2;
				Height = DragHeight + dy*2;
				}
			if(Width < 30)
				{
				Width = 30;
				}
			if(Height < 30)
				{
				Height = 30;
				}
			return (DragIndex != 0);
			}
		
		/// <summary>
		/// Resets to 0, then, when EnableSize is on, tests corners 1 to 4 in order, each a
		/// SizeDragWidth square inside the rectangle; the first match wins.
		/// </summary>
		private void GetDragIndex(float mX, float mY)
			{
			MouseOnSizeDragIndex = 0;
			if(EnableSize == false)
				{
				return;
				}
			if(mX >= SX && mX <= SX + SizeDragWidth && mY >= SY && mY <= SY + SizeDragWidth)
				{
				MouseOnSizeDragIndex = 1;
				}
			else if(mX >= SX + Width - SizeDragWidth && mX <= SX + Width && mY >= SY && mY <= SY + SizeDragWidth)
				{
				MouseOnSizeDragIndex = 2;
				}
			else if(mX >= SX + Width - SizeDragWidth && mX <= SX + Width && mY >= SY + Height - SizeDragWidth && mY <= SY + Height)
				{
				MouseOnSizeDragIndex = 3;
				}
			else if(mX >= SX && mX <= SX + SizeDragWidth && mY >= SY + Height - SizeDragWidth && mY <= SY + Height)
				{
				MouseOnSizeDragIndex = 4;
				}
			}
			#endregion
		}
	}
