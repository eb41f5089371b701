/*
 * A tree of rectangular image maps built from a folder hierarchy: each folder holds a back.png and
 * a mes.txt config, and each subfolder becomes a child map placed relative to its parent. The
 * constructor parses the config, loads the image plus three downscaled copies, sizes and positions
 * the map from its parent, then recurses into the subfolders. Static fields (SelMap, LeftSelMap,
 * isClick, start, start1, StartDraw) are shared by every map and by the panel that drives input
 * and painting. Mouse and draw calls enter at the root and visit parents before children, so
 * children take over selection from parents and paint over them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using n_Trans;
using n_mainForm;
using n_GPanel;
using n_OS;
using n_GameBlock;
using n_DotList;

namespace n_Map
{
    public partial class Map
    {
        /// <summary>
        /// Null for the root; ScaleWH, GetConfig and the size rules in the constructor branch on
        /// it.
        /// </summary>
        public Map Owner;//上级地图
        /// <summary>
        /// Optional callback, invoked before the Type-based Click handling when this map is
        /// clicked.
        /// </summary>
        public D_MyClick MyClick = null;

        /// <summary>
        /// Must run before any map is drawn, because Draw uses the shared font and brush created
        /// here.
        /// </summary>
        public static void Init()
        {
            NameFont = new Font("微软雅黑", 11);
            MouseBackBrush = new SolidBrush(Color.FromArgb(150, 255, 255, 255));
        }
        public Map(Map o, string path, double fscale, long x, long y, long w, long h)
        {
            Owner = o;
            // Numbers maps in construction order, which puts each parent before its children.
            Index = back_Index;
            back_Index++;

            isRightMouseDown = false;

            MPath = path;
            // Drops the trailing separator and keeps the last path segment, so a path ending in
            // history plus a separator gives the name history.
            Name = MPath.Remove(MPath.Length - 1);
            Name = Name.Remove(0, Name.LastIndexOf(OS.PATH_S) + 1);
            ContainScreen = false;
            myShopMes = new ShopMes();

            //读取配置文件
            String mes = VIO.OpenTextFile(path + "mes.txt");
            // A config error is shown in a message box and construction continues with whatever
            // fields were set before the failure.
            try
            {
                ReadConfig(mes);
            }
            catch (Exception ex)
            {
                MessageBox.Show(path + "\n" + ex);
            }


            //加载4张分辨率图片
            BackImg = new Bitmap(path + "back.png");
            ImgWidth = BackImg.Width;
            ImgHeight = BackImg.Height;
            // The smaller copies keep the aspect ratio: a 1800x1200 image gives a 300x200 copy
            // here.
            Img_D300 = new Bitmap(BackImg, 300, ImgHeight * 300 / ImgWidth);
            Img_D900 = new Bitmap(BackImg, 900, ImgHeight * 900 / ImgWidth);
            Img_D100 = new Bitmap(BackImg, 100, ImgHeight * 100 / ImgWidth);



            //读取缩放率
            Scale = TScale * fscale;

            Width = (long)(ImgWidth * Scale);
            Height = (long)(ImgWidth * Scale);

            // The root is sized from its image times fscale. A child takes TScale of its parent's
            // width and keeps its image's aspect ratio: parent width 1000, TScale 0.2 and a
            // 400x200 image give 200x100.
            if (Owner == null)
            {
                Width = (long)(ImgWidth * fscale);
                Height = (long)(ImgHeight * fscale);
            }
            else
            {
                Width = (long)(w * TScale);
                Height = (long)((double)w / ImgWidth * ImgHeight * TScale);
            }



            //坐标初始化
            MidX = x + (long)(w * px);
            MidY = y + (long)(h * py);

            //搜索子地图
            MapLen = 0;
            MapList = new Map[10];
            // Recursion: every subfolder is loaded as a child here, so the whole tree is built by
            // the root's constructor.
            A_FindFile(path);
        }

        /// <summary>
        /// Config type string; Click chooses its action from it, and Draw shows the press and hover
        /// highlights only when it is set.
        /// </summary>
        string Type;

        //main
        public int Index;

        public ShopMes myShopMes;

        #region 读取设置文件
        const string T_Shop = "shop";
        /// <summary>
        /// Parses lines of the form name:value&lt;l&gt; up to an &lt;end&gt; marker;
        /// basic:0.25,0.5,0,0.1&lt;l&gt; sets px 0.25, py 0.5, Z 0 and TScale 0.1. A line without
        /// &lt;l&gt; is reported and skipped, and an unknown name is reported and ignored.
        /// </summary>
        private void ReadConfig(String mes)
        {
            // Also drops the character just before <end>, the final line break; without <end> the
            // index is negative and Remove throws.
            mes = mes.Remove(mes.LastIndexOf("<end>") - 1);

            string[] md = mes.Split('\n');


            for (int i = 0; i < md.Length; i++)
            {
                if (!md[i].EndsWith("<l>"))
                {
                    MessageBox.Show("格式异常: " + md[i]);
                    continue;
                }
                md[i] = md[i].Remove(md[i].Length - 3);

                // A line with no colon gives -1 here, and the Remove below throws, which ends
                // parsing.
                int p0 = md[i].IndexOf(":");
                // Only leading spaces and tabs are trimmed from the name; the value is kept as
                // written.
                string p_name = md[i].Remove(p0).TrimStart(" \t".ToCharArray());
                string p_val = md[i].Remove(0, p0 + 1);


                string[] md1 = null;
                switch (p_name)
                {
                    case "basic":
                        md1 = p_val.Split(',');
                        px = double.Parse(md1[0]);
                        py = double.Parse(md1[1]);
                        Z = double.Parse(md1[2]);
                        TScale = double.Parse(md1[3]);
                        break;
                    case "backcolor":
                        md1 = p_val.Split(',');
                        int r = Int32.Parse(md1[0]);
                        int g = Int32.Parse(md1[1]);
                        int b = Int32.Parse(md1[2]);
                        BackColor = Color.FromArgb(r, g, b);

                        break;
                    case "type":
                        Type = p_val;

                        break;
                    case "shop-text":
                        myShopMes.shop_text = p_val;
                        break;
                    case "shop-web":
                        myShopMes.shop_web = p_val;
                        break;
                    case "shop-image":
                        myShopMes.shop_image = p_val;
                        break;
                    default:
                        MessageBox.Show("未知的标志:" + p_name + ", 请下载最新版linkboy软件!");
                        break;
                }

            }



        }

        /// <summary>
        /// Writes this map and its subtree one line each, tab-indented by depth. px and py are
        /// recomputed from the current centre relative to the owner, so moves made by dragging are
        /// included, followed by Z and TScale; the root writes zeros.
        /// </summary>
        public string GetConfig(int idx)
        {
            string mess = "";
            for (int i = 0; i < idx; i++)
            {
                mess += "\t";
            }
            string mes = null;


            if (Owner == null)
            {
                mes = mess + Name + ":0,0,0,0<l>\n";
            }
            else
            {
                mes = mess + Name + ":"
                    + ((double)((MidX - Owner.MidX)) / (Owner.Width)) + ","
                    + ((double)((MidY - Owner.MidY)) / (Owner.Height)) + ","
                    + Z + "," + TScale
                    + "<l>\n";
            }

            for (int i = 0; i < MapLen; i++)
            {
                mes += MapList[i].GetConfig(idx + 1);
            }

            return mes;
        }

        /// <summary>
        /// Lists the stored px, py and name for the subtree, indented by depth; the panel shows it
        /// when ShowRect is on.
        /// </summary>
        public string GetMes(int idx)
        {
            string mess = "";
            for (int i = 0; i < idx; i++)
            {
                mess += "\t";
            }
            string mes;

            mes = mess + px + "," + py + " " + Name + "\n";

            for (int i = 0; i < MapLen; i++)
            {
                mes += MapList[i].GetMes(idx + 1);
            }

            return mes;
        }

        #endregion

        #region 搜索下属文件夹和父子关系
        Map[] MapList;
        int MapLen;
        public string MPath;
        public string Name;

        //个体
        static int back_Index = 0;
         

        /// <summary>
        /// Grows MapList to fit all subfolders, then builds one child per subfolder, passing this
        /// map's Scale, centre and size for the child to place itself.
        /// </summary>
        void A_FindFile(String sSourcePath)
        {
            System.IO.DirectoryInfo theFolder = new System.IO.DirectoryInfo(sSourcePath);

            System.IO.DirectoryInfo[] sList = theFolder.GetDirectories();
            Array.Resize(ref MapList, Math.Max(MapList.Length, MapLen + sList.Length));

            foreach (System.IO.DirectoryInfo NextFolder in sList)
            {
                MapList[MapLen] = new Map(this, sSourcePath + NextFolder.Name + OS.PATH_S, Scale, MidX, MidY, Width, Height);
                MapLen++;
            }
        }
        #endregion

        #region 父子间的拖动 缩放

        public void LeftMouseDown(long x, long y)
        {
            // Uses the hover flag set by the last MouseMove; because children are visited after
            // their parent, the innermost hovered map ends up as LeftSelMap.
            isLeftMouseDown = isMouseOn;

            if (isLeftMouseDown)
            {
                LeftSelMap = this;
                lastX = x;
                lastY = y;
            }

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].LeftMouseDown(x, y);
            }

            if (Owner == null)
            {
                // Only the root forwards the press to World, so World receives it once per press.
                World.MouseDown(x, y);
            }
        }

        public void LeftMouseUp(long x, long y)
        {

            // A click fires only on the map that was pressed and is the last one selected, that
            // was not covering the whole panel at the last paint, and only when the cursor moved
            // less than 8 px.
            if (isLeftMouseDown)
            {
                if (!ContainScreen && isClick && this == LeftSelMap)
                {
                    if (MyClick != null)
                    {
                        MyClick(this);
                    }
                    Click(this);
                }
            }

            // Reset on every map in the tree, whether or not it was pressed.
            isLeftMouseDown = false;
            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].LeftMouseUp(x, y);
            }
        }


        public void RightMouseDown(long x, long y)
        {
            // Like the left press: the innermost hovered map ends up as SelMap and records the
            // start point of the drag.
            isRightMouseDown = isMouseOn;

            if (isRightMouseDown)
            {
                SelMap = this;
                lastX = x;
                lastY = y;
            }

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].RightMouseDown(x, y);
            }

        }

        public void RightMouseUp(long x, long y)
        {
            // Only clears the flags; the panel clears SelMap afterwards.
            isRightMouseDown = false;

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].RightMouseUp(x, y);
            }
        }

        public bool isMouseOn;
        public bool isLeftMouseDown;
        public bool isRightMouseDown;

        public long lastX;
        public long lastY;
        public void MouseMove(long x, long y)
        {
            // Strict bounds test against the centre and half-size in world units; a point on an
            // edge counts as outside.
            isMouseOn = (x > MidX - Width / 2 && x < MidX + Width / 2 && y > MidY - Height / 2 && y < MidY + Height / 2);

            // Only the map that took the right press is dragged, by the world distance since the
            // previous event.
            if (isRightMouseDown && SelMap == this)
            {
                long vx = x - lastX;
                long vy = y - lastY;

                Move(vx, vy);

                lastX = x; lastY = y;
            }

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].MouseMove(x, y);
            }
        }

        /// <summary>
        /// Shifts this map and every descendant by the same amount, so the subtree moves as one; px
        /// and py are left unchanged.
        /// </summary>
        public void Move(long ox, long oy)
        {
            MidX += ox;
            MidY += oy;

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].Move(ox, oy);
            }
        }

        /// <summary>
        /// Resizes about the map's own centre by multiplying TScale, so 0.1 times 1.01 gives 0.101;
        /// the root is never scaled. Its children then recompute their size and position from their
        /// stored px and py.
        /// </summary>
        public void ScaleWH(double s) //只平行缩放当前MAP元素
        {
            if (Owner == null)
            {
                return;
            }
            TScale *= s;
            Scale = TScale * Owner.Scale;

            Width = (long)(ImgWidth * Scale);
            Height = (long)(ImgHeight * Scale);


            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].ScaleWH0();
            }
        }
        /// <summary>
        /// Recomputes scale and size from the owner's current Scale, re-centres from px and py on
        /// the owner's size, then recurses.
        /// </summary>
        public void ScaleWH0()
        {
            Scale = TScale * Owner.Scale;

            Width = (long)(ImgWidth * Scale);
            Height = (long)(ImgHeight * Scale);


            MidX = Owner.MidX + (long)(Owner.Width * px);
            MidY = Owner.MidY + (long)(Owner.Height * py);

            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].ScaleWH0();
            }
        }

        /// <summary>
        /// When set, every drawn map gets a red outline and the panel shows the GetMes listing.
        /// </summary>
        public static bool ShowRect = false;
        #endregion


        #region 操作接口
        /// <summary>
        /// Chooses the action from this map's Type: three type strings start a program from the
        /// application folder, the shop type opens the shared shop box, and any other value does
        /// nothing.
        /// </summary>
        void Click(Map m)
        {
            if (Type == "linkboy-学堂")
            {
                OpenStudy();
            }

            if (Type == "linkboy-创客加速器")
            {
                OpenAccel();
            }

            if (Type == "linkboy-电子小铺")
            {
                OpenDevice();
            }

            if (Type == T_Shop)
            {
                OpenShop();
            }
        }

        void OpenStudy()
        {
            // Starts the program by its relative name, with the working directory set to the
            // application base folder.
            string appPath = "sdc.exe";
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.StartInfo.FileName = appPath;
            p.Start();
        }
        void OpenAccel()
        {
            string appPath = "MakerAccelerator.exe";
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.StartInfo.FileName = appPath;
            p.Start();
        }
        void OpenDevice()
        { 
            string appPath = "sc.exe";
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;

            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.StartInfo.FileName = appPath;
            // Passes a fixed argument to the started program.
            string appAgs = "wq";
            p.StartInfo.Arguments = appAgs;
            p.Start();
        }

        void OpenShop()
        {
            Program.ShopBox.Run(this);
        }

        public delegate void D_MyClick(Map o);
        #endregion
    }

    #region 显示接口
    public partial class Map
    {
        public string BasePath;
        public Bitmap BackImg;//图片
        /// <summary>
        /// Records which image the last Draw used: 1, 3 and 9 for the 100, 300 and 900 px wide
        /// copies, 0 for the full image.
        /// </summary>
        private int ImgIdx;
        Bitmap Img_D100;
        Bitmap Img_D300;
        Bitmap Img_D900;

        //属性
        long MidX;//中点坐标
        long MidY;
        double Z;//法线方向上的拉伸
        //中点相对于父元素的位置 0.5=>距离父元素的距离是父元素宽度的50%
        public double px;
        public double py;

        /// <summary>
        /// Set by Draw when the map's rectangle covers the whole panel; while it is set the map is
        /// neither clickable nor highlighted.
        /// </summary>
        public bool ContainScreen;


        int ImgWidth;//原文件宽度
        int ImgHeight;
        long Width;//最终宽度
        long Height;
        public double Scale;
        public double TScale;

        Color BackColor;

        /*控制*/
        public bool isError;
        public bool isDraw;

        static SolidBrush MouseBackBrush;
        static Font NameFont;
        public static Map SelMap = null;
        public static Map LeftSelMap = null;

        public static bool isClick = false;


        //实施绘图
        public static Map start=null;
        public static Map start1=null;
        public static bool StartDraw=false;

        /// <summary>
        /// Projects the rectangle to screen pixels through the camera, culls it, draws the image
        /// size that fits its on-screen width plus the label and highlights, then draws the
        /// children on top. The early returns skip the whole subtree, so a culled or tiny parent
        /// hides its children as well.
        /// </summary>
        public void Draw(Graphics g)
        {
            isError = false;
            isDraw = false;
            ContainScreen = false;


            // Left edge relative to the camera centre, scaled to pixels by Trans.GetFZTrans(0),
            // then offset to the panel centre.
            float x = (float)((MidX - Width / 2 - GPanel.CamMidX) * Trans.GetFZTrans(0)) + MainForm.myGPanel.Width / 2;
            float y = (float)((MidY - Height / 2 - GPanel.CamMidY) * Trans.GetFZTrans(0)) + MainForm.myGPanel.Height / 2;
            float w = (float)(Width * Trans.GetFZTrans(0));
            float h = (float)(Height * Trans.GetFZTrans(0));

            if (x >= MainForm.myGPanel.Width || y > MainForm.myGPanel.Height || x + w <= 0 || y + h <= 0)
            {
                return;
            }

            // Maps at most 5 px in both directions are skipped together with their children.
            if (w <= 5 && h <= 5) { return; }

            // Covering the whole panel makes this map the latest start candidate; the last such
            // map visited, the innermost one, wins.
            if (x < 0 && y < 0 && x + w > MainForm.myGPanel.Width && y + h > MainForm.myGPanel.Height)
            {
                ContainScreen = true;
                start1 = this;
            }


            // Reaching the start map clears the panel to its background colour and enables drawing
            // for it and for every map visited after it.
            if (this == start)
            {
                StartDraw = true;
                g.Clear(BackColor);
            }

            if (StartDraw)
            {
                isDraw = true;
                // Picks the smallest copy at least as wide as the target: w = 250 uses the
                // 300-wide copy, w = 1000 uses the full image.
                if (w <= 100)
                {
                    ImgIdx = 1;

                    g.DrawImage(Img_D100, x, y, w, h);
                }
                else if (w <= 300)
                {
                    ImgIdx = 3;

                    g.DrawImage(Img_D300, x, y, w, h);
                }
                else if (w <= 900)
                {
                    ImgIdx = 9;

                    g.DrawImage(Img_D900, x, y, w, h);
                }
                else
                {
                    ImgIdx = 0;

                    try
                    {
                        if (w / BackImg.Width > 10 || h / BackImg.Height > 10)
                        {
                            g.DrawImage(BackImg, x, y, w, h);
                        }
                        else
                        {
                            g.DrawImage(BackImg, x, y, w, h);
                        }
                    }
                    catch 
                    {
                        GPanel.DebugMes = "ERROR! " + Name + ".Draw()\n"
                            + x + "," + y + "," + w + "," + h;
                    }
                }

                // Names appear only on maps wider than 30 px, 20 px above the top edge.
                if (w > 30)
                {
                    if (isMouseOn)
                    {
                        g.DrawString(Name, NameFont, Brushes.Black, x, y - 20);
                    }
                    else
                    {
                        g.DrawString(Name, NameFont, Brushes.DimGray, x, y - 20);
                    }
                }

                if (ShowRect||SelMap == this)
                {
                    g.DrawRectangle(Pens.Red, x, y, w - 1, h - 1);
                }
                // Translucent white fill while a typed map is held and the press still counts as a
                // click.
                if (Type!=null && !ContainScreen && isClick && isLeftMouseDown)
                {
                    g.FillRectangle(MouseBackBrush, x, y, w, h);
                }

                if (Type != null && !ContainScreen && isMouseOn)
                {
                    g.DrawRectangle(Pens.CornflowerBlue, x, y, w - 1, h - 1);
                }
            }



            // Children are drawn after the parent, so they appear on top of it.
            for (int i = 0; i < MapLen; i++)
            {
                MapList[i].Draw(g);
            }

            // World is drawn after the whole tree, with the root's screen rectangle.
            if (Owner == null)
            {
                //绘制点阵列表
                World.Draw(g, x, y, w, h);
            }
        }
        #endregion

    }

    /// <summary>
    /// Holds the values of the shop-text, shop-web and shop-image config lines; a field stays null
    /// when its line is absent.
    /// </summary>
    public class ShopMes
    {
        public string shop_text;
        public string shop_web;
        public string shop_image;

        public ShopMes()
        {
        }
    }
}
