/*
 * Shows a text string at its position inside the owner panel; keys and clicks do nothing, and only
 * MouseMove updates the inherited hover flag.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using n_MyControl;
using n_Shape;
using n_MyPanel;

namespace n_MyLabel
{
  public class MyLabel:MyControl
  {
    public MyLabel(MyPanel vowner,string vText):base(vowner)
    {
      BackColor=Color.Green;
      Text=vText;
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

      back=BackBrush;
      ter=ForeBrush;
      frame=FramePen;
      vFont=Font;

      RectangleF rf;
      System.Drawing.Drawing2D.GraphicsPath gpath;

      rf=new RectangleF(f_x+X,f_y+Y,Width,Height);
      gpath=n_Shape.Shape.CreateRoundedRectanglePath(rf);

      // Only the text is drawn, with its top-left corner at the panel-offset position, and the
      // normal brush and font are used whatever the hover state.
      g.DrawString(Text,vFont,ter,f_x+X,f_y+Y);
    }

    public override void MouseDown(float mX,float mY)
    {
      if(!MouseIsInside(mX,mY))return;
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
