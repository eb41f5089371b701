/*
 * Holds one editable expression for a block-style program editor. The expression is a
 * space-separated string of typed words, and its parenthesised groups are parsed into a flat array
 * of nodes. Those nodes are laid out as nested rounded boxes, painted into a cached bitmap,
 * hit-tested for hover and click editing, and turned into C-style or Python-style code text. Set
 * is the entry point: Paser and PaserOneNote fill ExpTree, Scan measures it, and ScaleAndRefresh,
 * RefreshBitmap and ShowOne paint it. Nodes refer to sub-expressions by '#index' tokens into
 * ExpTree, and every recursive walk (painting, code output, rejoining, translation) starts at
 * ExpTree[0]. Init must run before any painting, and Set before Draw, MouseMove or code output,
 * because they read the shared brushes, the parsed tree and the bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using n_MyFileObject;
using n_MyIns;
using n_GUIcoder;
using n_UserFunctionIns;
using n_MyObject;
using n_GUIset;
using n_MainSystemData;
using n_Shape;
using n_Language;
using n_timeEXPForm;
using n_protocolEXPForm;
using n_Debug;
using n_GVar;
using n_HardModule;
using n_GroupList;
using n_ImagePanel;



namespace n_EXP
{
    public class EXP
    {
        /// <summary>
        /// One node of the parsed expression. After parsing, WordList[0] is the value type (a '?'
        /// or '*' word), WordList[1] is the node kind (an '@' word), and the remaining entries are
        /// literal words or '#k' references to ExpTree[k]. A node holding only its type word is an
        /// empty slot. X, Width and Level come from EXP.Scan and are pixels relative to the whole
        /// expression, not to the parent node.
        /// </summary>
        public class ENote
        {
            /// <summary>
            /// Node kinds, stored in WordList[1]; t_NULL is not stored in a node but is returned by
            /// GetExpType for an empty slot.
            /// </summary>
            public const string t_NULL = "@NULL";
            public const string t_USER = "@USER";
            public const string t_FLOW = "@FLOW";
            public const string t_MFUNC = "@MFUNC";
            public const string t_MVAR = "@MVAR";
            public const string t_OPER = "@OPER";
            public const string t_OPERS = "@OPERS";
            public const string t_WORD = "@WORD";
            public const string t_VAR = "@VAR";
            public const string t_SYS = "@SYS";
            public const string t_SPLIT = "-";
            /// <summary>
            /// Value types, stored in WordList[0]; the '*' variants are grouped with their '?'
            /// counterparts when variables are coloured and when ShowEXPEditor picks an editor.
            /// </summary>
            public const string v_void = "?void";
            public const string v_bool = "?bool";
            public const string v_int32 = "?int32";
            public const string v_fix = "?fix";
            public const string v_mbool = "*bool";
            public const string v_mint32 = "*int32";
            public const string v_mfix = "*fix";
            public const string v_float = "?float";
            public const string v_Achar = "?Achar";
            public const string v_Astring = "?Astring";
            public const string v_Cstring = "?Cstring";
            public const string v_music = "?music";
            public const string v_bitmap = "?bitmap";
            public const string v_m_bitmap = "*bitmap";
            public const string v_font = "?font";
            public const string v_time = "?time";
            public const string v_Time = "?Time";
            public const string v_Module = "?module";
            public const string v_protocol = "?protocol";

            private int vvLevel;
            public int Level
            {
                get { return vvLevel; }
                // Each nesting level lifts the node by 4 pixels, the same step as PerLevelHeight;
                // Y is measured upward from the expression's bottom edge, so Level 2 gives Y = 8.
                set { vvLevel = value; Y = this.vvLevel * 4; }
            }
            public int X, Y;
            public int Width, Height;

            public bool isWord;
            public string[] WordList;
            /// <summary>
            /// Horizontal centring shift that Scan sets when a short literal or variable word is
            /// widened to the 20-pixel minimum.
            /// </summary>
            public int XOffset;
            /// <summary>
            /// Marks the node under the cursor; MouseMove clears all flags first, so at most one
            /// node carries it, and ShowOne paints that node green.
            /// </summary>
            public bool isMouseOn;
            /// <summary>
            /// Starts as an unparsed node: the whole text sits in WordList[0] until PaserOneNote
            /// splits it. Height is the font height plus 4 pixels of padding and reads the static
            /// ExpHeight, so an EXP must have been constructed before any node is.
            /// </summary>
            public ENote(string exp)
            {
                this.Level = 0;
                this.X = 0; this.XOffset = 0;
                this.Width = 0; this.Height = ExpHeight + 2 * 1 + 1 * 2;
                this.isWord = false; this.isMouseOn = false;
                if (exp == null)
                {
                    this.WordList = null;
                }
                else
                {
                    this.WordList = new string[] { exp };
                }
            }
            /// <summary>
            /// An empty slot is a single word with no space, such as '?int32'. Before PaserOneNote
            /// runs, a multi-word text is also a single entry, but it contains spaces, so it is not
            /// reported as empty.
            /// </summary>
            public bool isNull()
            {
                if (this.WordList.Length == 1 && this.WordList[0].IndexOf(' ') == -1)
                    return true;
                else
                    return false;
            }
            public string GetExpType()
            {
                if (this.isNull())
                {
                    return EXP.ENote.t_NULL;
                }
                else
                {
                    // Assumes a parsed node with at least two words.
                    return this.WordList[1];
                }
            }
            public string GetOperType()
            {
                return this.WordList[0];
            }
            public string Show()
            {
                string s = "S" + this.X.ToString() + ", W" + this.Width + ", L" + this.Level.ToString() + " - ";
                for (int i = 0; i < this.WordList.Length; i++)
                {
                    s += this.WordList[i] + "+";
                }
                return s.TrimEnd('+');
            }
        }

        private const int ExpModuleWPadding = 0;
        private const int ExpModuleHPadding = 1;
        private const int ExpAllHPadding = 2;
        private const int WordPadding = 0;
        /// <summary>
        /// Vertical step per nesting level; Paser adds it once for the base row and once more for
        /// each level up to MaxLevel when computing Height.
        /// </summary>
        private const int PerLevelHeight = 4;
        /// <summary>
        /// Character 1 stands for a space inside a single word, so a literal containing spaces
        /// survives splitting on ' '. Painting and the C-style generator turn it back into a space.
        /// </summary>
        public const char U_SP = (char)1;

        public delegate void deleExpChanged();
        /// <summary>
        /// Invoked at the end of every Set, after parsing and repainting, so listeners see the
        /// finished state.
        /// </summary>
        public deleExpChanged ExpChanged;
        public int X, Y, Width, Height;
        private n_MyObject.MyObject owner;
        private Bitmap EXPImage;
        private string v_strEXP;
        /// <summary>
        /// Every assignment also refreshes strEXP_Temp, the same text with one trailing space,
        /// which lets UsedName match a whole word even at the end of the string.
        /// </summary>
        private string strEXP
        {
            get { return this.v_strEXP; }
            set { this.v_strEXP = value; strEXP_Temp = value + " "; }
        }
        private string strEXP_Temp;
        private Graphics g;
        /// <summary>
        /// Flat node store. Index 0 is the root, and each child is appended after its parent, so a
        /// child always has a higher index than the node that refers to it. Capacity is 80 nodes;
        /// an expression with more groups makes PaserOneNote throw IndexOutOfRangeException.
        /// </summary>
        public ENote[] ExpTree;
        /// <summary>
        /// Length counts the ExpTree slots in use after the last parse; MaxLevel is the deepest
        /// nesting level found by Scan.
        /// </summary>
        private int Length, MaxLevel;
        /// <summary>
        /// Shared by all instances and overwritten from the current expression font by every
        /// constructor.
        /// </summary>
        static private int ExpHeight;
        /// <summary>
        /// True while the cursor is over the expression or one of its nodes; MouseMove relies on it
        /// to repaint once more when the cursor leaves.
        /// </summary>
        private bool isHighted;
        /// <summary>
        /// RefreshTick, LastScale and LastFlash hold the last values seen from ImagePanel's refresh
        /// counter, zoom (1024 means 1:1) and blink phase; Draw compares them to decide whether the
        /// cached bitmap must be rebuilt.
        /// </summary>
        private int RefreshTick;
        private int LastScale;
        private bool LastFlash;
        /// <summary>
        /// Set during painting when an empty slot or the ModuleFunc placeholder was drawn; Draw
        /// reads it to blink, and the code generators read it to report an error.
        /// </summary>
        private bool ExistNullIns;

        /// <summary>
        /// A single brush whose colour ShowOne overwrites for each colour literal it paints.
        /// </summary>
        private static SolidBrush ColorBrush;

        public static Brush WordBrush;
        private static Brush CModuleBrush;
        private static Pen CModuleEagePen;
        private static Brush VoidOperBrush, VoidOperBrush1;
        private static Pen VoidOperPen, VoidOperPen1;
        private static Brush ValueOperBrush;
        private static Pen ValueOperPen;
        private static Pen MouseOnPen;
        private static Brush FillBrush0;
        private static Pen FillPen0;
        private static Brush FillBrush1;
        private static Pen FillPen1;

        /// <summary>
        /// Prefix of the timing variable that the Python generator writes after matching module
        /// calls.
        /// </summary>
        public static string EFName;
        /// <summary>
        /// Indentation stored by Py_GetExpCode and placed before the extra lines that
        /// Py_GetExpCodeForENote may append.
        /// </summary>
        private string Tab;

        /// <summary>
        /// Creates the shared pens and brushes for the dark or light theme chosen by
        /// SystemData.isBlack. It must be called before any expression is painted, because ShowOne
        /// uses these static objects directly.
        /// </summary>
        public static void Init()
        {
            EXP.MouseOnPen = new Pen(Color.OrangeRed, 2);
            EXP.ColorBrush = new SolidBrush(Color.Black);
            if (SystemData.isBlack)
            {
                EXP.CModuleBrush = new SolidBrush(Color.FromArgb(160, 175, 228));
                EXP.CModuleEagePen = Pens.SlateBlue;
                EXP.FillBrush0 = new SolidBrush(Color.FromArgb(255, 255, 255));
                EXP.FillPen0 = new Pen(Color.FromArgb(255, 255, 255));
                EXP.FillBrush1 = new SolidBrush(Color.FromArgb(180, 180, 180));
                EXP.FillPen1 = new Pen(Color.FromArgb(100, 100, 100));
                EXP.VoidOperBrush = new SolidBrush(Color.FromArgb(235, 179, 147));
                EXP.VoidOperBrush1 = new SolidBrush(Color.FromArgb(235, 179, 147));
                EXP.VoidOperPen = new Pen(Color.FromArgb(180, 100, 60));
                EXP.VoidOperPen1 = new Pen(Color.FromArgb(180, 100, 60));
                EXP.WordBrush = new SolidBrush(Color.FromArgb(194, 193, 235));
            }
            else
            {
                EXP.CModuleBrush = Brushes.CornflowerBlue;
                EXP.CModuleEagePen = new Pen(Color.White);
                EXP.FillBrush0 = new SolidBrush(Color.White);
                EXP.FillPen0 = new Pen(Color.FromArgb(0, 0, 255));
                EXP.FillBrush1 = new SolidBrush(Color.White);
                EXP.FillPen1 = new Pen(Color.FromArgb(0, 0, 255));
                EXP.VoidOperBrush = new SolidBrush(Color.FromArgb(190, 160, 230));
                EXP.VoidOperBrush1 = new SolidBrush(Color.FromArgb(170, 140, 210));
                EXP.VoidOperPen = new Pen(Color.FromArgb(150, 80, 140));
                EXP.VoidOperPen1 = new Pen(Color.FromArgb(120, 65, 120));
                EXP.ValueOperBrush = new SolidBrush(Color.FromArgb(210, 120, 210));
                EXP.ValueOperPen = new Pen(Color.FromArgb(150, 80, 40));
                EXP.WordBrush = new SolidBrush(Color.FromArgb(60, 170, 120));
            }
        }

        /// <summary>
        /// Only sets up empty state: nothing is parsed and EXPImage stays null until Set is called.
        /// LastScale starts at 1024, the 1:1 zoom, so Draw rescales only when the panel zoom
        /// differs from that.
        /// </summary>
        public EXP(MyObject o, int x, int y)
        {
            owner = o;
            ExpTree = new ENote[80];
            Length = 0;
            isHighted = false;
            X = x;
            Y = y;
            Width = 0;
            Height = 0;
            ExistNullIns = false;
            ExpHeight = GUIset.ExpFont.Height;
            RefreshTick = 0;
            LastScale = 1024;
            LastFlash = false;
        }
        /// <summary>
        /// Paints the cached expression bitmap. In the editing panel it first rebuilds the bitmap
        /// if the blink phase, zoom or refresh counter changed; elsewhere the bitmap from the last
        /// Set or MouseMove is reused as is.
        /// </summary>
        public void Draw(Graphics g, int StartX, int StartY)
        {
            if (owner.myObjectList != null) //GUIcoder 模式
            {
                // Empty slots blink: when the panel's flash phase flips and the last paint drew an
                // empty slot, repaint so ShowOne picks the other colour pair. The current
                // highlight state is kept.
                if (G.CGPanel != null && LastFlash != (ImagePanel.Flash) && ExistNullIns == true)
                {
                    RefreshBitmap(isHighted);
                    LastFlash = (ImagePanel.Flash);
                }
                // A zoom change needs a new bitmap size, not only a repaint.
                if (LastScale != ImagePanel.AScale)
                {
                    ScaleAndRefresh();
                    LastScale = ImagePanel.AScale;
                }
                // A change of the panel-wide refresh counter forces a repaint without hover
                // highlighting.
                if (RefreshTick != ImagePanel.RefreshTick)
                {
                    RefreshBitmap(false);
                    RefreshTick = ImagePanel.RefreshTick;
                }
            }
            // The bitmap, built at zoomed size, is drawn into the unscaled Width by Height
            // rectangle, offset from the owner's centre point.
            g.DrawImage(this.EXPImage, StartX + this.owner.MidX + this.X, StartY + this.owner.MidY + this.Y,
                this.Width, this.Height);
        }

        /// <summary>
        /// Opens an editor for the innermost node under the point and splices the answer back into
        /// the string. Returns true when any node was hit, even if the edit was cancelled or touch
        /// mode skipped editing. If any exception occurs while editing or reparsing, the previous
        /// string is restored and the error is shown.
        /// </summary>
        public bool MouseClick(int mX, int mY)
        {
            // Convert to expression-local coordinates with y measured upward from the bottom edge,
            // matching ENote.Y; for example Y = 100, Height = 26 and mY = 120 give 6.
            mX = mX - X;
            mY = Y + Height - mY;
            string s = strEXP;
            bool isCh = false;
            bool bSuccess = false;
            try
            {
                // Walk from the highest index down, so a child (stored after its parent) is tested
                // before the parent that encloses it.
                for (int i = (this.Length - 1); i >= 0; i--)
                {
                    if (isMouseIn(mX, mY, ExpTree[i]))
                    {
                        bSuccess = true;

                        if (SystemData.isTouchMode)
                        {
                            return bSuccess;
                        }

                        // The editor receives the node's words after type and kind, joined with
                        // spaces; sub-expressions appear as their '#k' tokens. An empty slot has
                        // fewer than three words and leaves n null.
                        string n = null;
                        if (ExpTree[i].WordList.Length >= 3)
                        {
                            for (int k = 2; k < ExpTree[i].WordList.Length; k++)
                            {
                                n += ExpTree[i].WordList[k] + " ";
                            }
                            n = n.Remove(n.Length - 1);
                        }

                        string RT = null;
                        // Follow PreIns back to the first instruction of the chain. Its kind
                        // decides the return type offered to the editor: a user function's RType,
                        // ?void for an event, and null otherwise.
                        MyIns findSideOwnerPointer = (MyIns)owner;
                        while (findSideOwnerPointer.PreIns != null)
                        {
                            findSideOwnerPointer = findSideOwnerPointer.PreIns;
                        }
                        if (findSideOwnerPointer is UserFunctionIns)
                        {
                            RT = ((UserFunctionIns)findSideOwnerPointer).RType;
                        }
                        if (findSideOwnerPointer is n_EventIns.EventIns)
                        {
                            RT = ENote.v_void;
                        }

                        // The shared editor is told which expression and which node it is editing
                        // before it opens.
                        G.commonEXPBox.cExp = this;
                        G.commonEXPBox.cExpIndex = i;
                        string b = ShowEXPEditor(RT, ExpTree[i].GetOperType(), n, ExpTree[i].GetExpType());

                        // A null answer means the editor was cancelled, and nothing changes. An
                        // empty answer turns the node back into an empty slot holding only its
                        // type. Otherwise the type is prefixed: '?int32' plus '@VAR a' gives
                        // '?int32 @VAR a'.
                        if (b != null)
                        {
                            if (b == "")
                            {
                                b = ExpTree[i].GetOperType();
                            }
                            else
                            {
                                b = ExpTree[i].GetOperType() + " " + b;
                            }
                            // The node becomes a single unparsed word that JionEXP copies
                            // verbatim; Set then re-parses the whole string, which renumbers every
                            // node.
                            ExpTree[i].WordList = new string[] { b };
                            isCh = true;
                        }
                        // Only the first hit, which is the innermost node, is edited.
                        break;
                    }
                }
                // Rejoin and re-parse only when the text actually changed.
                if (isCh)
                {
                    strEXP = JionEXP(ExpTree[0]);
                    Set(strEXP);
                }
            }
            catch (Exception e)
            {
                isCh = false;
                strEXP = s;
                Set(strEXP);
                MessageBox.Show("表达式错误: " + e.ToString());
            }
            return bSuccess;
        }

        /// <summary>
        /// When the static Translate flag is on, each instance converts itself once, on its first
        /// MouseMove; TranslateOK stops it from repeating.
        /// </summary>
        public static bool Translate = false;
        public bool TranslateOK = false;

        /// <summary>
        /// Updates hover highlighting. visMouseOn says the cursor is over this expression's owner.
        /// If it is false and nothing was highlighted, the call returns without repainting; the
        /// move that leaves a highlighted expression repaints once to clear it.
        /// </summary>
        public void MouseMove(bool visMouseOn, int mX, int mY)
        {
            if (Translate && TranslateOK == false)
            {
                TranslateOK = true;
                TranslateToEnglish();
            }

            if (visMouseOn == false && isHighted == false)
                return;

            mX = mX - X;
            mY = Y + Height - mY;
            // Clear every hover flag before searching again, so at most one node is marked.
            for (int i = 0; i < this.Length; i++)
            {
                ExpTree[i].isMouseOn = false;
            }
            isHighted = false;

            // Uses the same innermost-first search as MouseClick.
            for (int i = (this.Length - 1); i >= 0; i--)
            {
                if (isMouseIn(mX, mY, ExpTree[i]))
                {
                    this.isHighted = true;
                    this.ExpTree[i].isMouseOn = true;
                    break;
                }
            }
            // The whole expression counts as highlighted while its owner is hovered, even when no
            // single node is under the cursor.
            this.isHighted |= visMouseOn;
            RefreshBitmap(visMouseOn);
        }
        /// <summary>
        /// Main entry for a new expression string, and the order matters. Paser fills ExpTree and
        /// computes Width and Height; ScaleAndRefresh then needs those sizes for the bitmap;
        /// ExpChanged fires last. Paser may rewrite strEXP if the root type is not accepted.
        /// </summary>
        public void Set(string Exp)
        {
            isHighted = false;
            strEXP = Exp;
            Paser(Exp);
            ScaleAndRefresh();
            if (this.ExpChanged != null)//更新事件
                ExpChanged();
        }
        public int UsedName(MyObject m)
        {
            if (m is GVar)
            {
                if (strEXP_Temp.IndexOf(ENote.t_VAR + " " + m.Name + " ") != -1
                    || strEXP_Temp.IndexOf(ENote.t_WORD + " " + m.Name + " ") != -1
                    )
                {
                    return 1;
                }
            }
            if (m is HardModule)
            {
                if (strEXP_Temp.IndexOf(ENote.t_MFUNC + " " + m.Name + " ") != -1
                    ||
                    strEXP_Temp.IndexOf(ENote.t_MVAR + " " + m.Name + " ") != -1
                    )
                {
                    return 2;
                }
            }
            if (m is UserFunctionIns)
            {
                UserFunctionIns uf = (UserFunctionIns)m;
                bool flag = true;
                // A piece starting with '?' is a parameter type. That piece and the one after it
                // are skipped, through the i++ here plus the loop's own increment. Every remaining
                // piece must appear somewhere in the text, in any order.
                for (int i = 0; i < uf.FNameCut.Length; i++)
                {
                    if (uf.FNameCut[i].StartsWith("?"))
                    {
                        //没有&还一个unit
                        i++;
                        continue;
                    }
                    if (this.strEXP_Temp.IndexOf(uf.FNameCut[i]) == -1)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                    return 3;
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the string from the parsed tree through TranslateOneNote and re-parses it with
        /// Set; it needs a prior Set so that ExpTree[0] exists.
        /// </summary>
        public void TranslateToEnglish()
        {
            strEXP = TranslateOneNote(ExpTree[0]);
            Set(strEXP);
        }
        /// <summary>
        /// Returns the node as text in the same '( ... )' form JionEXP produces, with module call
        /// and member words reordered by the module's element rule. Empty slots return their type
        /// word; other kinds copy their words and translate each '#k' child recursively.
        /// </summary>
        public string TranslateOneNote(ENote e)
        {
            if (e.isNull())
            {
                return e.GetOperType();
            }

            string WW = "";
            int Length = e.WordList.Length;
            if (e.GetExpType() == ENote.t_MVAR || e.GetExpType() == ENote.t_MFUNC)
            {
                // Module nodes are looked up by the name in WordList[2] in the editing panel's
                // module list, so this path needs G.CGPanel. An unknown module leaves only the
                // type word, which turns the node into an empty slot.
                MyFileObject m = (MyFileObject)(G.CGPanel.myModuleList.GetModuleFromName(e.WordList[2]));
                if (m == null)
                {
                    MessageBox.Show("NULL:" + e.WordList[2]);
                    return e.GetOperType();
                }
                // Builds the member key from the words after the module name, with each parameter
                // token replaced by '_'; for example 'set', '#4', 'x' gives 'set_x'.
                string name = "";
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        name += "_";
                    }
                    else
                    {
                        name += s;
                    }
                }
                // The module maps that key to an inner name; without a mapping, this node
                // translates to an empty string.
                string inName = m.GetInnerName(name);
                if (inName == null)
                {
                    MessageBox.Show("ERROR:" + name);
                    return "";
                }
                // Finds the element whose third column equals the inner name. Its fourth column is
                // a rule separated by '+' or spaces, in which each '#' marks where the next
                // parameter goes. If no element matches, WW stays empty and the node translates to
                // ''.
                for (int j = 0; j < m.ElementList.Length; j++)
                {
                    if (m.ElementList[j][2] == inName)
                    {
                        // Collects the node's '#k' tokens in order; the i-th '#' in the rule is
                        // filled from the i-th token.
                        string pName = null;
                        for (int i = 0; i < Length; i++)
                        {
                            string s = e.WordList[i];
                            if (s.StartsWith("#"))
                            {
                                pName += s + " ";
                            }
                            else
                            {
                            }
                        }
                        string[] para = null;
                        if (pName != null)
                            para = pName.TrimEnd(' ').Split(' ');

                        // Keeps type, kind and module name, then emits the rule's words, replacing
                        // each '#' with the translated child in parentheses.
                        WW = e.WordList[0] + " " + e.WordList[1] + " " + e.WordList[2] + " ";
                        string[] rule = m.ElementList[j][3].Replace('+', ' ').Split(' ');
                        int off = 0;
                        for (int i = 0; i < rule.Length; i++)
                        {
                            string s = rule[i];
                            if (s == "#")
                            {
                                // A token such as '#12' yields index 12 once the '#' is dropped.
                                int paraIndex = int.Parse(para[off].Remove(0, 1));
                                string pNote = TranslateOneNote(ExpTree[paraIndex]);
                                WW += "( " + pNote + " ) ";
                                off++;
                            }
                            else
                                WW += s + " ";
                        }
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int paraIndex = int.Parse(s.Remove(0, 1));
                        string pNote = TranslateOneNote(ExpTree[paraIndex]);
                        WW += "( " + pNote + " ) ";
                    }
                    else
                        WW += s + " ";
                }
            }
            return WW.TrimEnd(' ');
        }


        /// <summary>
        /// Returns the current expression string, including any root-type rewrite done by Paser.
        /// </summary>
        public string Get()
        {
            return strEXP;
        }
        public string GetExpCode()
        {
            if (ExistNullIns)
            {
                GUIcoder.ExistError = true;
                GUIcoder.ErrorObject = this.owner;
                GUIcoder.ErrorMessage = "指令或者表达式不能为空";
            }
            return GetExpCodeForENote(ExpTree[0]);
        }
        /// <summary>
        /// Python-style variant; the tab passed here is stored for the extra lines that module
        /// calls may add.
        /// </summary>
        public string Py_GetExpCode(string tab)
        {
            if (ExistNullIns)
            {
                GUIcoder.ExistError = true;
                GUIcoder.ErrorObject = this.owner;
                GUIcoder.ErrorMessage = "指令或者表达式不能为空";
            }
            this.Tab = tab;
            return Py_GetExpCodeForENote(ExpTree[0]);
        }
        /// <summary>
        /// Recursive C-style generator: it dispatches on the node kind and replaces each '#k' token
        /// with the code of ExpTree[k]. Exp starts as null, and C# concatenation treats null as
        /// empty, so the first '+=' simply sets it.
        /// </summary>
        private string GetExpCodeForENote(ENote e)
        {
            //@USER
            string Exp = null;
            int Length = e.WordList.Length;
            // User function call: fixed name pieces are concatenated with '_' for each parameter
            // slot, and the arguments follow, each in its own parentheses. 'move', '#1', 'steps'
            // gives 'move_steps((x))' when ExpTree[1] yields 'x'.
            if (e.GetExpType() == ENote.t_USER)
            {
                string vStr = "";
                for (int i = 2; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = GetExpCodeForENote(ExpTree[exIndex]);
                        vTemp = "(" + vTemp + ")";
                        vStr += vTemp + ",";
                        Exp += "_";
                    }
                    else
                    {
                        Exp += s;
                    }
                }
                Exp += "(" + vStr.TrimEnd(',') + ")";
            }
            else if (e.GetExpType() == ENote.t_FLOW)
            {
                // Each of the three pairs of flow spellings maps to return, break or continue; any
                // other word is emitted inside angle brackets. An optional fourth word '#k' adds
                // the child's code after a space, as in 'return x'.
                if (e.WordList[2] == "返回" || e.WordList[2] == "return")
                {
                    Exp += "return";
                }
                else if (e.WordList[2] == "退出循环" || e.WordList[2] == "break")
                {
                    Exp += "break";
                }
                else if (e.WordList[2] == "继续循环" || e.WordList[2] == "continue")
                {
                    Exp += "continue";
                }
                else
                {
                    Exp += "<" + e.WordList[2] + ">";
                }
                if (Length > 3)
                {
                    string s = e.WordList[3];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = GetExpCodeForENote(ExpTree[exIndex]);
                        Exp += " " + vTemp;
                    }
                }
            }
            else if (e.GetExpType() == ENote.t_MFUNC)
            {
                // Module call: the output starts with the module word and a dot, then the name
                // pieces. A parameter adds '_' to the name only when the module resolves to a
                // MyFileObject whose Language is not 'c', or when no editing panel exists. A '$'
                // name is expanded with the owner's group for the lookup only; the prefix keeps
                // WordList[2] as written.
                string vStr = "";
                Exp = Exp + e.WordList[2] + ".";
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = GetExpCodeForENote(ExpTree[exIndex]);
                        vTemp = "(" + vTemp + ")";
                        vStr += vTemp + ",";
                        if (G.CGPanel != null)
                        {
                            string module = e.WordList[2];
                            if (module.StartsWith("$"))
                            {
                                module = Group.GetFullName(owner.GroupMes, module);
                            }
                            // If the name resolves to something that is not a module file, the
                            // call is still emitted, but a clash warning and a generator error are
                            // recorded against the owner.
                            MyObject m = G.CGPanel.myModuleList.GetModuleFromName(module);
                            if (m != null)
                            {
                                if (m is MyFileObject)
                                {
                                    MyFileObject f = (MyFileObject)m;
                                    if (f.Language != "c")
                                    {
                                        Exp += "_";
                                    }
                                }
                                else
                                {
                                    string s1 = "程序错误: 变量 [" + module + "] 被当成模块来使用 (可能是变量命名和模块一样导致的), 重新编辑当前指令即可";
                                    Warning.AddClashMessage(s1);
                                    GUIcoder.ExistError = true;
                                    GUIcoder.ErrorMessage = s1;
                                    GUIcoder.ErrorObject = owner;
                                }
                            }
                        }
                        else
                        {
                            Exp += "_";
                        }
                    }
                    else
                    {
                        Exp += s;
                    }
                }
                Exp += "(" + vStr.TrimEnd(',') + ")";
            }
            else if (e.GetExpType() == ENote.t_OPER)
            {
                // Operators: tokens are concatenated without separators, children are wrapped in
                // parentheses, and special operator words are rewritten. '#1', '≠', '#2' gives
                // '(a)!=(b)'.
                for (int i = 2; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = GetExpCodeForENote(ExpTree[exIndex]);
                        s = "(" + vTemp + ")";
                    }
                    else
                    {
                        //修正C语言绝对值和负数
                        s = s.Replace("绝对值", "+");
                        s = s.Replace("取负数", "-");
                        // '=' becomes '==' only in a node of type ?bool, so comparisons get the
                        // equality operator while other '=' words pass through unchanged.
                        if (e.GetOperType() == ENote.v_bool)
                        {
                            if (s == "=")//没有等号
                                s = "==";
                        }
						if (s == "≠")
                        {
                            s = "!=";
                        }
                        if (s == "≤")
                        {
                            s = "<=";
                        }
                        if (s == "≥")
                        {
                            s = ">=";
                        }
                        //修正Python模式的逻辑运算符
                        if (GUIcoder.CodePython)
                        {
                            // The global CodePython flag decides the spelling of the logical words
                            // in this generator too.
                            s = s.Replace("不成立", "not");
                            s = s.Replace("非", "not");
                            s = s.Replace("并且", "and");
                            s = s.Replace("或者", "or");
                        }
                        else
                        {
                            s = s.Replace("不成立", "!");
                            s = s.Replace("非", "!");
                            s = s.Replace("并且", "&&");
                            s = s.Replace("或者", "||");
                        }
                    }
                    Exp += s;
                }
            }
            else if (e.GetExpType() == ENote.t_OPERS)
            {
                // String comparison: WordList[2] and WordList[4] must be '#k' references and
                // WordList[3] the operator. Only '==' and '!=' are handled, both through
                // sys_string_lib.equal, and LoadStringLib is set so that library is pulled in.
                string n = e.WordList[2];
                int exi = int.Parse(n.Remove(0, 1));
                string ve = this.GetExpCodeForENote(ExpTree[exi]);
                string m = e.WordList[4];
                int exj = int.Parse(m.Remove(0, 1));
                string vj = this.GetExpCodeForENote(ExpTree[exj]);
                string type = e.WordList[3];
                if (type == "==")
                {
                    Exp = Exp + "sys_string_lib.equal((" + ve + "),(" + vj + "))";
                }
                else if (type == "!=")
                {
                    Exp = Exp + "(!sys_string_lib.equal((" + ve + "),(" + vj + ")))";
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常:" + type);
                }
                GUIcoder.LoadStringLib = true;
            }
            else if (e.GetExpType() == ENote.t_MVAR)
            {
                // Module member: the words are joined with dots, so 'm', 'value' gives 'm.value'.
                Exp = Exp + e.WordList[2] + ".";
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    Exp = Exp + s + ".";
                }
                Exp = Exp.TrimEnd('.');
            }
            else if (e.GetExpType() == ENote.t_VAR)
            {
                Exp = e.WordList[2];
            }
            else if (e.GetExpType() == ENote.t_SYS)
            {
                // Task-control words become an assignment to '<name>_enable' or an OS0.DeleteTask
                // call. PaserOneNote gives the @SYS kind only to ?void @WORD nodes that start with
                // one of these three words.
                string comm = e.WordList[2];
                if (comm == "启用" || comm == "禁用" || comm == "结束")
                {
                    if (comm == "启用")
                    {
                        Exp = e.WordList[3] + "_enable = true";
                    }
                    if (comm == "禁用")
                    {
                        Exp = e.WordList[3] + "_enable = false";
                    }
                    if (comm == "结束")
                    {
                        Exp = "OS0.DeleteTask( #addr " + e.WordList[3] + " )";
                    }
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常类型");
                }
            }
            else if (e.GetExpType() == ENote.t_WORD)
            {
                string val = e.WordList[2];
                if (val.StartsWith("["))
                {
                    // A '[' literal becomes a numbered global v_ProtocolN. Its definition is
                    // appended to GUIcoder.DefineCode and the counter advances, so each generation
                    // pass defines a fresh name.
                    Exp = Exp + "v_Protocol" + GUIcoder.ProtocalNumber + " ";
                    GUIcoder.DefineCode += "[#.code uint32*?] v_Protocol" + GUIcoder.ProtocalNumber + " = " + val + ";\n";
                    GUIcoder.ProtocalNumber++;
                }
                else if (val.StartsWith("{"))
                {
                    // A '{' literal is read as four two-digit hex fields at offsets 1, 4, 6 and 8,
                    // combined high to low into 32 bits and folded into the signed range. Fields
                    // 80, 00, 00, 01 give 2147483649, and subtracting 4294967296 leaves
                    // -2147483647.
                    string un = val.Substring(1, 2);
                    string ud = val.Substring(4, 2);
                    string uc = val.Substring(6, 2);
                    string um = val.Substring(8, 2);

                    long a = long.Parse(un, System.Globalization.NumberStyles.HexNumber);
                    long d = long.Parse(ud, System.Globalization.NumberStyles.HexNumber);
                    long c = long.Parse(uc, System.Globalization.NumberStyles.HexNumber);
                    long m = long.Parse(um, System.Globalization.NumberStyles.HexNumber);
                    long b = (long)(a * 256 * 256 * 256 + d * 256 * 256 + c * 256 + m);
                    if (b > 2147483647)
                        b -= 4294967296;
                    Exp = b.ToString();

                }
                else
                {
                    // A leading '@' is dropped, and the listed yes and no words become true or
                    // false, capitalised in Python mode.
                    if (val.StartsWith("@"))
                    {
                        val = val.Remove(0, 1);
                    }
                    if (GUIcoder.CodePython)
                    {
                        if (val == "是" || val == "真")
                            val = "True";
                        if (val == "否" || val == "假")
                            val = "False";
                    }
                    else
                    {
                        if (val == "是" || val == "真")
                            val = "true";
                        if (val == "否" || val == "假")
                            val = "false";
                    }
                    // A word that starts with '-' or a digit and contains no '.' is treated as an
                    // integer and gets an 's' suffix, so '-5' becomes '-5s' while '1.5' is left as
                    // is.
                    if (val.Length > 0 &&
                        ((val[0] == '-' || (val[0] >= '0' && val[0] <= '9')) && val.IndexOf(".") == -1)
                        )
                    {
                        Exp = Exp + val + "s ";
                    }
                    else
                    {
                        Exp = Exp + val + " ";
                    }
                }

                // U_SP placeholders become real spaces; any words after the literal are appended
                // space-separated, and trailing spaces are trimmed.
                Exp = Exp.Replace(U_SP, ' ');
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    Exp = Exp + s + " ";
                }
                Exp = Exp.TrimEnd(' ');
            }
            else if (e.GetExpType() == ENote.t_NULL)
            {
                // Empty slots emit '@NULL'; GetExpCode flags an error when the last paint drew
                // one.
                Exp = Exp + e.GetExpType() + " ";
            }
            else
            {
                // Unknown kinds are reported as a bug, and their kind word is emitted.
                Warning.BUG("表达式格式不正确, 未知的表达式类型: " + e.GetExpType());
                Exp = Exp + e.GetExpType() + " ";
            }
            return Exp;
        }
        /// <summary>
        /// Python-style counterpart of GetExpCodeForENote with the same dispatch on node kind; the
        /// differing cases are noted where they occur.
        /// </summary>
        private string Py_GetExpCodeForENote(ENote e)
        {
            //@USER
            string Exp = null;
            int Length = e.WordList.Length;
            if (e.GetExpType() == ENote.t_USER)
            {
                string vStr = "";
                for (int i = 2; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = this.Py_GetExpCodeForENote(ExpTree[exIndex]);
                        vTemp = "(" + vTemp + ")";
                        vStr += vTemp + ",";
                        Exp += "_";
                    }
                    else
                    {
                        Exp += s;
                    }
                }
                Exp += "(" + vStr.TrimEnd(',') + ")";
            }
            else if (e.GetExpType() == ENote.t_FLOW)
            {
                if (e.WordList[2] == "返回" || e.WordList[2] == "return")
                {
                    Exp += "return";
                }
                else if (e.WordList[2] == "退出循环" || e.WordList[2] == "break")
                {
                    Exp += "break";
                }
                else if (e.WordList[2] == "继续循环" || e.WordList[2] == "continue")
                {
                    Exp += "continue";
                }
                else
                {
                    Exp += "<" + e.WordList[2] + ">";
                }
                if (Length > 3)
                {
                    string s = e.WordList[3];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = Py_GetExpCodeForENote(ExpTree[exIndex]);
                        Exp += " " + vTemp;
                    }
                }
            }
            else if (e.GetExpType() == ENote.t_MFUNC)
            {
                string vStr = "";
                // Module calls become one flat function name made of the module word, '_' and the
                // name pieces, with no '_' per parameter and no module lookup.
                Exp = Exp + e.WordList[2] + "_";
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = Py_GetExpCodeForENote(ExpTree[exIndex]);
                        vTemp = "(" + vTemp + ")";
                        vStr += vTemp + ",";
                    }
                    else
                    {
                        Exp += s;
                    }
                }
                Exp += "(" + vStr.TrimEnd(',') + ")";

                // When the generated call contains this marker text, two indented lines are
                // appended. One stores the module's '_time' value in EFName + '_sys_time'; the
                // other is 'data = yield', which under Python rules makes the enclosing function a
                // generator that suspends there.
                if (Exp.IndexOf("_延时") != -1)
                {
                    Exp = Exp + "\n" + Tab + EFName + "_sys_time = " + e.WordList[2] + "_time" + "\n"
                        + Tab + "data = yield";
                }

            }
            else if (e.GetExpType() == ENote.t_OPER)
            {
                for (int i = 2; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        string vTemp = Py_GetExpCodeForENote(ExpTree[exIndex]);
                        s = "(" + vTemp + ")";
                    }
                    else
                    {
                        //修正C语言绝对值和负数
                        s = s.Replace("绝对值", "+");
                        s = s.Replace("取负数", "-");
                        if (e.GetOperType() == ENote.v_bool)
                        {
                            if (s == "=")//没有等号
                                s = "==";
                        }
                        if (s == "≠")
                        {
                            s = "!=";
                        }
                        if (s == "≤")
                        {
                            s = "<=";
                        }
                        if (s == "≥")
                        {
                            s = ">=";
                        }
                        //修正Python模式的逻辑运算符
                        if (GUIcoder.CodePython)
                        {
                            s = s.Replace("不成立", "not");
                            s = s.Replace("非", "not");
                            s = s.Replace("并且", "and");
                            s = s.Replace("或者", "or");
                        }
                        else
                        {
                            s = s.Replace("不成立", "!");
                            s = s.Replace("非", "!");
                            s = s.Replace("并且", "&&");
                            s = s.Replace("或者", "||");
                        }
                    }
                    Exp += s;
                }
            }
            else if (e.GetExpType() == ENote.t_OPERS)
            {
                string n = e.WordList[2];
                int exi = int.Parse(n.Remove(0, 1));
                string ve = this.Py_GetExpCodeForENote(ExpTree[exi]);
                string m = e.WordList[4];
                int exj = int.Parse(m.Remove(0, 1));
                string vj = this.Py_GetExpCodeForENote(ExpTree[exj]);
                string type = e.WordList[3];
                if (type == "==")
                {
                    Exp = Exp + "sys_string_lib.equal((" + ve + "),(" + vj + "))";
                }
                else if (type == "!=")
                {
                    // Python negation uses 'not' instead of '!'.
                    Exp = Exp + "(not sys_string_lib.equal((" + ve + "),(" + vj + ")))";
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常:" + type);
                }
                GUIcoder.LoadStringLib = true;
            }
            else if (e.GetExpType() == ENote.t_MVAR)
            {
                Exp = Exp + e.WordList[2] + ".";
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    Exp = Exp + s + ".";
                }
                Exp = Exp.TrimEnd('.');
            }
            else if (e.GetExpType() == ENote.t_VAR)
            {
                Exp = e.WordList[2];
            }
            else if (e.GetExpType() == ENote.t_SYS)
            {
                string comm = e.WordList[2];
                if (comm == "启用" || comm == "禁用" || comm == "结束")
                {
                    if (comm == "启用")
                    {
                        // Python boolean literals are capitalised.
                        Exp = e.WordList[3] + "_enable = True";
                    }
                    if (comm == "禁用")
                    {
                        Exp = e.WordList[3] + "_enable = False";
                    }
                    if (comm == "结束")
                    {
                        Exp = "OS0.DeleteTask( #addr " + e.WordList[3] + " )";
                    }
                }
                else
                {
                    MessageBox.Show("<GetExpCodeForENote> 异常类型");
                }
            }
            else if (e.GetExpType() == ENote.t_WORD)
            {
                string val = e.WordList[2];
                // Unlike the C-style path, this branch has no '{' hex case, keeps a leading '@',
                // adds no 's' suffix and leaves U_SP untouched, so numeric and other words are
                // emitted as written.
                if (val.StartsWith("["))
                {
                    Exp = Exp + "v_Protocol" + GUIcoder.ProtocalNumber + " ";
                    GUIcoder.DefineCode += "[#.code uint32*?] v_Protocol" + GUIcoder.ProtocalNumber + " = " + val + ";\n";
                    GUIcoder.ProtocalNumber++;
                }
                else
                {
                    if (GUIcoder.CodePython)
                    {
                        if (val == "是" || val == "真")
                            val = "True";
                        if (val == "否" || val == "假")
                            val = "False";
                    }
                    else
                    {
                        if (val == "是" || val == "真")
                            val = "true";
                        if (val == "否" || val == "假")
                            val = "false";
                    }
                    if (val.Length > 0 &&
                        ((val[0] == '-' || (val[0] >= '0' && val[0] <= '9')) && val.IndexOf(".") == -1)
                        )
                    {
                        Exp = Exp + val + " ";
                    }
                    else
                    {
                        Exp = Exp + val + " ";
                    }
                }
                for (int i = 3; i < Length; i++)
                {
                    string s = e.WordList[i];
                    Exp = Exp + s + " ";
                }
                Exp = Exp.TrimEnd(' ');
            }
            else if (e.GetExpType() == ENote.t_NULL)
            {
                Exp = Exp + e.GetExpType() + " ";
            }
            else
            {
                Warning.BUG("表达式格式不正确, 未知的表达式类型: " + e.GetExpType());
                Exp = Exp + e.GetExpType() + " ";
            }
            return Exp;
        }
        /// <summary>
        /// Rejoins the current tree into a string and runs Set again, so layout, bitmap and
        /// ExpChanged are all refreshed from ExpTree.
        /// </summary>
        public void RefreshRename()
        {
            strEXP = JionEXP(ExpTree[0]);
            Set(strEXP);
        }
        /// <summary>
        /// Hit test in expression-local coordinates with y measured upward. The 1-pixel shift
        /// matches the (1, Height - 1) origin used by RefreshBitmap. The box spans X to X + Width -
        /// 1 horizontally and, vertically, from just above Y up to Y + Height.
        /// </summary>
        private bool isMouseIn(int mX, int mY, ENote e)
        {
            mX = mX - 1;
            mY = mY - 1;
            if (mX >= e.X && mX < e.X + e.Width && mY <= e.Y + e.Height && mY > e.Y)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Creates a new bitmap sized by zoom, where 1024 means 1:1, so Width 200 at AScale 1536
        /// gives 300 pixels. The scale transform lets painting keep using unscaled layout
        /// coordinates. Width and Height are at least 2 once Paser has run, so the bitmap size is
        /// never zero after Set.
        /// </summary>
        private void ScaleAndRefresh()
        {
            int w = Width * ImagePanel.AScale / 1024;
            int h = Height * ImagePanel.AScale / 1024;
            this.EXPImage = new Bitmap(w, h);
            this.g = Graphics.FromImage(EXPImage);
            this.g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            this.g.ScaleTransform((float)ImagePanel.AScale / (float)1024, (float)ImagePanel.AScale / (float)1024);
            RefreshBitmap(false);
        }
        /// <summary>
        /// Clears the bitmap and repaints the whole tree from the root. ExistNullIns is reset
        /// first, so afterwards it reflects only this paint.
        /// </summary>
        private void RefreshBitmap(bool visMouseOn)
        {
            g.Clear(Color.Transparent);
            ExistNullIns = false;
            ShowOne(visMouseOn, ExpTree[0], 1, Height - 1);
        }
        /// <summary>
        /// Paints one node, then recursively its children, then its own words. Colours are chosen
        /// in layers, each overriding the earlier ones: level parity, operator kind, literal and
        /// variable kind, empty-slot blinking, flow nodes, hover, and finally greyed-out notes. x
        /// and y are the expression origin, not the parent's, because Scan stored absolute X
        /// positions.
        /// </summary>
        private void ShowOne(bool visMouseOn, ENote e, int x, int y)
        {
            // The box's bottom sits Y pixels above the base line, so each deeper level is lifted 4
            // more pixels and nested boxes step upward above their parents.
            Rectangle rect = new Rectangle(x + e.X, y - e.Y - e.Height, e.Width, e.Height);
            System.Drawing.Drawing2D.GraphicsPath gp = Shape.CreateRoundedRectanglePath(rect);

            Pen PEN = CModuleEagePen;
            Brush fwBrush, fwBrush1, Brush0;
            Pen bPen;
            Brush BBrush = CModuleBrush;

            if (SystemData.isBlack)
            {
                fwBrush = Brushes.Black;
                fwBrush1 = Brushes.Black;
            }
            else
            {
                fwBrush = Brushes.Black;
                fwBrush1 = Brushes.Black;
            }

            // Alternates the fill by nesting level so adjacent levels look different.
            if (e.Level % 2 == 0)
            {
                Brush0 = FillBrush0;
                bPen = FillPen0;
            }
            else
            {
                Brush0 = FillBrush1;
                bPen = FillPen1;
            }
            if (!SystemData.isBlack)
            {
                if (e.GetExpType() == ENote.t_OPER || e.GetExpType() == ENote.t_OPERS)
                {
                    // Light-theme operators: the root and odd levels use one purple pair, other
                    // even levels the darker pair.
                    if (e.Level == 0 || e.Level % 2 != 0)
                    {
                        bPen = VoidOperPen;
                        Brush0 = VoidOperBrush;
                    }
                    else
                    {
                        bPen = VoidOperPen1;
                        Brush0 = VoidOperBrush1;
                    }
                }
            }
            if (e.GetExpType() == ENote.t_WORD)
            {
                bPen = Pens.DarkGreen;
                Brush0 = WordBrush;
                string s = e.WordList[2];
                // Colour literals are filled with the colour they hold. A first field of 255 shows
                // WhiteSmoke; otherwise the other three fields give red, green and blue. Dark
                // colours get light text: 100, 100, 100 sums to 300, which is below 384.
                if (s.StartsWith("{"))
                {
                    string un = s.Substring(1, 2);
                    string ud = s.Substring(4, 2);
                    string uc = s.Substring(6, 2);
                    string um = s.Substring(8, 2);

                    int a = int.Parse(un, System.Globalization.NumberStyles.HexNumber);
                    int d = int.Parse(ud, System.Globalization.NumberStyles.HexNumber);
                    int c = int.Parse(uc, System.Globalization.NumberStyles.HexNumber);
                    int m = int.Parse(um, System.Globalization.NumberStyles.HexNumber);

                    if (a == 255)
                    {
                        ColorBrush.Color = Color.WhiteSmoke;
                    }
                    else
                    {
                        ColorBrush.Color = Color.FromArgb(d, c, m);
                        if (d + c + m < 256 * 3 / 2)
                        {
                            fwBrush = Brushes.WhiteSmoke;
                        }
                    }
                    Brush0 = ColorBrush;
                }
                else if (s.StartsWith("\""))
                {
                    bPen = Pens.Olive;
                    Brush0 = Brushes.Khaki;
                }
                else
                { }
            }
            if (e.GetExpType() == ENote.t_VAR)
            {
                bPen = Pens.Green;
                // Variables are tinted by value type, with each '*' type sharing the colour of its
                // '?' type.
                if (e.GetOperType() == ENote.v_int32 || e.GetOperType() == ENote.v_mint32)
                {
                    Brush0 = Brushes.YellowGreen;
                }
                else if (e.GetOperType() == ENote.v_fix || e.GetOperType() == ENote.v_mfix)
                {
                    Brush0 = Brushes.PaleTurquoise;
                    bPen = Pens.Teal;
                }
                else if (e.GetOperType() == ENote.v_bool || e.GetOperType() == ENote.v_mbool)
                {
                    Brush0 = Brushes.DarkKhaki;
                    bPen = Pens.Olive;
                }
                else
                {
                    Brush0 = WordBrush;
                }
            }
            else if (e.GetExpType() == ENote.t_SYS)
            {
                Brush0 = Brushes.BurlyWood;
                bPen = Pens.Peru;
            }
            else if (e.GetExpType() == ENote.t_USER)
            {
                bPen = Pens.Teal;
                if (SystemData.isBlack)
                {
                    Brush0 = Brushes.DarkSeaGreen;
                }
                else
                {
                    Brush0 = Brushes.MediumPurple;
                    bPen = Pens.Purple;
                    fwBrush = Brushes.WhiteSmoke;
                }
            }
            else if ((e.isNull() || strEXP == Language.ModuleFunc) && e.isMouseOn == false)
            {
                if (owner.myObjectList != null)
                {
                    if (ImagePanel.Flash == true)
                    {
                        fwBrush = Brushes.Black;
                        bPen = Pens.Red;
                        Brush0 = Brushes.Yellow;
                        BBrush = Brushes.Yellow;
                        PEN = Pens.Red;
                        fwBrush1 = Brushes.Black;
                    }
                    else
                    {
                        fwBrush = Brushes.White;
                        if (SystemData.isBlack)
                        {
                            bPen = Pens.White;
                        }
                        else
                        {
                            bPen = Pens.Black;
                        }
                        Brush0 = Brushes.Blue;
                        BBrush = Brushes.Blue;
                        PEN = Pens.White;
                        fwBrush1 = Brushes.White;
                    }
                }
                else
                {
                    fwBrush = Brushes.Black;
                    bPen = Pens.Gray;
                    Brush0 = Brushes.WhiteSmoke;
                }
            }
            //Flow
            if (e.GetExpType() == ENote.t_FLOW)
            {
                // Flow nodes ignore the whole-expression hover and turn green only when they are
                // the node under the cursor.
                if (owner.myObjectList != null && e.isMouseOn)
                {
                    Brush0 = Brushes.LimeGreen;
                    bPen = Pens.PaleGreen;
                    fwBrush = Brushes.White;
                }
                else
                {
                    Brush0 = Brushes.DarkKhaki;
                    bPen = Pens.Olive;
                    fwBrush = Brushes.Black;
                }
            }
            else
            {
                // For other kinds, hovering the owner whitens the box; the node under the cursor
                // then turns green, and that wins because it is applied second.
                if (owner.myObjectList != null && visMouseOn == true)
                {
                    fwBrush = Brushes.Black;
                    if(!SystemData.isBlack)
                        fwBrush1 = Brushes.Black;
                    Brush0 = Brushes.White;
                    bPen = Pens.Gray;
                    BBrush = Brushes.White;
                    PEN = Pens.Silver;
                }
                if (owner.myObjectList != null && e.isMouseOn == true)
                {
                    fwBrush = Brushes.White;
                    fwBrush1 = Brushes.White;
                    BBrush = Brushes.MediumSeaGreen;
                    PEN = Pens.MediumSeaGreen;
                    Brush0 = Brushes.LimeGreen;
                    bPen = Pens.PaleGreen;
                }
            }
            // Commented-out instructions, and invalid objects outside the panel, are greyed,
            // overriding every earlier colour choice.
            bool bNote = false;
            if (owner is MyIns)
            {
                if (((MyIns)owner).isNote)
                    bNote = true;
            }
            if (bNote ||
                (owner.myObjectList == null && owner.Name == "(无效)")
                )
            {
                Brush0 = Brushes.Silver;
                bPen = Pens.Gray;
                fwBrush = Brushes.DimGray;
                BBrush = Brushes.Silver;
                PEN = Pens.Gainsboro;
                fwBrush1 = Brushes.DimGray;
            }
            int ExpPadding = 0;
            g.FillPath(Brush0, gp);
            g.DrawPath(bPen, gp);
            // ModuleFunc as the whole string counts as unfinished, just like an empty slot.
            if (strEXP == Language.ModuleFunc)
            {
                ExistNullIns = true;
            }
            // Empty slots show a localised placeholder for their type; an unrecognised type shows
            // its raw type word.
            if (e.isNull())
            {
                string ss = e.WordList[0];
                if (ss == ENote.v_void)
                    ss = Language.NewIns;
                else if (ss == "?base")
                    ss = Language.BaseType;
                else if (ss == ENote.v_bool || ss == ENote.v_mbool)
                    ss = Language.BoolType;
                else if (ss == ENote.v_int32 || ss == ENote.v_mint32)
                    ss = Language.IntType;
                else if (ss == ENote.v_fix || ss == ENote.v_mfix)
                    ss = Language.FixType;
                else if (ss == ENote.v_float)
                    ss = Language.FloatType;
                else if (ss == ENote.v_Module)
                    ss = Language.RoleType;
                else
                { }
                g.DrawString(ss, GUIset.ExpFont, fwBrush,
                    x + e.X,
                    y - e.Y - e.Height + ExpPadding * 1 + 1 * 2);
                ExistNullIns = true;
            }
            else
            {
                int Length = e.WordList.Length;
                int dx = 0;
                // Walks the words after type and kind, advancing dx by each child's or word's
                // width so every word lands after whatever was painted before it.
                for (int i = 2; i < Length; i++)
                {
                    string s = e.WordList[i];
                    if (s.StartsWith("#"))
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        ShowOne(visMouseOn, ExpTree[exIndex], x, y);
                        dx += ExpTree[exIndex].Width;
                    }
                    else
                    {
                        int w = 0;
                        // The module name of a module call or member sits in its own rounded
                        // badge. The badge is one pixel wider than the measured text, matching the
                        // extra pixel Scan added.
                        if (i == 2 && (e.GetExpType() == ENote.t_MFUNC || e.GetExpType() == ENote.t_MVAR))
                        {
                            int ww = (int)GUIset.mg.MeasureString(s, GUIset.ExpFont).Width;
                            w = 1 + ww;
                            Rectangle rect2 = new Rectangle(x + e.X + dx + 2 - 1, y - e.Y - e.Height + ExpPadding * 1 + 1 * 2 - 1,
                                ww, ExpHeight + 2);
                            System.Drawing.Drawing2D.GraphicsPath gp2 = Shape.CreateRoundedRectanglePath(rect2);

                            g.FillPath(BBrush, gp2);
                            g.DrawPath(PEN, gp2);
                            g.DrawString(s, GUIset.ExpFont, fwBrush1,
                                x + e.X + dx + 1,
                                y - e.Y - e.Height + ExpPadding * 1 + 1 * 2);
                        }
                        else
                        {
                            // Other words are drawn with U_SP shown as spaces and shifted by
                            // XOffset to centre short literals.
                            w = (int)GUIset.mg.MeasureString(s, GUIset.ExpFont).Width;
                            g.DrawString(s.Replace(U_SP, ' '), GUIset.ExpFont, fwBrush,
                                x + e.X + dx + e.XOffset + 1 * ExpPadding,
                                y - e.Y - e.Height + ExpPadding * 1 + 1 * 2);
                        }
                        dx += w;
                    }
                }
            }
        }
        /// <summary>
        /// Parses the string into ExpTree breadth-first. The root holds the whole text, and each
        /// PaserOneNote call appends that node's bracketed groups as new nodes; the same loop then
        /// parses them because it re-reads Length. Scan lays the tree out, and Height follows from
        /// the depth: font height 12 with MaxLevel 2 gives 12 + 4 + 8 = 24, plus 2 = 26.
        /// </summary>
        private void Paser(string exp)
        {
            this.Width = 0;
            this.MaxLevel = 0;
            this.Length = 1;
            // Rebuilds from scratch: only slot 0 is in use until PaserOneNote appends children.
            this.ExpTree[0] = new ENote(exp);
            for (int i = 0; i < Length; i++)
            {
                this.PaserOneNote(this.ExpTree[i]);
            }
            Scan(0, 0, 0);
            this.Height = EXP.ExpHeight + EXP.PerLevelHeight + MaxLevel * EXP.PerLevelHeight;
            this.Width += 2;
            Height += 2;
            // Only ?void, ?bool, ?int32 and ?module are accepted at the root. Any other type is
            // forced to ?void, reported, and the stored string's first word is replaced to match.
            if (this.ExpTree[0].GetOperType() != ENote.v_void
                && this.ExpTree[0].GetOperType() != ENote.v_bool
                && this.ExpTree[0].GetOperType() != ENote.v_int32
                && this.ExpTree[0].GetOperType() != ENote.v_Module
                )
            {
                this.ExpTree[0].WordList[0] = ENote.v_void;
                Warning.BUG("表达式解析出错: EXP.cs - Paser: " + this.strEXP);
                strEXP = ENote.v_void + " " + strEXP.Remove(0, strEXP.IndexOf(' ') + 1);
            }
        }
        private void PaserOneNote(ENote exp)
        {
            string[] s = exp.WordList[0].Split(' ');
            string sexp = "";
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == "(")
                {
                    string sex = "";
                    int v0 = 0;
                    for (int j = i + 1; j < s.Length; j++)
                    {
                        if (s[j] == "(")
                        {
                            v0++;
                        }
                        if (s[j] == ")" || j == s.Length - 1)
                        {
                            v0--;
                            if (v0 < 0)
                            {
                                ExpTree[Length] = new ENote(sex.TrimEnd(' '));
                                Length++;
                                i = j;
                                break;
                            }
                        }
                        sex = sex + s[j] + ' ';
                    }
                    // The group's token is the index of the node just added.
                    sexp = sexp + '#' + Convert.ToString(Length - 1) + ' ';
                }
                else
                    sexp = sexp + s[i] + ' ';
            }
            exp.WordList = sexp.TrimEnd(' ').Split(' ');
            // A ?void @WORD node whose first word is one of the three task-control words is
            // re-kinded as @SYS, so both generators emit task-control code for it.
            if (exp.GetOperType() == ENote.v_void && exp.GetExpType() == ENote.t_WORD
                && (exp.WordList[2] == "启用" || exp.WordList[2] == "禁用" || exp.WordList[2] == "结束"))
            {
                exp.WordList[1] = ENote.t_SYS;
            }
        }
        /// <summary>
        /// Assigns a node its level and absolute start X, recurses into children left to right
        /// passing the running X, and sums widths: each child's width, each measured word, or, for
        /// an empty slot, its placeholder label. It also tracks MaxLevel and the widest node in
        /// Width, which is the root because the root's width includes all its children.
        /// </summary>
        private void Scan(int index, int NewLevel, int LastStartX)
        {
            ExpTree[index].Level = NewLevel;
            ExpTree[index].X = LastStartX;
            int ExpWidth = 0;
            int Length = ExpTree[index].WordList.Length;
            bool bValWord = (ExpTree[index].GetExpType() == ENote.t_WORD || ExpTree[index].GetExpType() == ENote.t_VAR);
            if (ExpTree[index].isNull() == false)
            {
                for (int i = 2; i < Length; i++)
                {
                    string s = ExpTree[index].WordList[i];
                    if (s.StartsWith("#") == true)
                    {
                        int exIndex = int.Parse(s.Remove(0, 1));
                        Scan(exIndex, NewLevel + 1, LastStartX + ExpWidth);
                        ExpWidth = ExpWidth + ExpTree[exIndex].Width;
                    }
                    else
                    {
                        int w = 0;
                        // A module name gets ExpAllHPadding - 1 extra pixels, the one-pixel margin
                        // of the badge ShowOne draws around it.
                        if (i == 2 && (ExpTree[index].GetExpType() == ENote.t_MFUNC || ExpTree[index].GetExpType() == ENote.t_MVAR))
                        {
                            w = EXP.ExpAllHPadding - 1;
                            w += (int)GUIset.mg.MeasureString(s, GUIset.ExpFont).Width;
                        }
                        else
                        {
                            w = (int)GUIset.mg.MeasureString(s.Replace(U_SP, ' '), GUIset.ExpFont).Width;
                            ExpTree[index].XOffset = 0;
                            // Literals and variables are at least 20 pixels wide; a 12-pixel word
                            // becomes 20, with XOffset 4 to centre it.
                            if (bValWord == true)
                            {
                                if (w < 20)
                                {
                                    ExpTree[index].XOffset = (20 - w) / 2;
                                    w = 20;
                                }
                            }
                        }
                        ExpWidth = ExpWidth + w;
                    }
                }
            }
            else
            {
                // Placeholder width is measured from a fixed label chosen by the slot's type.
                string ss = ExpTree[index].WordList[0];
                if (ss == ENote.v_void)
                    ss = "新指令";
                else if (ss == "?base")
                    ss = "基本量";
                else if (ss == ENote.v_bool)
                    ss = "条件量";
                else if (ss == ENote.v_int32)
                    ss = "整数值";
                else if (ss == ENote.v_float)
                    ss = "浮点数";
                else if (ss == ENote.v_fix)
                    ss = "小数值";
                else if (ss == ENote.v_Module)
                    ss = "角色";
                else
                { }
                ExpWidth = (int)GUIset.mg.MeasureString(ss, GUIset.ExpFont).Width;
            }
            ExpTree[index].Width = ExpWidth;
            //如果当前层是最高的层
            if (MaxLevel < NewLevel)
                MaxLevel = NewLevel;
            //如果当前这个表达式块宽度比整个表达式宽那么修正
            if (Width < ExpWidth)
                Width = ExpWidth;

        }
        /// <summary>
        /// Turns a node back into text, writing each '#k' child as '( child )', the form
        /// PaserOneNote reads. Empty slots become their type word, and a node that MouseClick
        /// replaced with a single unparsed word is copied verbatim.
        /// </summary>
        public string JionEXP(ENote e)
        {
            if (e.isNull())
            {
                return e.GetOperType();
            }
            string EXP = "";
            int Length = e.WordList.Length;
            for (int i = 0; i < Length; i++)
            {
                string s = e.WordList[i];
                if (s.StartsWith("#"))
                {
                    int exIndex = int.Parse(s.Remove(0, 1));
                    string vTemp = JionEXP(ExpTree[exIndex]);
                    EXP = EXP + "( " + vTemp + " ) ";
                }
                else
                    EXP = EXP + s + " ";
            }
            return EXP.TrimEnd(' ');
        }
        //选择正确的表达式编辑框
        private string ShowEXPEditor(string ReturnType, string NeedType, string Value, string ExpType)
        {
            ((MyIns)owner).EndAutoMove();
            // Picks an editor by the node's value type. Void, bool, integer and character or
            // string types go to the common box; fix and float use the same box in fractional
            // mode, edited as ?fix. Media, Time and module types go to the extended box, and time
            // and protocol get their own dialogs. Returns the editor's text, or null for an
            // unknown type.
            if (NeedType == ENote.v_void || NeedType == ENote.v_bool || NeedType == ENote.v_mbool
                || NeedType == ENote.v_int32 || NeedType == ENote.v_mint32
                || NeedType == ENote.v_Achar || NeedType == ENote.v_Astring || NeedType == ENote.v_Cstring)
            {
                return G.commonEXPBox.Run(ReturnType, NeedType, ExpType, owner, Value, owner.GroupMes, false);
            }
            else if (NeedType == ENote.v_fix || NeedType == ENote.v_mfix || NeedType == ENote.v_float)
            {
                return G.commonEXPBox.Run(ReturnType, EXP.ENote.v_fix, ExpType, owner, Value, owner.GroupMes, true);
            }
            else if (NeedType == ENote.v_music || NeedType == ENote.v_bitmap || NeedType == ENote.v_m_bitmap || NeedType == ENote.v_font
                || NeedType == ENote.v_Time
                || NeedType == ENote.v_Module)
            {
                return G.extendEXPBox.Run(NeedType);
            }
            else if (NeedType == ENote.v_time)
            {
                // The time and protocol dialogs are created on first use and kept in G for later
                // edits.
                if (G.timeEXPBox == null)
                {
                    G.timeEXPBox = new timeEXPForm();
                }
                return G.timeEXPBox.Run(true, Value);
            }
            else if (NeedType == ENote.v_protocol)
            {
                if (G.protocolEXPBox == null)
                {
                    G.protocolEXPBox = new protocolEXPForm();
                }
                return G.protocolEXPBox.Run(Value);
            }
            else
            {
                MessageBox.Show("<ShowEXPEditor> 未知的类型: " + NeedType);
                return null;
            }
        }

    }
}
