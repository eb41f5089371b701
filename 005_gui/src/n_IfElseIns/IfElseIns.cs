/*
 * Draws and edits the header of an if-block, holding its condition expression, its closing
 * CondiEndIns and an optional ElseIns. EnableElse creates an ElseIns, splices it into the doubly
 * linked instruction chain just before InsEnd and adds it to the panel's module list. DisableElse
 * unlinks the else marker and calls Remove on it and on each instruction after it up to InsEnd.
 * Both then re-lay out the block starting from this header.
 */
using n_GUICommon;
using n_GUIset;
using System.Collections.Generic;
using System.Drawing;
using n_EXP;
using n_CondiEndIns;
using n_ElseIns;
using n_Language;
using n_MyIns;
using n_Shape;

namespace n_IfElseIns
{
    public class IfElseIns : MyIns
    {
        public ElseIns ElseIns;
        public CondiEndIns InsEnd;

        public IfElseIns()
        {
            // The expression starts further right in Chinese, leaving room for the If label drawn
            // at SX + 3.
            if (Language.isChinese)
                MyEXP = new EXP(this, 35, 0);
            else
                MyEXP = new EXP(this, 17, 0);
            MyEXP.ExpChanged += ExpChanged;
        }


        public void SetUserValue(string vName, string vGroupMes, string vMes, int vX, int vY, int vAngle)
        {
            Name = vName;
            GroupMes = vGroupMes;
            MyEXP.Set(vMes);
            SX = vX;
            SY = vY;
        }

        public void ExpChanged()
        {
            // Width is the expression's left offset plus its width plus a 6 px margin.
            Width = 6 + MyEXP.X + MyEXP.Width;
            Height = MyEXP.Height;
            if (PreIns != null)
                this.FormatLocation(PreIns);
        }

        public void EnableElse()
        {
            ElseIns = new ElseIns();
            ElseIns.SetUserValue(GUICommon.SearchName(G.CGPanel), GroupMes, 0, 0, 0);
            ElseIns.InsEnd = InsEnd;

            ElseIns.NextIns = InsEnd;
            // Order matters here: the new marker reads InsEnd.PreIns before InsEnd.PreIns is
            // overwritten below.
            ElseIns.PreIns = InsEnd.PreIns;
            ElseIns.InsStart = (IfElseIns)InsEnd.InsStart;

            InsEnd.PreIns.NextIns = ElseIns;
            InsEnd.PreIns = ElseIns;

            G.CGPanel.myModuleList.Add(ElseIns);

            // The new marker takes on the header's selection state.
            if (ElseIns.InsStart.isSelect)
                ElseIns.isSelect = true;

            FormatLocation(this);
        }

        public void DisableElse()
        {
            // Reconnects the node before the else marker straight to InsEnd, dropping the else
            // branch from the chain.
            ElseIns.InsEnd.PreIns = ElseIns.PreIns;
            ElseIns.PreIns.NextIns = ElseIns.InsEnd;

            MyIns tmpIns = ElseIns;

            while (tmpIns != ElseIns.InsEnd)
            {
                tmpIns.Remove();
                tmpIns = tmpIns.NextIns;
            }

            ElseIns = null;

            FormatLocation(this);
        }

        public override void UserMouseClick(int mX, int mY)
        {
            MyEXP.MouseClick(mX - SX, mY - SY);
        }

        public override void UserMouseMove(bool isMouseOn, int mX, int mY)
        {
            MyEXP.MouseMove(isMouseOn, mX - SX, mY - SY);
        }

        public override void Draw1(Graphics g)
        {
            if (isNewTick != 0)
                return;
            // yAdd aligns the header box with the bottom of a taller expression. With font height
            // 16 the single-line box is 20 tall, so an expression 36 tall gives a yAdd of 16.
            int yAdd = MyEXP.Height - (GUIset.ExpFont.Height + 4);

            Brush MyFlowBackColor = FlowBackColor;
            if (isNote)
                MyFlowBackColor = NoteColor;
            g.FillRectangle(MyFlowBackColor, SX, SY + 5 + yAdd, 5, (InsEnd.SY - SY - yAdd));

            Rectangle rect = new Rectangle(SX, SY + yAdd, 6 + MyEXP.X + MyEXP.Width, GUIset.ExpFont.Height + 4);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);
            g.FillPath(MyFlowBackColor, path);

            g.DrawString(Language.If, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2 + yAdd);
            MyEXP.Draw(g, -Width / 2, -Height / 2);
        }
    }
}
