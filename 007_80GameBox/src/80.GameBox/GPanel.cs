/*
 * A full-window WinForms panel that draws a tree of nested image maps under a pannable, zoomable
 * camera and routes mouse input to them. The constructor loads the root map from the history
 * folder under OS.SystemRoot, then calls World.Init with the root map's image, sets up the camera
 * and calls Blt.Init, in that order. Camera state (CamMidX, CamMidY, CamZ) is static and shared
 * with Map.Draw, which reads it when projecting. Each mouse handler converts the cursor to world
 * coordinates, first for every GameBlock at its own Z and then for the map tree. The wheel, press
 * and release handlers request a repaint through Invalidate, while moving the mouse only updates
 * state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;

using n_SG;

using n_GameBlock;
using n_Map;
using n_OS;
using n_DotList;
using n_Bitblt;
using n_Trans;

namespace n_GPanel
{
    public class GPanel : Panel
    {
        /// <summary>
        /// Divisor in the pixel-to-world formula: a pixel offset d maps to d * CamZ / -StdDis world
        /// units, so at the starting CamZ each pixel spans about 2.64E13 units.
        /// </summary>
        public const double StdDis = 1E12;
        /// <summary>
        /// Set while the left button is held; UserMouseMove pans the camera only while this is
        /// true.
        /// </summary>
        private bool LeftisPress;
        private bool RightisPress;
        /// <summary>
        /// Cursor position at the previous drag step; panning uses the change since then and then
        /// stores the new position.
        /// </summary>
        private int Last_mX;
        private int Last_mY;

        /// <summary>
        /// Cursor position at the moment of the press, left unchanged during the drag so
        /// UserMouseUp can tell a click from a drag.
        /// </summary>
        private int CLast_mX;
        private int CLast_mY;


        /// <summary>
        /// Camera depth. Every change multiplies or divides it by a positive factor, so it stays
        /// negative, CamZ / -StdDis stays a positive units-per-pixel factor, and a larger magnitude
        /// means the view is zoomed out.
        /// </summary>
        public static double CamZ;
        public static long CamMidX;
        public static long CamMidY;
        public double CamAngle;


        Font Font50;
        Font Font13;
        /// <summary>
        /// Extra text drawn in orange on each paint; Map.Draw writes draw errors here, and OnPaint
        /// replaces it at the end of every paint.
        /// </summary>
        public static string DebugMes;

        /// <summary>
        /// Turns on the camera readouts in OnPaint and enables right-button dragging of maps.
        /// </summary>
        public static bool DebugMode = false;

        /// <summary>
        /// Filled by AddBlock from index 0 up to GBlockListLenght; the mouse handlers walk only
        /// that range and skip null slots.
        /// </summary>
        public GameBlock[] GBlockList;
        int GBlockListLenght;

        public Map Rootmap;
        public GPanel()
        {
            //初始化属性
            this.BorderStyle = BorderStyle.None;
            this.BackColor = Color.Black;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);




            this.Dock = DockStyle.Fill;
            this.ImeMode = ImeMode.NoControl;

            this.MouseMove += new MouseEventHandler(UserMouseMove);
            this.MouseUp += new MouseEventHandler(UserMouseUp);
            this.MouseDown += new MouseEventHandler(UserMouseDown);
            this.MouseWheel += new MouseEventHandler(UserMouseWheel);

            LeftisPress = false;
            RightisPress = false;

            Font50 = new Font("微软雅黑", 50);
            Font13 = new Font("微软雅黑", 13);

            //初始化 类
            GameBlock.Init();
            // AddBlock writes at the next index without growing this array, so at most 100 blocks
            // can be added.
            GBlockList = new GameBlock[100];
            GBlockListLenght = 0;

            Map.Init();
            // The root map's constructor loads every subfolder as a nested map, so the whole tree
            // exists before World.Init reads the root image.
            OpenMap(OS.SystemRoot + "history" + OS.PATH_S);

            World.Init(Rootmap.BackImg);

            InitCam();

            Blt.Init();
        }

        private void OpenMap(string mappath)
        {
            //载入最大的地图
            Rootmap = new Map(null, mappath, 1E14, 0, 0, 0, 0);
            Rootmap.ContainScreen = true;
        }

        /// <summary>
        /// Zooms in by a factor of 1.001 per call about the panel centre: it takes the point
        /// GetWorldTrans reports for offset 0,0 before and after changing CamZ and shifts the
        /// camera by the difference.
        /// </summary>
        public void AutoGo()
        {
            double sx, sy;

            Trans.GetWorldTrans(0, 0, 0, out sx, out sy);

            CamZ /= 1.001;

            double sx1, sy1;
            Trans.GetWorldTrans(0, 0, 0, out sx1, out sy1);

            CamMidX += (long)(sx - sx1);
            CamMidY += (long)(sy - sy1);

            MyRefresh();
        }

        /// <summary>
        /// Places each new block diagonally by index at depth 0 (index 2 gets SX = SY = 200),
        /// stores it and returns it so the caller can set d_Click.
        /// </summary>
        public GameBlock AddBlock(string name, bool b, string path, string file, string keyFile)
        {
            GameBlock gb = new GameBlock(GBlockListLenght, name, b, GBlockListLenght * 100, GBlockListLenght * 100, 0);
            gb.Path = path;
            gb.LabFile = file;
            gb.KeyFile = keyFile;
            GBlockList[GBlockListLenght] = gb;
            GBlockListLenght++;
            return gb;
        }

        private void InitCam()
        {
            CamAngle = 0;


            CamMidX = 0;
            CamMidY = 0;
            // Negative start depth; with StdDis this gives about 2.644E13 world units per screen
            // pixel.
            CamZ = -2.644444978782E25;
        }
        #region 刷新
        public void MyRefresh()
        {
            this.Invalidate();
        }

        #endregion

        #region 由.NET分配的绘图接口，强制触发或加载不由用户决定

        /// <summary>
        /// OnPaint()绘画函数，由GPanel.Invalidate()部分触发
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Runs on every Invalidate; it paints the map tree first and then the text overlays on
            // top.
            e.Graphics.InterpolationMode = InterpolationMode.Default;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            Graphics g = e.Graphics;
            SG.SetObject(g);

            Rootmap.ContainScreen = true;
            // start takes the innermost map that covered the whole panel in the previous paint,
            // and Map.Draw draws nothing until it reaches that map. start1 is reset to the root
            // here and updated by Draw for the next frame.
            Map.start = Map.start1;
            Map.start1 = Rootmap;
            Map.StartDraw = false;
            Rootmap.Draw(g);

            if (DebugMode)
            {
                g.DrawString("i:" + Map.start1.Index, Font13, Brushes.DimGray, 20, 0);
                g.DrawString("X:" + CamMidX, Font13, Brushes.DimGray, 20, 20);
                g.DrawString("Y:" + CamMidY, Font13, Brushes.DimGray, 20, 40);
                g.DrawString("Z:" + CamZ, Font13, Brushes.DimGray, 20, 60);
            }

            if (DebugMes != null)
            {
                g.DrawString(DebugMes, Font13, Brushes.OrangeRed, 20, 90);
            }

            if (Map.ShowRect)
            {
                g.DrawString(Rootmap.GetMes(0), Font13, Brushes.Gray, 20, 100);
            }

            // Set after use, so a message written during this paint is shown once and the next
            // paint shows these counters instead.
            DebugMes = Blt.Number + "  " + World.Tick;
        }

        #endregion

        #region 底层CPU操作接口 对应Form的UserMouse"XX"

        #region 用户鼠标滚轮事件
        /// <summary>
        /// While a map is selected by right-drag, the wheel resizes that map by 1% per notch
        /// instead of moving the camera; scrolling down enlarges it.
        /// </summary>
        private void UserMouseWheel(object sender, MouseEventArgs e)
        {
            if (Map.SelMap != null)
            {
                if (e.Delta < 0)
                {
                    Map.SelMap.ScaleWH(1.01);
                }
                else
                {
                    Map.SelMap.ScaleWH(0.99);
                }

                MyRefresh();
            }
            else
            {

                int mX = e.X;
                int mY = e.Y;


                double x;
                double y;

                // World point under the cursor before the zoom; it is compared below with the
                // point after it.
                Trans.GetWorldTrans(mX - this.Width / 2, mY - this.Height / 2, 0, out x, out y);


                if (e.Delta < 0)
                {
                    // CamZ is negative, so multiplying by 1.3 grows the units per pixel (about
                    // 2.64E13 to 3.44E13 from the start) and zooms out.
                    CamZ *= 1.3;
                }
                else
                {
                    CamZ /= 1.3;
                }




                double x1;
                double y1;
                                
                Trans.GetWorldTrans(mX - this.Width / 2, mY - this.Height / 2, 0, out x1, out y1);

                // Shifting the camera by the change keeps the zoom anchored at the cursor rather
                // than at the panel centre.
                CamMidX += (long)(x - x1);
                CamMidY += (long)(y - y1);


                MyRefresh();
            }
        }
        #endregion

        #region 用户鼠标按下事件
        private void UserMouseDown(object sender, MouseEventArgs e)
        {
            // Takes focus so the panel receives the wheel events that follow.
            this.Select();
            int mX = e.X;
            int mY = e.Y;

            Last_mX = mX;
            Last_mY = mY;

            CLast_mX = mX;
            CLast_mY = mY;

            //坐标计算
            for (int i = 0; i < GBlockListLenght; i++)
            {
                if (GBlockList[i] == null) continue;

                double x;
                double y;
                // Each block is hit-tested with coordinates computed at its own Z depth.
                Trans.GetWorldTrans(mX - this.Width / 2, mY - this.Height / 2, GBlockList[i].Z, out x, out y);
                GBlockList[i].MouseDown(x, y);
            }
            long tx;
            long ty;


            if (e.Button == MouseButtons.Left)
            {
                LeftisPress = true;

                // Assumed to be a click until UserMouseUp measures how far the cursor travelled.
                Map.isClick = true;

                // Cleared so that LeftMouseDown, which visits parents before children, leaves it
                // on the innermost map under the cursor.
                Map.LeftSelMap = null;
                // Pixel offset from the panel centre times the units-per-pixel factor, added to
                // the camera centre; 10 px right at the start depth gives CamMidX plus about
                // 2.64E14.
                tx = (long)(CamMidX + (mX - this.Width / 2) * CamZ / -StdDis);
                ty = (long)(CamMidY + (mY - this.Height / 2) * CamZ / -StdDis);

                Rootmap.LeftMouseDown(tx, ty);
            }

            // Right-button map dragging works only in debug mode.
            if (DebugMode&&e.Button == MouseButtons.Right)
            {
                RightisPress = true;

                Map.SelMap = null;

                tx = (long)(CamMidX + (mX - this.Width / 2) * CamZ / -StdDis);
                ty = (long)(CamMidY + (mY - this.Height / 2) * CamZ / -StdDis);


                Rootmap.RightMouseDown(tx, ty);
            }

            MyRefresh();
        }
        #endregion

        #region 用户鼠标松开事件
        private void UserMouseUp(object sender, MouseEventArgs e)
        {
            int mX = e.X;
            int mY = e.Y;

            // A Manhattan distance under 8 px counts as a click: moving 3 and 4 px (7) is a click,
            // moving 5 and 3 px (8) is a drag.
            if (System.Math.Abs(mX - CLast_mX) + System.Math.Abs(mY - CLast_mY) < 8)
            {
                Map.isClick = true;
            }
            else
            {
                Map.isClick = false;
            }

            for (int i = 0; i < GBlockListLenght; i++)
            {
                if (GBlockList[i] == null) continue;

                double x;
                double y;
                Trans.GetWorldTrans(mX - this.Width / 2, mY - this.Height / 2, GBlockList[i].Z, out x, out y);
                GBlockList[i].MouseUp(x, y);
            }
            long tx;
            long ty;


            if (e.Button == MouseButtons.Left)
            {
                LeftisPress = false;

                tx = (long)(CamMidX + (mX - this.Width / 2) * CamZ / -StdDis);
                ty = (long)(CamMidY + (mY - this.Height / 2) * CamZ / -StdDis);

                // Runs before LeftSelMap is cleared below, because LeftMouseUp uses it to choose
                // which map fires its click.
                Rootmap.LeftMouseUp(tx, ty);

                Map.LeftSelMap = null;
            }
            if (DebugMode && e.Button == MouseButtons.Right)
            {
                RightisPress = false;

                tx = (long)(CamMidX + (mX - this.Width / 2) * CamZ / -StdDis);
                ty = (long)(CamMidY + (mY - this.Height / 2) * CamZ / -StdDis);

                Rootmap.RightMouseUp(tx, ty);

                // Ends the right-drag, so the wheel goes back to zooming the camera.
                Map.SelMap = null;
            }
            MyRefresh();
        }
        #endregion

        #region 用户鼠标移动事件
        private void UserMouseMove(object sender, MouseEventArgs e)
        {
            int mX = e.X;
            int mY = e.Y;

            for (int i = 0; i < GBlockListLenght; i++)
            {
                if (GBlockList[i] == null) continue;

                double x;
                double y;
                Trans.GetWorldTrans(mX - this.Width / 2, mY - this.Height / 2, GBlockList[i].Z, out x, out y);
                GBlockList[i].MouseMove(x, y);
            }

            long tx;
            long ty;
            tx = (long)(CamMidX + (mX - this.Width / 2) * CamZ / -StdDis);
            ty = (long)(CamMidY + (mY - this.Height / 2) * CamZ / -StdDis);
            // Updates the hover flags across the tree and moves the right-dragged map, if there is
            // one.
            Rootmap.MouseMove(tx, ty);

            if (LeftisPress)
            {
                // Negated so the content follows the cursor: dragging 10 px right lowers CamMidX
                // by 10 pixels' worth of world units.
                double dx = 0 - (mX - Last_mX);
                double dy = 0 - (mY - Last_mY);


                CamMidX += (long)(dx * CamZ / -StdDis);
                CamMidY += (long)(dy * CamZ / -StdDis);

                Last_mX = mX;
                Last_mY = mY;
            }
        }
        #endregion  
        #endregion
    }
}
