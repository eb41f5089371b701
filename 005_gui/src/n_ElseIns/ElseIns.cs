/*
 * Draws the else marker inside an if-block and removes that branch when clicked.
 * IfElseIns.EnableElse creates it and links it into the instruction chain, setting InsStart and
 * InsEnd. A click hands control back to InsStart.DisableElse, which unlinks this marker together
 * with the instructions after it up to InsEnd.
 */
using n_GUICommon;
using n_GUIset;
using System.Drawing;
using n_IfElseIns;
using n_Language;
using n_MyIns;
using n_Shape;
using n_CondiEndIns;

namespace n_ElseIns
{
    public class ElseIns : MyIns
    {
        private const int W = 49;
        public IfElseIns InsStart;
        public CondiEndIns InsEnd;

        public ElseIns()
        {
            Width = W;
            Height = GUIset.ExpFont.Height + 4;
        }

        public void SetUserValue(string vName, string vGroupMes, int vX, int vY, int vAngle)
        {
            Name = vName;
            GroupMes = vGroupMes;
            SX = vX;
            SY = vY;
        }

        //用户自定义鼠标单击
        public override void UserMouseClick(int mX, int mY)
        {
            // InsStart must already be set, as EnableElse does. DisableElse also clears the
            // owner's ElseIns reference.
            InsStart.DisableElse();
        }

        //用户自定义鼠标移动
        public override void UserMouseMove(bool isMouseOn, int mX, int mY)
        {

        }

        //用户自定义绘图
        public override void Draw1(Graphics g)
        {
            if (isNewTick != 0)
                return;
            Rectangle rect = new Rectangle(SX, SY, W, Height);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);
            g.FillPath(FlowBackColor, path);
            // On hover the label switches to the delete prompt, matching what a click does.
            if (isMouseOn)
                g.DrawString(Language.DelElse, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2);
            else
                g.DrawString(Language.Else, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2);
        }
    }
}
