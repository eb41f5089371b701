/*
 * Runs a rubber-band selection over the objects of one MyObjectList, driven by SelectState: right
 * press starts a box, mouse moves resize it and mark the objects it hits, and right release
 * confirms the selection. While a selection is confirmed, a left press inside the box drags the
 * box together with every selected object, and left release snaps hardware modules and refreshes
 * panel locations. All methods share the objects' isSelect flags as the record of what is
 * selected.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections; //提供对非泛型集合的接口和类，也可以参考泛型集合的System.Collections.Generic 命名空间。
namespace n_SelectPanel
{
	/// <summary>
	/// 用来选择元素
	/// </summary>
	public class SelectPanel
	{
		private int SX;
		private int SY;
		private int Width;
		private int Height;
		private bool isMouseOn;
		/// <summary>
		/// 0 means no selection, 1 means a box is being dragged with the right button, 2 means the
		/// selection is confirmed and can be moved or deleted.
		/// </summary>
		public int SelectState;
		private int SelectStartX;
		private int SelectStartY;
		private int SelectEndX;
		private int SelectEndY;
		private Brush SelectBrush;
		private Brush SelectedBrush;
		private Brush MouseOnBrush;
		private n_MyObjectList.MyObjectList myModuleList;
		private bool isMousePress;
		/// <summary>
		/// Mouse position at the previous move, so each drag step moves objects only by the change
		/// since then.
		/// </summary>
		private int Last_mX;
		private int Last_mY;
		private int Start_X;
		private int Start_Y;
		public bool ExistSelect;//现在存在选中的对象
		
		public SelectPanel(n_MyObjectList.MyObjectList vmyModuleList)
		{
			myModuleList = vmyModuleList;
			
			SX = 0;
			SY = 0;
			Width = 0;
			Height = 0;
			SelectState = 0;
			SelectStartX = 0;
			SelectStartY = 0;
			SelectEndX = 0;
			SelectEndY = 0;
			SelectBrush = new SolidBrush(Color.FromArgb(10,200,100,0)); //被拉框但还没确定
			SelectedBrush = new SolidBrush(Color.FromArgb(20,200,100,0));//选定块的蒙版
			MouseOnBrush = new SolidBrush(Color.FromArgb(30,200,100,0));//点中时的蒙版
			isMousePress = false;
			Last_mX = 0;
			Last_mY = 0;
		}
		
		public void Draw(Graphics g)
		{
			// State 0 draws nothing; state 1 draws the translucent box, a cross at the press point
			// and a hint above the box; state 2 uses a stronger colour when the mouse hovers
			// inside.
			if(SelectState == 0)
			{
				
			}
			else if(SelectState == 1)
			{
				g.FillRectangle(SelectBrush,SX,SY,Width,Height);
				g.DrawRectangle(Pens.Goldenrod,SX,SY,Width,Height);
				
				const int DesGap = 8;
				g.DrawLine(Pens.Black,SelectStartX - DesGap,SelectStartY - DesGap,SelectStartX + DesGap,SelectStartY + DesGap);
				g.DrawLine(Pens.Black,SelectStartX - DesGap,SelectStartY + DesGap,SelectStartX + DesGap,SelectStartY - DesGap);

				g.DrawString("按下删除键(Delete)可以删除选中的元素",n_GUIset.GUIset.Font12, Brushes.Goldenrod, SX, SY - 25);
			}
			else if(SelectState == 2)//选中状态下的背景
			{
				if(isMouseOn == true)//如果选中，且鼠标在里面，对应不同的颜色
				{
					g.FillRectangle(MouseOnBrush,SX,SY,Width,Height);
					g.DrawRectangle(Pens.OrangeRed,SX,SY,Width,Height);
				}
				else
				{
					g.FillRectangle(SelectedBrush,SX,SY,Width,Height);
					g.DrawRectangle(Pens.Orange,SX,SY,Width,Height);
				}
			}
		}
		
		/// <summary>
		/// isMouseOn is only updated in the selected state, so a press starts a drag only when it
		/// lands inside a confirmed selection box; the return value tells the caller whether this
		/// press was taken as a drag.
		/// </summary>
		public bool LeftMouseDown(int mX,int mY)
		{
			if(isMouseOn == true)
			{
				isMousePress = true;
				Last_mX = mX;
				Last_mY = mY;
				Start_X = mX;
				Start_Y = mY;
			}
			else
			{
				isMousePress = false;
			}
			return isMousePress;//如果为真，表示只是移动选中状态下的元素
		}
		
		/// <summary>
		/// Every object refreshes its panel location, not only selected ones; selected hardware
		/// modules are first snapped by ADjToCross when they are circuits or Port.C_Rol is zero.
		/// </summary>
		public void LeftMouseUp(int mX,int mY)
		{
			isMousePress = false;
			
			if(SelectState == 2)
			{
				foreach(n_MyObject.MyObject O in myModuleList)
				{
					if(O.isSelect == true)
					{
						if(O is n_HardModule.HardModule)
						{
							n_HardModule.HardModule tHM = ((n_HardModule.HardModule)O);
							if(tHM.isCircuit == true || n_HardModule.Port.C_Rol == 0)
							{
								tHM.ADjToCross();
							}
						}
					}
					O.RefreshPanelLocation();
				}
			}

		}
		
		/// <summary>
		/// Clears every selection flag and starts a zero-size box at the press point; MouseMove
		/// gives it a size.
		/// </summary>
		public void RightMouseDown(int mX,int mY)
		{
			ClearList();
			if(SelectState != 0)
			{
				SelectState = 0;
			}
			
			SelectState = 1;
			SelectStartX = mX;
			SelectStartY = mY;
			SelectEndX = SelectStartX;
			SelectEndY = SelectStartY;
			SX = 0;
			SY = 0;
			Width = 0;
			Height = 0;
			ExistSelect = false;
		}
		
		/// <summary>
		/// The box is confirmed only if at least one object got selected during the drag.
		/// </summary>
		public void RightMouseUp(int mX,int mY)
		{
			if(SelectState == 1)
			{
				SelectState = 2;
			}

			if(ExistSelect == false)
			{
				SelectState = 0;
			}

			//解决只选中了指令的开头或者结尾的问题
			foreach(n_MyObject.MyObject O in myModuleList)
			{
				if(O is n_MyIns.MyIns)
				{
					if(O.isSelect == true)
					{
						n_MyIns.MyIns tMI = ((n_MyIns.MyIns)O);
						if(tMI.PreIns != null && tMI.PreIns.isSelect == false
						   || tMI.NextIns != null && tMI.NextIns.isSelect == false)
						{
							SelectState = 0;
							return;
						}
						if(tMI.PreIns == null)
						{
							if(O is n_EventIns.EventIns
							   || O is n_UserFunctionIns.UserFunctionIns)
							{
							}
							else
							{
								SelectState = 0;
								return;	
							}

						}
					}
				}
			}
		}

		public void MouseMove(int mX,int mY)
		{
			if(SelectState == 0)
			{
				isMouseOn = false;
			}
			else if(SelectState == 1)
			{
				SelectEndX = mX;
				SelectEndY = mY;
				
				// The box is normalised so Width and Height are never negative: start (100,50) and
				// mouse (40,80) give SX=40, Width=60, SY=50, Height=30.
				if(SelectStartX < SelectEndX)
				{
					Width = SelectEndX - SelectStartX;
					SX = SelectStartX;
				}
				else
				{
					Width = SelectStartX - SelectEndX;
					SX = SelectEndX;
				}
				if(SelectStartY < SelectEndY)
				{
					Height = SelectEndY - SelectStartY;
					SY = SelectStartY;
				}
				else
				{
					Height = SelectStartY - SelectEndY;
					SY = SelectEndY;
				}
				
				// Flags are cleared and rebuilt on every move so objects drop out of the selection
				// when the box shrinks away from them.
				ClearList();
				
				foreach(n_MyObject.MyObject O in myModuleList)
				{
					if(O.isVisible() == false)
					{
						continue;
					}
					// An object is hit when its left or right edge lies strictly inside the box
					// horizontally and its vertical midpoint lies strictly inside: box x 40..100,
					// y 50..80 hits an object at SX=90, SY=60, Height=20 since 90 and 70 are
					// inside.
					if(O.SX > SX && O.SX < SX + Width && O.SY + O.Height/2 > SY && O.SY + O.Height/2 < SY + Height ||
					   O.SX + O.Width > SX && O.SX + O.Width < SX + Width && O.SY + O.Height/2 > SY && O.SY + O.Height/2 < SY + Height)
					{
						if(O.isSelect == false)
						{
							O.isSelect = true;
							ExistSelect = true;
							
							if(O is n_MyIns.MyIns)
							{
								// Block-opening instructions pull in their whole block; a block
								// end or else branch goes back to InsStart and selects from there.
								if(O is n_IfElseIns.IfElseIns ||
								   O is n_WhileIns.WhileIns ||
								   O is n_ForeverIns.ForeverIns ||
								   O is n_LoopIns.LoopIns||
								   O is n_ExtIns.ExtIns ||
								   O is n_EventIns.EventIns||
								   O is n_UserFunctionIns.UserFunctionIns)
								{
									SelectAllIns((n_MyIns.MyIns)O);
								}
								if(O is n_CondiEndIns.CondiEndIns)
								{
									n_CondiEndIns.CondiEndIns tTemp = (n_CondiEndIns.CondiEndIns)O;
									
									tTemp.InsStart.isSelect = true;
									
									SelectAllIns(tTemp.InsStart);
								}
								if(O is n_ElseIns.ElseIns)
								{
									n_ElseIns.ElseIns tTemp = (n_ElseIns.ElseIns)O;
									tTemp.InsStart.isSelect = true;
									
									SelectAllIns(tTemp.InsStart);
								}
							}
						}
					}
				}

				// A collapsed group hit by the box selects every object whose GroupMes matches the
				// group.
				foreach(n_GroupList.Group Gr in G.CGPanel.mGroupList)
				{
					if(Gr.SX > SX && Gr.SX < SX + Width && Gr.SY + Gr.Height/2 > SY && Gr.SY + Gr.Height/2 < SY + Height ||
					   Gr.SX + Gr.Width > SX && Gr.SX + Gr.Width < SX + Width && Gr.SY + Gr.Height/2 > SY && Gr.SY + Gr.Height/2 < SY + Height)
					{
						foreach(n_MyObject.MyObject O in myModuleList)
						{
							if(Gr.Expand == false && O.GroupMes == Gr.GMes)
							{
								O.isSelect = true;
								ExistSelect = true;
							}
						}
					}
				}
			}
			else
			{
				// Each step adds the mouse delta to the box and to every selected object, then
				// stores the position so the next delta is measured from here.
				isMouseOn = MouseIsInside(mX,mY);
				if(isMousePress == true)
				{
					SX += mX - Last_mX;
					SY += mY - Last_mY;

					foreach(n_MyObject.MyObject O in myModuleList)
					{
						if(O.isSelect == true)
						{
							O.SX += mX - Last_mX;
							O.SY += mY - Last_mY;										
							O.RefreshPanelLocation();
						}
					}
				
					Last_mX = mX;
					Last_mY = mY;
				}
			}
		}
		
		/// <summary>
		/// Clears the flags only when something was selected, and leaves SelectState unchanged.
		/// </summary>
		public void CancelSelect()
		{
			if(ExistSelect == true)
			{
				ClearList();
				ExistSelect = false;
			}
		}
		
		/// <summary>
		/// Removes each selected object, then refreshes resource errors and returns to the
		/// unselected state.
		/// </summary>
		public void DeleteSelect()
		{
			foreach(n_MyObject.MyObject O in myModuleList)
			{
				if(O.isSelect == true)
				{
					O.Remove();
				}
			}
			G.CGPanel.RefreshResourceError();
			ExistSelect = false;
			SelectState = 0;
		}
		
		/// <summary>
		/// Walks NextIns from StartIns, marking each instruction and tracking nesting depth tZ:
		/// openers add one and block ends subtract one. IfElseIns also adds to tZF, so the else
		/// belonging to a pending if lowers tZF instead of closing the block. Example: IfElse
		/// (tZ=1, tZF=1), Else (tZF=0), CondiEnd (tZ=0) stops after marking all three.
		/// </summary>
		private void SelectAllIns(n_MyIns.MyIns StartIns)
		{
			n_MyIns.MyIns Temp = StartIns;
			
			int tZ = 0;
			int tZF = 0;
			while(true)
			{
				if(Temp is n_EventIns.EventIns)
				{
					tZ += 1;
				}
				if(Temp is n_UserFunctionIns.UserFunctionIns)
				{
					tZ += 1;
				}
				if(Temp is n_LoopIns.LoopIns)
				{
					tZ += 1;
				}
				if(Temp is n_ExtIns.ExtIns)
				{
					tZ += 1;
				}
				if(Temp is n_ForeverIns.ForeverIns)
				{
					tZ += 1;
				}
				if(Temp is n_WhileIns.WhileIns)
				{
					tZ += 1;
				}

				if(Temp is n_IfElseIns.IfElseIns)
				{
					tZF += 1;
					tZ += 1;
				}
				if(Temp is n_CondiEndIns.CondiEndIns)
				{
					tZ -= 1;
				}
				if(Temp is n_ElseIns.ElseIns)
				{
					if(tZF == 0)
					{
						tZ -= 1;
					}
					else
					{
						tZF -= 1;
					}
				}
					
				Temp.isSelect = true;
				if(tZ == 0)
				{
					Temp = Temp.PreIns;
					break;
				}

				if(Temp.NextIns == null)
				{
					break;
				}

				Temp = Temp.NextIns;
			}
		}
		
		/// <summary>
		/// Bounds are inclusive, so a point on the box border counts as inside.
		/// </summary>
		private bool MouseIsInside(int mX,int mY)
		{
				if(mX >= SX && mX <= (SX + Width) && mY >= SY && mY <= (SY + Height))
				{
					return true;
				}
				else
				{
					return false;
				}
		}
		
		/// <summary>
		/// Clears only the objects' flags; ExistSelect and SelectState are left as they are.
		/// </summary>
		public void ClearList()
		{
			foreach(n_MyObject.MyObject O in myModuleList)
			{
				O.isSelect = false;
			}
		}
		
		/// <summary>
		/// The result depends only on the list's MouseOnObject: true when it is a file object, GVar
		/// or GNote.
		/// </summary>
		private bool isClickShowPanel(n_MyObject.MyObject O)
		{
			if(!(myModuleList.MouseOnObject is n_MyFileObject.MyFileObject)
			  && !(myModuleList.MouseOnObject is n_GVar.GVar)
				&& !(myModuleList.MouseOnObject is n_GNote.GNote))
			{
				return false;
			}
			return true;
		}
	}
}
