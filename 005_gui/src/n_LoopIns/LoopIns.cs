/*
 * Draws the header of a loop block: a two-part label with an expression between the parts, and a 5
 * px bar down to its closing CondiEndIns. The expression offset and the box width depend on the
 * language, so that Language.Loop1 fits before the expression and Language.Loop2 after it.
 * ExpChanged keeps Width and Height in step with the expression and re-lays out from PreIns once
 * the header is linked.
 */
using n_GUICommon;
using n_GUIset;
using System.Drawing;
using n_EXP;
using n_CondiEndIns;
using n_Language;
using n_MyIns;
using n_Shape;

namespace n_LoopIns
{
    public class LoopIns : MyIns
    {
        public CondiEndIns InsEnd;

        public LoopIns()
        {
            // The X offset reserves room for the Loop1 label, which is longer in Chinese.
            if (Language.isChinese)
                MyEXP = new EXP(this, 60, 0);
            else
                MyEXP = new EXP(this, 35, 0);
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
            // Width always uses a 25 px margin, while Draw1 widens the drawn box to a 42 px margin
            // for non-Chinese text.
            Width = 25 + MyEXP.X + MyEXP.Width;
            Height = MyEXP.Height;
            if (PreIns != null)
                this.FormatLocation(PreIns);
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
            // Same as in the if header: with a one-line expression yAdd is 0, and a taller
            // expression pushes the box down by the extra height.
            int yAdd = MyEXP.Height - (GUIset.ExpFont.Height + 4);

            Brush MyFlowBackColor = FlowBackColor;
            if (isNote)
                MyFlowBackColor = NoteColor;
            // The bar starts below the shifted box and is shortened by yAdd, so it still ends at
            // InsEnd.SY.
            g.FillRectangle(MyFlowBackColor, SX, SY + 5 + yAdd, 5, (InsEnd.SY - SY - yAdd));

            Rectangle rect;
            if (Language.isChinese)
                rect = new Rectangle(SX, SY + yAdd, 25 + MyEXP.X + MyEXP.Width, GUIset.ExpFont.Height + 4);
            else
                rect = new Rectangle(SX, SY + yAdd, 42 + MyEXP.X + MyEXP.Width, GUIset.ExpFont.Height + 4);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);
            g.FillPath(MyFlowBackColor, path);

            g.DrawString(Language.Loop1, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2 + yAdd);
            // Loop2 starts 3 px past the expression's right edge, measured from SX.
            g.DrawString(Language.Loop2, GUIset.ExpFont, FlowForeColor, SX + MyEXP.X + MyEXP.Width + 3, SY + 2 + yAdd);
            MyEXP.Draw(g, -Width / 2, -Height / 2);
        }
    }
}
