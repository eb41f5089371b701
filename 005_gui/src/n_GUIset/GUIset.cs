/*
 * Builds the shared drawing resources once in Init: colors, brushes, pens, fonts and string
 * formats. Which variants are chosen depends on SystemData.isBlack and on the background color set
 * beforehand. The Get*Color helpers scale a single brightness level into a tinted RGB color.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using n_MainSystemData;
using n_CCode;
using n_ImagePanel;

namespace n_GUIset{
	public static class GUIset{
		public static string SoftLabel;
		public static Color myBackColor;
		public static Brush BackBrush;
		public static Pen BackPen;
		public static Brush BackBrushSim;
		
		public static Color myFreeAreaColor;
		public static Brush FreeAreaBrush;
		
		public static Color FormColor;
		public static Brush FormBrush;

		public static Color HeadBackColor;
		public static Brush HeadBackBrush;

		public static Brush HideBackBrush;
		
		
		public static StringFormat MidFormat;
		public static StringFormat LeftFormat;
		public static StringFormat RightFormat;
		
		/// <summary>
		/// Must be assigned before Init, which copies it into myBackColor and the brushes derived
		/// from it.
		/// </summary>
		public static Color GUIbackColor;

		
		public static Pen RF_Pen;
		public static Pen IR_Pen;
		public static Pen NOR_Pen;
		
	    public static Font ExpFont;
	    public static Font SimFont;
	    public static Font ModuleNameFont;
	    public static Font ModuleSimNameFont;
	    public static Font Font9;
	    public static Font Font11;
	    public static Font Font12;
	    public static Font Font13;
	    public static Font Font14;
	    public static Font Font20;
	    public static Font DebugFont;
		public static Font FormTextFont;
		public static Font FileDirFont;
		


		public static Pen WordPen;
		public static Brush WordBrush;
		
		/// <summary>
		/// Created for the desktop window handle, so it exists without any form.
		/// </summary>
		public static Graphics mg;


        public static Pen 组件高亮边框_Pen1;
        public static Pen 组件高亮边框_Pen2;

		public static bool UseOS=true;
		public static bool BlackHead=true;
		public static void Init(){

			myBackColor=GUIbackColor;
			BackBrush=new SolidBrush( myBackColor );
			BackBrushSim=new SolidBrush( Color.FromArgb( 95, 90, 85 ) );
			HeadBackColor =SystemData.HeadMessageBackColor;
			HeadBackBrush=new SolidBrush(HeadBackColor);
			myFreeAreaColor = Color.FromArgb( 240, 240, 240 );
			FreeAreaBrush=new SolidBrush( myFreeAreaColor );
			// In the dark theme, FormColor is GetBlueColor(80), which gives RGB (48, 50, 52) after
			// integer truncation.
			if(SystemData.isBlack){
				FormColor=GetBlueColor(80);
			}else{
				FormColor=SystemData.FormColor;
			}
			FormBrush=new SolidBrush( FormColor );
			BackPen=new Pen( FormColor );

		    ModuleNameFont = new Font("微软雅黑", 10, FontStyle.Regular);			
		    ModuleSimNameFont = new Font("微软雅黑", 9, FontStyle.Regular);			
		    DebugFont=new Font("微软雅黑", 35, FontStyle.Bold );
		    SimFont=new Font("微软雅黑", 15, FontStyle.Regular );
		    ExpFont=new Font("微软雅黑", 10, FontStyle.Regular );
		    FormTextFont=new Font("微软雅黑", 12, FontStyle.Regular );
		    FileDirFont=new Font("微软雅黑", 12, FontStyle.Regular );
		    Font9=new Font("微软雅黑", 9, FontStyle.Regular );
		    Font11=new Font("微软雅黑", 11, FontStyle.Regular );
		    Font12=new Font("微软雅黑", 12, FontStyle.Regular );
		    Font13=new Font("微软雅黑", 13, FontStyle.Regular );
		    Font14=new Font("微软雅黑", 14, FontStyle.Regular );
		    Font20=new Font("微软雅黑", 20, FontStyle.Regular );

			WordPen=new Pen( Color.Blue, 1.0f );
			WordBrush=new SolidBrush( Color.FromArgb( 210, 210, 240 ) );
			
			mg=Graphics.FromHwnd( IntPtr.Zero );


			MidFormat=new StringFormat();
			MidFormat.Alignment=StringAlignment.Center;
			MidFormat.LineAlignment=StringAlignment.Center;
			
			LeftFormat=new StringFormat();
			LeftFormat.Alignment=StringAlignment.Near;
			LeftFormat.LineAlignment=StringAlignment.Center;
			
			RightFormat=new StringFormat();
			RightFormat.Alignment=StringAlignment.Far;
			RightFormat.LineAlignment=StringAlignment.Center;
			
			
			
			if(SystemData.isBlack){
			    组件高亮边框_Pen1=new Pen( Color.White, 1 );
			}else{
			    组件高亮边框_Pen1=new Pen( Color.LightSlateGray, 1 );
			}
		    组件高亮边框_Pen2=new Pen( Color.OrangeRed, 3 );

			// Uses the background's RGB with alpha 210, giving a mostly opaque overlay of the same
			// hue.
			HideBackBrush=new SolidBrush( Color.FromArgb( 210, myBackColor.R, myBackColor.G, myBackColor.B) );


			// A filled arrowhead 3 wide and 2 high. The same cap object is shared by all three
			// pens below.
			System.Drawing.Drawing2D.AdjustableArrowCap CustomArrowCapFlow = new System.Drawing.Drawing2D.AdjustableArrowCap(3, 2, true);
			
			// Dark-theme RF and IR pens use alpha 200 instead of 150, so they stand out more on
			// the dark background.
			if( SystemData.isBlack ){			
				RF_Pen=new Pen( Color.FromArgb( 200, 0, 100, 255 ), 10.0f );
				RF_Pen.CustomEndCap = CustomArrowCapFlow;
				IR_Pen=new Pen( Color.FromArgb( 200, 255, 100, 0 ), 10.0f );
				IR_Pen.CustomEndCap = CustomArrowCapFlow;
				NOR_Pen=new Pen( Color.FromArgb( 150, 200, 200, 200 ), 7.0f );
			}else{
				RF_Pen=new Pen( Color.FromArgb( 150, 0, 100, 200 ), 10.0f );
				RF_Pen.CustomEndCap = CustomArrowCapFlow;
				IR_Pen=new Pen( Color.FromArgb( 150, 200, 100, 0 ), 10.0f );
				IR_Pen.CustomEndCap = CustomArrowCapFlow;
				NOR_Pen=new Pen( Color.FromArgb( 200, 120, 140, 160 ), 5.0f );
			}
			// Applied after the theme branch, so NOR_Pen is dotted and arrow-capped in both
			// themes.
			NOR_Pen.DashStyle=System.Drawing.Drawing2D.DashStyle.Dot;
			NOR_Pen.CustomEndCap = CustomArrowCapFlow;

		}
		/// <summary>
		/// Each channel is a times a percentage, truncated. A value of 255 gives (153, 160, 168).
		/// Any a from 0 to 255 keeps every channel within 0–255, and FromArgb rejects values
		/// outside that range.
		/// </summary>
		public static Color GetBlueColor( int a ){
			return Color.FromArgb( a*60/100, a*63/100, a*66/100 );
		}		
		public static Color GetBlueColor1( int a ){
			return Color.FromArgb( a*60/100, a*70/100, a*80/100 );
		}		
		public static Color GetBlueColor2( int a ){
			// Scales the base color (170, 185, 200) by a/255, so a=255 returns that color exactly.
			return Color.FromArgb( a*170/255, a*185/255, a*200/255 );
		}		
		/// <summary>
		/// The red channel equals a, so a must itself be 0–255. For example, a=90 gives (90, 60,
		/// 40).
		/// </summary>
		public static Color GetRedColor( int a ){
			return Color.FromArgb( a, a*2/3, a*4/9 );
		}
		


	}
}
