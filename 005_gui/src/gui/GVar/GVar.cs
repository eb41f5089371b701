/*
 * Defines the canvas object for a variable: an int32, fix, bool or music badge, or an image
 * thumbnail for bitmap and font variables. SetUserValue fills the fields, picks the editing panel
 * and sizes the object. For bitmaps it also rewrites an older Value header. During simulation,
 * Draw1 reads the variable's bytes from UserModule.BASE at the address that ResetSim looked up.
 * MouseDown1, MouseMove1 and MouseUp1 share isMousePress and the start and last positions to drag
 * the object with grid snapping. isNewTick suppresses drawing and steers the first moves after
 * creation.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using n_MyObject;
using n_ConstString;
using n_MainSystemData;
using n_VarList;
using n_VarPanel;
using n_UserModule;
using n_VersionConvert;
using n_Common;
using n_Language;
using n_GUIset;
using System.Drawing;
using System.Windows.Forms;
using n_Shape;

namespace n_GVar
{
    public class GVar : MyObject
    {
        /// <summary>
        /// This is the height cap for images, and the constructor also uses it as the default
        /// width.
        /// </summary>
        const int MaxHeight=130;
        public string VarType;
        public string StoreType;
        public string Value;
        public string Value1;
        public bool isConst;

        Bitmap SL_Image;
        Bitmap v_myImage;
        /// <summary>
        /// The setter keeps the full image and builds SL_Image, a thumbnail scaled to at most 130
        /// high with its aspect ratio kept. For example, a 260×400 image becomes 84×130, because
        /// integer division truncates.
        /// </summary>
        public Bitmap myImage
        {
            get{return v_myImage;}
            set
            {
                v_myImage= value;
                int TmpNewWidth,TmpNewHeight;
                TmpNewWidth=v_myImage.Width;
                TmpNewHeight=v_myImage.Height;
                if( TmpNewHeight>MaxHeight)
                {
                    TmpNewWidth=(v_myImage.Width*MaxHeight)/v_myImage.Height;
                    TmpNewHeight=MaxHeight;
                }
                SL_Image=new Bitmap(v_myImage,TmpNewWidth, TmpNewHeight);				
            }
        }	
		
        public int BitmapWidth;
        public int BitmapHeight;
		
        static Pen 组件高亮边框_Pen1;
        static Pen 组件高亮边框_Pen2;
        static Pen 组件选中边框_Pen1;
        static Pen 组件选中边框_Pen2;
        static SolidBrush SelectModulebackBrush;
        static SolidBrush MouseOnModulebackBrush;
        static SolidBrush GreenBrush;

        int Start_mX;
        int Start_mY;
        int ImgScale;

        /// <summary>
        /// Init must run before any drawing, because Draw1 and DrawHighLight use these pens and
        /// brushes.
        /// </summary>
        public static void Init()
        {
            MouseOnModulebackBrush= new System.Drawing.SolidBrush(Color.FromArgb(90,Color.White));
            SelectModulebackBrush= new System.Drawing.SolidBrush(Color.FromArgb(80,Color.Red));
            GreenBrush= new System.Drawing.SolidBrush(Color.FromArgb(150,220,180));

            组件高亮边框_Pen1= new System.Drawing.Pen(Color.White, 1); 
            组件高亮边框_Pen2= new System.Drawing.Pen(Color.Green, 3);		
            组件选中边框_Pen1= new System.Drawing.Pen(Color.White, 2); 
            组件选中边框_Pen2= new System.Drawing.Pen(Color.Red, 5);		
        }

        public GVar()
        {
            Value="";
            VarType="";
            StoreType="";
            CanFloat=false;
            Width=MaxHeight;Height=35;
        }
        /// <summary>
        /// Remove clears only the first slot that holds this object and leaves it null, so the list
        /// length and the other indices stay the same.
        /// </summary>
        public override void Remove()
        {
            int i;
            for(i=0;i<myObjectList.MLength;i++)
            {
                if(myObjectList.ModuleList[i]==null)
                    continue;
                if(myObjectList.ModuleList[i]==this)
                {
                    myObjectList.ModuleList[i]=null;
                    break;
                }		
            }	
        }
        public void AutoResize()
        {
            // Width is scaled before Height is reset, because the scaling needs the old height.
            // For example, 200×260 becomes 100×130, and ImgScale = 13000/260 = 50 percent.
            if(Height>MaxHeight)
            {
                ImgScale=13000/Height;
                Width=(Width*MaxHeight)/Height;
                Height=MaxHeight;
            }
            else
                ImgScale=100;
        }
        int Addr;
        public void ResetSim()
        {
            MyObject.GroupReplace=true;
            // GroupReplace is on only during this lookup. int.Parse throws if the returned address
            // text is not a number.
            int index=VarList.GetStaticIndex("#."+Name);
            MyObject.GroupReplace=false;
            string ws = VarList.GetAddr(index);
            Addr=int.Parse(ws);
        }
        public override bool MouseIsInEX(int mX,int mY)
        {
            return false;
        }	
        public override void Draw1(Graphics g)
        {
            // While isNewTick is non-zero the object is still being placed, and nothing is drawn.
            if(isNewTick!=0)
                return ;
            SizeF s=g.MeasureString(Name,GUIset.ExpFont);
            Pen P=Pens.Black;
            int cWidth;
            // The left 41 pixels hold the type label, and the name is centred in the remaining
            // width.
            cWidth=41;
            string t="";
            if(myImage==null)
            {
                P=System.Drawing.Pens.Black;

                cWidth=41;
                t=null;			
                if(VarType=="int32")
                {
                    Rectangle r=new Rectangle(SX-4,SY-4,Width+8,Height+8);
                    Rectangle r1=new Rectangle(SX+cWidth,SY,Width-cWidth,Height);
                    GraphicsPath q=Shape.CreateRoundedRectanglePath(r);
                    GraphicsPath q1=Shape.CreateRoundedRectanglePath(r1);
                    // The outline is black while the mouse is over the object, and in the type's
                    // colour otherwise. The same rule applies in the other branches.
                    if(isMouseOnBase==false)
                        P=System.Drawing.Pens.CornflowerBlue;
                    g.FillPath(System.Drawing.Brushes.LightSteelBlue,q);
                    g.DrawPath(P,q);
                    g.FillPath(System.Drawing.Brushes.CornflowerBlue,q1);
                    t=Language.IntType;
                    g.DrawString(t,	GUIset.ExpFont,System.Drawing.Brushes.Black,r,GUIset.LeftFormat);
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,r1,GUIset.MidFormat);	
                }
                else if(VarType=="fix")
                {
                    Rectangle r=new Rectangle(SX-4,SY-4,Width+8,Height+8);
                    Rectangle r1=new Rectangle(SX+cWidth,SY,Width-cWidth,Height);
                    GraphicsPath q=Shape.CreateRoundedRectanglePath(r);
                    GraphicsPath q1=Shape.CreateRoundedRectanglePath(r1);
                    if(isMouseOnBase==false)
                        P=System.Drawing.Pens.MediumSeaGreen;
                    g.FillPath(GreenBrush,q);
                    g.DrawPath(P,q);
                    g.FillPath(System.Drawing.Brushes.MediumSeaGreen,q1);	
                    t=Language.FixType;
                    g.DrawString(t,	GUIset.ExpFont,System.Drawing.Brushes.Black,r,GUIset.LeftFormat);
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,r1,GUIset.MidFormat);
                }
                else if(VarType=="bool")
                {
                    Rectangle r=new Rectangle(SX-4,SY-4,Width+8,Height+8);
                    Rectangle r1=new Rectangle(SX+cWidth,SY,Width-cWidth,Height);
                    // Bool badges use the CreateRoundedRectanglePath1 shape, which sets them apart
                    // from int32 and fix.
                    GraphicsPath q=Shape.CreateRoundedRectanglePath1(r);
                    GraphicsPath q1=Shape.CreateRoundedRectanglePath1(r1);
                    if(isMouseOnBase==false)
                        P=System.Drawing.Pens.Goldenrod;
                    g.FillPath(System.Drawing.Brushes.PaleGoldenrod,q);
                    g.DrawPath(P,q);
                    g.FillPath(System.Drawing.Brushes.Goldenrod,q1);
                    t=Language.BoolType;
                    g.DrawString(t,	GUIset.ExpFont,System.Drawing.Brushes.Black,r,GUIset.LeftFormat);
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,r1,GUIset.MidFormat);
                }
                else if(VarType=="music")
                {
                    // A music variable is forced to an 80×80 square and drawn as circles.
                    if(Height!=Width)
                    {
                        Width=80;
                        Height=Width;
                    }
                    Rectangle r=new Rectangle(SX-4,SY-4,
                        Width+8,Height+8);
                    Rectangle r1=new Rectangle(SX+22,SY+11,
                        Width-22,Width-22);
                    if(isMouseOnBase==false)
                        P=System.Drawing.Pens.Orchid;
                    g.FillEllipse(System.Drawing.Brushes.Plum,r);
                    g.DrawEllipse(P,r);
                    g.FillEllipse(System.Drawing.Brushes.MediumOrchid,r1);
                    t="♬♩";
                    g.DrawString(t,	GUIset.ExpFont,System.Drawing.Brushes.Black,r,GUIset.LeftFormat);
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,r1,GUIset.MidFormat);
                }

                ////////////////////////////////////////////////////////////
                DrawDebug(g,SX,SY);
			
                if(G.SimulateMode)
                {
                    if(VarType=="int32" && Addr>=0)
                    {
                        // The four bytes at Addr are combined with the lowest byte first. For
                        // example, bytes 0x2C, 0x01, 0, 0 give 44 + 1×256 = 300.
                        long k=UserModule.BASE[Addr];
                        k+=UserModule.BASE[Addr+1]*256;
                        k+=UserModule.BASE[Addr+2]*256*256;
                        k+=UserModule.BASE[Addr+3]*256*256*256;
                        // When bit 31 is set, the value is turned into its negative
                        // two's-complement form. For example, k = 0xFFFFFFFE gives k^0xffffffff =
                        // 1, plus 1 is 2, so k becomes -2.
                        if((k&0x80000000)!=0)  //负数要转化为补码；
                        {		
                            k=0-((k^0xffffffff)+1);
                        }	
                        g.DrawString(k.ToString(),GUIset.SimFont,System.Drawing.Brushes.Black,SX,SY+40);
                        // A value from 32 to 127 is also shown as its character.
                        if(k>=32&&k<128)
                            g.DrawString("( "+(char)k+" )",	GUIset.SimFont,System.Drawing.Brushes.Green,SX+50,SY+40);
                    }
                    if(VarType=="fix" && Addr>=0)
                    {
                        long k=UserModule.BASE[Addr];
                        k+=UserModule.BASE[Addr+1]*256;
                        k+=UserModule.BASE[Addr+2]*256*256;
                        k+=UserModule.BASE[Addr+3]*256*256*256;
                        if((k&0x80000000)!=0)  //负数要转化为补码；
                        {		
                            k=0-((k^0xffffffff)+1);
                        }	
                        // A fix value is recorded for the debug display, then divided by
                        // ConstString.FixScale and printed with three decimals.
                        AddDebugData((int)k);
                        DebugOpen=true;
                        g.DrawString((k/ConstString.FixScale).ToString("0.000"),GUIset.SimFont,System.Drawing.Brushes.Black,SX,SY+40);
                        
                    }
                    else if(VarType=="bool")
                    {
                        // A bool counts as true for any non-zero byte.
                        if(UserModule.BASE[Addr]==0)
                            g.DrawString(Language.SIM_False,GUIset.SimFont,System.Drawing.Brushes.Black,SX,SY+40);
                        else
                            g.DrawString(Language.SIM_True,GUIset.SimFont,System.Drawing.Brushes.Black,SX,SY+40);
                    }
                }
            }		
            else
            {
                // Image variables show only the thumbnail, with the name drawn 20 above it.
                g.DrawImage(SL_Image, SX,SY);
                if(isMouseOnBase)
                    g.DrawRectangle(System.Drawing.Pens.Black,SX,SY,
                        SL_Image.Width,SL_Image.Height);
                if(SystemData.isBlack)
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,SX, SY-20);
                else
                {
                    g.DrawString(Name,GUIset.ExpFont,System.Drawing.Brushes.Black,SX, SY-20);
                    // The size caption appears only outside the black theme, and it adds the scale
                    // percentage when AutoResize shrank the image.
                    if(ImgScale!=100)
                    {
                        g.DrawString("W:"+BitmapWidth+", H:"+
                            BitmapHeight+" ("+ImgScale+"%)"
                            ,GUIset.ExpFont,System.Drawing.Brushes.SlateGray,SX, SY+Height);
                    }
                    else
                    {
                        g.DrawString("W:"+BitmapWidth+", H:"+
                            BitmapHeight,GUIset.ExpFont,System.Drawing.Brushes.SlateGray,SX, SY+Height);				
                    }
                }
            }


            if(isSelect)
                g.DrawRectangle(组件高亮边框_Pen2,SX,SY,Width,Height);
            // A non-empty StoreType adds two caption lines below the object.
            if(StoreType!="")
            {
                g.DrawString("变量数据存放在",GUIset.ExpFont,
                    System.Drawing.Brushes.SlateGray,SX,SY+Height+5);			
                g.DrawString(StoreType, GUIset.ExpFont,System.Drawing.Brushes.DimGray,
                    SX,SY+Height+25);
            }
            // For music, only the text before the first newline in Value is passed to
            // VersionConvert.GetTitle.
            int ex=Value.IndexOf('\n');
            if(VarType=="music" && ex!=-1)
            {
                string tt=VersionConvert.GetTitle(Value.Remove(ex));
                if(SystemData.isBlack)
                    g.DrawString("音乐名称: "+tt, GUIset.ExpFont,System.Drawing.Brushes.WhiteSmoke,
                        SX,SY+Height+5);	
                else
                    g.DrawString("音乐名称: "+tt, GUIset.ExpFont,System.Drawing.Brushes.Purple,
                        SX,SY+Height+5);	
            }
        }
        public override void Draw2(Graphics g)
        {
            if(isNewTick!=0)
                return ;
        }
        public override void Draw3(Graphics g)
        {
            if(isNewTick!=0)
                return ;
        }
        public override void DrawSim(Graphics g)
        {

        }
        public override void DrawHighLight(Graphics g)
        {
            if(isNewTick!=0)
                return ;
            // No highlight is drawn while the object is being dragged.
            if(isMousePress)
                return ;
            int x=this.SX-4;
            int y=this.SY-4;
            int width=this.Width-1+8;
            int height=this.Height-1+8;
            g.DrawRectangle(组件高亮边框_Pen2,x,y,width,height);
            g.DrawRectangle(组件高亮边框_Pen1,x,y,width,height);
            VPanel.Draw(g);
        }
        public override bool MouseDown1(int mX,int mY)
        {
            if( MouseIsInside(mX,mY)==false)
                return false;

            // A drag starts only over the base, which records the cursor position and the object
            // position. A press anywhere inside still returns true as handled.
            if(isMouseOnBase==true)
            {
                isMousePress=true;
                Last_mX =mX;
                Last_mY =mY;
                Start_mX=SX;
                Start_mY=SY;
            }
            return true;
        }
        public override void MouseUp1(int mX,int mY)
        {
            if(isNewTick!=0)
                return ;
            isMousePress =false;	
            ignoreHit=false;
        }
        public override int MouseMove1(int mX,int mY)
        {
            // At tick 3 the new object is centred on the cursor and put straight into drag mode.
            // Later ticks count down to 0 without moving it.
            if(isNewTick==3)
            {		
                isNewTick--;
                isMousePress =true;
                SX=mX-Width/2;
                SY=mY-Height/2;	
                RefreshPanelLocation();
                Start_mX=mX;Start_mY=mY;	Last_mX =mX;Last_mY =mY;
				return 2;
            }
            else if(isNewTick>0)
            {
                isNewTick--;
            }
            // The return value is 0 for outside and not dragging, 1 for hover only, and 2 when the
            // object moved.
            if(!MouseIsInside(mX,mY) && (isMousePress==false))
                return 0;

            if(isMousePress==false)
                return 1;
            // The new position is the start position plus the cursor movement since the press,
            // snapped by Common.GetCrossValue.
            SX=Start_mX+mX-Last_mX;
            SY=Start_mY+mY-Last_mY;
            SX=Common.GetCrossValue(SX);
            SY=Common.GetCrossValue(SY);
            RefreshPanelLocation();
            return 2;
        }
        public void SetUserValue(string vName, string vGroupMes,
            string vType, string vStoreType, string vvalue,
            bool visConst,int vX, int vY)
        {
            Name=vName;
            GroupMes=vGroupMes;
            VarType=vType;
            StoreType=vStoreType;
            Value=vvalue;
            isConst=visConst;
            SX=vX;
            SY=vY;
            // For bitmap and font types, myImage must already be set, because its size is read
            // here and a null image throws.
            if(VarType=="bitmap")
            {
                // This overload gives bitmaps a fixed 8×8 and fonts a fixed 80×50 for BitmapWidth
                // and BitmapHeight. The other overload takes them as parameters.
                BitmapWidth=8; BitmapHeight=8;
                VPanel=new VarBitmapPanel(this);
                Width=(int)myImage.Width;
                Height=(int)myImage.Height;
                AutoResize();//当导入的图片大小过大是，自动重安排大小，保持高130，宽度随着变化一个比例
            }
            else if(VarType=="font")
            {
                BitmapWidth=80; BitmapHeight=50;
                VPanel=new VarBitmapPanel(this);
                Width=(int)myImage.Width;
                Height=(int)myImage.Height;
                AutoResize();//当导入的图片大小过大是，自动重安排大小，保持高130，宽度随着变化一个比例
            }
            else
            {
                VPanel=new VarPanel(this);
            }
            RefreshPanelLocation();
        }	
        public void SetUserValue(string vName, string vGroupMes,
            string vType, string vStoreType, string vvalue,
            bool visConst,int vX, int vY,int Width,int Height)
        {
            Name=vName;
            GroupMes=vGroupMes;
            VarType=vType;
            StoreType=vStoreType;
            Value=vvalue;
            isConst=visConst;
            SX=vX;
            SY=vY;

            // The Width and Height parameters hide the object's properties, which is why the
            // object's own size is set through this. further down.
            BitmapWidth=Width;BitmapHeight=Height;
            if(VarType=="bitmap")
            {
                // A non-empty bitmap Value without a V1_ header is rewritten into the V1_RightDown
                // form. The first line supplies two numbers, taken after the word if it begins
                // with "RightDown".
                if(!Value.StartsWith("V1_RightDown")&&!Value.StartsWith("V1_DownRight")&&Value!="")
                {
                    string[] ws=Value.Split('\n');
                    string[] ws2=ws[0].Split(',');
					int Z1,Z2;
                    if(ws2[0]!="RightDown")
					{
                        Z1=int.Parse(ws2[0]);
                        Z2=int.Parse(ws2[1]);
					}
					else
					{
                        Z1=int.Parse(ws2[1]);
                        Z2=int.Parse(ws2[2]);						
					}
                    // Z1 is split into its low and high byte. For example, "300,16" gives
                    // "V1_RightDown,0,0,44,1,16,0,0,0,0,\n".
                    string newValue="V1_RightDown,0,0,"
                        +Z1%256+","+Z1/256
                        +","+Z2+",0,0,0,0,\n";
                    // The remaining lines are copied back joined by newlines, with no newline
                    // after the last one.
                    for(int i=1;i<ws.Length;i++)
                    {
                        if(i==ws.Length-1)
                        {
                            newValue+=ws[i];
                            continue;
                        }
                        newValue+=ws[i]+"\n"; 
                    }
                    Value=newValue;
                }

                VPanel=new VarBitmapPanel(this);
                this.Width=(int)myImage.Width;
                this.Height=(int)myImage.Height;
                AutoResize();//当导入的图片大小过大是，自动重安排大小，保持高130，宽度随着变化一个比例
            }
            else if(VarType=="font")
            {
                VPanel=new VarBitmapPanel(this);
                this.Width=(int)myImage.Width;
                this.Height=(int)myImage.Height;
                AutoResize();//当导入的图片大小过大是，自动重安排大小，保持高130，宽度随着变化一个比例
            }
            else
            {
                VPanel=new VarPanel(this);
            }
            RefreshPanelLocation();
        }				
    }
}
