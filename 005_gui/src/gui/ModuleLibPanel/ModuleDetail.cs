/*
 * Shows a pop-out detail area for the module category currently hovered in the module tree. The
 * area holds that category's modules, a background image and a side panel describing whichever
 * module is under the mouse. Init must run first because it creates the brushes and loads the four
 * background bitmaps. RefreshEage sizes the area from the modules in myModuleList. UserMouseMove
 * decides whether the area stays open and stores the connector shape in TrigPath. Draw then paints
 * the area, the connector, the modules and, for a hovered module, the description panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using n_OS;
using n_GUIset;
using n_Shape;
using n_GUIcoder;
using n_HardModule;
using n_UIModule;
using n_MainSystemData;
using n_MyObject;
using n_MyFileObject;
using n_MyObjectList;
using n_DescriptionForm;
using n_MesPanel;

namespace n_ModuleLibPanel
{
    /// <summary>
    /// All state is static and shared between the tree hover logic, UserMouseMove and Draw, so only
    /// one category's detail area exists at a time.
    /// </summary>
    public static class ModuleDetail
    {
        /// <summary>
        /// Set by UserMouseMove when the mouse is inside the area or the connector; Draw paints
        /// nothing while it is false.
        /// </summary>
        public static bool ShowDetail = false;

        /// <summary>
        /// Offset of the area's module coordinates inside the library panel; Init places it at (20,
        /// 100).
        /// </summary>
        public static float SX;
        public static float SY;
        /// <summary>
        /// Padded bounding box of myModuleList, relative to SX/SY, filled in by RefreshEage.
        /// </summary>
        public static float MinX = 0;
        public static float MaxX = 0;
        public static float MinY = 0;
        public static float MaxY = 0;
        public static float Width, Height; //背景区域

        /// <summary>
        /// Corners of the hovered tree item, in library-panel coordinates; UserMouseMove uses them
        /// as the narrow end of the connector shape.
        /// </summary>
        public static int HTopX;
        public static int HTopY;
        public static int HBottomX;
        public static int HBottomY;

        public static bool isMouseOn = false;

        /// <summary>
        /// Modules of the category being shown; null means no detail area is open.
        /// </summary>
        public static MyObjectList myModuleList = null;
        /// <summary>
        /// Init allocates 350 empty slots here.
        /// </summary>
        public static MyObjectList[] myModuleListSet;

        static Brush ModuleMesBackBrush;
        public static Brush BackPanelBrush;

        /// <summary>
        /// Connector polygon from the tree item to the area's left edge, rebuilt on every
        /// UserMouseMove and filled by Draw.
        /// </summary>
        static GraphicsPath TrigPath = null;
        public static Pen AreaPen;

        /// <summary>
        /// Object whose images are currently held in ModuleImageList; a change of hovered object
        /// triggers a reload.
        /// </summary>
        static MyObject LastMouseOnObject;

        static Bitmap GT_Img;
        static Bitmap COM_Img;
        static Bitmap SL_Img;
        static Bitmap UART_Img;

        /// <summary>
        /// Resets all position and hover state and creates the drawing resources. The brush colour
        /// follows SystemData.isBlack, so a theme change needs another call to Init.
        /// </summary>
        public static void Init()
        {
            ShowDetail = false;
            SX = 20;
            SY = 100;
            MinX = 0; MaxX = 0; MinY = 0; MaxY = 0;
            isMouseOn = false;

            myModuleListSet = new MyObjectList[350];
            myModuleList = null;
            TrigPath = null;

            // White with alpha 240, so the description panel is slightly see-through.
            ModuleMesBackBrush = new SolidBrush(Color.FromArgb(240, 255, 255, 255));
            // This pen is fully transparent (alpha 0) and 16 wide.
            AreaPen = new Pen(Color.FromArgb(0, 0, 0, 0), 16);
            if (SystemData.isBlack)
            {
                BackPanelBrush = new SolidBrush(Color.FromArgb(50, 65, 80));
            }
            else
            {
                BackPanelBrush = new SolidBrush(Color.FromArgb(255, 255, 255));
            }
            // The four bitmaps match BG_ImgIndex values 1 to 4 in RefreshEage and Draw.
            GT_Img = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "Lib" + OS.PATH_S + "GT.png");
            COM_Img = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "Lib" + OS.PATH_S + "COM.png");
            SL_Img = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "Lib" + OS.PATH_S + "SL.png");
            UART_Img = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "Lib" + OS.PATH_S + "UART.png");
        }


        /// <summary>
        /// Fills MinX..MaxY with the bounds of myModuleList, then adds margins: 20 on the left, 40
        /// on the right, 40 on top and bottom. Example: modules spanning x 0..200 and y 0..100 give
        /// MinX -20, MaxX 240, MinY -40, MaxY 140.
        /// </summary>
        public static void RefreshEage()
        {
            float X1 = 0, X2 = 0, Y1 = 0, Y2 = 0;
            Shape.GetArea(null, myModuleList, ref MinX, ref MinY, ref MaxX, ref MaxY, ref X1, ref Y1, ref X2, ref Y2);
            MinX = MinX - 20;
            MaxX = MaxX + 20 + 20;
            MinY = MinY - 40;
            MaxY = MaxY + 40;
            // When the category has a background image, the height comes from the image instead:
            // MaxY becomes MinY plus the bitmap height, replacing the bottom margin.
            if (ModuleTree.CurrentItemView.BG_ImgIndex == 1)
            {
                MaxY = MinY + GT_Img.Height;
            }
            if (ModuleTree.CurrentItemView.BG_ImgIndex == 2)
            {
                MaxY = MinY + COM_Img.Height;
            }
            if (ModuleTree.CurrentItemView.BG_ImgIndex == 3)
            {
                MaxY = MinY + SL_Img.Height;
            }
            if (ModuleTree.CurrentItemView.BG_ImgIndex == 4)
            {
                MaxY = MinY + UART_Img.Height;
            }
            Width = MaxX - MinX;
            Height = MaxY - MinY;
        }

        /// <summary>
        /// The mouse position is in library-panel coordinates. The area stays open while the mouse
        /// is in either the connector polygon or the area rectangle. It then passes the move to the
        /// modules, converted to area-local coordinates.
        /// </summary>
        public static void UserMouseMove(int mX, int mY)
        {
            if (myModuleList == null)
            {
                return;
            }
            // The connector's wide end reaches 60 above and below the tree item, clamped to the
            // area's top and bottom. Example: HTopY 100, SY 100, MinY -40 gives 40, which is
            // clamped up to 60.
            float TYY = HTopY - 60;
            if (TYY < SY + MinY)
            {
                TYY = SY + MinY;
            }
            float BYY = HBottomY + 60;
            if (BYY > SY + MaxY)
            {
                BYY = SY + MaxY;
            }
            // Four points: the item's top corner, the area's left edge at TYY and at BYY, then the
            // item's bottom corner. Together they form a funnel, so the mouse can move from the
            // tree into the area without the area closing.
            PointF[] TriangleArea = { 
                                            new PointF(MyModuleLibPanel.SX +HTopX , MyModuleLibPanel.SY +HTopY ),
                                            new PointF( MyModuleLibPanel.SX + SX +MinX+ 1, MyModuleLibPanel.SY + TYY ),
                                            new PointF( MyModuleLibPanel.SX + SX +MinX+  1, MyModuleLibPanel.SY + BYY ),
                                            new PointF(MyModuleLibPanel.SX +HBottomX , MyModuleLibPanel.SY +HBottomY )
                                        };
            TrigPath = new GraphicsPath();
            TrigPath.Reset();
            TrigPath.AddPolygon(TriangleArea);
            Region TriangleRegion = new Region();
            TriangleRegion.MakeEmpty();
            TriangleRegion.Union(TrigPath);

            // The polygon is tested with the MyModuleLibPanel offset added, the same offset used
            // to build it. The rectangle test uses the raw panel coordinates.
            if (TriangleRegion.IsVisible(
                MyModuleLibPanel.SX + mX,
                MyModuleLibPanel.SY + mY)
                || (mX >= SX + MinX && mX <= SX + MaxX && mY >= SY + MinY && mY <= SY + MaxY))
            {
                isMouseOn = true;
                ShowDetail = true;
                ModuleTree.CurrentItemView.isMouseOn = true;
            }
            else
            {
                // While SystemData.ModuleLibClick is set, leaving the area keeps it open.
                // Otherwise the tree selection and module list are cleared, which closes the area.
                if (!SystemData.ModuleLibClick)
                {
                    isMouseOn = false;
                    if (ModuleTree.CurrentItemView != null)
                    {
                        ModuleTree.CurrentItemView.isMouseOn = false;
                        ModuleTree.CurrentItemView = null;
                    }
                    myModuleList = null;
                }
            }
            if (isMouseOn == true)
            {
                // Subtracting SX/SY turns the point into the modules' own coordinate space,
                // matching the translation Draw uses.
                myModuleList.UserMouseMove((int)(mX - SX), (int)(mY - SY));
            }
        }

        /// <summary>
        /// StartX/StartY is the library panel origin on screen. The layers are drawn in order:
        /// rounded background, category hint text, background image, connector, modules, then the
        /// description panel for a hovered module.
        /// </summary>
        public static void Draw(Graphics g, float StartX, float StartY)
        {
            if (ShowDetail == true && ModuleTree.CurrentItemView != null)
            {
                RectangleF AreaRect = new RectangleF(StartX + SX + MinX, StartY + SY + MinY, MaxX - MinX, MaxY - MinY);
                GraphicsPath AreaPath = Shape.CreateRoundedRectanglePath(AreaRect);
                g.DrawPath(AreaPen, AreaPath);
                g.FillPath(BackPanelBrush, AreaPath);

                if (ModuleTree.CurrentItemView.Text == "辅助元件类")
                {
                    g.DrawString("此类别模块不生成代码, 只用于导线连接或指示", GUIset.Font12, Brushes.DimGray, (StartX + SX + MinX) + 40, StartY + SY + MaxY-20);
                }
                if (ModuleTree.CurrentItemView.Text == "单色点阵液晶屏类")
                {
                    g.DrawString("注意:此类别模块建议用32位主控板 (arduino主板资源有限)", GUIset.Font12, Brushes.DimGray, (StartX + SX + MinX) + 50, StartY + SY + MaxY -20);
                }

                if (ModuleTree.CurrentItemView.BG_ImgIndex == 1)
                {
                    g.DrawImage(GT_Img, StartX + SX + MinX, StartY + SY + MinY);
                }
                if (ModuleTree.CurrentItemView.BG_ImgIndex == 2)
                {
                    g.DrawImage(COM_Img, StartX + SX + MinX, StartY + SY + MinY);
                }
                if (ModuleTree.CurrentItemView.BG_ImgIndex == 3)
                {
                    g.DrawImage(SL_Img, StartX + SX + MinX, StartY + SY + MinY);
                }
                if (ModuleTree.CurrentItemView.BG_ImgIndex == 4)
                {
                    g.DrawImage(UART_Img, StartX + SX + MinX, StartY + SY + MinY);
                }
                // The connector is filled after the background image, so the image does not cover
                // it.
                if (TrigPath != null)
                {
                    g.FillPath(BackPanelBrush, TrigPath);
                }
                // Graphics state is saved so the translation for the module drawing does not
                // affect the description panel drawn after it.
                GraphicsState gs = g.Save();

                g.TranslateTransform(StartX + SX, StartY + SY);
                myModuleList.DrawImage(g);

                g.Restore(gs);

                if (myModuleList.MouseOnObject != null)
                {
                    DrawExtendMesImage(g, StartX + SX, StartY + SY);
                }
            }
        }

        /// <summary>
        /// Draws a highlight frame 4 pixels outside the hovered object. Below it goes a rounded
        /// description panel, starting at x = ModuleTree.Width and 20 below the object. The panel's
        /// height comes from DescriptionForm.SearchHeight for the object's current ModuleMessage.
        /// </summary>
        public static void DrawExtendMes(Graphics g, float StartX, float StartY)
        {
            MyObject myO = myModuleList.MouseOnObject;
            ModuleMessage mm = null;

            float X = StartX + myO.SX - 4;
            float Y = StartY + myO.SY - 4;

            int W = myO.Width - 1 + 8;
            int H = myO.Height - 1 + 8;

            g.DrawRectangle(GUIset.组件高亮边框_Pen1, X, Y, W, H);
            // The message is chosen by the object's GetLIndex, so it follows the object's current
            // index into its mm table. Objects that are neither HardModule nor UIModule get no
            // panel.
            if (myO is HardModule)
            {
                HardModule mc = (HardModule)myO;
                int LIndex = mc.GetLIndex();
                mm = mc.mm[LIndex];
            }
            if (myO is UIModule)
            {
                UIModule uc = (UIModule)myO;
                int LIndex = uc.GetLIndex();
                mm = uc.mm[LIndex];
            }
            if (mm == null)
            {
                return;
            }

            float S_Height = StartY+myO.SY + myO.Height;
            // The panel spans from the tree's right edge to 10 short of the CGPanel edge; the name
            // panelHeight holds that x position.
            int panelWidth = G.CGPanel.Width - ModuleTree.Width - 10;
            int panelHeight = ModuleTree.Width;
            float panelY = S_Height + 20;

            int bY1 = 10;
            int bX1 = bY1 + 10;
            int bY2 = bY1 + 40;
            int bX2 = bY1 + 10;
            int bY3 = bY1 + 40;

            int MaxH = DescriptionForm.SearchHeight(mm, panelWidth);

            RectangleF NameArea = new RectangleF(panelHeight, panelY, panelWidth, MaxH);
            GraphicsPath gpEXT = Shape.CreateRoundedRectanglePath(NameArea);
            g.FillPath(ModuleMesBackBrush, gpEXT);

            // Each text block moves panelY down: 5 gap, 20 for the heading, then the measured
            // wrapped height of the body text.
            panelY += 5;
            g.DrawString(
                mm.UserName + ":",
                MesPanel.extendHeadFont,
                Brushes.DarkOrange, panelHeight + bX1, panelY);
            panelY += 20;
            SizeF size = GUIset.mg.MeasureString(
                mm.ModuleMes, MesPanel.extendFont, panelWidth - bY2);
            RectangleF rootRec = new RectangleF(panelHeight + bY2, panelY, size.Width, size.Height);
            g.DrawString(
                mm.ModuleMes,
                MesPanel.extendFont,
                Brushes.DimGray, rootRec);
            panelY += (int)size.Height;
            for (int ii = 0; ii < mm.MemberMesList.Length; ii++)
            {
                // Members whose names start with "OS_" are left out of the description.
                if (mm.MemberMesList[ii].UserName.StartsWith("OS_"))
                {
                    continue;
                }
                panelY += 5;
                g.DrawString(
                    mm.MemberMesList[ii].UserName + ":",
                    MesPanel.extendHeadFont,
                    Brushes.SlateBlue, panelHeight + bX2, panelY);
                panelY += 20;
                SizeF size1 = GUIset.mg.MeasureString(
                    mm.MemberMesList[ii].Mes, MesPanel.extendFont, panelWidth - bY3);
                RectangleF rootRec1 = new RectangleF(panelHeight + bY3, panelY, size1.Width, size1.Height);
                g.DrawString(
                    mm.MemberMesList[ii].Mes,
                    MesPanel.extendFont,
                    Brushes.DimGray, rootRec1);
                panelY += (int)size1.Height;
            }
        }

        /// <summary>
        /// Images for the hovered module, cached across repaints and rebuilt only when
        /// LastMouseOnObject changes.
        /// </summary>
        static Image[] ModuleImageList = null;

        /// <summary>
        /// Like DrawExtendMes, but the panel is a fixed 340-wide strip on the right edge of
        /// CGPanel. It shows the module's images first, starting 100 down, with the name and member
        /// texts below them.
        /// </summary>
        public static void DrawExtendMesImage(Graphics g, float StartX, float StartY)
        {
            MyObject myO = myModuleList.MouseOnObject;
            ModuleMessage mm = null;

            float X = StartX + myO.SX - 4;
            float Y = StartY + myO.SY - 4;

            int W = myO.Width - 1 + 8;
            int H = myO.Height - 1 + 8;

            g.DrawRectangle(GUIset.组件高亮边框_Pen1, X, Y, W, H);
            if (myO is HardModule)
            {
                HardModule mc = (HardModule)myO;
                int LIndex = mc.GetLIndex();
                mm = mc.mm[LIndex];
            }
            if (myO is UIModule)
            {
                UIModule uc = (UIModule)myO;
                int LIndex = uc.GetLIndex();
                mm = uc.mm[LIndex];
            }
            if (mm == null)
            {
                return;
            }


            float S_Height = StartY + myO.SY + myO.Height;
            int panelWidth = 340;
            int panelHeight = G.CGPanel.Width - panelWidth;
            int panelY = 0;
            int bY1 = 2;
            int bX1 = bY1 + 10;
            int bY2 = bY1 + 40;
            int bX2 = bY1 + 10;
            int bY3 = bY1 + 40;

            int MaxH = DescriptionForm.SearchHeight(mm, panelWidth);
            // The panel always covers the full CGPanel height, whatever height SearchHeight
            // returned.
            MaxH = G.CGPanel.Height;
            Rectangle NameArea = new Rectangle(panelHeight, panelY, panelWidth, MaxH);
            g.FillRectangle(ModuleMesBackBrush, NameArea);
            g.DrawLine(Pens.CornflowerBlue, new Point(panelHeight, panelY), new Point(panelHeight, MaxH));
            panelY += 100;

            if (LastMouseOnObject != myO)
            {
                LastMouseOnObject = myO;
                // ModuleImageList is a comma-separated list of file names relative to the object's
                // BasePath; an empty string leaves no images. Every file is loaded from disk at
                // the moment the hovered object changes.
                string imgList = ((MyFileObject)myO).ModuleImageList;
                ModuleImageList = null;
                if (imgList != "")
                {
                    string[] sList = imgList.Split(new char[] { ',' });
                    ModuleImageList = new Image[sList.Length];
                    for (int ii = 0; ii < sList.Length; ii++)
                    {
                        ModuleImageList[ii] = Image.FromFile(((MyFileObject)myO).BasePath + sList[ii]);
                    }
                }
            }

            if (ModuleImageList != null)
            {
                for (int ii = 0; ii < ModuleImageList.Length; ii++)
                {
                    int w = ModuleImageList[ii].Width;
                    int h = ModuleImageList[ii].Height;
                    // Images wider than 336 are scaled down with their aspect ratio kept. Example:
                    // 672×400 becomes w 336, h 400*336/672 = 200. Each image is centred in the
                    // strip and stacked downward.
                    if (w > panelWidth - 4)
                    {
                        w = panelWidth - 4;
                        h = (ModuleImageList[ii].Height * w) / ModuleImageList[ii].Width;
                    }
                    g.DrawImage(ModuleImageList[ii], panelHeight + (panelWidth - w) / 2, panelY, w, h);
                    panelY += h;
                }
            }


            // The text starts just below the last image. Headings sit 12 in from the strip's left
            // edge, and bodies are indented 42 and wrapped to 298.
            g.DrawString(
                mm.UserName + ":",
                MesPanel.extendHeadFont,
                Brushes.DarkOrange, panelHeight + bX1, panelY);

            panelY += 20;
            SizeF size = GUIset.mg.MeasureString(
                mm.ModuleMes, MesPanel.extendFont, panelWidth - bY2);
            RectangleF rootRec = new RectangleF(panelHeight + bY2, panelY, size.Width, size.Height);
            g.DrawString(
                mm.ModuleMes,
                MesPanel.extendFont,
                Brushes.DimGray, rootRec);
            panelY += (int)size.Height;
            for (int ii = 0; ii < mm.MemberMesList.Length; ii++)
            {
                if (mm.MemberMesList[ii].UserName.StartsWith("OS_"))
                {
                    continue;
                }
                panelY += 5;
                g.DrawString(
                    mm.MemberMesList[ii].UserName + ":",
                    MesPanel.extendHeadFont,
                    Brushes.SlateBlue, panelHeight + bX2, panelY);
                panelY += 20;
                SizeF size1 = GUIset.mg.MeasureString(
                    mm.MemberMesList[ii].Mes, MesPanel.extendFont, panelWidth - bY3);
                RectangleF rootRec1 = new RectangleF(panelHeight + bY3, panelY, size1.Width, size1.Height);
                g.DrawString(
                    mm.MemberMesList[ii].Mes,
                    MesPanel.extendFont,
                    Brushes.DimGray, rootRec1);
                panelY += (int)size1.Height;
            }
        }
    }
}
