/*
 * Paints the top bar of the main form, lets the user drag the window by it, and replaces the file
 * name with a progress bar during compile and download. Both classes subscribe in their
 * constructors to ISP, AVRdude and Compiler step events, and R_HeadLabel also subscribes to
 * VexLoaderForm. The progress handlers store counts and set isCompile or isDownLoad on
 * G.CGPanel.GHead, and Draw reads those flags to choose what to paint. A press inside the bar
 * records the pointer, and MouseMove shifts owner.TargetForm until MouseUp. R_HeadLabel.Init must
 * run before Draw, and SizeChanged must run to set Width.
 */
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using n_MainSystemData;
using n_Compiler;
using n_GUIset;
using n_ModuleLibPanel;

using n_ISP;
using n_AVRdude;
using n_VexLoaderForm;
using n_OS;
using n_ImagePanel;
using n_SG;
using Microsoft.Win32;
using n_Language;
using n_Shape;

namespace n_Head
{
    /// <summary>
    /// Fixed 53 pixel header whose whole width above y 53 acts as the drag area.
    /// </summary>
    public class R_HeadLabel
    {
        public const int Height = 53;

        const int CD_MesPadding = 0;
        const int CD_RightPadding = 0;

        private Head owner;

        private bool isMouseOn;
        private bool isMousePress;

        private int Last_mX;
        private int Last_mY;

        public int Width;
        /// <summary>
        /// Static, so each newly built instance overwrites it; here it is 53 + 12 + 53 + 53 = 171.
        /// </summary>
        public static int MaxHeight;
        public int TotalHeight;

        public string SoftText;

        private static Brush UserMessageBackBrush;

        private static Brush BackBrush;
        private static Brush BackBrush1;

        private Pen ForeLinePen;

        private Pen BackLinePen1;
        private Pen BackLinePen2;
        private Pen BackLinePen3;

        private Pen ForeLinePenR1;
        private Pen ForeLinePenR2;
        private Pen ForeLinePenR3;

        private Pen ForeLinePenB1;
        private Pen ForeLinePenB2;
        private Pen ForeLinePenB3;

        /// <summary>
        /// Creates the static brushes that Draw fills with, so it must run before the first paint.
        /// </summary>
        public static void Init()
        {
            BackBrush = new SolidBrush(GUIset.HeadBackColor);
            BackBrush1 = new SolidBrush(Color.FromArgb(75, 91, 100));

            UserMessageBackBrush = new SolidBrush(GUIset.HeadBackColor);
        }

        int DownHeight = 12;

        public R_HeadLabel(Head o)
        {
            owner = o;
            

            Width = 0;
            MaxHeight = Height + DownHeight + Height + Height;

            isMouseOn = false;
            isMousePress = false;

            Last_mX = 0;
            Last_mY = 0;

            SoftText = "";

            // 53 + 12 + 53 = 118.
            TotalHeight = Height + DownHeight + Height;

            AutoShowInit();
        }


        public void SizeChanged()
        {
            Width=G.CGPanel.Width;

            // Header resizes also re-anchor the bin and colour box to the new panel size.
            G.CGPanel.myRecycler.ResetLocation();
            G.CGPanel.myLineColorBox.ResetLocation();
        }


        public void Draw(Graphics g)
        {

            Brush Backbrush = BackBrush;
            
            // The whole bar is filled first, then its top half (53 / 2 = 26 pixels) is painted
            // over with BackBrush1.
            g.FillRectangle(Backbrush, 0, 0, Width, Height - 1);

            g.FillRectangle(BackBrush1, 0, 0, Width, Height / 2);

            int TempStart = 0;

            // Download is checked before compile. The download view first fills the whole left
            // half through DrawCompile with step 11, then draws the line from the middle for
            // CIndex/Number of the right half.
            if (G.CGPanel.GHead.isDownLoad == true)
            {
                int tempWidth = Width - TempStart;
                int Y = Height / 2;
                // Example: Width 800, CIndex 5, Number 10 gives 0 + 400 + 400 * 5 / 10 = 600.
                // Number is a divisor here, and ShowISPStep sets it to 10.
                int rStep = (TempStart + tempWidth / 2 + (tempWidth / 2 * CIndex / Number));

                DrawCompile(g, 11, TempStart);
                g.DrawLine(ForeLinePen, TempStart + tempWidth / 2, Y, rStep, Y);
            }
            else if (G.CGPanel.GHead.isCompile == true)
            {
                DrawCompile(g, Step, TempStart);
            }
            else
            {
                if(G.Loongson)
                {
                    SoftText = "示例科普编程平台 (龙芯专用版) ";
                }
                else
                {
                    SoftText = GUIset.SoftLabel + " ";
                }

                // For an unsaved start file only the not-saved note is appended. Otherwise the
                // text is the file name, a '*' if it has changes or a space if not, then the full
                // path in parentheses.
                if (G.ccode.isStartFile == true)
                {
                    if (G.ccode.isChanged == true)
                        SoftText += Language.NotSave;
                }
                else
                {
                    string Path;
                    Path = G.ccode.FileName + (G.ccode.isChanged==true ? "*" : " ");
                    SoftText += (Path);

                    SoftText +=("(" + G.ccode.PathAndName + ")");
                }
            }
        }

   

        public bool MouseDown(int mX, int mY)
        {
            // Any point above y 53 counts as inside, across the full width.
            if (!isMouseInSide(mX, mY))
                return false;

            isMousePress = true;

            // Last_mX and Last_mY stay at the press point for the whole drag, so each move shifts
            // the form by the pointer's distance from that point.
            Last_mX = mX;
            Last_mY = mY;

            return true;
        }

        public void MouseUp(int mX, int mY)
        {
            isMousePress = false;
        }

        public bool MouseMove(int mX, int mY)
        {
            isMouseOn = isMouseInSide(mX, mY);

            if (isMousePress == true)
            {
                int x = owner.TargetForm.Location.X;
                int y = owner.TargetForm.Location.Y;

                x += mX - Last_mX;
                y += mY - Last_mY;

                owner.TargetForm.Location = new Point(x, y);
            }

            return isMouseOn;
        }


        public bool isMouseInSide(int mX, int mY)
        {
            if (mY < Height)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void AutoShowInit()
        {
            // Each instance adds its own handlers to these static events.
            ISP.ISPStep += new ISP.deleISPStep(ShowISPStep);
            ISP.ProgressStep += new ISP.deleProgressStep(ShowProgressStep);
            AVRdude.ISPStep += new AVRdude.deleISPStep(ShowISPStep);
            AVRdude.ProgressStep += new AVRdude.deleProgressStep(ShowProgressStep);
            VexLoaderForm.ProgressStep += new VexLoaderForm.deleProgressStep(ShowProgressStep);
            Compiler.CompilingStep += new Compiler.deleCompilingStep(ShowCompileStep);
            Compiler.CheckStep += new Compiler.deleCheckStep(ShowCheckStep);

            // A 49 pixel round-capped line almost fills the 53 pixel bar, so the progress line
            // reads as a filled band.
            ForeLinePen = new Pen(Color.FromArgb(100, 149, 237), 49);
            ForeLinePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            BackLinePen1 = new Pen(Color.WhiteSmoke, 1);
            BackLinePen2 = new Pen(GUIset.FormBrush, 5);
            BackLinePen3 = new Pen(Color.WhiteSmoke , 7);

            ForeLinePenR1 = new Pen(GUIset.GetRedColor(250), 1);
            ForeLinePenR2 = new Pen(GUIset.GetRedColor(250), 5);
            ForeLinePenR3 = new Pen(GUIset.GetRedColor(250), 7);

            ForeLinePenB1 = new Pen(GUIset.GetBlueColor(250), 1);
            ForeLinePenB2 = new Pen(GUIset.GetBlueColor(250), 5);
            ForeLinePenB3 = new Pen(GUIset.GetBlueColor(250), 7);

            BackLinePen3 = new Pen(Color.WhiteSmoke, 7);

            ForeLinePenR2 = new Pen(Color.Orange, 5);
            ForeLinePenB2 = new Pen(Color.Orange, 5);
        }

        void ShowCheckStep(int Step)
        {
        }

        int Step;
        /// <summary>
        /// Stores the step and sets isCompile but does not invalidate, so the bar changes on the
        /// next repaint.
        /// </summary>
        void ShowCompileStep(int vStep)
        {
            Step = vStep;

            G.CGPanel.GHead.isCompile = true;

        }

        int Number, CIndex;
        string ISPMes;
        /// <summary>
        /// Number is the total count and CIndex is the current index. The panel is invalidated so
        /// the download line redraws at once.
        /// </summary>
        void ShowProgressStep(int vNumber, int vIndex)
        {
            Number = vNumber;
            CIndex = vIndex;

            G.CGPanel.GHead.isDownLoad = true;

            G.CGPanel.Invalidate();
        }

        /// <summary>
        /// Resets progress to 0 of 10, so the download half starts empty until ShowProgressStep
        /// reports real counts.
        /// </summary>
        void ShowISPStep(string Mes)
        {
            Number = 10;
            CIndex = 0;
            ISPMes = Mes;

            G.CGPanel.GHead.isDownLoad = true;
            G.CGPanel.Invalidate();
        }

        /// <summary>
        /// Step counts out of 11 across the left half. For Width 800, step 11 ends at 400 and step
        /// 5 ends at 400 * 5 / 11 = 181 in integer arithmetic.
        /// </summary>
        void DrawCompile(Graphics g, int Step, int tempStart)
        {
            int tempWidth = Width - tempStart;
            int Y = Height / 2;;
            int rStep = (tempStart + (tempWidth / 2 * Step / 11));
            g.DrawLine(ForeLinePen, tempStart + 1, Y, rStep, Y);
        }
    }

    /// <summary>
    /// Header variant with an irregular outline. Hit tests use BackRegion, which is built in
    /// SizeChanged, so SizeChanged must run before any mouse call.
    /// </summary>
    public class C_HeadLabel
    {
        /// <summary>
        /// The progress track starts 140 pixels after the label, leaving room for the step message,
        /// and stops 170 pixels short of the right edge.
        /// </summary>
        const int CD_MesPadding = 140;
        const int CD_RightPadding = 170;

        private Head owner;

        private bool isMouseOn;
        private bool isMousePress;

        private int Last_mX;
        private int Last_mY;

        private System.Drawing.Drawing2D.GraphicsPath BackPath;
        private System.Drawing.Drawing2D.GraphicsPath TrigPath;


        /// <summary>
        /// At StartX + 135 = 460 the outline steps down from the top strip.
        /// </summary>
        private int StartX = 325;

        public int Height;
        public int Width;

        public static int MaxHeight;
        public int TotalHeight;

        private Brush UserMessageBackBrush;
        private Region BackRegion;

        private Pen BackLinePen1;
        private Pen BackLinePen2;
        private Pen BackLinePen3;

        private Pen ForeLinePenR1;
        private Pen ForeLinePenR2;
        private Pen ForeLinePenR3;

        private Pen ForeLinePenB1;
        private Pen ForeLinePenB2;
        private Pen ForeLinePenB3;

        int DownHeight = 12;

        public C_HeadLabel(Head o,int height)
        {
            owner = o;

            // Height is the passed height plus 7; MaxHeight and TotalHeight follow from it the
            // same way as in R_HeadLabel.
            Height = height+2+5;
            Width = 0;
            MaxHeight = Height + DownHeight + Height + Height;

            isMouseOn = false;
            isMousePress = false;

            Last_mX = 0;
            Last_mY = 0;
            // Triangle that Draw fills only when OS.USER matches a fixed name; its points sit just
            // left of and under the label's start at x 75.
            System.Drawing.Point p1 = new System.Drawing.Point(14, 1);
            System.Drawing.Point p2 = new System.Drawing.Point(79, 1);
            System.Drawing.Point p3 = new System.Drawing.Point(77, 24);
            System.Drawing.Point[] ss = { p1, p2, p3 };

            TrigPath = new System.Drawing.Drawing2D.GraphicsPath();
            TrigPath.Reset();
            TrigPath.AddPolygon(ss);


            TotalHeight = Height + DownHeight + Height;

            UserMessageBackBrush = new SolidBrush(GUIset.HeadBackColor);
            AutoShowInit();

        }


        public void SizeChanged()
        {
            Width=G.CGPanel.Width;

            // Nine-point outline: the full-width top strip down to Height, a slant from x 460 down
            // to 2 * Height + 12, a band to 216 + Height / 4, and a short drop to the bottom at x
            // 216. Example with Height 30: p4 = (418, 72), p5 = (223, 72), p6 = (223, 94), p7 =
            // (216, 102).
            BackPath = new System.Drawing.Drawing2D.GraphicsPath();
            BackPath.Reset();
            System.Drawing.Point p1 = new Point(G.CGPanel.Width + 2, -1);
            System.Drawing.Point p2 = new Point(G.CGPanel.Width + 2, Height);

            System.Drawing.Point p3 = new Point(StartX + 135, Height);
            System.Drawing.Point p4 = new Point(StartX + 135 - DownHeight - Height, Height+DownHeight+Height);
            System.Drawing.Point p5 = new Point(216 + Height/4, Height + DownHeight + Height);
            System.Drawing.Point p6 = new Point(216 + Height / 4, Height + DownHeight + Height+ Height*3/4);

            System.Drawing.Point p7 = new Point(216, Height + DownHeight + Height + Height);
            System.Drawing.Point p8 = new Point(-1, Height + DownHeight + Height + Height);
            System.Drawing.Point p9 = new System.Drawing.Point(-1, -1);

            System.Drawing.Point[] ss = { p1, p2,p3,p4,p5,p6,p7,p8,p9 };
            BackPath.AddPolygon(ss);

            // The region is built from the path so isMouseInSide can test points against the
            // irregular outline instead of a rectangle.
            BackRegion = new Region();
            BackRegion.MakeEmpty();
            BackRegion.Union(BackPath);

            G.CGPanel.myRecycler.ResetLocation();
            G.CGPanel.myLineColorBox.ResetLocation();
        }

        public void Draw(Graphics g)
        {
            Brush Backbrush;
            if (isMouseOn == false)
                Backbrush = GUIset.FormBrush;
            else
                Backbrush = GUIset.FormBrush;

            g.FillPath(Backbrush, BackPath);

            #region 显示SoftLabel

            int SoftLabeStartX = 75;
            // The measured text width plus 5 gives the label slot. The rounded box is exactly the
            // text width, 23 pixels tall, and the progress area begins 5 pixels after it.
            int SoftLabeWidth = (int)g.MeasureString(GUIset.SoftLabel, GUIset.FormTextFont).Width + 5;

            Rectangle rec = new Rectangle(SoftLabeStartX, 1, SoftLabeWidth - 5, 23);

            System.Drawing.Drawing2D.GraphicsPath path = Shape.CreateRoundedRectanglePath(rec);

            g.FillPath(UserMessageBackBrush, path);

            if (OS.USER == "linkboy")
                g.FillPath(UserMessageBackBrush, TrigPath);
            
            g.DrawString(GUIset.SoftLabel, GUIset.FormTextFont, Brushes.WhiteSmoke, SoftLabeStartX, 1);

            SoftLabeStartX += SoftLabeWidth;
            #endregion

            int tempStart = SoftLabeStartX;

            if (G.CGPanel.GHead.isDownLoad == true)
            {
                // HighSpeed is set for this branch only, and the mode is set to HighQuality once
                // the download line and message are drawn.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                int tempWidth = Width - tempStart - CD_MesPadding - CD_RightPadding;
                int Y = Height / 2;
                // Example: Width 1000 and tempStart 180 give tempWidth 510. With CIndex 5 of 10,
                // rStep = 180 + 140 + 255 + 127 = 702.
                int rStep = (tempStart + CD_MesPadding + tempWidth / 2 + (tempWidth / 2 * CIndex / Number));

                DrawCompile(g, 11, tempStart);
                g.DrawLine(ForeLinePenB2, tempStart + CD_MesPadding + tempWidth / 2 + 1, Y, rStep, Y);
                // The message goes 10 pixels after the label, inside the 140 pixel gap before the
                // track.
                g.DrawString(ISPMes, GUIset.FileDirFont, Brushes.WhiteSmoke, tempStart + 10, 4);

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            }
            else if (G.CGPanel.GHead.isCompile == true)
            {
                DrawCompile(g, Step, tempStart);
            }
            else
            {
                if (G.ccode.isStartFile == true)
                {
                    if (G.ccode.isChanged == true)
                        g.DrawString("您的设计图还没有存放到电脑硬盘上", GUIset.FileDirFont, Brushes.WhiteSmoke, tempStart + 10, 1);
                }
                else
                {
                    string Path;
                    Path = G.ccode.FileName + (G.ccode.isChanged == true ? "*" : " ");
                    g.DrawString(Path, GUIset.FileDirFont, Brushes.WhiteSmoke, tempStart + 10, 1);
                    // Measures the name so the grey path text starts 20 pixels after it.
                    int mX = (int)g.MeasureString(Path, GUIset.FileDirFont).Width;

                    g.DrawString("(" + G.ccode.PathAndName + ")", GUIset.FileDirFont, Brushes.DarkGray, tempStart + 20 + mX, 1);
                }
            }

            // Repaints a top-right block four ControlWidth + 1 slots wide and ControlHeight tall
            // with the background, covering anything drawn there earlier in this method.
            g.FillRectangle(Backbrush, Width - (Head.ControlWidth + 1) * 4, 0, (Head.ControlWidth + 1) * 4, Head.ControlHeight);
            
        }

        public bool MouseDown(int mX, int mY)
        {
            if (!isMouseInSide(mX, mY))
                return false;

            isMousePress = true;

            Last_mX = mX;
            Last_mY = mY;

            return true;
        }

        public void MouseUp(int mX, int mY)
        {
            isMousePress = false;
        }

        public bool MouseMove(int mX, int mY)
        {
            isMouseOn = isMouseInSide(mX, mY);

            if (isMousePress == true)
            {
                int x = owner.TargetForm.Location.X;
                int y = owner.TargetForm.Location.Y;

                x += mX - Last_mX;
                y += mY - Last_mY;

                owner.TargetForm.Location = new Point(x, y);
            }

            return isMouseOn;
        }


        public bool isMouseInSide(int mX, int mY)
        {
            // BackRegion is null until SizeChanged has run.
            return BackRegion.IsVisible(new Point(mX, mY));
        }

        private void AutoShowInit()
        {
            ISP.ISPStep += new ISP.deleISPStep(ShowISPStep);
            ISP.ProgressStep += new ISP.deleProgressStep(ShowProgressStep);
            AVRdude.ISPStep += new AVRdude.deleISPStep(ShowISPStep);
            AVRdude.ProgressStep += new AVRdude.deleProgressStep(ShowProgressStep);
            Compiler.CompilingStep += new Compiler.deleCompilingStep(ShowCompileStep);
            Compiler.CheckStep += new Compiler.deleCheckStep(ShowCheckStep);

            BackLinePen1 = new Pen(Color.WhiteSmoke, 1);
            BackLinePen2 = new Pen(GUIset.FormBrush, 5);
            BackLinePen3 = new Pen(Color.WhiteSmoke, 7);

            ForeLinePenR1 = new Pen(GUIset.GetRedColor(250), 1);
            ForeLinePenR2 = new Pen(GUIset.GetRedColor(250), 5);
            ForeLinePenR3 = new Pen(GUIset.GetRedColor(250), 7);

            ForeLinePenB1 = new Pen(GUIset.GetBlueColor(250), 1);
            ForeLinePenB2 = new Pen(GUIset.GetBlueColor(250), 5);
            ForeLinePenB3 = new Pen(GUIset.GetBlueColor(250), 7);

            BackLinePen3 = new Pen(Color.WhiteSmoke, 7);

            ForeLinePenR2 = new Pen(Color.Orange, 5);
            ForeLinePenB2 = new Pen(Color.Orange, 5);
        }

        void ShowCheckStep(int Step)
        {
        }

        int Step;
        void ShowCompileStep(int vStep)
        {
            Step = vStep;

            G.CGPanel.GHead.isCompile = true;

        }

        int Number, CIndex;
        string ISPMes;
        void ShowProgressStep(int vNumber, int vIndex)
        {
            Number = vNumber;
            CIndex = vIndex;

            G.CGPanel.GHead.isDownLoad = true;

            G.CGPanel.Invalidate();
        }

        void ShowISPStep(string Mes)
        {
            Number = 10;
            CIndex = 0;
            ISPMes = Mes;

            G.CGPanel.GHead.isDownLoad = true;
            G.CGPanel.Invalidate();
        }

        void DrawCompile(Graphics g, int Step, int tempStart)
        {
            int tempWidth = Width - tempStart- CD_MesPadding - CD_RightPadding;
            int Y = Height / 2;
            // Step 11 reaches the middle of the track. For example, tempWidth 510 and step 11 end
            // at 320 + 255 = 575 when tempStart is 180.
            int rStep = (tempStart + CD_MesPadding + (tempWidth / 2 * Step / 11));
            // A 7 pixel WhiteSmoke track spans the full width, and the 5 pixel orange line drawn
            // over it marks progress from one pixel past its start.
            g.DrawLine(BackLinePen3, tempStart + CD_MesPadding, Y, tempStart + CD_MesPadding + tempWidth, Y);
            g.DrawLine(ForeLinePenR2, tempStart + CD_MesPadding + 1, Y, rStep, Y);
            // The caption for the current step comes from Compiler.GetDescribe and sits in the gap
            // left of the track.
            string showMessage = Compiler.GetDescribe(Step);
            g.DrawString(showMessage, GUIset.FileDirFont, Brushes.WhiteSmoke, tempStart + 10, 4);
        }

    }
}
