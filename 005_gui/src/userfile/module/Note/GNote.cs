/*
 * A resizable note box on the editing canvas. It draws its text in a code style, a dark style, or
 * a light style that can have an image background. It can be dragged as a whole or resized through
 * eight handles. Mouse-down takes a snapshot of the position and size, and MouseMove1 then applies
 * cursor deltas to that snapshot. While isNewTick is not zero, the first moves after creation are
 * used for placement and most drawing is skipped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_MyObject;
using n_CCode;
using n_HModCommon;
using n_GUIset;
using n_NotePanel;
using n_MainSystemData;
using n_Debug;
namespace n_GNote
{
    public class GNote:MyObject
    {
        /// <summary>
        /// Side length of each square resize handle, and the extra margin around the note that
        /// still counts as a hit.
        /// </summary>
        private const int SizePadding = 9;
        /// <summary>
        /// Inset of the text area from each border, and also the value given to the Ex padding
        /// fields.
        /// </summary>
        private const int NotePadding = 10;
        public string Value;
        private Font f;

        //按钮
        private int MouseOnSizePort;
        /// <summary>
        /// Handle captured at mouse-down. A value of -1 means the drag moves the whole note instead
        /// of resizing it.
        /// </summary>
        private int MouseSelectSizePort;

        //备份数据
        int BSX = 0;
        int BSY = 0;
        /// <summary>
        /// Running size during a resize. Each axis is committed only when its new value is at least
        /// 11.
        /// </summary>
        int BaseWidth = 0;
        int BaseHeight = 0;
        int BaseX = 0;
        int BaseY = 0;

        /// <summary>
        /// When true, the note is drawn as a white code block with a language label above it. isCX
        /// picks the label.
        /// </summary>
        public bool isCode;
        public bool isCX;

        /// <summary>
        /// Shared by every note, so Init must run before a selected note is drawn.
        /// </summary>
        static Pen 组件高亮边框_Pen2;

        /// <summary>
        /// Drawn only in the light, non-code style. It is null when no image is set.
        /// </summary>
        public Image BackImage = null;
        public string ImagePath = null;

        public static void Init()
        {
            组件高亮边框_Pen2 = new Pen(Color.ForestGreen, 3);
        }

        /// <summary>
        /// Starts as an empty 120x30 note with no image, in non-code mode, labelled cx if code mode
        /// is turned on later.
        /// </summary>
        public GNote()
        {
            this.CanFloat = true;


            this.f = GUIset.ModuleNameFont;

            this.MouseOnSizePort = -1;
            this.MouseSelectSizePort = -1;

            this.Width = 120;
            this.Height = 30;

            this.Value = "";

            this.isCode = false;
            this.isCX = true;

            this.ExXPadding = NotePadding;
            this.ExYHPadding = NotePadding;
            this.ExYLPadding = NotePadding;

            BackImage = null;
            ImagePath = null;
        }


        /// <summary>
        /// The path is relative to G.ccode.FilePath. If loading fails, ImagePath still takes the
        /// new path, BackImage keeps its earlier value, and a warning message is set. A null path
        /// clears both fields.
        /// </summary>
        public void SetImage(string path)
        {
            if (path != null)
            {
                ImagePath = path;
                try
                {
                    BackImage = Image.FromFile(G.ccode.FilePath + ImagePath);
                }
                catch
                {
                    Warning.WarningMessage = "未找到图片文件: " + ImagePath;
                }
            }
            else
            {
                ImagePath = null;
                BackImage = null;
            }
        }

        

        /// <summary>
        /// Clears only the first slot that holds this note and leaves the list length unchanged.
        /// </summary>
        public override void Remove()
        {
            for (int i = 0; i < this.myObjectList.MLength; i++)
            {
                if (this.myObjectList.ModuleList[i] == null)
                {
                    continue;
                }
                if (this.myObjectList.ModuleList[i] == this)
                {
                    this.myObjectList.ModuleList[i] = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Widens the note bounds by SizePadding on every side so that the handles outside the
        /// edges count as inside. The comparisons are strict.
        /// </summary>
        public override bool MouseIsInEX(int mX, int mY)
        {
            if ((mX < SX + Width + SizePadding) && (mX > SX - SizePadding) && (mY < SY + Height + SizePadding) && (mY > SY - SizePadding))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// isCode takes priority over the dark theme, and the dark theme takes priority over the
        /// light style. The text wraps inside the rectangle inset by NotePadding.
        /// </summary>
        public override void Draw1(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }

            SizeF sizeF = g.MeasureString(Name, this.f);
            Rectangle rectangle = new Rectangle(this.SX, this.SY, this.Width - 1, this.Height - 1);

            Rectangle rectangle2;
            if (isCode)
            {
                g.FillRectangle(Brushes.White, rectangle);
                g.DrawRectangle(Pens.SlateGray, rectangle);

                rectangle2 = new Rectangle(this.SX + NotePadding, this.SY + NotePadding, this.Width - 2 * NotePadding, this.Height - 2 * NotePadding);
                g.DrawString(this.Value, this.f, Brushes.DarkSlateGray, rectangle2);

                if (isCX)
                    g.DrawString("cx 编程语言", this.f, Brushes.Black, SX, SY - 20);
                else
                    g.DrawString("Python 编程语言", this.f, Brushes.Black, SX, SY - 20);
            }
            else if(SystemData.isBlack)
            {
                g.FillRectangle(Brushes.SlateGray, rectangle);
                g.DrawRectangle(Pens.DarkSlateGray, rectangle);

                rectangle2 = new Rectangle(this.SX + NotePadding, this.SY + NotePadding, this.Width - 2 * NotePadding, this.Height - 2 * NotePadding);
                g.DrawString(this.Value, this.f, Brushes.LightGray, rectangle2);
            }
            else
            {

                if (BackImage == null)
                {
                    g.FillRectangle(Brushes.LightBlue, rectangle);
                }
                else
                {
                    g.DrawImage(BackImage, rectangle);
                }
                g.DrawRectangle(Pens.CadetBlue, rectangle);

                rectangle2 = new Rectangle(this.SX + NotePadding, this.SY + NotePadding, this.Width - 2 * NotePadding, this.Height - 2 * NotePadding);
                g.DrawString(this.Value, this.f, Brushes.DarkSlateGray, rectangle2);
            }

            if (base.isSelect)
            {
                // The selection border uses the full Width and Height, one pixel larger than the
                // fill rectangle.
                g.DrawRectangle(组件高亮边框_Pen2, new Rectangle(SX, SY, Width, Height));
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

        /// <summary>
        /// Handles are shown while hovering or resizing and hidden during a plain move-drag. The
        /// panel is drawn only while the mouse is not pressed.
        /// </summary>
        public override void DrawHighLight(Graphics g)
        {
            if (isNewTick != 0)
            {
                return;
            }

            if (!isMousePress || isMousePress && MouseSelectSizePort != -1)
            {
                
                for (int i = 0; i < 8; i++)
                {
                    Rectangle rectangle = this.GetRectangleOfSizePort(i);
                    if (this.MouseOnSizePort == i)
                    {
                        g.FillRectangle(Brushes.Orange, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
                        g.DrawRectangle(Pens.OrangeRed, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
                    }
                    else
                    {
                        g.FillRectangle(Brushes.LightGreen, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
                        g.DrawRectangle(Pens.Green, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
                    }
                }
            }

            if (isMousePress)
                return;
            VPanel.Draw(g);
        }

        /// <summary>
        /// Any press inside starts a drag. The handle and the size snapshot are captured only when
        /// this note is the list's MouseOnObject.
        /// </summary>
        public override bool MouseDown1(int mX, int mY)
        {
            if (!MouseIsInside(mX, mY))
                return false;

            isMousePress = true;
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
            if (isNewTick != 0)
            {
                return;
            }
            isMousePress = false;
            this.ignoreHit = false;
        }

        /// <summary>
        /// Returns 0 when the cursor is not involved, 1 for hover without a press, and 2 when the
        /// note was placed, moved or resized.
        /// </summary>
        public override int MouseMove1(int mX, int mY)
        {
            // The first move after creation centres the note on the cursor and starts a press.
            // Later moves count isNewTick down to 0, and drawing resumes at 0.
            if (isNewTick == 3)
            {
                isNewTick--;
                isMousePress = true;
                SX = mX - this.Width / 2;
                SY = mY - this.Height / 2;
                base.RefreshPanelLocation();
                Last_mX = mX;
                Last_mY = mY;
                return 2;
            }

            if (isNewTick > 0)
            {
                isNewTick--;
            }

            if (MouseIsInside(mX, mY) || isMousePress)
            {
                this.MouseOnSizePort = this.GetNumberOfSizePort(mX, mY);
                if (!isMousePress)
                    return 1;


                // A plain drag shifts the note by the cursor delta since the last move and then
                // advances the anchor.
                if (this.MouseSelectSizePort == -1)
                {
                    SX = this.SX + mX - Last_mX;
                    SY = this.SY + mY - Last_mY;
                    Last_mX = mX;
                    Last_mY = mY;
                    base.RefreshPanelLocation();
                }
                else
                {
                    // Handles run clockwise from the top-left: 0 is the top-left, 1 the top, 2 the
                    // top-right, 3 the right, 4 the bottom-right, 5 the bottom, 6 the bottom-left
                    // and 7 the left. A left or top handle moves the origin and shrinks the size
                    // by the same delta, so the opposite edge stays put. For example, handle 7
                    // with a +10 x delta and a width of 50 moves SX by 10 and gives a width of 40.
                    int newWidth = this.BaseWidth;
                    int newHeight = this.BaseHeight;
                    int sx0 = this.SX;
                    int sy0 = this.SY;
                    switch (this.MouseSelectSizePort)
                    {
                        case 0:
                            SX = this.SX + mX - Last_mX;
                            newWidth -= mX - Last_mX;
                            SY = this.SY + mY - Last_mY;
                            newHeight -= mY - Last_mY;
                            break;
                        case 1:
                            SY = this.SY + mY - Last_mY;
                            newHeight -= mY - Last_mY;
                            break;
                        case 2:
                            SY = this.SY + mY - Last_mY;
                            newHeight -= mY - Last_mY;
                            newWidth += mX - Last_mX;
                            break;
                        case 3:
                            newWidth += mX - Last_mX;
                            break;
                        case 4:
                            newWidth += mX - Last_mX;
                            newHeight += (mY - Last_mY);
                            break;
                        case 5:
                            newHeight += (mY - Last_mY);
                            break;
                        case 6:
                            newHeight += (mY - Last_mY);
                            SX = this.SX + mX - Last_mX;
                            newWidth -= mX - Last_mX;
                            break;
                        case 7:
                            SX = this.SX + mX - Last_mX;
                            newWidth -= mX - Last_mX;
                            break;
                    }

                    // If the width would drop below 11, SX is restored and Last_mX is not
                    // advanced. The next delta is then measured from the same anchor. For example,
                    // handle 3 on a width of 12 with a -2 delta gives 10, so the width stays 12.
                    if (newWidth >= 11)
                    {
                        BaseWidth = newWidth;
                        Last_mX = mX;
                    }
                    else
                    {
                        SX = sx0;
                    }

                    if (newHeight >= 11)
                    {
                        BaseHeight = newHeight;
                        Last_mY = mY;
                    }
                    else
                    {
                        SY = sy0;
                    }
                    this.Width = BaseWidth;
                    this.Height = BaseHeight;

                    // Height is no longer 0 here, so this call only relocates the panel.
                    this.RefreshHeight();
                }
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Creates the note's NotePanel. A vHeight of 0 asks RefreshHeight to fit the height to the
        /// text.
        /// </summary>
        public void SetUserValue(string vName, string vGroupMes, string vValue, int vX, int vY, int vWidth, int vHeight)
        {
            this.Name = vName;
            this.GroupMes = vGroupMes;
            this.Value = vValue;
            this.SX = vX;
            this.SY = vY;
            this.Width = vWidth;
            this.Height = vHeight;
            this.VPanel = new NotePanel(this);

            this.RefreshHeight();
            
        }

        public void RefreshHeight()
        {
            // Auto-fit happens only when the height is 0. The text is measured wrapped to the
            // inner width, and twice NotePadding is added. For example, 40 px of text gives a
            // height of 60.
            if (this.Height == 0)
            {
                this.Height = (int)GUIset.mg.MeasureString(Value, this.f, this.Width - 2 * NotePadding).Height + 2 * NotePadding;
            }

            base.RefreshPanelLocation();
        }


        /// <summary>
        /// Returns the first handle in index order that contains the point, or -1 if none does.
        /// </summary>
        private int GetNumberOfSizePort(int mX, int mY)
        {
            for (int i = 0; i < 8; i++)
            {
                if (this.GetRectangleOfSizePort(i).Contains(mX, mY))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each handle is a SizePadding square just outside a corner or an edge of the note. The
        /// edge-middle handles are offset by 4 from MidX or MidY.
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
