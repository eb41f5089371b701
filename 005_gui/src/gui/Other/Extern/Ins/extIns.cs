/*
 * Shows a block instruction whose header holds an editable expression between two text labels,
 * plus a flag, ShunXu, that the user sets through a dialog. The expression reports size changes to
 * ExpChanged, which resizes the block and re-lays out the chain from the predecessor onward.
 * Clicks that the expression does not take open the dialog. Draw1 paints the header and a side bar
 * reaching down to InsEnd, so InsEnd must be set before the first draw.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace n_ExtIns
{
public class ExtIns : n_MyIns.MyIns
{
	public n_CondiEndIns.CondiEndIns InsEnd;
	public bool ShunXu;
	//------------------------------
	public ExtIns()
	{
		this.MyEXP = new n_EXP.EXP(this, EXPStartX_4, 0);
		this.MyEXP.ExpChanged += ExpChanged;
		this.ShunXu = true;
	}
	//------------------------------
	public void SetUserValue(string vName, string vGroupMes, string vMes, int vX, int vY, int vAngle)
	{
		this.Name = vName;
		this.GroupMes = vGroupMes;
		this.MyEXP.Set(vMes);
		this.SX = vX;
		this.SY = vY;
	}
	//------------------------------
	public void ExpChanged()
	{
		// The header width is the 35-pixel label area plus the expression's own offset and width,
		// so the trailing label drawn after the expression stays inside the block.
		this.Width = EXPStartX_2 + MyEXP.X + MyEXP.Width;
		this.Height = MyEXP.Height;
		
		// Laying out again from the predecessor moves every following instruction, including
		// InsEnd, to fit the new height.
		if (PreIns != null)
			FormatLocation(PreIns);
	}
	//<<---------------------------
	public override void UserMouseClick(int mX, int mY)
	{
		// MouseClick returns false when the click misses the expression; only then does the dialog
		// run. Yes sets ShunXu, No clears it, and Cancel leaves it unchanged.
		bool Ret = MyEXP.MouseClick(mX - SX, mY - SY);
		if (!Ret)
		{
			DialogResult Ret1 = MessageBox.Show(n_Language.Language.I_IterSetMes1, n_Language.Language.I_IterSetMes2, MessageBoxButtons.YesNoCancel);
			if (Ret1 == DialogResult.Yes)
			{
				ShunXu = true;
			}
			else if (Ret1 == DialogResult.No)
			{
				ShunXu = false;
			}
			else
			{
				//cancel
				return;
			}
		}
	}
	//<<---------------------------
	public override void UserMouseMove(Boolean isMouseOn, int mX, int mY)
	{
		MyEXP.MouseMove(isMouseOn, mX - SX, mY - SY);
	}
	//<<---------------------------
	public override void Draw1(System.Drawing.Graphics g)
	{
		if(isNewTick != 0) return;
		//------------------------------
		int gg = MyEXP.Height - (n_GUIset.GUIset.ExpFont.Height + 4);
		Brush localFlowBackColor = this.FlowBackColor;
		if (isNote) {
			localFlowBackColor = NoteColor;
		}
		// The 5-pixel bar spans from just below the header top down to the end instruction's SY.
		g.FillRectangle(localFlowBackColor, SX, SY+5+gg, 5, InsEnd.SY - SY);
		Rectangle r1 = new Rectangle (SX, SY + gg, 35 + MyEXP.X + MyEXP.Width, n_GUIset.GUIset.ExpFont.Height + 4);
		GraphicsPath path = n_Shape.Shape.CreateRoundedRectanglePath(r1);
		g.FillPath(localFlowBackColor, path);

		if (ShunXu)
		{
			g.DrawString(n_Language.Language.I_SHunXu, n_GUIset.GUIset.ExpFont, FlowForeColor, (int)(SX+3), (int)(SY+2+gg));
		}
		else
		{
			g.DrawString(n_Language.Language.I_FanXu, n_GUIset.GUIset.ExpFont, FlowForeColor, (int)(SX+3), (int)(SY+2+gg));
		}
		g.DrawString(n_Language.Language.I_List, n_GUIset.GUIset.ExpFont, FlowForeColor, (int)(SX+MyEXP.X+MyEXP.Width+3), (int)(SY+2+gg));
		
		//------------------------------
		MyEXP.Draw(g, (0 - Width) / 2, (0 - Height) / 2);
	}
}
//------------------------------
}
