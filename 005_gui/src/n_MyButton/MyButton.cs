/*
 * Draws a rounded button inside its owner panel and reports presses. MouseMove sets the inherited
 * hover flag, and Draw uses that flag to choose the highlight or the normal brushes and font.
 * MouseDown and MouseUp call MyMouseDown or MyMouseUp only when the point falls on the button.
 */
using System.Drawing;
using n_MyControl;
using n_Shape;
using n_MyPanel;

namespace n_MyButton
{
  public class MyButton:MyControl
  {
    public delegate void deleMouseDown(object sender);
    public MyButton.deleMouseDown MyMouseDown;
    public delegate void deleMouseUp(object sender);
    public MyButton.deleMouseUp MyMouseUp;

    public MyButton(MyPanel vowner):base(vowner)
    {
      // These values override the base 50x25 size and colours; if AutoSize is set, a later Text
      // assignment replaces Width with the measured text width.
      Width=40;
      Height=20;

      FrameColor=Color.DarkBlue;
      hFrameColor=Color.Blue;

      BackColor=Color.LightGray;
      hBackColor=Color.White;
      ForeColor=Color.Black;
      hForeColor=Color.Blue;
    }
    public override void TextChanged(){}
    public override void KeyPress(char c){}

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

      RectangleF rf;
      System.Drawing.Drawing2D.GraphicsPath gpath;

      // Control coordinates are relative to the panel, so the owner's X and Y are added; a 40x20
      // button at (5,40) in a panel at (100,100) fills (105,140) to (145,160).
      rf=new RectangleF(f_x+X,f_y+Y,Width,Height);
      gpath=n_Shape.Shape.CreateRoundedRectanglePath(rf);
      g.FillPath(back,gpath);
      g.DrawPath(frame,gpath);

      // The text rectangle grows by 10 on every side but keeps the same centre, which gives
      // centred text 20 more units of room each way.
      RectangleF rf2=new RectangleF(f_x+X-10,f_y+Y-10,Width+20,Height+20);

      StringFormat sf=new StringFormat();
      sf.Alignment=StringAlignment.Center;
      sf.LineAlignment=StringAlignment.Center;
      g.DrawString(Text,vFont,ter,rf2,sf);

    }

    public override void MouseDown(float mX,float mY)
    {
      // Only presses within the button's bounds, edges included, reach MyMouseDown.
      if(!MouseIsInside(mX,mY))return;
      if(MyMouseDown!=null)
        MyMouseDown(this);
    }

    public override void MouseUp(float mX,float mY)
    {
      if(!MouseIsInside(mX,mY))return;
      if(MyMouseUp!=null)
        MyMouseUp(this);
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
