/*
 * Draws and handles the closing marker of a block whose opening instruction is held in InsStart.
 * When CanLinked is true, the marker is filled in the flow color. If it closes an if-block that
 * has no else branch, it shows the AddElse prompt on hover and adds the branch on click by calling
 * IfElseIns.EnableElse. When CanLinked is false, it is labelled End and colored by its opening:
 * silver for an EventIns without an owner, the event color for an owned event, otherwise the user
 * color.
 */
using n_GUICommon;
using n_GUIset;
using System.Drawing;
using n_IfElseIns;
using n_Language;
using n_MyIns;
using n_Shape;
using n_EventIns;

namespace n_CondiEndIns
{
    public class CondiEndIns : MyIns
    {
        /// <summary>
        /// Chooses between the two drawing styles in Draw1. The constructor sets it to true, so a
        /// caller that wants the labelled End form must clear it.
        /// </summary>
        public bool CanLinked;
        private const int W = 49;
        /// <summary>
        /// Opening instruction of this block. Click and draw only look at it when it is an
        /// IfElseIns or an EventIns.
        /// </summary>
        public MyIns InsStart;

        public CondiEndIns()
        {
            Width = W;
            Height = 20;
            CanLinked = true;
        }

        public void SetUserValue(string vName, string vGroupMes, int vX, int vY, int vAngle)
        {
            Name = vName;
            GroupMes = vGroupMes;
            SX = vX;
            SY = vY;

            // Height becomes the expression font height plus 4 px, replacing the fixed 20 set by
            // the constructor.
            Height = GUIset.ExpFont.Height + 4;
        }

        //用户自定义鼠标单击
        public override void UserMouseClick(int mX, int mY)
        {
            if (InsStart is IfElseIns)
            {
                IfElseIns myIns = (IfElseIns)InsStart;

                // Once an else branch exists, further clicks do nothing, so at most one ElseIns is
                // added.
                if (myIns.ElseIns == null)
                {
                    myIns.EnableElse();
                }
            }
        }

        //用户自定义鼠标移动
        public override void UserMouseMove(bool isMouseOn, int mX, int mY)
        {

        }

        //用户自定义绘图
        public override void Draw1(Graphics g)
        {
            // Nothing is drawn unless isNewTick is zero.
            if (isNewTick != 0)
                return;
            Rectangle rect = new Rectangle(SX, SY, W, Height);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);

            Brush MyFlowBackColor;
            if (CanLinked)
            {
                MyFlowBackColor = FlowBackColor;
                if (isNote)
                    MyFlowBackColor = NoteColor;
                g.FillPath(MyFlowBackColor, path);

                if (isMouseOn && InsStart is IfElseIns)
                {
                    IfElseIns tmpInsStart = (IfElseIns)InsStart;
                    // The AddElse prompt appears only while a click would actually add a branch.
                    if (tmpInsStart.ElseIns == null)
                        g.DrawString(Language.AddElse, GUIset.ExpFont, FlowForeColor, SX + 3, SY + 2);
                }
            }
            else
            {
                if (InsStart is EventIns)
                {
                    EventIns tmpInsStart = (EventIns)InsStart;
                    if (tmpInsStart.owner == null)
                    {
                        g.FillPath(Brushes.Silver, path);
                    }
                    else
                    {
                        MyFlowBackColor = EventBackColor;
                        if (isNote)
                            MyFlowBackColor = NoteColor;
                        g.FillPath(MyFlowBackColor, path);
                    }
                }
                else
                {
                    MyFlowBackColor = UserBackColor;
                    if (isNote)
                        MyFlowBackColor = NoteColor;
                    g.FillPath(MyFlowBackColor, path);
                }
                g.DrawString(Language.End, GUIset.ExpFont, EventForeColor, SX + 3, SY + 2);
            }
        }
    }
}
