/*
 * Builds a fixed palette of ten colours. Each colour is held as three pens, of widths 5, 3 and 1,
 * in three parallel static arrays, so one index picks the same colour at every width. The arrays
 * stay null until Init runs, so Init has to be called before any of them is read. Each call
 * allocates fresh arrays and fresh pens.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace n_HardModule
{
    public static class PortPenList
    {
       /// <summary>
       /// Sets the length of all three arrays, but Init fills indexes 0 to 9 by hand. A smaller
       /// value makes Init throw IndexOutOfRangeException, and a larger one leaves the extra slots
       /// null.
       /// </summary>
       public const int Number = 10;
       /// <summary>
       /// Holds the widest pens (5 px), drawn at alpha vAlpha.
       /// </summary>
       public static Pen[] ZZXXLinePen;
       /// <summary>
       /// Holds the middle pens (3 px), with the same alpha as ZZXXLinePen.
       /// </summary>
       public static Pen[] BackLinePen;
       /// <summary>
       /// Holds the thinnest pens (1 px), drawn at the higher alpha vAlpha0, so they are more
       /// opaque than the other two widths.
       /// </summary>
       public static Pen[] ForeLinePen;
       public static void Init()
       {
           ZZXXLinePen  = new Pen[Number];
           BackLinePen  = new Pen[Number];
           ForeLinePen  = new Pen[Number];
           // Alpha is on the 0 to 255 scale: 200 gives the 5 px and 3 px pens some transparency,
           // while 240 for the 1 px pens is nearly opaque.
           int vAlpha = 200;
           int vAlpha0 = 240;

           // Each block of three lines reuses one RGB triple across the three arrays, so only
           // alpha and width differ within a palette entry.
           ZZXXLinePen[0] = new Pen(Color.FromArgb(vAlpha, 64, 64, 64),5);         //黑色     
           BackLinePen[0] = new Pen(Color.FromArgb(vAlpha, 64, 64, 64),3);        
           ForeLinePen[0] = new Pen(Color.FromArgb(vAlpha0, 64, 64, 64),1);   
      
           ZZXXLinePen[1] = new Pen(Color.FromArgb(vAlpha, 128, 64, 64),5);
           BackLinePen[1] = new Pen(Color.FromArgb(vAlpha, 128, 64, 64),3);        
           ForeLinePen[1] = new Pen(Color.FromArgb(vAlpha0, 128, 64, 64),1);        
                                                                                   
           ZZXXLinePen[2] = new Pen(Color.FromArgb(vAlpha, 240, 64, 64),5);
           BackLinePen[2] = new Pen(Color.FromArgb(vAlpha, 240, 64, 64),3);        
           ForeLinePen[2] = new Pen(Color.FromArgb(vAlpha0, 240, 64, 64),1);        
                                                                                   
           ZZXXLinePen[3] = new Pen(Color.FromArgb(vAlpha, 230, 128, 64),5);       //橙色 
           BackLinePen[3] = new Pen(Color.FromArgb(vAlpha, 230, 128, 64),3);      
           ForeLinePen[3] = new Pen(Color.FromArgb(vAlpha0, 230, 128, 64),1);     
                                                                                 
           ZZXXLinePen[4] = new Pen(Color.FromArgb(vAlpha, 190, 190, 20),5);       //黄色  
           BackLinePen[4] = new Pen(Color.FromArgb(vAlpha, 190, 190, 20),3);      
           ForeLinePen[4] = new Pen(Color.FromArgb(vAlpha0, 190, 190, 20),1);     
                                                                                 
           ZZXXLinePen[5] = new Pen(Color.FromArgb(vAlpha, 84, 220, 84),5);        //绿色  
           BackLinePen[5] = new Pen(Color.FromArgb(vAlpha, 84, 220, 84),3);       
           ForeLinePen[5] = new Pen(Color.FromArgb(vAlpha0, 84, 220, 84),1);      
                                                                                 
           ZZXXLinePen[6] = new Pen(Color.FromArgb(vAlpha, 30, 210, 210),5);       //青色  
           BackLinePen[6] = new Pen(Color.FromArgb(vAlpha, 30, 210, 210),3);      
           ForeLinePen[6] = new Pen(Color.FromArgb(vAlpha0, 30, 210, 210),1);     
                                                                                 
           ZZXXLinePen[7] = new Pen(Color.FromArgb(vAlpha, 64, 64, 240),5);
           BackLinePen[7] = new Pen(Color.FromArgb(vAlpha, 64, 64, 240),3);       
           ForeLinePen[7] = new Pen(Color.FromArgb(vAlpha0, 64, 64, 240),1);      
                                                                                 
           ZZXXLinePen[8] = new Pen(Color.FromArgb(vAlpha, 200, 64, 240),5);       //紫色 
           BackLinePen[8] = new Pen(Color.FromArgb(vAlpha, 200, 64, 240),3);      
           ForeLinePen[8] = new Pen(Color.FromArgb(vAlpha0, 200, 64, 240),1);     
                                                                                 
           // Index 9 is the last slot that Number allows.
           ZZXXLinePen[9] = new Pen(Color.FromArgb(vAlpha, 135, 140, 145),5);      //灰色 
           BackLinePen[9] = new Pen(Color.FromArgb(vAlpha, 135, 140, 145),3);     
           ForeLinePen[9] = new Pen(Color.FromArgb(vAlpha0, 135, 140, 145),1);    
       }
    }
}
