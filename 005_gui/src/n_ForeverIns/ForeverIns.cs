/*
 * Draws the header of a forever-loop block: a fixed 70 px box labelled Language.Forever and a 5 px
 * bar running down to its closing CondiEndIns. It has no expression, and its mouse handlers do
 * nothing.
 */
using n_GUICommon;
using n_GUIset;
using System.Drawing;
using n_CondiEndIns;
using n_LoopIns;
using n_Language;
using n_MyIns;
using n_Shape;

namespace n_ForeverIns
{
    public class ForeverIns : MyIns
    {
        private const int W = 70;
        public CondiEndIns InsEnd;

        public ForeverIns()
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

        public override void UserMouseClick(int mX, int mY)
        {

        }

        public override void UserMouseMove(bool isMouseOn, int mX, int mY)
        {

        }


        public override void Draw1(Graphics g)
        {
            if (isNewTick != 0)
                return;
            Brush MyFlowBackColor = FlowBackColor;
            if (isNote)
                MyFlowBackColor = NoteColor;
            // The bar is InsEnd.SY - SY tall, so InsEnd must be linked before the first draw.
            g.FillRectangle(MyFlowBackColor, SX, SY + 5, 5, (InsEnd.SY - SY));

            // Box height is computed from the font directly rather than from Height; the
            // constructor sets both to the same value.
            Rectangle rect = new Rectangle(SX, SY, W, GUIset.ExpFont.Height + 4);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);
            g.FillPath(MyFlowBackColor, path);

            g.DrawString(Language.Forever, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2);
        }
    }
}
