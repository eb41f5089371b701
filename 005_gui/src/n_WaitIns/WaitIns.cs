/*
 * Draws a wait flow instruction: a label strip followed by an editable expression held in MyEXP.
 * The expression reports size changes through ExpChanged, which resizes the block and re-aligns it
 * to the preceding instruction. Mouse input is forwarded to the expression in block-local
 * coordinates.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_EXP;
using n_MyIns;
using n_Language;
using n_GUIset;
using n_Shape;

namespace n_WaitIns
{
	/// <summary>
	/// Description of WaitIns.
	/// </summary>
	public class WaitIns:MyIns
	{
		public WaitIns()
		{
			MyEXP=new EXP(this,35, 0);
			MyEXP.ExpChanged+=new EXP.deleExpChanged(ExpChanged);
		}
		//
		public void SetUserValue(string vName,string vGroupMes,string vMes,int vX,int vY,int vAngle)
		{
			Name=vName;
			GroupMes=vGroupMes;
			MyEXP.Set(vMes);
			SX=vX;
			SY=vY;
		}
		//
		public void ExpChanged()
		{
			// The block spans from its left edge to the right end of the expression, plus 6.
			Width=6+MyEXP.X+MyEXP.Width;
			Height=MyEXP.Height;
			//
			if (PreIns!=null)
				FormatLocation(PreIns);
		}
		//
		public override void UserMouseClick(int mX,int mY)
		{
			MyEXP.MouseClick(mX-SX,mY-SY);
		}
		//
		public override void UserMouseMove(bool isMouseOn,int mX,int mY)
		{
			MyEXP.MouseMove(isMouseOn,mX-SX,mY-SY);
		}
		//
		public override void Draw1(Graphics g)
		{
			//不绘制此物体
			if (isNewTick!=0)
				return;
			//
			int DeltaH=MyEXP.Height-(GUIset.ExpFont.Height+4);
			//
			Brush vBackColor=FlowBackColor;
			if (isNote)
				vBackColor=NoteColor;
			// DeltaH is how much taller the expression is than one text line; the label strip is
			// shifted down by that much so it sits at the bottom of the block.
			Rectangle rect1=new Rectangle(SX,SY+DeltaH,6+MyEXP.X+MyEXP.Width,GUIset.ExpFont.Height+4);
			GraphicsPath gpath1=Shape.CreateRoundedRectanglePath(rect1);
			g.FillPath(vBackColor,gpath1);
			g.DrawString(Language.I_Wait,GUIset.ExpFont,FlowForeColor,SX+3,SY+2+DeltaH);
			////////////////////////////
			MyEXP.Draw(g,0-Width/2,0-Height/2);
		}
	}
}
