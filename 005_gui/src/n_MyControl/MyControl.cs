/*
 * Holds the state and drawing resources shared by the panel controls: position and size, text with
 * optional auto width and one-shot change suppression, normal and hover pens, brushes and fonts,
 * and a hover flag whose setter raises enter and leave callbacks. Subclasses supply drawing, key
 * handling and mouse handling through the abstract members. The static FocusObject is shared by
 * every control, so whichever one sets it holds keyboard focus for all.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyPanel;
using n_GUIset;

namespace n_MyControl
{
  public abstract class MyControl
  {
    static public MyControl FocusObject=null;
    
    public float X;
    public float Y;
    public float Width;
    public float Height;
    public bool AutoSize;
    
    /// <summary>
    /// When true, the next Text assignment skips TextChanged and clears the flag, so it covers
    /// exactly one set.
    /// </summary>
    public bool ignoreTextChanged;
    
    string vvText;
    
    public bool Visible;
    
    public int iMes;
    public string sMes;
    public bool bMes;
    
    Color vvFrameColor;
    protected Pen hFramePen;
    protected Pen FramePen;
    Color vvhFrameColor;
    
    Color vvBackColor;
    protected SolidBrush BackBrush;
    Color vvhBackColor;
    protected SolidBrush hBackBrush;
    
    Color vvForeColor;
    protected SolidBrush ForeBrush;
    Color vvhForeColor;
    protected SolidBrush hForeBrush;
    
    protected MyPanel owner;
    
    bool vvisMouseOn;
    protected Font Font;
    protected Font hFont;

    /// <summary>
    /// Alpha applied to the back and fore colours; each of those setters builds its brush from the
    /// current value, so this must be set first.
    /// </summary>
    int Opacity;
    
    public string Text
    {
      get{return vvText;}
      set
      {
        vvText=value;
        if(AutoSize){
          // Width is taken from the bold hover font and truncated to whole units; AutoSize must
          // stay false until hFont exists.
          Width=(int)n_GUIset.GUIset.mg.MeasureString(vvText,hFont).Width;
        }
        if(ignoreTextChanged){ignoreTextChanged=false;return;}
        TextChanged();
      }
    }
    
    public Color FrameColor
    {
      set{
        // Frame colours keep only R, G and B, so frame pens are opaque whatever alpha the input
        // had.
        vvFrameColor=Color.FromArgb((int)value.R,(int)value.G,(int)value.B);
        FramePen=new Pen(vvFrameColor);
      }
    }
    public Color hFrameColor
    {
      set{
        vvhFrameColor=Color.FromArgb((int)value.R,(int)value.G,(int)value.B);
        hFramePen=new Pen(vvhFrameColor);
      }
    }

    public Color BackColor
    {
      set{
        // Fill and text colours use Opacity as alpha in place of the input's own alpha; with the
        // default 190 they are partly transparent.
        vvBackColor=Color.FromArgb(Opacity,(int)value.R,(int)value.G,(int)value.B);
        BackBrush=new SolidBrush(vvBackColor);
      }
    }
    public Color hBackColor
    {
      set{
        vvhBackColor=Color.FromArgb(Opacity,(int)value.R,(int)value.G,(int)value.B);
        hBackBrush=new SolidBrush(vvhBackColor);
      }
    }

    public Color ForeColor
    {
      set{
        vvForeColor=Color.FromArgb(Opacity,(int)value.R,(int)value.G,(int)value.B);
        ForeBrush=new SolidBrush(vvForeColor);
      }
    }
    public Color hForeColor
    {
      set{
        vvhForeColor=Color.FromArgb(Opacity,(int)value.R,(int)value.G,(int)value.B);
        hForeBrush=new SolidBrush(vvhForeColor);
      }
    }

    public bool isMouseOn
    {
      get{
        return vvisMouseOn;
      }
      set{
        // Callbacks fire only on a change: true to false raises MyMouseLeave, false to true raises
        // MyMouseEnter, and setting the same value again raises nothing.
        if(vvisMouseOn && !value){
          if(MyMouseLeave!=null)
            MyMouseLeave(this);
        }
        
        if(!vvisMouseOn && value){
          if(MyMouseEnter!=null)
            MyMouseEnter(this);
        }

        vvisMouseOn=value;
      }
    }
    
    public MyControl(MyPanel vowner)
    {
      owner=vowner;
      // This is set before the colour setters below because they read it; if it came later, the
      // fill colours would get alpha 0.
      Opacity=190;
      Visible=true;
      // Assigning Text here already calls the subclass TextChanged, before the subclass
      // constructor body has run.
      Text="";

      X=0;
      Y=0;
      Width=50;
      Height=25;
      
      iMes=0;
      sMes=null;
      bMes=false;
      
      AutoSize=false;
      ignoreTextChanged=false;
      
      isMouseOn=false;
      Font =new Font ("微软雅黑",10,FontStyle.Regular);
      hFont=new Font ("微软雅黑",10,FontStyle.Bold);
      
      FrameColor=Color.Gray;
      hFrameColor=Color.White;
      
      BackColor=Color.Gray;
      hBackColor=Color.DarkGray;
      
      ForeColor=Color.Black;
      hForeColor=Color.DarkBlue;
    }

    public bool MouseIsInside(float mX,float mY){
      // Bounds are inclusive and compared with X and Y alone, so mX and mY must be in the same
      // panel-relative space that Draw offsets by the owner's position.
      if(mX>=X && mX<=X+Width && mY>=Y &&mY<=Y+Height)
        return true;
      else
        return false;
    }

    // abstract member ------------------------------
    public abstract void TextChanged();
    public abstract void KeyPress(char c);
    public abstract void Draw(Graphics g);
    public abstract void MouseDown(float mX, float mY);
    public abstract void MouseUp  (float mX, float mY);
    public abstract void MouseMove(float mX, float mY);

    public delegate void deleMouseEnter(object sender);
    public delegate void deleMouseLeave(object sender);
    
    public deleMouseEnter MyMouseEnter;
    public deleMouseLeave MyMouseLeave;
  }
}
