/*
 * Loads a module library into a column layout and handles its hover, selection and tooltip
 * drawing. Init resets the shared static state and registers AddNode with ModuleLibDecoder, so a
 * matching library node triggers LoadItemModule. LoadItemModule stacks the modules into centred
 * columns. UserMouseMove recomputes the padded bounds of the loaded list and forwards hover tests.
 * Draw uses those same bounds for the background and then draws a description popup for the
 * hovered module. UserMouseUp and Draw do nothing while isTest is false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using n_GUIset;
using n_Shape;
using n_MyObjectList;
using n_MyObject;
using n_HardModule;
using n_UIModule;
using n_ModuleLibDecoder;
using n_GUIcoder;
using n_DescriptionForm;
using System.Drawing.Drawing2D;
using n_MesPanel;
using n_OS;
using n_MainSystemData;

namespace n_EnginePair
{
    public static class EnginePair
    {
        public delegate void myModuleSelectEventHandler(MyObject m,int x, int y);
        /// <summary>
        /// Padded bounding box of myModuleList in list-local coordinates. UserMouseMove rewrites it
        /// on every move, and Draw uses it for the background rectangle.
        /// </summary>
        private static float MinX=0,MaxX=0,MinY=0,MaxY=0;
        public const int Padding=70;
        private static bool isTest=false;
        public static bool ShowDetail;
        /// <summary>
        /// Screen offset of the whole panel, added to list-local coordinates for hit-testing and
        /// drawing. Init starts it at (20, -600).
        /// </summary>
        public static int SX,SY;
        static public bool isMouseOn;
        static public MyObjectList myModuleList;
        static Brush ModuleMesBackBrush;
        public static myModuleSelectEventHandler myModuleSelect=null;

        public static void Init()
        {
            isTest=false;
            ShowDetail=true;
            SX=20;SY=-600;
            MinX=0;MaxX=0;MinY=0;MaxY=0;
            isMouseOn=false;
            myModuleList=null;
            ModuleMesBackBrush= new SolidBrush(GUIset.GetBlueColor(110));
			// Each call to Init adds AddNode to the delegate again, so it is invoked once per
			// registration.
			ModuleLibDecoder.deleAddNode+=new n_ModuleLibDecoder.ModuleLibDecoder.DeleAddNode(AddNode);
        }
		private static void AddNode(string Name,string Path)
		{
			// Only a node with exactly this name loads the list, and each such node replaces the
			// previous myModuleList. All other nodes are ignored.
			if(Name=="引擎类")
			{
				myModuleList=EnginePair.LoadItemModule(Path);
			}
		}

        public static bool UserMouseDown(int mX,int mY)
        {
            // Always returns false, so a mouse press never counts as consumed here.
            return false;	
        }
        public static void UserMouseUp(int mX,int mY)
        {
            if(isTest==false)
                return;
            // myModuleSelect must be assigned before this runs, because invoking a null delegate
            // throws. After a selection the panel is hidden and the hover is cleared.
            if(ShowDetail && myModuleList.MouseOnObject!=null)
            {
                myModuleSelect(myModuleList.MouseOnObject,myModuleList.MouseOnBaseX,myModuleList.MouseOnBaseY);
                ShowDetail=false;
                myModuleList.MouseOnObject=null;
            }
        }    
        public static void UserMouseMove(int mX,int mY)
        {
            if(myModuleList==null)
                return ;
            float t1=0,t2=0,t3=0,t4=0;
            // The bounds are recomputed on each move, so modules added or moved since the last
            // call are included.
            Shape.GetArea(null,myModuleList,ref MinX,ref MinY,ref MaxX, ref MaxY,ref t1,ref t2,ref t3,ref t4);
            MinX-=Padding;MaxX+=Padding;MinY-=Padding;MaxY+=Padding;
            // Hover testing is forwarded only while the cursor is inside the padded box, and in
            // list-local coordinates.
            if(mX>=SX+MinX && mX<=SX+MaxX && mY>=SY+MinY && mY<=SY+MaxY)
            {
                myModuleList.UserMouseMove(mX-SX,mY-SY);
            }
        }
        static private MyObjectList LoadItemModule(String Path)
        {
			if(Path==null)
				return null;
			MyObjectList TmpModuleList=new MyObjectList(null);
			TmpModuleList.isModuleLib=true;
            // A path of only "var," yields no list at all.
            if(Path=="var,")
            {
				return null;
            }
            else
            {
                string[] TmpModuleListName;
                HardModule[] TmpModConPair=null;
                int nc=Padding;
                // For example, ",a,b,<nextcolumn>,c," becomes a, b, <nextcolumn>, c.
                TmpModuleListName = Path.Trim(new char[] { ',' }).Split(',');//delete ',' at the ends and seperate all files.
                TmpModConPair = new HardModule[TmpModuleListName.Length];
                // The inner loop consumes one column and breaks with i on the marker. The outer
                // i++ then steps past that marker.
                for (int i=0; i < TmpModuleListName.Length; i++)
                {
                    int ny = Padding;
                    int maxColWidth=0;
                    int subscript=0;
                    for (; i < TmpModuleListName.Length;i++ )
                    {
                        if (TmpModuleListName[i] == "<nextcolumn>")
                            break;
                        HardModule template=GUIcoder.GetModuleFromMacroFile(OS.ModuleLibPath + TmpModuleListName[i]);
                        TmpModConPair[subscript]=template;
                        subscript++;
                        if(maxColWidth<template.Width)
                            maxColWidth=template.Width;
                        int languageIndex=0;
                        for(int k=0;k<template.LanguageList.Length;k++)
                        {
                            if(template.LanguageList[k]==SystemData.ModuleLanguage)
                            {
                                languageIndex=k;
                                break;
                            }
                        }
                        string name=template.NameList[2+languageIndex];
                        template.SetUserValue(name, null, template.LanguageList[languageIndex], 0, ny, 0,false);
                        TmpModuleList.Add(template);
                        // Each module goes 50 below the previous one, starting at y 70.
                        ny = ny + template.Height + 50;
                    }
                    // Modules are centred on the widest module in the column. With widths 100 and
                    // 60 and nc = 70, SX becomes 70 and 90, and the next column starts at nc =
                    // 190.
                    for(int k=0;k<subscript;k++)
                    {
                        TmpModConPair[k].SX=nc+maxColWidth/2-TmpModConPair[k].Width/2;
                    }
                    nc = nc + maxColWidth + 20;
                }
                return TmpModuleList;
            }
        }

        static public void Draw(Graphics g)
        {
            if(isTest==false)
                return;
            if(ShowDetail==true)
            {
                // Draw relies on MinX..MaxY from the last UserMouseMove. Before the first move all
                // four values are 0.
                RectangleF r=new RectangleF(SX+MinX,SY+MinY,MaxX-MinX,MaxY-MinY);
                GraphicsPath q=Shape.CreateRoundedRectanglePath(r);
                g.FillPath(GUIset.BackBrush,q);
                myModuleList.DrawImage(g);
                if(myModuleList.MouseOnObject!=null)
                    DrawExtendMes(g,SX,SY);
            }
        }
        public static void DrawExtendMes(Graphics g,int StartX,int StartY)
        {
            MyObject m=myModuleList.MouseOnObject;
            ModuleMessage mm=null;
            // These locals hide the static SX and SY. The box extends 4 pixels outside the module
            // on every side.
            int SX=StartX+m.SX-4;
            int SY=StartY+m.SY-4;
            int Width=m.Width-1+8;
            int Height=m.Height-1+8;
            g.DrawRectangle(GUIset.组件高亮边框_Pen2,SX,SY,Width,Height);
            g.DrawRectangle(GUIset.组件高亮边框_Pen1,SX,SY,Width,Height);
            if(m is HardModule)
            {
                HardModule mod=(HardModule)m;
                int i=mod.GetLIndex();
                mm=mod.mm[i];
            }
            if(m is UIModule)
            {
                UIModule mod=(UIModule)m;
                int i=mod.GetLIndex();
                mm=mod.mm[i];
            }
			if(mm==null)
				return ;
			int StartY1=StartY+m.SY+m.Height;
			int W=700;
			// The 700-wide popup is centred horizontally under the module's MidX and placed 20
			// below its bottom edge.
			int StartX1=StartX+m.MidX-W/2;
			int SY1=StartY1+20;
			int Padding=10;
			int Padding1=Padding+10;
			int Padding2=Padding+40;
			int Padding3=Padding+10;
			int Padding4=Padding+40;
			// This small triangle points from the popup up to the module. Its tip sits 15 above
			// the popup top and its base sits 5 below it.
			Point p=new Point(StartX+m.MidX,SY1-15);
			Point p2=new Point(StartX+m.MidX-10,SY1+5);
			Point p3=new Point(StartX+m.MidX+10,SY1+5);
			Point[] p4={p,p2,p3};
			g.FillPolygon(ModuleMesBackBrush,p4);

			int height=DescriptionForm.SearchHeight(mm,W);
			Rectangle r=new Rectangle(StartX1,SY1,W,height);
			GraphicsPath q=Shape.CreateRoundedRectanglePath(r);
			g.FillPath(ModuleMesBackBrush,q);
			SY1+=5;
			g.DrawString(mm.UserName+":",MesPanel.extendHeadFont,System.Drawing.Brushes.Orange,
				StartX1+Padding1,SY1);
			SY1+=20;
			// The description wraps to the popup width minus 50, and its measured height moves SY1
			// down.
			SizeF s=GUIset.mg.MeasureString(mm.ModuleMes,MesPanel.extendFont,W-Padding2);
			RectangleF r1=new RectangleF(StartX1+Padding2,SY1,s.Width,s.Height);
			g.DrawString(mm.ModuleMes,MesPanel.extendFont,System.Drawing.Brushes.LightGray,
				r1);
			SY1+=(int)s.Height;
			for(int i=0;i<mm.MemberMesList.Length;i++)
			{
				// Members whose name starts with "OS_" are left out of the popup.
				if(mm.MemberMesList[i].UserName.StartsWith("OS_"))
					continue;
				SY1+=5;
				g.DrawString(mm.MemberMesList[i].UserName+":",MesPanel.extendHeadFont,System.Drawing.Brushes.WhiteSmoke,
					StartX1+Padding3,SY1);
				SY1+=20;
				SizeF s1=GUIset.mg.MeasureString(mm.MemberMesList[i].Mes,MesPanel.extendFont,W-Padding4);
				RectangleF r11=new RectangleF(StartX1+Padding4,SY1,s1.Width,s1.Height);
				g.DrawString(mm.MemberMesList[i].Mes,MesPanel.extendFont,System.Drawing.Brushes.LightGray,
					r11);
				SY1+=(int)s1.Height;
			}
        }
    }
}
