/*
 * Wraps an editable expression as a single instruction whose size follows the expression. The
 * constructor subscribes ExpChanged to the EXP. Each expression change then copies its width and
 * height and, once the instruction follows a PreIns, re-lays it out from there. Mouse input is
 * forwarded to the expression in coordinates relative to SX, SY.
 */
using n_GUICommon;
using n_GUIset;
using System.Drawing;
using n_EXP;
using n_IfElseIns;
using n_LoopIns;
using n_Language;
using n_MyIns;

namespace n_FuncIns
{
    public class FuncIns : MyIns
    {
        public string Mes;

        public FuncIns()
        {
            MyEXP = new EXP(this, 0, 0);
            MyEXP.ExpChanged += ExpChanged;
        }

        public void SetUserValue(string vName, string vGroupMes, string vMes, int vX, int vY, int vAngle)
        {
            Name = vName;
            GroupMes = vGroupMes;
            Mes = vMes;
            // Mes keeps the raw text, while the expression is set from the same string.
            MyEXP.Set(vMes);
            SX = vX;
            SY = vY;
        }

        public void ExpChanged()
        {
            Width = MyEXP.Width;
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
            MyEXP.Draw(g, -Width / 2, -Height / 2);
        }
    }
}
