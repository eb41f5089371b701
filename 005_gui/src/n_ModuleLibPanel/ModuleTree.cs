/*
 * Builds and draws a collapsible list of module groups from the module library and opens a detail
 * panel for the module row under the pointer. Init or Reload resets the flat List, and
 * ModuleLibDecoder.Load then fills it in document order through the EnterFolder, LeaveFolder and
 * AddNode callbacks. RefreshLoc then stacks the rows that are shown. Pointer moves toggle groups
 * by changing tempVisible, and Draw applies those changes later. Moving onto a new module row
 * calls SelectCurrent, which builds that row's module layout with LoadItemModule on first use and
 * caches it in ModuleDetail. Expanded groups persist as "Group:Item" entries in
 * SystemData.TreeExpandFlag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using n_MyObjectList;

using n_OS;
using n_GUIset;
using n_GUIcoder;


using n_GNote;
using n_MyObject;
using n_Shape;

using n_HardModule;

using n_ModuleLibDecoder;
using n_Head;
using n_MainSystemData;
using n_ModMngForm;

namespace n_ModuleLibPanel
{
    public static class ModuleTree
    {
        public delegate void D_ItemViewChanged(int i);
        public static D_ItemViewChanged ItemViewChanged;
        /// <summary>
        /// One row of the tree. A null Path marks a group header, and a non-null Path holds the
        /// comma-separated module list of a selectable row.
        /// </summary>
        public class ItemView
        {
            public string Text;
            public string Path;
            /// <summary>
            /// Tree-space coordinates without the panel's StartX/StartY offset, which MouseIsInside
            /// compares against directly.
            /// </summary>
            public int X, Y;
            public int Width, Height;
            public bool isMouseOn;
            /// <summary>
            /// Pending visibility set by ModuleTree.UserMouseMove; Draw copies it into Visible.
            /// </summary>
            public bool tempVisible;
            public bool Visible;
            public bool Expand;
            /// <summary>
            /// Set to 1 through 4 for four specific group titles and to 0 for every other title.
            /// </summary>
            public int BG_ImgIndex;
            public static Font f;
            public static Color backcolor;
            public Brush ItemBackBrush;
            /// <summary>
            /// Row pitch shared by all rows; it is set by Init and must be set before any row is
            /// built.
            /// </summary>
            public static int PerHeight;
            static Icon ExtImg, ClsImg;

            /// <summary>
            /// Must run before any ItemView is constructed, because the constructor reads
            /// PerHeight. NeedRefresh is also cleared here.
            /// </summary>
            public static void Init()
            {
                NeedRefresh = false;
                f = new Font("微软雅黑", 11);
                SizeF sz = GUIset.mg.MeasureString("你好", f);
                // StartModes 0 and 1 use taller rows, with 28 px of padding instead of 10, to
                // match the larger text offsets used in Draw.
                if(SystemData.StartMode == 0 || SystemData.StartMode == 1)
                    PerHeight = (int)sz.Height + 28;
                else
                    PerHeight = (int)sz.Height + 10;

                ExtImg = new Icon(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "Exp.ico");
                ClsImg = new Icon(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "Cls.ico");
            }

            public ItemView(string text, string path, int line, int column)
            {
                this.Text = text;
                this.Path = path;
                // Indent is 10 px per nesting level, and the row is shrunk on both sides. For
                // example, column 1 gives X=12 and Width=210-24=186.
                this.X = 2 + column * 10;
                this.Y = 2 + line * PerHeight;
                this.Width = CWidth - X * 2;
                this.Height = PerHeight - 3;
                isMouseOn = false;
                // A header records its own title, so every following row builds its persistence
                // key from this group.
                if (path == null)
                    LastGroupName = text;

                BG_ImgIndex = 0;
                if (this.Text == "图文显示功能扩展类") BG_ImgIndex = 1;
                if (this.Text == "上位机串口通信类") BG_ImgIndex = 2;
                if (this.Text == "声音/灯光功能扩展类") BG_ImgIndex = 3;
                if (this.Text == "串口协议功能扩展类") BG_ImgIndex = 4;

                // The flag string is newline-delimited. A row restored as expanded is also
                // visible. Otherwise, headers start visible and module rows start hidden.
                if (SystemData.TreeExpandFlag.IndexOf("\n" + LastGroupName + ":" + this.Text + "\n") != -1)
                {
                    this.Expand = true;
                    this.Visible = true;
                }
                else
                {
                    this.Expand = false;
                    this.Visible = (path == null);
                }

                tempVisible = this.Visible;
                // Captures the static backcolor current at construction, which is the colour of
                // the most recently entered folder.
                ItemBackBrush = new SolidBrush(backcolor);
            }

            /// <summary>
            /// Set by the first row that applies a pending visibility change during a
            /// ModuleTree.Draw pass. Each pass therefore applies at most one such change.
            /// </summary>
            public static bool NeedRefresh;
            public static string LastGroupName;

            /// <summary>
            /// Only Y moves; the indent and width fixed at construction stay.
            /// </summary>
            public void RefreshLoc(int line)
            {
                this.Y = 2 + line * PerHeight;
            }

            public bool UserMouseDown(int mX, int mY)
            {

                return false;
            }

            public void UserMouseUp(int mX, int mY)
            {
            }

            /// <summary>
            /// Only a visible module row under the pointer becomes hovered and CurrentItemView. The
            /// return value reports any hit, including headers, so the caller can toggle them.
            /// </summary>
            public bool UserMouseMove(int mX, int mY)
            {
                bool isMouseIn = MouseIsInside(mX, mY);
                if (Path != null && isMouseIn == true && this.Visible == true)
                {
                    isMouseOn = true;
                    CurrentItemView = this;
                }
                else
                {
                    isMouseOn = false;
                    // A non-module row whose text starts with "<" opens the module manager form,
                    // creating it on first use.
                    if (isMouseIn && Text.StartsWith("<"))
                    {
                        MyModuleLibPanel.CanelHilight();
                        if(G.ModMngBox == null)
                            G.ModMngBox = new ModMngForm();
                        G.ModMngBox.Run();
                    }
                }

                return isMouseIn;
            }

            /// <summary>
            /// Draws one row at the panel offset, after first applying any deferred visibility
            /// change.
            /// </summary>
            public void Draw(Graphics g, int StartX, int StartY)
            {
                //回收之前的隐藏变量改变
                if (this.Visible != this.tempVisible)
                {
                    // Applying the change calls ModuleTree.RefreshLoc so that later rows are
                    // repositioned in the same pass.
                    if (!NeedRefresh)
                    {
                        this.Visible = this.tempVisible;
                        NeedRefresh = true;
                        ModuleTree.RefreshLoc();
                    }
                }

                // Hidden module rows are skipped. Headers are always drawn.
                if (this.Path != null)
                {
                    if (this.Visible == false)
                        return;
                }


                Brush TextBrush = Brushes.Black;

                int RX = StartX + X;
                Rectangle R = new Rectangle(RX, StartY + Y, Width, Height);
                System.Drawing.Drawing2D.GraphicsPath p = Shape.CreateRoundedRectanglePath(R);
                // A hovered module row uses the detail panel's background and a highlighted text
                // colour that depends on the dark theme. Other rows use their group colour with
                // black text.
                if (Path != null)
                {
                    Brush brush = null;

                    if (this.isMouseOn)
                    {
                        brush = ModuleDetail.BackPanelBrush;

                        if (SystemData.isBlack)
                        {
                            TextBrush = Brushes.WhiteSmoke;
                        }
                        else
                        {
                            TextBrush = Brushes.Blue;
                        }
                    }
                    else
                    {
                        brush = this.ItemBackBrush;
                        TextBrush = Brushes.Black;
                    }
                    g.FillPath(brush, p);
                    // In StartModes 0 and 1, text moves 30 px right and 9 px down to fit the
                    // taller rows.
                    if(SystemData.StartMode == 0 || SystemData.StartMode == 1)
                        g.DrawString(Text, f, TextBrush, StartX + X + 10 + 30, StartY + Y + 3 + 9);
                    else
                        g.DrawString(Text, f, TextBrush, StartX + X + 10, StartY + Y + 3);
                }
                else
                {
                    // Header text starting with "——" is drawn as tinted text only. Text starting
                    // with "<" gets a filled box. Any other header gets an expand or collapse
                    // icon.
                    if (Text.StartsWith("——"))
                    {
                        TextBrush = Brushes.LightSteelBlue;
                    }
                    else if (Text.StartsWith("<"))
                    {
                        TextBrush = Brushes.LightSlateGray;
                        g.FillPath(Brushes.LightSteelBlue, p);
                    }
                    else
                    {
                        // The rendering settings are saved and restored so the icon settings do
                        // not affect later drawing on the same Graphics.
                        System.Drawing.Drawing2D.GraphicsState gs = g.Save();
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                        if (Expand)
                            g.DrawIcon(ClsImg, StartX + X + 10, StartY + Y + 5);
                        else
                            g.DrawIcon(ExtImg, StartX + X + 10, StartY + Y + 5);
                        g.Restore(gs);

                    }
                    if (SystemData.StartMode == 0 || SystemData.StartMode == 1)
                        g.DrawString(Text, f, TextBrush, StartX + X + 30 + 30, StartY + Y + 3 + 9);
                    else
                        g.DrawString(Text, f, TextBrush, StartX + X + 30, StartY + Y + 3);
                }
            }

            /// <summary>
            /// Edges count as inside, so a pointer on the last pixel row still hits.
            /// </summary>
            private bool MouseIsInside(int mX, int mY)
            {
                if (mX >= X && mX <= (X + Width) && mY >= Y && mY <= (Y + Height))
                    return true;
                else
                    return false;
            }


        }
        /// <summary>
        /// The tree width; each row's width is derived from it.
        /// </summary>
        public const int CWidth = 210;
        public const int XPadding = 20;
        public const int YPadding = 40;
        /// <summary>
        /// Flat row storage with a fixed capacity of 350. The decoder must produce no more entries
        /// than that.
        /// </summary>
        static ItemView[] List;
        static int ListLength;
        /// <summary>
        /// During loading, the next line index to assign. After RefreshLoc, the count of rows laid
        /// out.
        /// </summary>
        public static int CurrentLine;
        /// <summary>
        /// Current folder nesting depth, used as the indent column for new rows.
        /// </summary>
        static int CurrentLevel;

        public static int SX, SY, Width, Height;
        public static ItemView CurrentItemView;
        public static int CurrentItemIndex;
        public static SolidBrush TreeBackBrush;
        static SolidBrush EageBrush;
        /// <summary>
        /// Top clamp for the detail panel, at 65 + 25 = 90.
        /// </summary>
        static int MPanelTopY;

        /// <summary>
        /// Resets the list, registers the decoder callbacks, loads the library variant given by
        /// tindex, and lays out the rows. ItemView.Init runs first so PerHeight is ready for the
        /// callbacks.
        /// </summary>
        public static void Init(char tindex)
        {
            List = new ItemView[350];
            ListLength = 0;

            CurrentLine = 0;
            CurrentLevel = 0;
            MPanelTopY = 65 + 25;

            ItemView.Init();

            // The enter and leave callbacks are assigned, while the add-node callback is attached
            // with +=.
            ModuleLibDecoder.deleEnterFolder = new ModuleLibDecoder.DeleEnterFolder(EnterFolder);
            ModuleLibDecoder.deleLeaveFolder = new ModuleLibDecoder.DeleLeaveFolder(LeaveFolder);
            ModuleLibDecoder.deleAddNode += new ModuleLibDecoder.DeleAddNode(AddNode);
            ModuleLibDecoder.Load(tindex);
            RefreshLoc();

            SX = 0;
            SY = 0;
            Width = CWidth;
            CurrentItemIndex = -1;
            CurrentItemView = null;
            ItemViewChanged = null;
            EageBrush = new SolidBrush(Head.ModButtonActiveColor);
            TreeBackBrush = new SolidBrush(Color.FromArgb(238, 242, 246));
        }

        /// <summary>
        /// Rebuilds the tree with the callbacks registered by Init. Modes 0 and 1 load at full
        /// module scale, and other modes load at half scale. The scale is always returned to 1.0
        /// afterwards.
        /// </summary>
        public static void Reload(int tech)
        {
            SystemData.isChanged = true;
            MyModuleLibPanel.FloatButton = false;

            ItemView.Init();

            List = new ItemView[350];
            ListLength = 0;

            CurrentLine = 0;
            CurrentLevel = 0;
            MPanelTopY = 65 + 25;

            if (tech == 0 || tech == 1)
            {
                HardModule.Scale = 1.0f;
                ModuleLibDecoder.Load('0');
                HardModule.Scale = 1.0f;
            }
            else
            {
                HardModule.Scale = 0.5f;
                ModuleLibDecoder.Load('0');
                HardModule.Scale = 1.0f;
            }

            SX = 0;
            SY = 0;
            Width = CWidth;
            CurrentItemIndex = -1;
            CurrentItemView = null;
            ItemViewChanged = null;

            RefreshLoc();
        }

        public static bool UserMouseDown(int mX, int mY)
        {
            for (int k = 0; k < ListLength; k++)
            {
                List[k].UserMouseDown(mX, mY);
            }
            return false;
        }

        public static void UserMouseUp(int mX, int mY)
        {
            for (int k = 0; k < ListLength; k++)
            {
                List[k].UserMouseUp(mX, mY);
            }
        }

        /// <summary>
        /// Rebuilds hover state from scratch, toggles any header under the pointer, and then
        /// decides whether the detail panel shows, hides or stays as it is.
        /// </summary>
        public static void UserMouseMove(int x, int mX, int mY)
        {
            ItemView lastView = CurrentItemView;
            CurrentItemView = null;
            for (int k = 0; k < ListLength; k++)
            {
                if (List[k].UserMouseMove(mX, mY) == true)
                {
                    // A header hit flips its expansion and records the header's own key.
                    if (List[k].Path == null)
                    {
                        List[k].Expand = !List[k].Expand;
                        SetVisibal(List[k].Text, List[k], List[k].Expand);

                        // Only rows up to the next header are affected. Their change is staged in
                        // tempVisible and takes effect during later Draw passes.
                        for (int m = k + 1; m < ListLength; m++)
                        {
                            if (List[m].Path == null)
                                break;

                            List[m].tempVisible = List[k].Expand;
                            SetVisibal(List[k].Text, List[m], List[m].tempVisible);
                        }

                        // Toggling a group keeps the previous selection and cancels the highlight.
                        // The equality check below then returns early.
                        if (lastView != null)
                        {
                            CurrentItemView = lastView;
                            MyModuleLibPanel.CanelHilight();
                        }
                    }
                }

                // Tracks the list index of the hovered row for SelectCurrent. The check runs on
                // every iteration because CurrentItemView can be set on any of them.
                if (CurrentItemView == List[k])
                {
                    CurrentItemIndex = k;
                }
            }

            // Four cases follow: nothing hovered before or now, the same row still hovered, hover
            // lost, or a new row hovered.
            if (CurrentItemView == null && lastView == null)
            {
                return;
            }

            if (CurrentItemView != null && CurrentItemView == lastView)
            {
                return;
            }

            // When hover is lost, the last row stays current but is unhighlighted and the detail
            // panel is hidden.
            if (CurrentItemView == null && lastView != null)
            {
                CurrentItemView = lastView;
                CurrentItemView.isMouseOn = false;
                ModuleDetail.ShowDetail = false;
                return;
            }

            {
                SelectCurrent();
            }
        }

        public static void Draw(Graphics g, int StartX, int StartY)
        {
            int beginX = StartX;
            // While the detail panel shows, the background is drawn from x=0, but rows still use
            // StartX.
            if (ModuleDetail.ShowDetail == true)
            {
                beginX = 0;
            }
            Rectangle R = new Rectangle(beginX, 0, Width, Height);
            g.FillRectangle(TreeBackBrush, R);
            g.FillRectangle(EageBrush, beginX, 92, 1, Height);
            g.FillRectangle(EageBrush, beginX + Width - 1, 92, 1, Height);
            g.FillRectangle(EageBrush, beginX, 92, Width - 1, 1);
            // Lets the first pending row change apply during this pass.
            ItemView.NeedRefresh = false;
            for (int k = 0; k < ListLength; k++)
            {
                List[k].Draw(g, StartX, StartY);
            }
        }

        /// <summary>
        /// Redraws only the current row, for example over other content.
        /// </summary>
        public static void Draw1(Graphics g, int StartX, int StartY)
        {
            if (CurrentItemView != null)
            {
                CurrentItemView.Draw(g, StartX, StartY);
            }
        }

        /// <summary>
        /// Shows the detail panel for CurrentItemIndex. The module layout is built once per row at
        /// half scale and then reused from ModuleDetail.myModuleListSet. If loading fails, a
        /// message is shown and the panel is left unchanged.
        /// </summary>
        public static void SelectCurrent()
        {
            if (ModuleDetail.myModuleListSet[CurrentItemIndex] == null)
            {
                try
                {
                    HardModule.Scale = 0.5f;
                    ModuleDetail.myModuleListSet[CurrentItemIndex] = LoadItemModule(List[CurrentItemIndex].Path);
                    //丧心病狂的修改
                    HardModule.Scale = 1.0f;
                }
                catch
                {
                    MessageBox.Show("无法展开模块列表! 请联系我们改正此问题 (QQ:10000000 Tel:10000000000)");
                    return;
                }
            }
            ModuleDetail.myModuleList = ModuleDetail.myModuleListSet[CurrentItemIndex];
            ModuleDetail.myModuleList.MouseOnObject = null;
            ModuleDetail.RefreshEage();
            // The highlight spans the row's height at three quarters of its width, and the panel
            // starts at the row's right edge.
            ModuleDetail.HTopX = CurrentItemView.X + CurrentItemView.Width * 3 / 4;
            ModuleDetail.HTopY = CurrentItemView.Y;
            ModuleDetail.HBottomX = CurrentItemView.X + CurrentItemView.Width * 3 / 4;
            ModuleDetail.HBottomY = CurrentItemView.Y + CurrentItemView.Height;
            ModuleDetail.SX = CurrentItemView.X + CurrentItemView.Width;
            // The panel is centred on the row. For example, Y=200, Height=37 and a panel height of
            // 300 give 218.5 - 150 = 68.5.
            ModuleDetail.SY = (CurrentItemView.Y + CurrentItemView.Height / 2) - ModuleDetail.Height / 2f;

            // The scrolled top is clamped down to 90. In the example with no scroll, 68.5 becomes
            // 90.
            if (MyModuleLibPanel.SY + ModuleDetail.SY < MPanelTopY)
            {
                ModuleDetail.SY = MPanelTopY - MyModuleLibPanel.SY;
            }

            // The bottom is then kept 10 px above Head.MaxHeight. This check runs second, so it
            // wins when the panel is too tall for both limits.
            if (MyModuleLibPanel.SY + ModuleDetail.SY + ModuleDetail.Height > (Head.MaxHeight - 10))
            {
                ModuleDetail.SY = (Head.MaxHeight - 10) - ModuleDetail.Height - MyModuleLibPanel.SY;
            }
            // The border colour is the row colour darkened by 30 per channel, floored at 0, with
            // alpha 150. For example, (238,242,246) becomes (208,212,216).
            Color c = ((SolidBrush)CurrentItemView.ItemBackBrush).Color;
            ModuleDetail.AreaPen.Color = Color.FromArgb(150, Math.Max(0, c.R - 30), Math.Max(0, c.G - 30), Math.Max(0, c.B - 30));
            ModuleDetail.ShowDetail = true;
        }

        private static bool isMouseInSide(int mX, int mY)
        {
            if (mX >= SX && mX < (SX + Width) &&
               mY >= SY && mY < (SY + Height))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Assigns consecutive lines to headers and visible module rows. Hidden rows keep their old
        /// Y, and Draw skips them.
        /// </summary>
        public static void RefreshLoc()
        {
            CurrentLine = 0;
            for (int k = 0; k < ListLength; k++)
            {
                if ((List[k].Path != null && List[k].Visible == true) || List[k].Path == null)
                {
                    List[k].RefreshLoc(CurrentLine);
                    CurrentLine++;
                }
            }
            MyModuleLibPanel.ResetScroll();
        }

        /// <summary>
        /// Adds or removes the "\nGroup:Item\n" entry. Adding checks first, so the same entry is
        /// never stored twice.
        /// </summary>
        private static void SetVisibal(string GroupText, ItemView l, bool v)
        {
            if (v == true)
            {
                if (SystemData.TreeExpandFlag.IndexOf("\n" + GroupText + ":" + l.Text + "\n") == -1)
                {
                    SystemData.TreeExpandFlag += GroupText + ":" + l.Text + "\n";
                    SystemData.isChanged = true;
                }
            }
            else
            {
                // Replacing the entry with "\n" keeps the delimiter that is shared with the
                // neighbouring entries.
                SystemData.TreeExpandFlag = SystemData.TreeExpandFlag.Replace("\n" + GroupText + ":" + l.Text + "\n", "\n");
                SystemData.isChanged = true;
            }

            // Ensures a leading newline so the first entry also matches the "\n...\n" search. For
            // example, adding to an empty flag gives "G:T\n", which becomes "\nG:T\n".
            if (!SystemData.TreeExpandFlag.StartsWith("\n"))
            {
                SystemData.TreeExpandFlag = "\n" + SystemData.TreeExpandFlag;
            }
        }

        /// <summary>
        /// Decoder callback for a group. It sets the colour for the rows that follow, adds a
        /// header, and nests one level deeper.
        /// </summary>
        static void EnterFolder(string Name, Color c)
        {
            ItemView.backcolor = c;
            List[ListLength] = new ItemView(Name, null, CurrentLine, CurrentLevel);
            ListLength++;
            CurrentLevel++;
            CurrentLine++;
        }

        static void LeaveFolder()
        {
            CurrentLevel--;
        }

        /// <summary>
        /// Decoder callback for a module row at the current line and depth.
        /// </summary>
        static void AddNode(string Name, string Path)
        {
            List[ListLength] = new ItemView(Name, Path, CurrentLine, CurrentLevel);
            ListLength++;
            CurrentLine++;
        }

        /// <summary>
        /// Lays out the modules named in a row's Path as vertical columns in a new module-library
        /// object list. A null Path yields null.
        /// </summary>
        static MyObjectList LoadItemModule(string Path)
        {
            if (Path == null)
                return null;

            MyObjectList ML = new MyObjectList(null);
            ML.isModuleLib = true;
            int sx = XPadding;
            // Tokens are file names, and "<nextcolumn>" starts a new column. Leading and trailing
            // commas are dropped before splitting.
            string[] sl = Path.Trim(new char[] { ',' }).Split(new char[] { ',' });
            MyObject[] ol = new MyObject[sl.Length];
            bool haveFixed = false;
            for (int i = 0; i < sl.Length; i++)
            {
                int sy = YPadding;
                int cwidth = 0;
                int cnt = 0;
                string HostType = null;
                // Fills one column. The outer loop's i++ then skips the "<nextcolumn>" token that
                // ended it.
                for (; i < sl.Length; i++)
                {
                    if (sl[i] == "<nextcolumn>")
                        break;

                    // A "=90" suffix is stripped and rotates that module by 90 degrees.
                    if (sl[i].EndsWith("=90"))
                    {
                        sl[i] = sl[i].Remove(sl[i].Length - 3);
                        HostType = "90";
                    }
                    else
                    {
                        HostType = null;
                    }

                    int fixX = 0, fixY = 0;

                    // A trailing "(x'y)" is stripped and gives fixed coordinates. Once any token
                    // has them, haveFixed stays set for the rest of the list.
                    if (sl[i].EndsWith(")"))
                    {
                        int k = sl[i].LastIndexOf("(");
                        string xy = sl[i].Remove(0, k + 1);
                        xy = xy.Remove(xy.Length - 1);
                        sl[i] = sl[i].Remove(k);
                        string[] np = xy.Split(new char[] { '\'' });
                        haveFixed = true;
                        fixX = int.Parse(np[0]);
                        fixY = int.Parse(np[1]);
                    }
                    
                    int Rotate = 0;

                    MyObject m = null;
                    // A ".lab" token becomes a 200x40 note whose text is the token itself.
                    if (sl[i].EndsWith(".lab"))
                    {
                        m = new GNote();
                        m.Width = 200;
                        m.Height = 40;
                        m.myObjectList = ML;
                        ol[cnt] = m;
                        cnt++;
                    }
                    else
                    {
                        // Any other token is loaded as a module from the module library folder.
                        m = GUIcoder.GetModuleFromMacroFile(OS.ModuleLibPath + sl[i]);
                        Rotate = 0;
                        if (HostType == "90")
                        {
                            Rotate = 90;
                        }
                        m.myObjectList = ML;
                        ol[cnt] = m;
                        cnt++;
                    }
                    if (cwidth < m.Width)
                    {
                        cwidth = m.Width;
                    }
                    if (m is HardModule)
                    {
                        HardModule h = (HardModule)m;
                        int li = 0;
                        // The name is taken for SystemData.ModuleLanguage if that language is
                        // listed, and for the first language otherwise.
                        for (int j = 0; j < h.LanguageList.Length; j++)
                        {
                            if (h.LanguageList[j] == SystemData.ModuleLanguage)
                            {
                                li = j; break;
                            }
                        }

                        string ModuleName = h.NameList[2 + li];

                        // Adds 18 px of extra top space for each of these two module properties.
                        if (h.SimulateType == 0)
                            sy += 18;

                        if (h.ChipType != "")
                            sy += 18;

                        // Fixed coordinates override the stacked position, with y measured from
                        // YPadding.
                        if (haveFixed == true)
                        {
                            sx = fixX;
                            sy = YPadding + fixY;
                        }

                        h.SetUserValue(ModuleName, null, h.LanguageList[li], sx, sy, Rotate, false);
                    }

                    if (m is GNote)
                    {
                        GNote G = (GNote)m;
                        G.SetUserValue("", null, sl[i], 0, 0, G.Width, G.Height);
                        G.SX = sx; G.SY = sy;
                    }
                    ML.Add(m);
                    // The next module goes 30 px below this one.
                    sy += m.Height + 30;
                }
                // Without fixed positions, and unless the column's last token was rotated, each
                // module is centred on the column's widest width.
                if (haveFixed == false && HostType == null)
                {
                    for (int j = 0; j < cnt; j++)
                    {
                        ol[j].SX = sx + cwidth / 2 - ol[j].Width / 2;
                    }
                }

                // Columns are spaced by the widest module plus 55. For example, a width of 100
                // from sx=20 makes the next column start at 175.
                sx += cwidth + 55;
            }
            return ML;
        }
    }
}
