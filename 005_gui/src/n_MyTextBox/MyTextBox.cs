/*
 * Implements an editable text field drawn inside a panel. A click takes the shared focus, places
 * and shows the ImagePanel.MyTextBox editor over the field, and starts a 300 ms timer that blinks
 * the field while it keeps focus. KeyPress edits Text around the current selection, and each
 * resulting Text change is passed to MyTextChanged listeners unless suppressed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyControl;
using n_MyPanel;
using n_SG;
using n_GUIset;
using n_Shape;
using n_ImagePanel;
using n_CharType;

namespace n_MyTextBox
{
  public class MyTextBox : MyControl
  {
    public delegate void deleTextChanged(object sender);
    public MyTextBox.deleTextChanged MyTextChanged; 

    System.Windows.Forms.Timer t;
    int SelectStart;
    int SelectLength;
    /// <summary>
    /// The timer toggles this while the field has focus; Draw uses it to switch between the two
    /// blink colours and to show the prompt box.
    /// </summary>
    bool isFocusHighLight;

    Font MessageTextFont;

    public bool isName;

    public bool isNumber;    // 必须是数字, 可以带小数点

    public MyTextBox(MyPanel vowner,string vText):base(vowner)
    {
      MessageTextFont=new Font("宋体",15,FontStyle.Bold);
      
      ForeColor=Color.Black; 
      hForeColor=Color.Black;

      FrameColor=Color.Gray;
      hFrameColor=Color.OrangeRed;
      
      hBackColor=Color.White;
      BackColor=Color.LightGray;
      
      AutoSize=false;
      // Suppresses TextChanged for the initial text; the setter clears the flag itself after one
      // use.
      ignoreTextChanged=true;
      Text=vText;
      ignoreTextChanged=false;

      isName=false;
      isNumber=false;

      SelectStart=0;SelectLength=0;
      isFocusHighLight=false;
      t=new System.Windows.Forms.Timer();
      t.Interval=300;
      t.Enabled=false;
      t.Tick+=new System.EventHandler(TimerTick);
    }

    void TimerTick(object sender, System.EventArgs e)
    {
      // Focus is checked on every tick; once another control holds FocusObject, the timer stops
      // itself and clears the blink state.
      if(FocusObject==this)
      {
        isFocusHighLight=!isFocusHighLight;
      }else
      {
        isFocusHighLight=false;
        t.Enabled=false;
      }
      
      G.CGPanel.Invalidate();
    }

    public override void TextChanged(){
      if(MyTextChanged!=null)
      {
        if(ignoreTextChanged){
          return;
        }
        MyTextChanged(this);
      }
    }

    public override void KeyPress(char c)
    {
      string t1,t2;
      // Text is split around the selection, t1 before it and t2 after it, so the selected span
      // gets replaced; for "abcd" with SelectStart 1 and SelectLength 2, t1 is "a" and t2 is "d",
      // and typing x gives "axd".
      if(SelectStart==Text.Length)
      {
        t1=Text;
        t2="";
      }else
      {
        t1=Text.Remove(SelectStart);
        t2=Text.Remove(0,SelectStart+SelectLength);
      }

      if(c=='\b')
      {
        if(t1.Length!=0){
          // Backspace deletes the character before the selection as well as the selection itself;
          // when t1 is empty, only the selection goes.
          t1=t1.Remove(t1.Length-1,1);
        }
      }else if(c=='\r')
      {
      }else if(c<' ')
      { 
        // do nothing 
      }else
      {
        // A rejected character returns before Text is rebuilt, so the text and selection stay as
        // they were.
        if(isName){
          if(!CharType.isLetterOrNumber(c))
            return;
        }
        if(isNumber){
          // isNumber accepts whatever CharType.isLetterOrNumber accepts, plus '-' and '.'.
          if(!CharType.isLetterOrNumber(c) && c!='-' && c!='.')
            return;
        }
        t1=t1+c;
      }

      // Control characters, Enter included, add nothing, but the selected span is still dropped;
      // afterwards the caret sits at the end with no selection.
      Text=t1+t2;
      SelectStart=Text.Length;SelectLength=0;
    }

    public override void Draw(Graphics g)
    {
      float f_x=owner.X;
      float f_y=owner.Y;

      Brush back,ter;
      Pen frame;
      Font vFont;

      if(isMouseOn)
      {
        back=hBackBrush;
        ter=hForeBrush;
        frame=hFramePen;
        vFont=hFont;
      }else
      {
        back=BackBrush;
        ter=ForeBrush;
        frame=FramePen;
        vFont=Font;
      }

      vFont=this.Font;

      // A focused field gets a gray fill regardless of hover.
      if(FocusObject==this){
        back=Brushes.Gray;
      }
      if(isFocusHighLight){
      }
      RectangleF rf=new RectangleF(X,Y,Width,Height);
      g.FillRectangle(back,f_x+X,f_y+Y,Width,Height);
      g.DrawRectangle(frame,f_x+X,f_y+Y,Width,Height);

      // SelectStart is 0 right after MouseDown and stays there until a key moves the caret to the
      // end, so the blinking and prompt appear only in that state; the prompt box sits 30 units to
      // the right of the field and spans three field heights centred on it.
      if(SelectStart==0 && FocusObject==this)
      {
        if(isFocusHighLight){
          g.DrawString(Text,vFont,Brushes.OrangeRed,f_x+X,f_y+Y+5);
          g.FillRectangle(Brushes.PeachPuff,f_x+X+Width+30,f_y+Y-Height,150,Height*3);
          g.DrawRectangle(Pens.OrangeRed,f_x+X+Width+30,f_y+Y-Height,150,Height*3);
          g.DrawString("请通过键盘输入信息",vFont,Brushes.OrangeRed,f_x+X+Width+40,f_y+Y+1);
        }else{
          g.DrawString(Text,vFont,Brushes.WhiteSmoke,f_x+X,f_y+Y+5);
        }
      }else{
        g.DrawString(Text,vFont,ter,f_x+X,f_y+Y+5);
      }
    }

    public override void MouseDown(float mX,float mY)
    {
      if(!MouseIsInside(mX,mY))return;

      isMouseOn=false;

      FocusObject=this;
      // The screen position scales panel coordinates by AScale/1024; with AScale 2048, StartX 0, X
      // 5 and owner.X 100, this gives (0+5+100+1)*2 = 212.
      float fX=(G.CGPanel.StartX+X+owner.X+1)*ImagePanel.AScale/1024f;
      float fY=(G.CGPanel.StartY+Y+owner.Y+1)*ImagePanel.AScale/1024f;

      // The font index uses integer division and comes to 110 when AScale is 1024.
      ImagePanel.MyTextBox.Font=SG.MString.font[110*ImagePanel.AScale/1024];
      ImagePanel.MyTextBox.Width=(int)((Width-1)*ImagePanel.AScale/1024f);
      ImagePanel.MyTextBox.Height=(int)((Height-1)*ImagePanel.AScale/1024f);
      ImagePanel.MyTextBox.Location=new System.Drawing.Point((int)fX,(int)fY);
      ImagePanel.MyTextBox.Text=Text;
      ImagePanel.MyTextBox.Visible=true;
      ImagePanel.MyTextBox.Focus();
      ImagePanel.MyTextBox.SelectAll();

      // The whole text counts as selected, so the first key typed replaces it.
      SelectStart=0;
      SelectLength=Text.Length;
      t.Enabled=true;
    }

    public override void MouseUp(float mX,float mY)
    {
    }

    public override void MouseMove(float mX,float mY)
    {
      if(MouseIsInside(mX,mY)){
        isMouseOn=true;
      }else
        isMouseOn=false;
    }
  }
}
