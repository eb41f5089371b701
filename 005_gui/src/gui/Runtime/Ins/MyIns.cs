/*
 * Base class for the instructions of a visual program, where each instance is a node in a doubly
 * linked chain through PreIns and NextIns. MouseDown1 either inserts a new FuncIns after this node
 * or starts a press. MouseMove1 detaches the dragged segment once the press lasts MaxClickTimes
 * moves, then marks an insertion target in the shared myObjectList.TipIns. MouseUp1 treats a short
 * press as a click, deletes the segment when it is over the recycler, or splices it after the
 * target. FormatLocation lays a chain out directly or through the eased motion that Refresh0
 * advances on each Draw2. Init must run before drawing because it creates the static images and
 * brushes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace n_MyIns
{
public abstract class MyIns : n_MyObject.MyObject
{
	protected const int CompInsYOffset = 0;
	protected const int CompInsYStart = 0;
	protected const int EXPStartX_1 = 17;
	protected const int EXPStartX_2 = 35;
	protected const int EXPStartX_4 = 60;
	public static bool MidMoveAll = false;
	protected const int LineOffset = 5;
	protected const int HeadRectYOffset = 0;
	protected const int HeadStringYOffset = 2;
	/// <summary>
	/// FindX and FindY give the drag probe point, 10 right of and 20 above the top-left corner; the
	/// move handle is drawn there, and FormatLocation also uses FindX as its vertical gap.
	/// </summary>
	private const int FindX = 10;
	private const int FindY = -20;
	/// <summary>
	/// Number of mouse moves while pressed before the press counts as a drag; a release below this
	/// count is handled as a click.
	/// </summary>
	private const int MaxClickTimes = 4;
	/// <summary>
	/// Side of the square add icon and of the hover zones left of the instruction; it is also the
	/// default Height.
	/// </summary>
	private const int AddWidth = 20;
	protected static Brush NoteColor;
	private static Pen RefB1;
	private static Brush RefBB1;
	private static Pen RefB2;
	private static Brush RefBB2;
	private static Pen RefB3;
	private static Brush RefBB3;
	protected Brush FlowBackColor;
	protected Brush FlowForeColor;
	protected Brush EventBackColor;
	protected Brush EventNameBackColor;
	protected Brush EventForeColor;
	protected Brush UserBackColor;
	public n_EXP.EXP MyEXP;
	public bool ShowFollow;
	private SolidBrush SelectBrush;
	private SolidBrush BackBlockBrush;
	/// <summary>
	/// Counts mouse moves since the press; it is compared with MaxClickTimes.
	/// </summary>
	private int ClickTime;
	public bool ShowTip;
	public bool isMoving;
	public MyIns PreIns;
	public MyIns NextIns;
	public bool isMouseOn;
	public bool isNote;
	private Pen MoveLine;
	private Pen TipLine;
	/// <summary>
	/// Set only around a FormatLocation call, so that the layout sets targets and animates instead
	/// of placing instructions at once.
	/// </summary>
	private bool NeedMove;
	public bool AddNear;
	public bool AddOn;
	private static Image BackImage0;
	private static Image BackImage1;
	//------------------------------
	public abstract void UserMouseClick(int mX, int mY);
	public abstract void UserMouseMove(bool isMouseOn, int mX, int mY);
	//------------------------------
	public static void Init()
	{
		string MyPath = n_OS.OS.SystemRoot + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S;
		BackImage0 = new Bitmap (MyPath + "Add0.png");
		BackImage1 = new Bitmap (MyPath + "Add1.png");
		
		NoteColor = new SolidBrush (Color.Silver);
		
		RefB1 = new Pen (Color.FromArgb (70, Color.Green), 3);
		RefB1.DashStyle = DashStyle.Dash;
		RefBB1 = new SolidBrush (Color.FromArgb (160, Color.Green));
		
		RefB2 = new Pen (Color.FromArgb (80, Color.CornflowerBlue), 3);
		RefB2.DashStyle = DashStyle.Dash;
		RefBB2 = new SolidBrush (Color.FromArgb (160, Color.CornflowerBlue));
		
		RefB3 = new Pen (Color.FromArgb (80, Color.OrangeRed), 3);
		RefB3.DashStyle = DashStyle.Dash;
		RefBB3 = new SolidBrush (Color.FromArgb (160, Color.OrangeRed));
	}
	//------------------------------
	public MyIns()
	{
		this.ignoreHit = true;
		this.ShowFollow = true;
		this.isNote = false;

		this.WidthPadding = 0;
		this.ExYLPadding = 0;

		this.AddNear = false;
		this.AddOn = false;
		
		//默认大小
		this.Width = 150;
		this.Height = AddWidth;
		this.ClickTime = 0;
		this.ShowTip = false;
		this.NeedMove = false;
		PreIns = null;
		NextIns = null;
		isMouseOn = false;
		this.BackBlockBrush = new SolidBrush (Color.FromArgb (46, 67, 75));
		this.SelectBrush = new SolidBrush (Color.FromArgb (200, Color.OrangeRed));
		if (n_MainSystemData.SystemData.isBlack) {
			this.EventBackColor = new SolidBrush (Color.FromArgb (155, 210, 156));
			this.EventNameBackColor = new SolidBrush (Color.FromArgb (120, 180, 130));
			this.EventForeColor = Brushes.Black;
			this.UserBackColor = EventBackColor;
			MoveLine = new Pen (Color.WhiteSmoke, 1);
			TipLine = new Pen (Color.Yellow, 4);
		} else {
			this.EventBackColor = new SolidBrush (Color.FromArgb (200, 135, 50));
			this.EventNameBackColor = new SolidBrush (Color.FromArgb (130, 190, 140));
			this.EventForeColor = Brushes.Black;
			this.UserBackColor = Brushes.MediumPurple;
			MoveLine = new Pen (Color.SlateGray, 1);
			TipLine = new Pen (Color.Blue, 4);			
		}
		if (n_MainSystemData.SystemData.isBlack) {
			this.FlowBackColor = new SolidBrush (Color.FromArgb (226, 219, 152));
		} else {
			this.FlowBackColor = new SolidBrush (Color.FromArgb (210, 170, 30));
		}
		this.FlowForeColor = Brushes.Black;
	}
	//------------------------------
	public override bool MouseIsInEX(int mX, int mY)
	{
		return false;
	}
	//------------------------------
	private void Refresh0()
	{
		// Eases toward the target by a fifth of the remaining distance per call, with a minimum
		// step of 1. For example, with myX 100 and targetSX 150, moveX is -50, so the step is 10
		// and myX becomes 110; then 118, and so on, until gaps under 5 close one pixel at a time.
		int moveX = myX - this.targetSX;
		int moveY = myY - this.targetSY;
		int div = 5;
		if (this.AutoMove) {
			if (moveX < 0) {
				int xx = (0-moveX) / div;
				if (xx == 0)
					xx = 1;
				myX += xx;
			}
			if (moveX > 0) {
				int xx = moveX / div;
				if (xx == 0)
					xx = 1;
				myX -= xx;
			}
			if (moveY < 0) {
				int yy = (0-moveY) / div;
				if (yy == 0)
					yy = 1;
				myY += yy;
			}
			if (moveY > 0) {
				int yy = moveY / div;
				if (yy == 0)
					yy = 1;
				myY -= yy;
			}

			// The minimum step of 1 guarantees the exact target is reached, which is what ends the
			// animation.
			if (myX == targetSX && myY == targetSY)
				AutoMove = false;
			// Requesting a repaint makes the next Draw2 call Refresh0 again, so the motion
			// continues until AutoMove is cleared.
			G.CGPanel.MyRefresh();
		}
	}
	//------------------------------
	public void EndAutoMove()
	{
		// Jumps straight to the target and skips the rest of the animation.
		if (this.AutoMove) {
			AutoMove = false;
			this.myX = targetSX;
			this.myY = targetSY;
		}
	}
	//<<---------------------------
	public override void Draw2(Graphics g)
	{
		if(isNewTick != 0) return;
		//------------------------------
		Refresh0();
		//------------------------------被选中的绘阴影
		if (this.isSelect) {
			g.FillRectangle (SelectBrush, (int)(SX-FindX), (int)(SY-3), 5, (int)(Height+6));
		}
		//------------------------------后面有语句
		if (ShowFollow == true && (!(this is n_CondiEndIns.CondiEndIns) || ((n_CondiEndIns.CondiEndIns)this).CanLinked)) {
			if (AddOn) {
				g.DrawImage(BackImage1, (int)(SX-AddWidth), (int)(SY+(Height)-AddWidth-2), AddWidth,AddWidth);
			} else if (AddNear) {
				g.DrawImage(BackImage0, (int)(SX-AddWidth), (int)(SY+(Height)-AddWidth-2), AddWidth,AddWidth);
			}
		}
		// These kinds get no move handle and no reference lines.
		if (this is n_ElseIns.ElseIns || this is n_CondiEndIns.CondiEndIns || this is n_EventIns.EventIns || this is n_UserFunctionIns.UserFunctionIns)
			return;
		//------------------------------移动绘制按钮
		if (isMousePress) {
			if (n_MainSystemData.SystemData.isBlack) {
				// The handle circle sits at the same probe point (SX+FindX, SY+FindY) that
				// MouseMove1 uses to find an insertion target, with a line down to the
				// instruction.
				g.FillEllipse (Brushes.WhiteSmoke, (int)(SX+FindX-FindX/2), (int)(SY+FindY-FindX/2), FindX, FindX);
				g.DrawLine (MoveLine, (int)(SX+FindX), (int)(SY+FindY), (int)(SX+FindX), (int)SY);
				g.FillEllipse (Brushes.LightGreen, (int)(SX+FindX-FindX/2+1), (int)(SY+FindY-FindX/2+1), FindX-2, FindX-2);
			} else {
				g.FillEllipse (Brushes.Green, (int)(SX+FindX-FindX/2), (int)(SY+FindY-FindX/2), FindX, FindX);
				g.DrawLine (MoveLine, (int)(SX+FindX), (int)(SY+FindY), (int)(SX+FindX), (int)SY);
				g.FillEllipse (Brushes.LightGreen, (int)(SX+FindX-FindX/2+1), (int)(SY+FindY-FindX/2+1), FindX-2, FindX-2);
			}
		}
		// UsedName's result of 1, 2 or 3 picks the colour of a dashed line from this instruction's
		// centre to the hovered module's centre, and of a circle on this instruction; any other
		// result draws nothing.
		if (G.CGPanel.myModuleList.MouseOnObject != null) {
			if (this.MyEXP != null) {
				int ret = MyEXP.UsedName (G.CGPanel.myModuleList.MouseOnObject);
				if (ret == 1) {
					g.DrawLine (RefB1, (int)(SX+Width/2), (int)(SY+Height/2), (int)(G.CGPanel.myModuleList.MouseOnObject.SX + G.CGPanel.myModuleList.MouseOnObject.Width / 2), (int)(G.CGPanel.myModuleList.MouseOnObject.SY + G.CGPanel.myModuleList.MouseOnObject.Height / 2));
					g.FillEllipse (RefBB1, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
					g.DrawEllipse (Pens.Black, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
				}
				if (ret == 2) {
					g.DrawLine (RefB2, (int)(SX+Width/2), (int)(SY+Height/2), (int)(G.CGPanel.myModuleList.MouseOnObject.SX + G.CGPanel.myModuleList.MouseOnObject.Width / 2), (int)(G.CGPanel.myModuleList.MouseOnObject.SY + G.CGPanel.myModuleList.MouseOnObject.Height / 2));
					g.FillEllipse (RefBB2, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
					g.DrawEllipse (Pens.Black, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
				}
				if (ret == 3) {
					g.DrawLine (RefB3, (int)(SX+Width/2), (int)(SY+Height/2), (int)(G.CGPanel.myModuleList.MouseOnObject.SX + G.CGPanel.myModuleList.MouseOnObject.Width / 2), (int)(G.CGPanel.myModuleList.MouseOnObject.SY + G.CGPanel.myModuleList.MouseOnObject.Height / 2));
					g.FillEllipse (RefBB3, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
					g.DrawEllipse (Pens.Black, (int)(SX+Width/2-Height/2), (int)(SY), Height, Height);
				}
			}
		}
	}
	//<<---------------------------
	public override void Draw3(Graphics g)
	{
		if(isNewTick != 0) return;
		//------------------------------
		if (n_ImagePanel.ImagePanel.DebugMode) {
			// In debug mode the name is drawn at the left, and the names of the predecessor and
			// successor at the right.
			g.DrawString(Name, n_GUIset.GUIset.Font11, Brushes.Black, (int)(SX-50), (int)(SY+5));
			string MyS = "(";
			if (PreIns != null)
				MyS += "P:" + PreIns.Name + " - ";
			if (NextIns != null)
				MyS += "N:" + NextIns.Name;
			MyS += ")";
			g.DrawString(MyS, n_GUIset.GUIset.Font11, Brushes.OrangeRed, (int)(SX+Width+5), (int)(SY+5));
		}
	}
	//<<---------------------------
	public override void DrawSim(Graphics g)
	{
	}
	//<<---------------------------
	public override void DrawHighLight(Graphics g)
	{
		if(isNewTick != 0) return;
		//------------------------------高亮提示插入位置
		if (ShowTip) {
			g.DrawRectangle (TipLine, (int)(SX-4), (int)(SY-4), (int)(Width+8), (int)(Height+8));
		}
	}
	//---------------------------
	public override void Remove()
	{
		if (this is n_EventIns.EventIns) {
			((n_EventIns.EventIns)this).isDeleted = true;
		}
		Int32 i;
		for (i = 0; i < myObjectList.MLength; i++) {
			if (myObjectList.ModuleList[i] == null)
				continue;
			// Only the first slot holding this instance is cleared, and the method returns right
			// after.
			if (myObjectList.ModuleList[i] == this) {
				if (myObjectList.ModuleList[i] is n_UserFunctionIns.UserFunctionIns) {
					n_UserFunctionIns.UserFunctionIns ufi = (n_UserFunctionIns.UserFunctionIns)myObjectList.ModuleList[i];
					// Before a UserFunctionIns is removed, both its Target link and that target's
					// back link are cleared.
					if (ufi.Target != null) {
						if (ufi.Target.Target != null)
							ufi.Target.Target = null;
						ufi.Target = null;
					}
				}
				myObjectList.ModuleList[i] = null;
				return;
			}
		}
	}
	//<<---------------------------
	public override bool MouseDown1(Int32 mX, Int32 mY)
	{
		// A press on the add icon inserts a new FuncIns directly after this one. It copies this
		// instruction's expression when this is a FuncIns, otherwise it uses the default
		// ModuleFunc text.
		if (ShowFollow && AddOn && (!(this is n_CondiEndIns.CondiEndIns) || ((n_CondiEndIns.CondiEndIns)this).CanLinked)) {
			var ins = new n_FuncIns.FuncIns ();
			if (this is n_FuncIns.FuncIns) {
				ins.SetUserValue (n_GUICommon.GUICommon.SearchName (G.CGPanel), GroupMes, ((n_FuncIns.FuncIns)this).MyEXP.Get (), (int)(SX - ins.Width), (int)(SY + Height), 0);
			} else {
				ins.SetUserValue (n_GUICommon.GUICommon.SearchName (G.CGPanel), GroupMes, n_Language.Language.ModuleFunc, (int)(SX-ins.Width), (int)(SY+Height), 0);
			}
			G.CGPanel.myModuleList.Add (ins);
			// Splices the new instruction between this and the old successor, fixing all four
			// links.
			MyIns mins = this.NextIns;
			NextIns = ins;
			ins.PreIns = this;
			ins.NextIns = mins;
			if (mins != null) {
				mins.PreIns = ins;
			}
			// NeedMove makes the following instructions slide into their new places instead of
			// jumping.
			NeedMove = true;
			FormatLocation (this);
			NeedMove = false;
			G.CGPanel.SelPanel.CancelSelect ();
			c_MIDI.Music.PlaySound (5, 93, 100);
		} else if (!MouseIsInside(mX, mY)) {
			return false;
		} else {
			ClickTime = 0;
			// A press that arrives while already pressed sets ClickTime to MaxClickTimes, so the
			// next move starts dragging at once.
			if (isMousePress)
				ClickTime = MaxClickTimes;
			isMousePress = true;
			Last_mX = mX;
			Last_mY = mY;
		}
		return true;
	}
	//<<---------------------------
	public override void MouseUp1(int mX, int mY)
	{
		// Each release hides the recycler message and counts how often it was shown, up to 4.
		if (G.CGPanel.myRecycler.ShowMessage) {
			G.CGPanel.myRecycler.ShowMessage = false;
			if (G.CGPanel.myRecycler.Showed < 4)
				G.CGPanel.myRecycler.Showed++;
		}
		if (isMousePress) {
			// Fewer than MaxClickTimes moves since the press means this was a click, not a drag.
			if (ClickTime < MaxClickTimes) {
				UserMouseClick (mX, mY);
			} else {
				// Converts the release point to the recycler's coordinates by adding StartX or
				// StartY and scaling by AScale/1024.
				float mtleft = (((G.CGPanel.StartX + mX) * n_ImagePanel.ImagePanel.AScale) / 1024);
				float mttop = (((G.CGPanel.StartY + mY) * n_ImagePanel.ImagePanel.AScale) / 1024);	//计算模块列表左上角位置
				if (G.CGPanel.myRecycler.isInside(mtleft, mttop)) {		//模块被移动到回收站
					// Deleting is refused in simulate mode: a warning is set and the segment stays
					// where it was dropped.
					if(G.SimulateMode) {
						n_Debug.Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
						if (isNewTick == 0) {
							isMousePress = false;
						}
						return;
					}
					n_MyIns.MyIns ins = this;
					// Removes this instruction and every one linked after it, which is the whole
					// detached segment.
					while (ins != null) {
						ins.Remove ();
						ins = ins.NextIns;
					}
					if (myObjectList.TipIns != null) {	//防止直接移动到回收站
						myObjectList.TipIns = null;
					}
					c_MIDI.Music.PlaySound (6, 60, 100);
				} else if (myObjectList.TipIns != null) {		//可以连接
					n_MyIns.MyIns mins = myObjectList.TipIns.NextIns;
					myObjectList.TipIns.NextIns = this;
					this.PreIns = myObjectList.TipIns;
					if (mins != null) {
						n_MyIns.MyIns ins = this;
						while (ins.NextIns != null) {
							ins = ins.NextIns;
						}
						ins.NextIns = mins;
						mins.PreIns = ins;
					}
					NeedMove = true;
					FormatLocation (myObjectList.TipIns);
					NeedMove = false;

					myObjectList.TipIns.ShowTip = false;
					myObjectList.TipIns = null;
					G.CGPanel.SelPanel.CancelSelect ();
					c_MIDI.Music.PlaySound (5, 93, 100);
				}
			}
		}
		// While isNewTick is nonzero the press is kept, so a freshly created instruction stays
		// attached to the mouse.
		if (isNewTick == 0) {
			isMousePress = false;
		}
	}
	//---------------------------
	public void ResetSim()
	{
		// Clears the first 10 entries of DataList, which the three getters below read at indices
		// 0, 1 and 2.
		for (int i = 0; i < 10; i++) {
			DataList[i] = 0;
		}
	}
	//---------------------------
	public bool isActive()
	{
		return (DataList[2] != 0);
	}
	//---------------------------
	public int GetTime()
	{
		return DataList[1];
	}
	//---------------------------
	public int GetTotalTime()
	{
		return DataList[0];
	}
	//---------------------------
	public void SetFollowVisible(bool b)
	{
		MyIns ins = this;
		// Only the following instructions change visibility; this one keeps its own.
		while (ins.NextIns != null) {
			ins = ins.NextIns;
			ins.Visible = b;
		}
	}
	//---------------------------
	protected void FormatLocation(MyIns StartIns) {
		n_MyIns.MyIns ins = StartIns;
		n_MyIns.MyIns ins_2;
		while (StartIns.NextIns != null) {	//还有下一条
			ins_2 = StartIns.NextIns;
			// Every successor takes the GroupMes of the starting instruction, because ins is never
			// advanced.
			ins_2.GroupMes = ins.GroupMes;
			int NX = 0;
			int ReduceWidth = 25;	//移动宽度
			if (StartIns is n_FuncIns.FuncIns) NX = 0;
			// After a block-opening instruction the successor is indented by 25. A CondiEndIns or
			// ElseIns successor is moved 25 back, so an ElseIns right after an IfElseIns ends at
			// 0, and a CondiEndIns after a plain instruction ends at -25.
			if (StartIns is n_WhileIns.WhileIns || StartIns is n_IfElseIns.IfElseIns || StartIns is n_ElseIns.ElseIns 
				|| StartIns is n_ForeverIns.ForeverIns || StartIns is n_LoopIns.LoopIns || StartIns is n_ExtIns.ExtIns || StartIns is n_EventIns.EventIns || StartIns is n_UserFunctionIns.UserFunctionIns)
				NX = ReduceWidth;
			if (ins_2 is n_CondiEndIns.CondiEndIns) NX -= ReduceWidth;
			if (ins_2 is n_ElseIns.ElseIns) NX -= ReduceWidth;
			if (NeedMove) {
				ins_2.targetSX = StartIns.targetSX + NX;
				// The gap is FindX, less the successor's height beyond one font line. For example,
				// with a predecessor at 100 of height 20, a successor of height 20 and a font
				// height of 16, YY is 100+20+10-4 = 126.
				int YY = StartIns.targetSY + StartIns.Height + FindX - (ins_2.Height - n_GUIset.GUIset.ExpFont.Height);
				ins_2.targetSY = YY;
				// A tall successor could make YY overlap its predecessor, so YY is clamped to the
				// predecessor's bottom edge.
				if (YY < StartIns.targetSY + StartIns.Height) {
					ins_2.targetSY = StartIns.targetSY + StartIns.Height;
				}
				ins_2.AutoMove = true;
			} else {
				ins_2.SX = StartIns.SX + NX;
				int YY = StartIns.SY + StartIns.Height + FindX - (ins_2.Height - n_GUIset.GUIset.ExpFont.Height);
				ins_2.SY = YY;
				if (YY < StartIns.SY + StartIns.Height) {
					ins_2.SY = StartIns.SY + StartIns.Height;
				}
			}
			StartIns = ins_2;
		}
	}
	//<<---------------------------
	public override Int32 MouseMove1(Int32 mX, Int32 mY)
	{
		// isNewTick equal to 3 marks the first move after creation. The instruction is centred on
		// the mouse and pressed. A block-opening kind also lays out its attached followers, so
		// they appear with it.
		if (isNewTick == 3) {
			isNewTick--;
			//------------------------------创建这条语句， 顺便处理完后面部分
			if ((this is n_ElseIns.ElseIns) || (this is n_CondiEndIns.CondiEndIns))
				return 2;
			//------------------------------
			isMousePress = true;
			SX = mX - Width / 2;
			SY = mY - Height / 2;
			Last_mX = mX;
			Last_mY = mY;
			if (this is n_IfElseIns.IfElseIns || this is n_WhileIns.WhileIns || this is n_ForeverIns.ForeverIns || this is n_LoopIns.LoopIns || this is n_ExtIns.ExtIns || this is n_EventIns.EventIns
				 || this is n_UserFunctionIns.UserFunctionIns)
				FormatLocation (this);
			return 2;
		} else {
			if (isNewTick > 0) {
				isNewTick--;
			}
		}
		//------------------------------
		isMouseOn = MouseIsInside(mX, mY);
		MouseAddNear (mX, mY);
		MouseAddOn (mX, mY);
		//------------------------------CondiEnd无需逻辑移动
		if ((this is n_CondiEndIns.CondiEndIns) || (this is n_ElseIns.ElseIns))
			return 0;
		UserMouseMove(isMouseOn, mX, mY);
		// Returns 0 when the mouse is neither over this instruction nor pressing it, 1 when it is
		// only hovering, and 2 while pressed.
		if (!isMouseOn && !isMousePress)
			return 0;
		if (!isMousePress)
			return 1;
		
		//------------------------------鼠标的移动和放置处理
		G.CGPanel.myRecycler.ShowMessage = true;
		// ClickTime grows with each pressed move; once it reaches MaxClickTimes, every later move
		// drags the segment.
		ClickTime++;
		if (ClickTime >= MaxClickTimes)
		{
			MyIns ins = this;
			int Count = 0;
			int NestCount = 0;
			bool isSel = ins.isSelect;
			// Count tracks open blocks: each opener adds 1, each CondiEndIns subtracts 1, and an
			// ElseIns subtracts only when no IfElseIns is pending in NestCount. For an unselected
			// start, a plain instruction stops at once with Count 0, while a WhileIns, FuncIns,
			// CondiEndIns run gives Count 1, 1, 0 and stops at its end.
			while (true) {
				if (ins is n_EventIns.EventIns)
					Count++;
				if (ins is n_UserFunctionIns.UserFunctionIns)
					Count++;
				if (ins is n_LoopIns.LoopIns)
					Count++;
				if (ins is n_ExtIns.ExtIns)
					Count++;
				if (ins is n_ForeverIns.ForeverIns)
					Count++;
				if (ins is n_WhileIns.WhileIns)
					Count++;
				if (ins is n_IfElseIns.IfElseIns) {
					Count++;
					NestCount++;
				}
				if (ins is n_CondiEndIns.CondiEndIns) {
					Count--;
				}
				if (ins is n_ElseIns.ElseIns) {
					if (NestCount == 0) {
						Count--;
					} else {
						NestCount--;
					}
				}
				if (!isSel) {
					if (Count == 0)	//结束
						break;
				} else {
					//被选中, 移动这个的时候把未选中的也移动出去
					if (Count < 0) {
						ins = ins.PreIns;
						break;
					}
					if (!ins.isSelect) {
						ins = ins.PreIns;
						break;
					}
				}

				if (ins.NextIns == null)		//结束
					break;
				ins = ins.NextIns;
			}

			// Unlinks the segment from this instruction to ins, joining the former predecessor to
			// whatever followed ins.
			if (ins.NextIns == null) {
				if (this.PreIns != null)
					this.PreIns.NextIns = null;
			} else {
				if (this.PreIns != null)
					this.PreIns.NextIns = ins.NextIns;
				ins.NextIns.PreIns = this.PreIns;
			}
			// The chain left behind closes up with animation. After the first detach PreIns is
			// null, so later moves skip this step.
			if (this.PreIns != null) {
				NeedMove = true;
				FormatLocation (this.PreIns);
				NeedMove = false;
				c_MIDI.Music.PlaySound (5, 85, 100);
			}
			this.PreIns = null;			//修复两个指针
			ins.NextIns = null;
			//------------------------------
			AllMove (mX - Last_mX, mY - Last_mY);
		}
		
		//------------------------------事件始终保持最前
		if ((this is n_EventIns.EventIns) || (this is n_UserFunctionIns.UserFunctionIns))
			return 2;
		
		//------------------------------寻找可以插入的地方并且突出显示
		if (ClickTime >= MaxClickTimes)
		{
			myObjectList.TipIns = null;
			// The probe point is the handle position. The dragged instruction's own rectangle
			// cannot contain it, because the point lies 20 above its top.
			Int32 inmX = SX + FindX;
			Int32 inmY = SY + FindY;
			foreach (n_MyObject.MyObject mobj in myObjectList)
			{
				if (!(mobj is n_MyIns.MyIns))
					continue;
				if (!mobj.isVisible () || !((MyIns)mobj).ShowFollow)
					continue;
				if (mobj is n_CondiEndIns.CondiEndIns) {
					if(!((n_CondiEndIns.CondiEndIns)mobj).CanLinked){
						continue;
					}
				}
				n_MyIns.MyIns mi = (MyIns)mobj;
				// Every instruction whose rectangle contains the probe shows the tip; TipIns ends
				// as the last match in enumeration order, and all others have their tip cleared.
				if (inmX >= mi.SX && inmX < mi.SX + mi.Width)
					if (inmY >= mi.SY && inmY < mi.SY + mi.Height)
					{	//有一个可以插入
						mi.ShowTip = true;
						if (myObjectList.TipIns != mi) {
							myObjectList.TipIns = mi;
						}
						continue;
					}
				mi.ShowTip = false;
			}
		}
		
		return 2;
	}
	//---------------------------
	public void AllMove(int offmX, int offmY)
	{
		this.isMoving = true;
		this.SX = this.SX + offmX;
		this.SY = this.SY + offmY;
		this.Last_mX = this.Last_mX + offmX;
		this.Last_mY = this.Last_mY + offmY;
		// Recurses down NextIns, so this instruction and every one after it move by the offset.
		if (NextIns != null)
			NextIns.AllMove (offmX, offmY);
	}
	//---------------------------
	private void MouseAddNear(int mX, int mY)
	{
		AddNear = false;
		// The near zone runs from AddWidth left of SX to the right edge, within a band of height
		// AddWidth centred vertically; for the default Height of 20 the band is the full height.
		if (mX >= this.SX - AddWidth && mX <= this.SX + this.Width)
			if (mY >= this.SY + (Height - AddWidth) / 2 && mY <= this.SY + this.Height - (Height - AddWidth) / 2) {
				AddNear = true;
			}
	}
	//---------------------------
	private void MouseAddOn(int mX, int mY)
	{
		AddOn = false;
		// The on zone covers the icon drawn in Draw2, from AddWidth left of SX up to SX. With
		// Height 30 it spans SY+8 to SY+25.
		if (mX >= this.SX - AddWidth && mX <= this.SX)
			if (mY >= this.SY + Height - AddWidth - 2 && mY <= this.SY + Height - (Height - AddWidth) / 2) {
				AddOn = true;
			}
	}
}
//------------------------------
}
