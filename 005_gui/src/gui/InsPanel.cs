/*
 * Builds and runs a side palette of template instructions that the user clicks to copy into
 * G.CGPanel's module list. The constructor stacks a fixed set of prototypes down from Y = 115 at x
 * = StX: block templates paired with their end markers, a wait template, return/break/continue
 * function templates and a module-function template. Any module entries added later go after
 * these. MouseMove finds the template under the pointer and stores it in MouseOnIns. Draw
 * highlights that template and paints the whole list shifted by the scroll offset SY, and
 * LeftMouseDown clones it through CloneNewIns. MouseMove must therefore run before a press for
 * anything to be picked.
 */
using System.Drawing;
using System.Windows.Forms;
using n_Language;
using n_GUICommon;
using n_MyIns;
using n_Head;
using n_ForeverIns;
using n_LoopIns;
using n_WhileIns;
using n_IfElseIns;
using n_ElseIns;
using n_CondiEndIns;
using n_UserFunctionIns;
using n_FuncIns;
using n_WaitIns;
using n_ExtIns;
using n_Debug;
using n_NL;


namespace n_InsPanel
{
  /// <summary>
  /// Keeps its templates in one array of at most 100 entries. Entries before SysInsLength are the
  /// fixed ones; entries after it are module entries that ClearModuleIns can drop.
  /// </summary>
  public class InsPanel
  {
    /// <summary>
    /// Y starts at 115 and grows down. A block template's head is placed at Y, then Y grows by 25
    /// for its end marker and 35 more for the next template. For example, the user-function head is
    /// at 115, the forever head at 175 and the loop head at 235. Function templates step by their
    /// own Height plus InsPadding1.
    /// </summary>
    public InsPanel(int x, int y)
    {
      BackColor             = Color.FromArgb(250, 245, 230);
      BackColor             = Color.FromArgb(238, 242, 246);
      BackBrush             = new SolidBrush(BackColor);
      alphab                = new SolidBrush(Color.FromArgb(120, Color.LightGray));
      onb                   = new SolidBrush(Color.FromArgb(120, Color.LightGray));
      EageBrush             = new SolidBrush(Head.InsButtonActiveColor);
      // Capacity is fixed at 100 slots, shared by the fixed templates and every AddModuleIns call.
      C_MyInsList           = new MyIns[100];
      C_MyInsListLength     = 0;
      ShowLogicPanel        = false;
      isMouseDown           = false;
      isMouseOn             = false;

      int Y = 115;
      NeedShow              = false;



      // Created with an empty name; only the text shown for it is set, on the next line.
      UserFunctionIns C_1   = NewUserFunctionIns("", StX, Y);
      C_1.UserName          = "?void " + Language.UserDefine;
      C_MyInsList[C_MyInsListLength] = C_1;
      C_MyInsListLength++;
      Y += 25;

      // The end marker is a separate hover target. Draw and CloneNewIns map it back to its head
      // through PreIns, so pointing at either part selects the same template.
      C_MyInsList[C_MyInsListLength] = C_1.InsEnd;
      C_MyInsListLength++;
      Y += 35;




      ForeverIns FI                = NewForeverIns("", StX, Y);
      // Passes UserMouseMove true and a point a quarter across and halfway down the template's
      // box. The same call follows every template except the user-function and module-function
      // ones.
      FI.UserMouseMove(true, StX + FI.Width / 4, Y + FI.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI;
      C_MyInsListLength++;
      Y += 25;

      C_MyInsList[C_MyInsListLength] = FI.InsEnd;
      C_MyInsListLength++;
      Y += 35;




      LoopIns LI                   = NewLoopIns("", StX, Y);
      LI.UserMouseMove(true, StX + LI.Width / 4, Y + LI.Height / 2);
      C_MyInsList[C_MyInsListLength] = LI;
      C_MyInsListLength++;
      Y += 25;

      C_MyInsList[C_MyInsListLength] = LI.InsEnd;
      C_MyInsListLength++;
      Y += 35;




      WhileIns WI                  = NewWhileIns("", StX, Y);
      WI.UserMouseMove(true, StX + WI.Width / 4, Y + WI.Height / 2);
      C_MyInsList[C_MyInsListLength] = WI;
      C_MyInsListLength++;
      Y += 25;

      C_MyInsList[C_MyInsListLength] = WI.InsEnd;
      C_MyInsListLength++;
      Y += 35;




      IfElseIns EI                 = NewIfElseIns("", StX, Y);
      EI.UserMouseMove(true, StX + EI.Width / 4, Y + EI.Height / 2);
      C_MyInsList[C_MyInsListLength] = EI;
      C_MyInsListLength++;
      Y += 25;

      C_MyInsList[C_MyInsListLength] = EI.InsEnd;
      C_MyInsListLength++;
      Y += 35;




      // Wait has no end marker, so Y advances once, by 35.
      WaitIns GI                   = NewWaitIns("", StX, Y);
      GI.UserMouseMove(true, StX + GI.Width / 4, Y + GI.Height / 2);
      C_MyInsList[C_MyInsListLength] = GI;
      C_MyInsListLength++;
      Y += 35;




      // The four return templates differ only in their message: no value, then ?int32, ?fix and
      // ?bool in parentheses. Break and continue follow the same "?void @FLOW" pattern.
      FuncIns FI0                = NewFuncIns("", "?void @FLOW " + Language.I_Return, StX, Y);
      FI0.UserMouseMove(true, StX + FI0.Width / 4, Y + FI0.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI0;
      C_MyInsListLength++;

      Y += FI0.Height + InsPadding1;



      FuncIns FI1                = NewFuncIns("", "?void @FLOW " + Language.I_Return + " ( ?int32 )", StX, Y);
      FI1.UserMouseMove(true, StX + FI1.Width / 4, Y + FI1.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI1;
      C_MyInsListLength++;

      Y += FI1.Height + InsPadding1;



      FuncIns FI2                = NewFuncIns("", "?void @FLOW " + Language.I_Return + " ( ?fix )", StX, Y);
      FI2.UserMouseMove(true, StX + FI2.Width / 4, Y + FI2.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI2;
      C_MyInsListLength++;

      Y += FI2.Height + InsPadding1;



      FuncIns FI3                = NewFuncIns("", "?void @FLOW " + Language.I_Return + " ( ?bool )", StX, Y);
      FI3.UserMouseMove(true, StX + FI3.Width / 4, Y + FI3.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI3;
      C_MyInsListLength++;

      Y += FI3.Height + InsPadding1;


      FuncIns FI4                = NewFuncIns("", "?void @FLOW " + Language.I_Break, StX, Y);
      FI4.UserMouseMove(true, StX + FI4.Width / 4, Y + FI4.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI4;
      C_MyInsListLength++;

      Y += FI4.Height + InsPadding1;


      FuncIns FI5                = NewFuncIns("", "?void @FLOW " + Language.I_Continue, StX, Y);
      FI5.UserMouseMove(true, StX + FI5.Width / 4, Y + FI5.Height / 2);
      C_MyInsList[C_MyInsListLength] = FI5;
      C_MyInsListLength++;

      Y += FI5.Height + InsPadding1;
      

      
      // AddModuleIns overwrites this field with each entry it creates. CloneNewIns compares
      // identity against funci, so its one-time message matches whichever entry was assigned last.
      funci                      = NewFuncIns("",                 Language.ModuleFunc, StX, Y);
      C_MyInsList[C_MyInsListLength] = funci;
      C_MyInsListLength++;

      Y += funci.Height + InsPadding1;


      // Marks where the fixed templates end, for ClearModuleIns. CurrentY is not set here and
      // starts at 0. ClearModuleIns must therefore run before the first AddModuleIns, or module
      // entries start at y = 0.
      SysInsLength          = C_MyInsListLength;
      SysY                  = Y;


      this.SX               = x;
      this.SY               = y;
      // Width is fixed at 210. Height is the final Y of the fixed templates, and AddModuleIns does
      // not change it.
      Width                 = 210;
      Height                = Y;
    }
    const int StX                            = 40;
    /// <summary>
    /// Raised on every assignment to ShowLogicPanel, whether it shows or hides the panel. It is not
    /// raised where v_ShowLogicPanel is written directly.
    /// </summary>
    public delegate void D_HideEvent         ();
    public D_HideEvent HideEvent;

    /*******************************
     * 绘制
     * **/
    public void Draw(Graphics g)
    {
      if (ShowLogicPanel == false){ return; }

      Brush B;
      if (isMouseOn)
      B = BackBrush;
      else
      B = BackBrush;


      // Fills from y = 0. The left, right and top edge lines start at y = 92 and are Height long.
      Rectangle rc         = new Rectangle(Head.ShowX, 0, Width, Height);
      g.FillRectangle(B, rc);
      g.FillRectangle(EageBrush, Head.ShowX,                  92, 1,         Height);
      g.FillRectangle(EageBrush, Head.ShowX + Width - 1,      92, 1,         Height);
      g.FillRectangle(EageBrush, Head.ShowX,                  92, Width - 1, 1);


      var S                = g.Save();
      // Translates by Head.ShowX and the scroll offset SY, so templates draw at their own SY
      // values and move as SY changes. Restore at the end undoes the shift for later drawing.
      g.TranslateTransform(Head.ShowX, SY);

      if (isMouseOn)
      {
        if (MouseOnIns != null)
        {
          // CondiEndIns is resolved before ElseIns, so an end marker whose PreIns is an else
          // branch still reaches the if head. The field itself is rewritten, so LeftMouseDown also
          // sees the head.
          if (MouseOnIns is CondiEndIns)
            MouseOnIns     = MouseOnIns.PreIns;

          if (MouseOnIns is ElseIns)
            MouseOnIns     = MouseOnIns.PreIns;

          int YY           = MouseOnIns.SY;
          if (MouseOnIns.NextIns != null)
          {
            // Covers the head through the bottom of NextIns, with InsPadding0 above and below. For
            // a head at SY 175, a NextIns at 200 and a height of 20, the box starts at 170 and is
            // 200 - 175 + 20 + 10 = 55 tall.
            int Y0         = MouseOnIns.NextIns.SY - MouseOnIns.SY + MouseOnIns.NextIns.Height + InsPadding0 * 2;
            g.FillRectangle(Brushes.White,   Head.ShowX + 1, YY - InsPadding0, Width - 2, Y0);
            g.DrawRectangle(Pens.Tan,        Head.ShowX + 1, YY - InsPadding0, Width - 2, Y0);
          }
          else
          {
            g.FillRectangle(Brushes.White,   Head.ShowX + 1, YY - InsPadding0, Width - 2, MouseOnIns.Height + InsPadding0 * 2);
            g.DrawRectangle(Pens.Tan,        Head.ShowX + 1, YY - InsPadding0, Width - 2, MouseOnIns.Height + InsPadding0 * 2);
          }
        }
      }
      else
      {
      }

      // Templates are drawn in list order on top of the highlight box.
      for (int i = 0; i < C_MyInsListLength; i++)
      {
        MyIns I = C_MyInsList[i];
        I.Draw1(g);
      }
      g.Restore(S);
    }


    /// <summary>
    /// Set by MouseMove, read by Draw and LeftMouseDown, and cleared at the start of every
    /// MouseMove.
    /// </summary>
    private MyIns MouseOnIns;
    private bool isMouseDown;
    private int LastX;
    private int lastY;

    /*************************************
     * 鼠标按下
     * 开始把节点移到指令区
     * ***/
    public bool LeftMouseDown(int mX, int mY)
    {
      // Returns true whenever the pointer is over the panel, even with no template under it, so
      // the caller can treat the press as handled.
      if (ShowLogicPanel == false) return false;
      if (isMouseOn)
      {
        isMouseDown        = true;
        LastX              = mX;
        lastY              = mY;

        var Ins            = MouseOnIns;
        if (Ins != null)
        {
          // After cloning, the panel hides through the backing field, so HideEvent does not fire.
          // NeedShow lets MouseMove reopen it once the pointer passes x = Width. isMouseDown is
          // cleared again, so drag-scrolling only starts from a press on empty panel area.
          CloneNewIns(Ins);

          v_ShowLogicPanel = false;
          NeedShow         = true;

          isMouseDown      = false;
        }
        return true;
      }
      else
        return false;
    }


    /*************
     * 鼠标弹起
     * ***/
    public void LeftMouseUp(int mX, int mY)
    {
      // Ends any drag-scroll started in LeftMouseDown.
      isMouseDown          = false;
    }

    /*************************
     * 鼠标移动
     * 用来显示和隐藏面板
     * ***/
    public bool MouseMove(int mX, int mY)
    {
      // Cleared first, so a template is never left highlighted after the pointer moves off it or
      // the panel is hidden.
      MouseOnIns                = null;

      // Runs before the HeadShow and ShowLogicPanel checks, so the panel can reappear even while
      // it is hidden. It only reappears when AutoHide is off.
      if (NeedShow && mX > Width && Head.AutoHide==false)
      {
        v_ShowLogicPanel        = true;
        NeedShow                = false;
      }

      if (Head.HeadShow == false)
        return false;
      if (ShowLogicPanel == false)
        return false;

      if(isMouseDown)
      {
        // Drag-scroll moves SY by the vertical pointer change. Pressing at y 300 and moving to 280
        // lowers SY by 20.
        SY                   += mY - lastY;
        LastX                 = mX;
        lastY                 = mY;
      }

      // Uses only the x coordinate against Width. SX and Height play no part here.
      isMouseOn              = mX < Width;
      if (isMouseOn)
      {
        for (int i = 0; i < C_MyInsListLength; i++)
        {
          // Tests in scrolled coordinates, mY - SY, against a band widened by InsPadding0 on both
          // sides. With SY 0, a template at 175 and height 20 is hit for 170 < mY < 200. The loop
          // does not stop at the first hit, so when bands overlap the later entry wins.
          if (mY - SY > C_MyInsList[i].SY - InsPadding0 && mY - SY < C_MyInsList[i].SY + C_MyInsList[i].Height + InsPadding0)
          {
            MouseOnIns = C_MyInsList[i];
          }
        }
      }
      else
      {
        //移到窗口右边的时候自动隐藏
        if (Head.AutoHide == true)
          ShowLogicPanel = false;
      }
      return isMouseOn;
    }


    /********************************
     * 滚动
     * ***/
    public bool Scroll(int mX, int mY, int Delta)
    {
      if (Head.HeadShow == false)
        return false;

      if (ShowLogicPanel == false)
        return false;

      if (mX > Width)
        return false;

      // The wheel delta is added directly to SY. MouseMove then recomputes the hover target under
      // the new offset.
      SY += Delta;
      MouseMove(mX, mY);
      return true;
    }

    int SysInsLength;
    /****************
     * 清空用户自定义函数
     * */
    public void ClearModuleIns()
    {
      // Rewinds the count and the layout cursor. Old module entries stay in the array slots until
      // AddModuleIns overwrites them.
      C_MyInsListLength    = SysInsLength;
      CurrentY             = SysY;
    }

    int SysY;
    int CurrentY;

    FuncIns funci;
    /****************
     * 增加用户模块指令
     * */
    public void AddModuleIns(string Name)
    {
      // Places each module entry at StX and the running CurrentY. CurrentY then moves down by the
      // entry's height plus InsPadding1.
      funci                      = NewFuncIns("",                 Name, StX, CurrentY);
      C_MyInsList[C_MyInsListLength] = funci;
      C_MyInsListLength++;

      CurrentY += funci.Height + InsPadding1;
    }

    bool isMouseInSide(int mX, int mY)
    {
      // Half-open bounds: SX and SY are inside, SX + Width and SY + Height are outside.
      if (mX >= SX && mX < SX + Width && mY >= SY && mY < SY + Height)
        return true;
      else
        return false;
    }



    //**********************变量定义*************************
    MyIns[]         C_MyInsList;
    int             C_MyInsListLength;
    
    
    /// <summary>
    /// InsPadding0 widens hover bands and highlight boxes. InsPadding1 is the gap after each
    /// function template.
    /// </summary>
    const int       InsPadding0    =  5;
    const int       InsPadding1    = 15;
    const int       MPad           =  5;

    public Color    BackColor;
    SolidBrush      EageBrush;
    bool            isMouseOn;
    Brush           BackBrush;

    /// <summary>
    /// Every write through this property raises HideEvent. LeftMouseDown and MouseMove's reopen
    /// branch bypass it by writing v_ShowLogicPanel.
    /// </summary>
    public bool ShowLogicPanel
    {
      get { return v_ShowLogicPanel; }
      set
      {
        v_ShowLogicPanel = value;
        if (HideEvent != null)
          HideEvent();
        
      }
    }
    private bool v_ShowLogicPanel;

    public int SX, SY, Width, Height;


    private SolidBrush alphab;
    private SolidBrush onb;



    bool     NeedShow;

    /// <summary>
    /// One-shot flags for this panel instance. Only the first clone of the module-function, if,
    /// iteration and while templates posts its message through AddMesPanel.
    /// </summary>
    bool FirstAddFuncIns      = true;
    bool FirstAddIfcIns       = true;
    bool FirstAddExtIns       = true;
    bool FirstAddWhileIns     = true;

    //*************************************************
    //鼠标按下的时候增加一份新的指令
    void CloneNewIns(MyIns mi)
    {
      // Same end-marker and else resolution as in Draw, so a click on either part clones the whole
      // block.
      if (mi is CondiEndIns)
        mi = mi.PreIns;

      if (mi is ElseIns)
        mi = mi.PreIns;

      MyIns Ins;

      string Mes;

      if (mi is FuncIns)
      {
        // Each clone gets a fresh name from GUICommon.SearchName, keeps the template's message
        // text and starts at (0, 0). Every clone branch also sets isNewTick to 3.
        FuncIns F0              = NewFuncIns(GUICommon.SearchName(G.CGPanel), ((FuncIns)mi).Mes, 0, 0);
        Ins                     = F0;
        Ins.isNewTick           = 3;
        // The message is tied to identity with funci, not to the message text.
        if (mi == funci)
        {
          if (FirstAddFuncIns)
          {
            FirstAddFuncIns     = false;
            Mes                 = Language.ModuleFuncMes;
            G.CGPanel.AddMesPanel(Mes, 1, F0);
          }
        }
        G.CGPanel.myModuleList.Add(Ins);
        NL.CNode.USER_funcins(F0.Mes);
      }
      else
      if (mi is WaitIns)
      {
        WaitIns I0              = NewWaitIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);
        NL.CNode.fLOW_wait++;
      }
      else
      if (mi is IfElseIns)
      {
        IfElseIns I0            = NewIfElseIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        // The end marker gets its own SearchName call and is added right after the head. The
        // module list therefore holds the head and then its end. The clone comes from
        // NewIfElseIns, so it has no else branch.
        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        if (FirstAddIfcIns)
        {
          FirstAddIfcIns        = false;
          Mes                   = Language.IfMes;
          G.CGPanel.AddMesPanel(Mes, 1, I0);
        }
        G.CGPanel.myModuleList.Add(WI);
        NL.CNode.fLOW_if++;
      }
      else
      if (mi is ExtIns)
      {
        // Follows the same head-then-end pattern. Unlike the if, while, loop and forever branches,
        // it changes no NL.CNode counter.
        ExtIns I0               = NewExtIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        if (FirstAddExtIns)
        {
          FirstAddExtIns        = false;
          Mes                   = Language.I_IterMes;
          G.CGPanel.AddMesPanel(Mes, 1, I0);
        }
        G.CGPanel.myModuleList.Add(WI);
      }
      else
      if (mi is ForeverIns)
      {
        ForeverIns I0           = NewForeverIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        G.CGPanel.myModuleList.Add(WI);
        NL.CNode.fLOW_forever++;
      }
      else
      if (mi is LoopIns)
      {
        LoopIns I0              = NewLoopIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        G.CGPanel.myModuleList.Add(WI);
        NL.CNode.fLOW_loop++;
      }
      else
      if(mi is WhileIns)
      {
        WhileIns I0             = NewWhileIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        if (FirstAddWhileIns)
        {
          FirstAddWhileIns      = false;
          Mes                   = Language.I_WhileMes;
          G.CGPanel.AddMesPanel(Mes, 1, I0);
        }
        G.CGPanel.myModuleList.Add(WI);
        NL.CNode.fLOW_while++;
      }
      else
      if(mi is UserFunctionIns)
      {
        // Builds the pair the same way and changes no NL.CNode counter.
        UserFunctionIns I0      = NewUserFunctionIns(GUICommon.SearchName(G.CGPanel), 0, 0);
        Ins                     = I0;
        Ins.isNewTick           = 3;
        G.CGPanel.myModuleList.Add(Ins);

        CondiEndIns WI          = I0.InsEnd;
        WI.Name                 = GUICommon.SearchName(G.CGPanel);
        WI.isNewTick            = 3;
        G.CGPanel.myModuleList.Add(WI);
      }
      else
      {
        // For any other type, Ins stays unassigned and nothing is added to the module list.
        Warning.BUG("未知的指令类型: " + mi.GetType());
      }
    }




    //********************创建指令*******************
    public UserFunctionIns NewUserFunctionIns(string Name, int x, int y)
    {
      UserFunctionIns I0 = new n_UserFunctionIns.UserFunctionIns();
      I0.SetUserValue(Name,        null,  Language.FlashTimes,    x, y, 0, true);
      CondiEndIns WI     = new n_CondiEndIns.CondiEndIns();
      WI.SetUserValue(Name,        null,                  x, y + I0.Height + 5, 0);
      WI.CanLinked       = false;
      WI.InsStart        = I0;

      I0.InsEnd          = WI;
      I0.NextIns         = WI;

      WI.PreIns          = I0;

      return I0;
    }

    /// <summary>
    /// Builds a single instruction with no end marker. Mes carries the full signature text.
    /// </summary>
    private FuncIns NewFuncIns(string Name, string Mes,                                         int x, int y)
    {
      FuncIns I0         = new FuncIns();
      I0.SetUserValue(Name,        null,                   Mes,  x, y, 0);

      return I0;
    }

    private WaitIns NewWaitIns(string Name,                                                     int x, int y)
    {
      WaitIns I0         = new WaitIns();
      I0.SetUserValue(Name,        null,                 "?bool",    x, y, 0);

      return I0;
    }


    /// <summary>
    /// Produces the same head-to-end chain as the loop and forever factories, with a ?bool value on
    /// the head.
    /// </summary>
    private WhileIns NewWhileIns(string Name,                                                   int x, int y)
    {
      WhileIns           I0   = new WhileIns();
      I0.SetUserValue(Name,        null,                 "?bool",    x, y, 0);

      CondiEndIns        WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                        x, y + I0.Height + 5, 0);

      I0.InsEnd          = WI;

      I0.NextIns         = WI;

      WI.PreIns          = I0;
      WI.InsStart        = I0;
      return I0;
    }


    /// <summary>
    /// Builds a three-part chain: if, then else, then end. The else sits at y + h + 5 and the end
    /// at y + 2h + 10. Both the else and the end point back to the if through InsStart.
    /// </summary>
    private IfElseIns NewIfElseIns0(string Name,                                                int x, int y)
    {
      IfElseIns               I0   = new IfElseIns();
      I0.SetUserValue(Name,        null,                 "?bool",    x, y, 0);

      ElseIns                 E0   = new ElseIns();
      E0.SetUserValue(Name,        null,                        x, y + I0.Height + 5, 0);

      CondiEndIns             WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                        x, y + I0.Height * 2 + 10, 0);

      I0.InsEnd          = WI;
      WI.InsStart        = I0;
      I0.ElseIns         = E0;
      E0.InsStart        = I0;
      E0.InsEnd          = WI;

      I0.NextIns         = E0;

      E0.PreIns          = I0;
      E0.NextIns         = WI;
      WI.PreIns          = E0;

      return I0;
    }

    /// <summary>
    /// Builds an if with ElseIns null, so NextIns goes straight from the head to the end marker.
    /// </summary>
    private IfElseIns NewIfElseIns(string Name,                                                   int x, int y)
    {
      IfElseIns               I0   = new IfElseIns();
      I0.SetUserValue(Name,        null,                 "?bool",    x, y, 0);

      CondiEndIns             WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                        x, y + I0.Height + 5, 0);

      I0.InsEnd                    = WI;
      WI.InsStart                  = I0;

      I0.ElseIns                   = null;

      I0.NextIns                   = WI;
      WI.PreIns                    = I0;

      return I0;
    }



    private ForeverIns NewForeverIns(string Name,                                               int x, int y)
    {
      ForeverIns              I0   = new ForeverIns();
      I0.SetUserValue(Name,        null,                        x, y, 0);

      CondiEndIns             WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                        x, y + I0.Height + 5, 0);

      I0.InsEnd                    = WI;

      I0.NextIns                   = WI;

      WI.PreIns                    = I0;
      WI.InsStart                  = I0;

      return I0;
    }

    /// <summary>
    /// Same head-and-end layout as the forever factory, with ?int32 as the head's value.
    /// </summary>
    private LoopIns NewLoopIns(string Name,                                                     int x, int y)
    {
      LoopIns                 I0   = new LoopIns();
      I0.SetUserValue(Name,        null,                  "?int32",    x, y, 0);

      CondiEndIns             WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                         x, y + I0.Height + 5, 0);

      I0.InsEnd                    = WI;

      I0.NextIns                   = WI;

      WI.PreIns                    = I0;
      WI.InsStart                  = I0;

      return I0;
    }

    /// <summary>
    /// Same layout again, with ?module as the head's value.
    /// </summary>
    private ExtIns NewExtIns(string Name,                                                       int x, int y)
    {
      ExtIns                  I0   = new ExtIns();
      I0.SetUserValue(Name,        null,                  "?module",    x, y, 0);

      CondiEndIns             WI   = new CondiEndIns();
      WI.SetUserValue(Name,        null,                         x, y + I0.Height + 5, 0);

      I0.InsEnd                    = WI;

      I0.NextIns                   = WI;

      WI.PreIns                    = I0;
      WI.InsStart                  = I0;

      return I0;
    }


    const int      PerHeight        = 20;
  }
}
