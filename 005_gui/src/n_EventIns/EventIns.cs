/*
 * Draws an event header whose label comes from an entry string split into a source part and a type
 * part, plus an optional vertical line down to its closing CondiEndIns. Setting EventEntry splits
 * the string and measures both parts with the shared GUIset graphics to size the block. Draw1
 * therefore relies on that setter having run, as SetUserValue ensures. A click toggles ShowFollow
 * and passes the new state to SetFollowVisible; while folded, a hint text replaces the line. An
 * event with no owner, or one marked as a note, is drawn in silver with a gray tab.
 */
using System;
using n_GUICommon;
using n_GUIset;
using System.Collections.Generic;
using System.Drawing;
using n_CondiEndIns;
using n_ElseIns;
using n_IfElseIns;
using n_Language;
using n_MainSystemData;
using n_MyIns;
using n_Shape;
using n_MyFileObject;

namespace n_EventIns
{
    public class EventIns : MyIns
    {
        private const int OffetWidth = 5;
        private string vvEventEntry;
        /// <summary>
        /// The entry must contain an underscore: otherwise LastIndexOf returns -1 and Remove(-1)
        /// throws. Example: "A_B_C" gives EventSource "A_B" and EventType "C".
        /// </summary>
        public string EventEntry
        {
            get
            {
                return vvEventEntry;
            }
            set
            {
                vvEventEntry = value;

                int a = vvEventEntry.LastIndexOf("_");
                EventSource = vvEventEntry.Remove(a);
                EventType = vvEventEntry.Remove(0, (a + 1));

                HeadWidth = (int)GUIset.mg.MeasureString(EventSource, GUIset.ExpFont).Width;
                // Width is the full entry text width plus 8 px of padding plus OffetWidth for the
                // side line.
                Width = (int)GUIset.mg.MeasureString(vvEventEntry, GUIset.ExpFont).Width + 8 + OffetWidth;
            }
        }
        /// <summary>
        /// Pixel width of EventSource. It sizes the source tab and places the EventType text after
        /// it.
        /// </summary>
        private int HeadWidth;

        public string EventSource;
        public string EventType;
        public MyFileObject owner;
        public bool isDeleted = false;

        public CondiEndIns InsEnd;

        public EventIns()
        {
            Width = 200;
            Height = 35;
        }

        public void SetUserValue(string vName, string vGroupMes, string vMes, int vX, int vY, int vAngle, bool sf)
        {
            Name = vName;
            GroupMes = vGroupMes;
            EventEntry = vMes;
            SX = vX;
            SY = vY;
            Height = GUIset.ExpFont.Height + 4;
            // Half the block height, the same amount by which Draw1 raises the source tab above
            // SY.
            ExYHPadding = Height / 2;

            ShowFollow = sf;
        }

        public override void UserMouseClick(int mX, int mY)
        {
            this.ShowFollow = !this.ShowFollow;
            SetFollowVisible(this.ShowFollow);
        }

        public override void UserMouseMove(bool isMouseOn, int mX, int mY)
        {

        }

        public override void Draw1(Graphics g)
        {
            if (isNewTick != 0)
                return;
            Brush MyBrush = EventBackColor;
            if (owner == null || isNote)
            {
                MyBrush = Brushes.Silver;
            }

            //画事件线
            if (ShowFollow)
            {
                // The line is OffetWidth wide, starts 5 px below SY and is InsEnd.SY - SY tall, so
                // InsEnd must be set before drawing while ShowFollow is true.
                g.FillRectangle(MyBrush, SX, SY + 5, OffetWidth, (InsEnd.SY - SY));
            }
            else
            {
                g.DrawString("点击上方事件框可展开", GUIset.ExpFont, Brushes.DarkSlateGray, SX, SY + 6 + Height);
            }

            //画事件框
            Rectangle rect = new Rectangle(SX, SY, Width, Height);
            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rect);
            g.FillPath(MyBrush, path);

            //画事件类型
            int ExtrHeadHeight = Height / 2;
            // The tab rises Height/2 above the block. For example, Height 20 puts its top at SY -
            // 10 and makes it 30 tall.
            Rectangle rect2 = new Rectangle(SX, SY - ExtrHeadHeight, HeadWidth + 4 + 10, Height + ExtrHeadHeight);
            System.Drawing.Drawing2D.GraphicsPath path2 = Shape.CreateRoundedRectanglePath(rect2);
            g.FillPath(MyBrush, path2);

            System.Drawing.Drawing2D.GraphicsPath path4 = new System.Drawing.Drawing2D.GraphicsPath();
            path4.Reset();

            int tmp_x_3 = SX + HeadWidth + 10 + 1;
            Point point3_1 = new Point(tmp_x_3, SY - ExtrHeadHeight);
            Point point3_2 = new Point(tmp_x_3, SY + 1);
            Point point3_4 = new Point(SX + Width, SY + 1);

            Point[] pointArray3 = new Point[] { point3_1, point3_2, point3_4 };

            // A triangle from the tab's top-right corner down to the block's top-right corner
            // fills the slope between the raised tab and the block.
            path4.AddPolygon(pointArray3);
            g.FillPath(MyBrush, path4);


            Rectangle rect3 = new Rectangle(SX + 1 + 5, SY + 1, HeadWidth + 2, Height - 2);
            System.Drawing.Drawing2D.GraphicsPath path3 = Shape.CreateRoundedRectanglePath(rect3);
            // The inner label box is gray for an ownerless or noted event; otherwise its color
            // depends on SystemData.isBlack.
            if (owner == null || isNote)
            {
                g.FillPath(Brushes.Gray, path3);
            }
            else if (SystemData.isBlack)
            {
                g.FillPath(Brushes.ForestGreen, path3);
            }
            else
            {
                g.FillPath(Brushes.BurlyWood, path3);
            }

            g.DrawString(EventSource, GUIset.ExpFont, EventForeColor, SX + 4 + OffetWidth, SY + 2);
            // The type text starts at HeadWidth past the source text, so the two parts read as one
            // entry.
            g.DrawString(EventType, GUIset.ExpFont, EventForeColor, SX + HeadWidth + 4 + OffetWidth, SY + 2);
        }
    }
}
