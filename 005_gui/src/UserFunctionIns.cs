/*
 * Draws and edits the header block of a user-defined function and turns its signature text into
 * generated-code fragments. The signature set through UserName has the form "type words", where
 * each word starting with "?" is a parameter type followed by the parameter name. The setter
 * splits it into RType, FName and the token array FNameCut, which the other methods walk in
 * type/name pairs. Clicking the left head area opens a shared edit dialog that can also mark the
 * block as an event handler, while clicking elsewhere folds or unfolds the following instructions.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_MyIns;
using System.Collections.Generic;
using n_Language;
using n_CondiEndIns;
using n_GUIset;
using n_Shape;
using n_MainSystemData;

namespace n_UserFunctionIns
{
	/// <summary>
	/// Description of UserFunctionIns.
	/// </summary>
	public class UserFunctionIns : MyIns
	{
		private const int OffetWidth=5;//前方预留宽度
		private string vvUserName;//实际量 目标式子
		public string RType;
		public string FName;
		public string[] FNameCut;
		/// <summary>
		/// Width of the left type label; clicks left of it open the editor, and Draw1 remeasures it
		/// from the localized label on each paint.
		/// </summary>
		private int HeadWidth;//判断开头区域
		//
		public bool isEvent;
		/// <summary>
		/// Event block this one is bound to; a non-event block with a Target cannot be edited, and
		/// an event block with one draws a link to it.
		/// </summary>
		public UserFunctionIns Target;
		////////
		public string tempTargetName;
		/// <summary>
		/// Closing instruction of the body; Draw1 uses its SY as the bottom of the left bar when
		/// the body is shown, so it must be set before the block is drawn unfolded.
		/// </summary>
		public CondiEndIns InsEnd;
		//
		public string UserName
		{
			get { return vvUserName; }
			set {
				vvUserName=value;
				//
				RType=vvUserName.Remove(vvUserName.IndexOf(' '));
				FName=vvUserName.Remove(0,vvUserName.IndexOf(' ')+1);
				//
				Width=HeadWidth+(int)(GUIset.mg.MeasureString(FName,GUIset.ExpFont).Width+8)+OffetWidth;
				FNameCut=FName.Split(' ');
			}
		}
		
		public UserFunctionIns()
		{
			Width=200;
			Height=35;
			isEvent=false;
			tempTargetName=null;
			//
			HeadWidth=(int)GUIset.mg.MeasureString("?int32",GUIset.ExpFont).Width;
		}
		//
		public string[] GetVarList(string NeedType,List<string> TypeList,List<string> VarTypeList)
		{
			string vExpString=null;
			for (int i=0;i<FNameCut.Length;i++) {
				if (FNameCut[i].StartsWith("?")) {
					if (FNameCut[i]==NeedType ||
					    (NeedType=="?fix" && FNameCut[i]=="?int32") ||
					    (NeedType=="?void" && (FNameCut[i]=="?bool" || FNameCut[i]=="?int32" || FNameCut[i]=="?fix")) ||
					    (NeedType=="?bool" && FNameCut[i]=="?int32") ||
					    (FNameCut[i]=="?fix") ||
					    (FNameCut[i]=="?Cstring")
					   ) {
						vExpString+=FNameCut[i+1]+" ";
						//
						TypeList.Add("@VAR");
						VarTypeList.Add(FNameCut[i]);
					}
					// Skips the name token whether or not the type matched, so the walk stays on
					// type/name pairs.
					i++;
				}
			}
			//
			if (vExpString==null)
				return null;
			return vExpString.TrimEnd(' ').Split(' ');
		}
		//
		public string[] GetVarList()
		{
			string vExpString=null;
			for (int i=0;i<FNameCut.Length;i++) {
				if (FNameCut[i].StartsWith("?")) {
					vExpString+=FNameCut[i+1]+" ";
					i++;
				}
			}
			//
			if (vExpString==null)
				return null;
			return vExpString.TrimEnd(' ').Split(' ');
		}
		//
		public string GetUserType()
		{
			// Drops the leading "?", so "?int32" becomes "int32".
			return RType.Remove(0,1);
		}
		//
		public string GetFuncName()
		{
			string[] s;
			string ret="",ret2="";
			s=FName.Split(' ');
			for (int i=0;i<s.Length;i++) {
				if (s[i].StartsWith("?")) {
					ret+="_";
					//
					string ss=s[i].Remove(0,1);
					if (ss=="Cstring")
						ss="[#.code uint8*?]";
					//
					ret2+=" "+ss+" "+s[i+1]+",";
					i++;
				} else {
					ret+=s[i];
				}
			}
			return ret;
		}
		//
		public string GetRemoName()
		{
			string[] s;
			string ret="";
			s=FName.Split(' ');
			for (int i=0;i<s.Length;i++) {
				if (s[i].StartsWith("?")) {
					ret+="#";
					i++;
				} else {
					ret+=s[i];
				}
			}
			return ret;
		}
		//
		public string GetFuncDefine()
		{
			string[] s;
			string ret="",ret2="";
			s=FName.Split(' ');
			for (int i=0;i<s.Length;i++) {
				if (s[i].StartsWith("?")) {
					ret+="_";
					//
					string ss=s[i].Remove(0,1);
					if (ss=="Cstring")
						ss="[#.code uint8*?]";
					//
					ret2+=" "+ss+" "+s[i+1]+",";
					i++;
				} else {
					ret+=s[i];
				}
			}
			return GetUserType()+" "+ret+"("+ret2.TrimEnd(',')+" )";
		}
		//
		public string GetFuncDefinePython()
		{
			string[] s;
			string ret="",ret2="";
			s=FName.Split(' ');
			for (int i=0;i<s.Length;i++) {
				if (s[i].StartsWith("?")) {
					ret+="_";
					//
					ret2=ret2+" "+s[i+1]+",";
					i++;
				} else {
					ret+=s[i];
				}
			}
			return "def "+ret+"("+ret2.TrimEnd(',')+" ):";
		}
		//
		public string GetFuncCall()
		{
			string[] s;
			string ret="";
			s=FName.Split(' ');
			for (int i=0;i<s.Length;i++) {
				if (s[i].StartsWith("?")) {
					ret+=" ( "+s[i]+" ) ";
					i++;
				} else {
					ret+=s[i];
				}
			}
			return ret;
		}
		//
		public void SetUserValue(string vName,string vGroupMes,string vMes,int vX,int vY,int vAngle,bool sf)
		{
			Name=vName;
			GroupMes=vGroupMes;
			// Assigning through UserName reparses the signature; Height is then set to one text
			// line plus 4.
			UserName=vMes;
			SX=vX;
			SY=vY;
			Height=GUIset.ExpFont.Height+4;
			//
			ShowFollow=sf;
		}
		//
		public override void UserMouseClick(int mX,int mY)
		{
			// A Target on a non-event block marks it as bound to a framework event, and its
			// signature stays locked.
			if (!isEvent && Target!=null) {
				MessageBox.Show("框架事件响应函数暂不允许自行修改");
				return;
			}
			//
			if ((mX-SX)<HeadWidth) {
				if (G.UserFuncEXPBox==null)
					G.UserFuncEXPBox=new n_UserFuncEXPForm.UserFuncEXPForm();
				// The dialog is created once and kept on G. A "*" prefix carries the event flag
				// both ways, and a null result means the edit was cancelled and nothing changes.
				string vStr=G.UserFuncEXPBox.Run((isEvent ? "*" : "") + UserName);
				if (vStr!=null && vStr.StartsWith("*")) {
					vStr=vStr.Remove(0,1);
					isEvent=true;
					////////折叠指令
					if (ShowFollow) {
						// Becoming an event folds the body, and clicks on an event block's body do
						// not unfold it.
						ShowFollow=false;
						SetFollowVisible(ShowFollow);
					}
				} else if (vStr!=null) {
					isEvent=false;
				}
				if (vStr!=null)
					UserName=vStr;
			} else {
				//折叠指令
				if (!isEvent) {
					ShowFollow=!ShowFollow;
					SetFollowVisible(ShowFollow);
				}
			}
		}
		//
		public override void UserMouseMove(bool isMouseOn,int mX,int mY)
		{
			//no exp
		}
		
		public override void Draw1(Graphics g)
		{
			//不绘制此物体
			if (isNewTick!=0)
				return;
			//
			Brush vBackColor=UserBackColor;
			if (isNote)
				vBackColor=NoteColor;
			//
			if (ShowFollow) {
				// A thin bar, OffetWidth wide, runs from just below the top down to InsEnd and
				// marks the shown body.
				g.FillRectangle(vBackColor,SX,SY+5,OffetWidth,InsEnd.SY-SY);
			} else {
				if (!isEvent)
					g.DrawString("点击上方指令框可展开",GUIset.ExpFont,Brushes.DarkSlateGray,SX,SY+6+Height);
			}
			//
			Rectangle rect2=new Rectangle(SX,SY,Width,Height);
			GraphicsPath gpath2;
			//
			//主模块一直显示
			gpath2=Shape.CreateRoundedRectanglePath(rect2);
			//
			if (isEvent)
				g.FillPath(Brushes.Peru,gpath2);
			else
				g.FillPath(vBackColor,gpath2);
			//
			if (!ShowFollow) {
				//边界
				if (isEvent) {
					g.DrawPath(Pens.SaddleBrown,gpath2);
					//绘制框架事件关联方式
					DrawEventLine(g);
				}
				else
					g.DrawPath(Pens.Purple,gpath2);
			}
			
			//绘制文本
			//括号之前 文本
			string s1="";
			// Any return type other than the four handled here shows "Error".
			if (RType=="?void")
				s1=Language.Void;
			else if (RType=="?bool")
				s1=Language.Bool;
			else if (RType=="?int32")
				s1=Language.Int32;
			else if (RType=="?fix")
				s1=Language.Fix;
			else 
				s1="Error";
			//
			HeadWidth=(int)(GUIset.mg.MeasureString(s1,GUIset.ExpFont).Width)+1;
			// HeadWidth, set just above from the localized type name, is also what UserMouseClick
			// tests against.
			Rectangle rect3=new Rectangle(SX+1+OffetWidth,SY+1,HeadWidth+2,Height-2);
			GraphicsPath gpath3=Shape.CreateRoundedRectanglePath(rect3);

			if (isNote) {
				//NoteIns
				g.FillPath(Brushes.Silver,gpath3);
				g.DrawPath(Pens.Gray,gpath3);
				g.DrawString(s1,GUIset.ExpFont,Brushes.Black,SX+2+OffetWidth,SY+2);
			} else {
				g.FillPath(Brushes.WhiteSmoke,gpath3);
				g.DrawPath(Pens.GreenYellow,gpath3);
				// On hover the head shows the Setting text instead of the type name.
				if (isMouseOn) {
					g.FillPath(Brushes.Orange,gpath3);
					g.DrawPath(Pens.Green,gpath3);
					g.DrawString(Language.Setting,GUIset.ExpFont,Brushes.Black,SX+2+OffetWidth,SY+2);
				} else {
					g.FillPath(Brushes.WhiteSmoke,gpath3);
					g.DrawPath(Pens.Green,gpath3);
					g.DrawString(s1,GUIset.ExpFont,Brushes.Black,SX+2+OffetWidth,SY+2);
				}
			}
			
			//
			int vCurrentX=SX+HeadWidth+4+OffetWidth;
			//括号
			for (int i=0;i<FNameCut.Length;i++) {
				// Parameter tokens become pills coloured by type, red for any other type; plain
				// words are drawn as text.
				if (FNameCut[i].StartsWith("?")) {
					string ss=FNameCut[i];
					Brush vB=Brushes.Red;
					if (ss=="?bool") vB=Brushes.Goldenrod;
					else if (ss=="?int32") vB=Brushes.CornflowerBlue;
					else if (ss=="?fix") vB=Brushes.DarkSeaGreen;
					else if (ss=="?Cstring") vB=Brushes.DarkTurquoise;
					else vB=Brushes.Red;
					i++;
					int vWidth=(int)(GUIset.mg.MeasureString(FNameCut[i],GUIset.ExpFont).Width)+4;
					int vWidthStart=0;
					// Names narrower than 20 px are centred in a 20 px pill: a computed width of
					// 16 gives vWidthStart 2.
					if (vWidth<20) {
						//最小20
						vWidthStart=(20-vWidth)/2;
						vWidth=20;
					}
					Rectangle rect4=new Rectangle(vCurrentX+1,SY-3,vWidth-2,Height);
					GraphicsPath gpath4=Shape.CreateRoundedRectanglePath(rect4);
					if (isNote) {
						g.FillPath(Brushes.Silver,gpath4);
						g.DrawPath(Pens.Gray,gpath4);
					} else {
						g.FillPath(vB,gpath4);
						g.DrawPath(Pens.WhiteSmoke,gpath4);
					}
					g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.WhiteSmoke,vCurrentX+2+vWidthStart,SY-2);
					vCurrentX+=vWidth+2;
				} else {
					// Word colour follows SystemData.isBlack.
					if (SystemData.isBlack)
						g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.Black,vCurrentX,SY+1);
					else
						g.DrawString(FNameCut[i],GUIset.ExpFont,Brushes.WhiteSmoke,vCurrentX,SY+1);
					vCurrentX+=(int)(GUIset.mg.MeasureString(FNameCut[i],GUIset.ExpFont).Width)+2;
				}
			}
			// Width now matches what was painted, replacing the estimate made in the UserName
			// setter.
			if (Width!=(vCurrentX-SX))
				Width=vCurrentX-SX;
		}
		//
		public void DrawEventLine(Graphics g)
		{
			// A link is drawn only for an event block that has a Target; Shape.DrawEventLine does
			// the drawing using the group list.
			if (isEvent && Target!=null) {
				float x=0,y=0;
				if (GroupMes!=null && GroupVisible==false) {
					n_GroupList.Group vG=G.CGPanel.mGroupList.FindGroup(GroupMes);
					x=vG.GetMidX();
					y=vG.GetMidY();
				} else {
					x=MidX;
					y=MidY;
				}
				Shape.DrawEventLine(g,G.CGPanel.mGroupList,this,Target);
			}
		}
	}
}
