/*
 * Draws a vertically scrollable description panel: an optional column of images, then the module
 * heading and text from MM, then one heading and text block per member entry. A running y cursor
 * lays the parts out top to bottom, and text wraps to a width derived from GWidth. StartY is the
 * scroll offset, changed by the wheel and by left-button dragging and applied as a translate at
 * the start of each paint. MM, GWidth and the image list must be set by the caller, and
 * SetImageList does not repaint by itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

using n_GUIcoder;
using n_GUIset;
using n_HardModule;

namespace n_MesPanel
{
   public class MesPanel : Panel
   {
       /// <summary>
       /// Vertical offset in pixels added to everything drawn. Raising it moves the content down.
       /// </summary>
       public int StartY;
       /// <summary>
       /// Text wraps at GWidth - 60 pixels, while images are limited by the control's own Width -
       /// 40 instead.
       /// </summary>
       public int GWidth;
       /// <summary>
       /// Drag state, kept between MouseDown, MouseMove and MouseUp.
       /// </summary>
       bool LeftPress;
       int LastY;

       public ModuleMessage MM;
       /// <summary>
       /// Null means no image section, and the 20 px gap that follows the images is skipped too.
       /// </summary>
       Image[] ModuleImageList;

       /// <summary>
       /// These static fonts are replaced each time any MesPanel is constructed, so all instances
       /// share the latest pair.
       /// </summary>
       public static Font extendFont; 
       public static Font extendHeadFont; 

       public MesPanel() 
       { 
         BorderStyle = BorderStyle.None;
         BackColor = Color.Black;
         // Double buffering with all painting done in WM_PAINT keeps the frequent repaints from
         // dragging and scrolling from flickering.
         SetStyle(
           ControlStyles.UserPaint       |  
           ControlStyles.ResizeRedraw    |
           ControlStyles.SupportsTransparentBackColor   |
           ControlStyles.AllPaintingInWmPaint   | 
           ControlStyles.OptimizedDoubleBuffer  
           ,
          true);

          Dock = DockStyle.Fill;
          this.ImeMode = ImeMode.NoControl;

          MouseMove += UserMouseMove;
          MouseUp += UserMouseUp;
          MouseDown += UserMouseDown;
          MouseWheel += MyMouseWheel;

          extendFont = new Font("微软雅黑", 11.0f);
          extendHeadFont = new Font("微软雅黑", 12.0f,FontStyle.Bold);
       } 

       protected override void OnPaint(PaintEventArgs e) 
       { 
            if(MM == null) return;

            Graphics g = e.Graphics;
            g.TranslateTransform(0,StartY); 

            g.Clear(Color.WhiteSmoke);

            // Layout cursor: each drawn part advances VY by its height plus spacing.
            int VY = 20;
            int VWidth = GWidth - 20 - 20;

            if (ModuleImageList != null) 
            {
                for(int i = 0;i < ModuleImageList.Count();i++) 
                {
                    int  ImageWidth  = ModuleImageList[i].Width; 
                    int  ImageHeight = ModuleImageList[i].Height; 

                    // Wide images are scaled down, keeping the aspect ratio. For example, an
                    // 800x600 image in a 440 px panel becomes 400x300, drawn at x = (440 - 400) /
                    // 2 = 20.
                    if(ImageWidth > (Width - 40)) 
                    {
                        ImageWidth   = Width - 40; 
                        ImageHeight  = ModuleImageList[i].Height * ImageWidth / ModuleImageList[i].Width; 
                    }

                    g.DrawImage(ModuleImageList[i],(Width - ImageWidth)/2,VY,ImageWidth,ImageHeight); 
                    VY += (ImageHeight + 10);
                }
                VY += 20; 
            }

            // VY advances a fixed 20 px after each heading, not the font's measured height.
            g.DrawString( MM.UserName + ":",extendHeadFont,Brushes.DarkRed,20.0f,VY); 
            VY += 20; 

            // The width limit makes the measurement wrap. With GWidth 500 the text wraps at 440 px
            // and is drawn from x = 40.
            SizeF  VMSize = GUIset.mg.MeasureString(MM.ModuleMes,extendFont,VWidth-20);
            System.Drawing.RectangleF VRect0 = new System.Drawing.RectangleF(40.0f, VY, VMSize.Width, VMSize.Height);
            g.DrawString( MM.ModuleMes,extendFont,Brushes.DimGray, VRect0); 
            VY += (int)VMSize.Height; 

            for(int i = 0;i < MM.MemberMesList.Count();i++) 
            {
                // Members whose UserName starts with "OS_" are skipped entirely.
                if(MM.MemberMesList[i].UserName.StartsWith("OS_")) continue;

                // A Type with a third underscore part equal to "old" is skipped. For example,
                // "a_b_old" is skipped, but "a_old" has only two parts and is shown.
                string[] vl = MM.MemberMesList[i].Type.Split('_');
                if(vl.Length >= 3 && vl[2] == "old") continue;

                VY += 5;
                // Entries named "split" get no heading; their text is drawn green, followed by an
                // extra 20 px gap.
                if(MM.MemberMesList[i].InnerName != "split") g.DrawString( MM.MemberMesList[i].UserName + ":",extendHeadFont,Brushes.Blue,20.0f,VY); 

                VMSize = GUIset.mg.MeasureString( MM.MemberMesList[i].Mes,extendFont,VWidth-20);

                System.Drawing.RectangleF VRect1;
                string vOut;
                // A leading ':' puts the text on the heading's own line, right after it at x = 20
                // plus the heading width, with the colon removed. VY then advances only 20 px, not
                // the text's measured height.
                if(MM.MemberMesList[i].Mes.StartsWith(":"))
                {
                    int vlen =  (int)GUIset.mg.MeasureString( MM.MemberMesList[i].UserName + ":",extendHeadFont).Width;
                    VRect1 = new System.Drawing.RectangleF(20+vlen,VY,VMSize.Width,VMSize.Height);
                    VY += 20;
                    vOut = MM.MemberMesList[i].Mes.Remove(0,1);
                }
                else
                {
                    // Otherwise the text goes under the heading at x = 40, and VY advances by its
                    // measured height.
                    VY += 20;
                    VRect1 = new System.Drawing.RectangleF(40,VY,VMSize.Width,VMSize.Height);
                    vOut = MM.MemberMesList[i].Mes;
                    VY += (int)VMSize.Height; 
                }

                if(MM.MemberMesList[i].InnerName != "split") g.DrawString( vOut,extendFont,Brushes.DimGray,VRect1);
                else {g.DrawString( vOut,extendFont,Brushes.ForestGreen, VRect1); VY += 20; }
            }
       }

       /// <summary>
       /// FileList is comma-separated, and each name is appended to BaseName with no separator
       /// added. An empty FileList clears the images. Image.FromFile throws if a file cannot be
       /// loaded.
       /// </summary>
       public void SetImageList(string BaseName,string FileList)
       {
          if(FileList != "")
          {
             string[] vlist = FileList.Split(',');
             ModuleImageList  = new Image[vlist.Length];
             for(int i = 0;i < vlist.Length;i++)
             {
                ModuleImageList[i] = Image.FromFile(BaseName + vlist[i]);
             }
          }
          else
          {
             ModuleImageList  = null;
          }

       }

       /// <summary>
       /// Each wheel event scrolls a fixed 50 px whatever the size of Delta; rolling away from the
       /// user moves the content down.
       /// </summary>
       void MyMouseWheel(object sender,MouseEventArgs e)
       {
           if(e.Delta > 0) StartY += 50;
           else StartY-= 50;
           this.Invalidate();
       }

       void UserMouseDown(object sender,MouseEventArgs e)
       {
           if(e.Button == MouseButtons.Left) 
           {
             LastY = e.Y;
             LeftPress = true;
           }

           this.Invalidate();
           // Taking focus on click lets the panel receive later MouseWheel events.
           this.Focus();
       }

       void UserMouseUp(object sender,MouseEventArgs e)
       {
           if(e.Button == MouseButtons.Left) 
           {
             LeftPress = false;
           }

           this.Invalidate();
       }

       void UserMouseMove(object sender,MouseEventArgs e)
       {
           if(LeftPress) 
           {
              // Adds the cursor's movement since the last event, so the content follows the
              // pointer. Dragging down 30 px raises StartY by 30.
              StartY += (e.Y - LastY);
              LastY = e.Y;
              this.Invalidate();
           }	
       }
   }
}
