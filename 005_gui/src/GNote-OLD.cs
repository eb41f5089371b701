/*
 * Renders and edits a free-floating text note on the design canvas, either as a rounded bubble or,
 * when isCode is set, as a plain code box with its language name above it. The mouse handlers work
 * as a small state machine: MouseMove1 records which side handle the cursor is over, MouseDown1
 * takes a snapshot of position and width from that, and later moves either drag the note or change
 * its width through the right or left handle. In the shown code, height is set only by the
 * constructor and by RefreshHeight, which derives it from the wrapped text after each width
 * change. While the isNewTick counter is nonzero after creation, drawing and mouse-up handling are
 * skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace n_GNote_Old
{
    //自然语言编程框的基本类
    public class GNote : n_MyObject.MyObject
    {
        /// <summary>
        /// Size of each square resize handle, and the margin by which the hit area extends past the
        /// note's edges.
        /// </summary>
        private const int SizePadding = 9;
        /// <summary>
        /// Inner margin between the note border and its text on every side, also used as the
        /// horizontal extra padding.
        /// </summary>
        private const int NotePadding = 10;
        public String Value;

        private Font f;

        private int MouseOnSizePort = -1;// 所在状态边框的位置
        private int MouseSelectSizePort = -1;//选择状态边框的位置
        private int BSX = 0;//用于在调节尺寸时期保持为定值
        private int BSY = 0;
        /// <summary>
        /// Width captured at mouse press, then advanced to each accepted width while resizing, so
        /// the next step builds on it.
        /// </summary>
        private int BaseWidth = 0;
        private int BaseHeight = 0;
        private int BaseX = 0;
        private int BaseY = 0;

        public Boolean isCode = false;
        public Boolean isCX = true;

        /// <summary>
        /// Created only by Init, so Init must run before a selected note is drawn.
        /// </summary>
        private static Pen 组件高亮边框_Pen2;
        public static void Init()
        {
            组件高亮边框_Pen2 = new Pen(Color.ForestGreen, 3);
        }


        /// <summary>
        /// Starts as a 120 by 30 note with a default two-line text; Height stays 30 until
        /// RefreshHeight or SetUserValue measures the text.
        /// </summary>
        public GNote()
        {
            CanFloat = true;

            this.f = n_GUIset.GUIset.ModuleNameFont;

            MouseOnSizePort = -1;
            MouseSelectSizePort = -1;
            BSX = 0;
            BSY = 0;
            BaseWidth = 0;
            BaseHeight = 0;
            BaseX = 0;
            BaseY = 0;

            Width = 120;
            Height = 30;
            Value = "★这是一定项目的引言★\n可以直接在这里书写项目要实现的功能";
            isCode = false;
            isCX = true;
            ExXPadding = NotePadding;
        }

        /// <summary>
        /// Clears this note's slot in the shared list instead of shifting later entries, so those
        /// keep their indices; only the first slot holding this note is cleared.
        /// </summary>
        public override void Remove()
        {
            for (int a = 0; a < myObjectList.MLength; a++)
            {
                if (myObjectList.ModuleList[a] == null)
                {
                    continue;
                }

                if (myObjectList.ModuleList[a] == this)
                {
                    myObjectList.ModuleList[a] = null;
                    return;
                }
            }
        }

        /// <summary>
        /// The hit test is widened by SizePadding on all sides so the handles, which lie just
        /// outside the box, count as inside; the bounds are exclusive, e.g. with SX 100 and Width
        /// 120 the accepted x range is 92 to 228.
        /// </summary>
        public override bool MouseIsInEX(int mX, int mY)
        {
            if (mX < SX + Width + SizePadding && mX > SX - SizePadding
                && mY < SY + Height + SizePadding && mY > SY - SizePadding)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Draw1(Graphics g)
        {
            // Nothing is drawn until the creation countdown in MouseMove1 reaches 0.
            if (isNewTick != 0)
            {
                return;
            }

            // One pixel is taken off width and height so the outline falls inside the note's Width
            // by Height area.
            Rectangle rRectangle = new Rectangle(SX, SY, Width - 1, Height - 1);
            GraphicsPath p = n_Shape.Shape.CreateRoundedRectanglePath(rRectangle);

            // Code notes use a square box and draw the language name 20 pixels above the top edge,
            // outside the note.
            if (isCode == true)
            {
                g.FillRectangle(Brushes.White, rRectangle);
                g.DrawRectangle(Pens.SlateGray, rRectangle);
                Rectangle rStringRectangle = new Rectangle(SX + NotePadding, SY + NotePadding, Width - NotePadding - NotePadding, Height - NotePadding - NotePadding);
                g.DrawString(Value, f, Brushes.DarkSlateGray, rStringRectangle);
                if (isCX == true)
                {
                    g.DrawString("cx 编程语言", f, Brushes.Black, SX, SY - NotePadding - NotePadding);
                }
                else
                {
                    g.DrawString("Python 编程语言", f, Brushes.Black, SX, SY - NotePadding - NotePadding);
                }
            }
            else
            {
                // Text notes pick their bubble colours from the global dark-theme flag.
                if (n_MainSystemData.SystemData.isBlack == true)
                {
                    g.FillPath(Brushes.SlateGray, p);
                    g.DrawPath(Pens.DarkSlateGray, p);
                    Rectangle rStringRectangle = new Rectangle(SX + NotePadding, SY + NotePadding, Width - NotePadding - NotePadding, Height - NotePadding - NotePadding);
                    g.DrawString(Value, f, Brushes.LightGray, rStringRectangle);
                }
                else
                {
                    g.FillPath(Brushes.LightBlue, p);
                    g.DrawPath(Pens.CadetBlue, p);
                    Rectangle rStringRectangle = new Rectangle(SX + NotePadding, SY + NotePadding, Width - NotePadding - NotePadding, Height - NotePadding - NotePadding);
                    g.DrawString(Value, f, Brushes.DarkSlateGray, rStringRectangle);
                }

            }

            // The selection outline uses the full Width and Height, one pixel past the body
            // outline, with the 3-pixel pen made in Init.
            if (isSelect == true)
            {
                g.DrawRectangle(组件高亮边框_Pen2, SX, SY, Width, Height);
            }
        }

        public override void Draw2(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }
        }

        public override void Draw3(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }

        }

        public override void DrawSim(Graphics g)
        {

        }

        public override void DrawHighLight(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }

            // Handles show while hovering and while resizing, but are hidden while the whole note
            // is dragged, that is pressed with no handle selected.
            if (isMousePress == false || (isMousePress == true && MouseSelectSizePort != -1))
            {
                for (int a = 0; a < 8; a++)
                {
                    // Only handle 3 (right middle) and handle 7 (left middle) are used, which
                    // matches the width-only resizing.
                    if (a != 3 && a != 7)
                    {
                        continue;
                    }

                    Rectangle r = GetRectangleOfSizePort(a);

                    if (MouseOnSizePort == a)
                    {
                        g.FillRectangle(Brushes.Orange, r.X, r.Y, r.Width - 1, r.Height - 1);
                        g.DrawRectangle(Pens.OrangeRed, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                    else
                    {
                        g.FillRectangle(Brushes.LightGreen, r.X, r.Y, r.Width - 1, r.Height - 1);
                        g.DrawRectangle(Pens.Green, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                }
            }

            // VPanel is drawn only when no button is held.
            if (isMousePress == true)
            {
                return;
            }

            VPanel.Draw(g);
        }

        public override Boolean MouseDown1(int mX, int mY)
        {
            if (MouseIsInside(mX, mY) == false)
            {
                return false;
            }

            isMousePress = true;

            // The handle and base values are captured only when the shared list reports this note
            // under the cursor; MouseSelectSizePort copies the handle found by the previous
            // MouseMove1, so grabbing a handle relies on a prior move over it.
            if (myObjectList.MouseOnObject == this)
            {
                MouseSelectSizePort = MouseOnSizePort;
                Last_mX = mX;
                Last_mY = mY;
                BaseX = SX;
                BaseY = SY;
                BSX = SX;
                BSY = SY;
                BaseWidth = Width;
                BaseHeight = Height;
            }

            return true;
        }

        public override void MouseUp1(int mX, int mY)
        {
            // Because this early return skips clearing isMousePress during the countdown, a fresh
            // note keeps following the cursor after the button is released.
            if (isNewTick != 0)
            {
                return;
            }

            isMousePress = false;
            ignoreHit = false;
        }

        public override int MouseMove1(int mX, int mY)
        {
            // First move after creation (counter 3): centre the note on the cursor, start a drag
            // and drop the counter to 2; the next two moves count it down to 0, after which
            // drawing resumes.
            if (isNewTick == 3)
            {
                isNewTick--;
                isMousePress = true;
                this.SX = mX - this.Width / 2;
                this.SY = mY - this.Height / 2;
                this.RefreshPanelLocation();
                Last_mX = mX;
                Last_mY = mY;
                return 2;
            }

            if (isNewTick > 0)
            {
                isNewTick--;
            }

            // Returns 0 when the cursor is outside and nothing is pressed, 1 when only hovering,
            // and 2 when this note was moved or resized.
            if (MouseIsInside(mX, mY) == false && isMousePress == false)
            {
                return 0;
            }

            MouseOnSizePort = GetNumberOfSizePort(mX, mY);
            if (isMousePress == false)
            {
                return 1;
            }

            // No handle grabbed: move the whole note by the step since the last event.
            if (MouseSelectSizePort == -1)
            {
                SX = SX + (mX - Last_mX);
                SY = SY + (mY - Last_mY);
                Last_mX = mX;
                Last_mY = mY;
                this.RefreshPanelLocation();
            }
            else
            {
                // Handle 3 widens with rightward motion; handle 7 widens with leftward motion
                // while SX follows the cursor, so the right edge stays put. Example: BaseWidth
                // 120, Last_mX 100, cursor to 90 on handle 7 gives width 130 and SX moved 10 left.
                int newWidth = BaseWidth;

                switch (MouseSelectSizePort)
                {
                case 3:
                    newWidth = newWidth + (mX - Last_mX);
                    break;
                case 7:
                    newWidth = newWidth - (mX - Last_mX);
                    break;
                }

                //--不可以缩小的条件
                if (newWidth >= 11)
                {
                    // A width below 11 is rejected and Last_mX is kept, so the motion keeps adding
                    // up from the last accepted point until the result is 11 or more again.
                    BaseWidth = newWidth;
                    if (MouseSelectSizePort == 7) SX = SX + (mX - Last_mX);
                    Last_mX = mX;
                }
                Width = BaseWidth;

                // Height is measured again for the new width, so narrowing a note makes it taller.
                RefreshHeight();
            }

            return 2;
        }

        /// <summary>
        /// Width must be set before RefreshHeight, since the text is wrapped to it.
        /// </summary>
        public void SetUserValue(string vName, string vGroupMes, string vValue, int vX, int vY, int vWidth)
        {
            this.Name = vName;
            this.GroupMes = vGroupMes;
            this.Value = vValue;
            this.SX = vX;
            this.SY = vY;
            this.Width = vWidth;
            RefreshHeight();
        }

        public void RefreshHeight()
        {
            // Height is the text's measured height, wrapped at Width minus both margins, plus both
            // margins; e.g. width 120 wraps at 100 pixels, and a 36-pixel text block gives a
            // height of 56.
            Height = NotePadding + NotePadding + (int)n_GUIset.GUIset.mg.MeasureString(Value, f, Width - NotePadding - NotePadding).Height;
            RefreshPanelLocation();
        }

        /// <summary>
        /// Returns the index of the active handle under the point, or -1; the unused handles are
        /// skipped even though their rectangles are defined.
        /// </summary>
        private int GetNumberOfSizePort(int mX, int mY)
        {
            for (int a = 0; a < 8; a++)
            {
                if (a != 3 && a != 7)
                {//限制可改变宽度
                    continue;
                }

                if (GetRectangleOfSizePort(a).Contains(mX, mY) == true)
                {
                    return a;
                }
            }

            return -1;
        }

        /// <summary>
        /// Numbers eight 9 by 9 handle squares clockwise from the top-left corner: 1 top middle, 2
        /// top right, 3 right middle, 4 bottom right, 5 bottom middle, 6 bottom left, 7 left
        /// middle. Middle handles start 4 pixels before MidX or MidY, and any other index gives an
        /// empty rectangle.
        /// </summary>
        private Rectangle GetRectangleOfSizePort(int Index)
        {
            switch (Index)
            {
            case 0:
                return new Rectangle(SX - SizePadding, SY - SizePadding, SizePadding, SizePadding);
            case 1:
                return new Rectangle(MidX - 4, SY - SizePadding, SizePadding, SizePadding);
            case 2:
                return new Rectangle(SX + Width, SY - SizePadding, SizePadding, SizePadding);
            case 3:
                return new Rectangle(SX + Width, MidY - 4, SizePadding, SizePadding);
            case 4:
                return new Rectangle(SX + Width, SY + Height, SizePadding, SizePadding);
            case 5:
                return new Rectangle(MidX - 4, SY + Height, SizePadding, SizePadding);
            case 6:
                return new Rectangle(SX - SizePadding, SY + Height, SizePadding, SizePadding);
            case 7:
                return new Rectangle(SX - SizePadding, MidY - 4, SizePadding, SizePadding);
            default:
                return Rectangle.Empty;
            }
        }

    }
}
