/*
 * Shows a side panel with a vertical column of image buttons, where each press creates a new
 * variable or note module and adds it to the shared list `CGPanel.myModuleList`. The constructor
 * builds the buttons once and stacks them top to bottom. The host then calls `Draw`,
 * `LeftMouseDown`, `LeftMouseUp`, `MouseMove` and `Scroll`, and every one of them except
 * `LeftMouseUp` does nothing while `ShowLogicPanel` is false. A button press hides the panel, and
 * a later `MouseMove` with the pointer right of the panel reopens it. Dragging or scrolling shifts
 * `SY`, which moves the whole button column up or down.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_Head;
using n_Head_MtButton;
using n_NL;
using n_GNote;
using n_GVar;
using static G;

namespace n_VarListPanel
{
	public class VarListPanel
	{
		private bool v_ShowLogicPanel;
		
		/// <summary>
		/// The setter raises `HideEvent` on every assignment, true or false. Code that writes
		/// `v_ShowLogicPanel` directly changes visibility without raising it.
		/// </summary>
		public bool ShowLogicPanel {
			get { return this.v_ShowLogicPanel; }
			set { 
				this.v_ShowLogicPanel = value;
				if(HideEvent != null) HideEvent();
			}
		}

		/// <summary>
		/// `SX` and `SY` give the panel origin used for button hit tests. `SY` grows or shrinks
		/// with dragging and scrolling, and `Draw` also translates by `SY`, so buttons scroll with
		/// it.
		/// </summary>
		public int SX;
		public int SY;
		public int Width;
		public int Height;
		public Color BackColor;
		private SolidBrush alphab;
		private SolidBrush onb;
        private SolidBrush EageBrush;
		/// <summary>
		/// `MouseMove` sets this while the pointer is left of `Width` or a drag is running, and
		/// `LeftMouseDown` ignores clicks while it is false.
		/// </summary>
		private bool isMouseOn;
		private bool isMouseDown;
		private Brush BackBrush;
		/// <summary>
		/// These hold the pointer position from the last drag step. Only the vertical value feeds
		/// the `SY` change.
		/// </summary>
		private int LastX;
		private int lastY;
		private Font f;
		
		//按钮结构
		//顺序表
		private C_MyButton[] C_MyButtonList;
		/// <summary>
		/// This counts the filled slots of the 10-slot array, and the loops only visit indexes
		/// below it. The constructor fills 8 slots, so adding more than two further buttons would
		/// run past the array.
		/// </summary>
		private int C_MyButtonListLength;
		
		
		/// <summary>
		/// This is set when a button press hides the panel, so that the next qualifying `MouseMove`
		/// shows the panel again.
		/// </summary>
		private bool NeedShow;

		private const int InsPadding1 = 20;
		private const int InsPadding0 = 5;
        /// <summary>
        /// These flags belong to this panel instance. They make the hint message appear only for
        /// the first music or fix variable it creates.
        /// </summary>
        private bool FirstAddMusic;
		
        public delegate void D_HideEvent();
        public D_HideEvent HideEvent;

        private bool FirstAddFix;

		/// <summary>
		/// Sets up brushes and a 210 by 200 size, then builds the buttons. `x` and `y` become the
		/// initial `SX` and `SY`.
		/// </summary>
		public VarListPanel(int x,int y)
		{
			//设定颜色
			this.f=new Font("宋体",11f);
			this.BackColor=Color.FromArgb(238,242,246);
			this.BackBrush=new SolidBrush(this.BackColor);
			this.alphab=new SolidBrush(Color.FromArgb(120,Color.LightGray));
			this.onb=new SolidBrush(Color.FromArgb(120,Color.LightGray));
            this.EageBrush = new SolidBrush(Head.VarButtonActiveColor);

            this.ShowLogicPanel=false;
            this.NeedShow = false;
            this.isMouseDown = false;
            this.isMouseOn = false;

            this.FirstAddMusic = true;
            this.FirstAddFix = true;

			//设置位置
			this.SX=x;
            this.SY = y;
			this.Width=210;
            this.Height = 200;
            int pLength = 25;
			
			//----------------建立按钮列表
			this.C_MyButtonList=new C_MyButton[10];
			this.C_MyButtonListLength=0;

            const int pHW = 120;
            // `nextY` starts at 120 and each button advances it by its slot height plus
            // `btnPadding` (-5). Tracing the steps gives top edges of 120, 171, 222, 273, 373,
            // 456, 539 and 642 for the eight buttons in order.
            int nextY = pHW;
			const int btnPadding = -5;

            #region 加入和表达式变量
            //普通变量
            string path0 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "int.png";
            string path1 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "int1.png";
            // The second image path fills both remaining image arguments. The last two numbers are
            // passed through unchanged as the button's size arguments.
            this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path0,path1,path1,140,45);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=ValueButton_MouseDownEvent;
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
			nextY += 56 + btnPadding;
			
			//定义变量
			string path4 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "Fix.png";
			string path5 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "Fix1.png";
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path4,path5,path5,140,45);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=FixValueButton_MouseDownEvent;
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
			nextY += 56 + btnPadding;
			
			//bool变量
			string path6 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "bool.png";
			string path7 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "bool1.png";
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path6,path7,path7,140,45);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=BoolButton_MouseDownEvent;
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
			nextY += 56 + btnPadding;
            #endregion

            //特殊变量
            string path8 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "music.png";
			string path9 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "music1.png";
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path8,path9,path9,90,90);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=MusicButton_MouseDownEvent;
			// This button's x is 25 more than the first three, at 60 instead of 35.
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10+25, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
			nextY += 105 + btnPadding;
			
			string path10 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "image.png";
			string path11 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "image1.png";
			// Both size arguments evaluate to 73.
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path10,path11,path11,(24*3)+1,(24*3)+1);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=ImageButton_MouseDownEvent;
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10+33, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
            nextY += 88 + btnPadding;
			
			string path12 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "font.png";
			string path13 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "font1.png";
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path12,path13,path13,(24*3)+1,(24*3)+1);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=FontButton_MouseDownEvent;
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+10+33, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
            nextY += 88 + btnPadding;
			
			string path14 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "code.png";
			string path15 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "code1.png";
			
			this.C_MyButtonList[this.C_MyButtonListLength]=new C_MyButton(C_MyButton.E_ButtonType.SwitchImage,path14,path15,path15,140,93);
			this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent+=CodeButton_MouseDownEvent;
			// The code and note buttons sit at x 33, two pixels left of the first three.
			this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength+8, nextY));
			this.C_MyButtonList[this.C_MyButtonListLength].TipBrush=Brushes.ForestGreen;
			this.C_MyButtonListLength++;
			nextY += 108 + btnPadding;

            string path16 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "mes.png";
            string path17 = n_OS.OS.SystemRoot + n_OS.OS.PATH_S + "Resource" + n_OS.OS.PATH_S + "gui" + n_OS.OS.PATH_S + "GFormControls" + n_OS.OS.PATH_S + "var-"
                + n_Language.Language.UILanguage + n_OS.OS.PATH_S + "mes1.png";

            this.C_MyButtonList[this.C_MyButtonListLength] = new C_MyButton(C_MyButton.E_ButtonType.SwitchImage, path16, path17, path17, 143, 41);
            this.C_MyButtonList[this.C_MyButtonListLength].MouseDownEvent += NoteButton_MouseDownEvent;
            this.C_MyButtonList[this.C_MyButtonListLength].SetLocation(new Point(pLength + 8, nextY));
            this.C_MyButtonList[this.C_MyButtonListLength].TipBrush = Brushes.ForestGreen;
            this.C_MyButtonListLength++;
            nextY += 56 + btnPadding;
		}

		#region 按钮点击时间

        /// <summary>
        /// Creates a note with placeholder text. It is added through `Addmbb`, not `Add`, and it
        /// does not touch any counter or name lookup.
        /// </summary>
        private void NoteButton_MouseDownEvent()
        {
            GNote pGVar = new GNote();
            pGVar.SetUserValue("描述", null, "请在此输入您的注释信息", 200, 200, 100, 50);
            pGVar.ignoreHit = true;
            // Every handler here sets `ignoreHit` and this same `isNewTick` value on the module it
            // creates.
            pGVar.isNewTick = 3;
            CGPanel.myModuleList.Addmbb(pGVar);
        }

        /// <summary>
        /// Like the note button, but its preset text is a code template, it passes a larger pair of
        /// last numbers, and it sets `isCode`.
        /// </summary>
        private void CodeButton_MouseDownEvent()
        {
            GNote pGVar = new GNote();
            pGVar.SetUserValue("代码", null, "void Test()\n{\n\t//这里输入代码...\n}\n",200,200,200,130);
            pGVar.isCode = true;
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            
            CGPanel.myModuleList.Addmbb(pGVar);
        }

		/// <summary>
		/// The name comes from `GetNewName`, so repeated presses give N, N1, N2 and so on. After
		/// the add, the matching counter in `NL.CNode` is incremented.
		/// </summary>
		private void ValueButton_MouseDownEvent()
		{
			GVar pGVar=new GVar();
			pGVar.SetUserValue(GetNewName("N"),null, "int32", "", "", false, 0,0);
			pGVar.ignoreHit = true;
			pGVar.isNewTick =3;
			CGPanel.myModuleList.Add(pGVar);
			NL.CNode.vALUE_int++;
		}

        private void FixValueButton_MouseDownEvent()
        {
            GVar pGVar = new GVar();
            pGVar.SetUserValue(GetNewName("F"), null, "fix", "", "", false, 0, 0);
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            // On this panel's first fix variable, the message panel is opened before the variable
            // is added to the list. The music handler adds first and shows its message after.
            if (this.FirstAddFix)
            {
                this.FirstAddFix = false;
                string pMes = n_Language.Language.GFixMes;
                CGPanel.AddMesPanel(pMes, 1, pGVar);
            }
            CGPanel.myModuleList.Add(pGVar);
            NL.CNode.vALUE_fix++;
        }

        private void BoolButton_MouseDownEvent()
        {
            GVar pGVar = new GVar();
            pGVar.SetUserValue(GetNewName("B"), null, "bool", "", "", false, 0, 0);
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            CGPanel.myModuleList.Add(pGVar);
            NL.CNode.vALUE_bool++;
        }

        private void MusicButton_MouseDownEvent()
        {
            GVar pGVar = new GVar();
            // The music, image and font handlers pass true as the sixth argument, where the int,
            // fix and bool handlers pass false.
            pGVar.SetUserValue(GetNewName("音乐"), null, "music", "", "", true, 0, 0);
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            CGPanel.myModuleList.Add(pGVar);
            if (this.FirstAddMusic)
            {
                this.FirstAddMusic = false;
                string pMes = n_Language.Language.MusicVarMes;
                CGPanel.AddMesPanel(pMes, 1, pGVar);
            }
            NL.CNode.vALUE_music++;
        }

        private void ImageButton_MouseDownEvent()
        {
            GVar pGVar = new GVar();
            pGVar.SetUserValue(GetNewName("图片"), null, "bitmap", "", "", true, 0, 0);
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            CGPanel.myModuleList.Add(pGVar);
            NL.CNode.vALUE_img++;
        }

        private void FontButton_MouseDownEvent()
        {
            GVar pGVar = new GVar();
            pGVar.SetUserValue(GetNewName("字体"), null, "font", "", "", true, 0, 0);
            pGVar.ignoreHit = true;
            pGVar.isNewTick = 3;
            CGPanel.myModuleList.Add(pGVar);
            NL.CNode.vALUE_font++;
        }
		#endregion

		/// <summary>
		/// Returns `Name` itself if it is free, otherwise the first free name among Name1, Name2
		/// and so on. For example, if "B" and "B1" are taken, the loop checks "B", then "B1", and
		/// returns "B2". The loop only ends once `NameisUsed` reports a free name.
		/// </summary>
		private string GetNewName(string Name)
		{
			int i = 1;
			string NewName = Name;
			while (true)
			{
				if (!CGPanel.myModuleList.NameisUsed(NewName))
				{
					break;
				}
				NewName = Name + i;
				i++;
			}
			return NewName;
		}

		/// <summary>
		/// Fills the panel rectangle at horizontal position `Head.ShowX` from y 0. It then draws
		/// one-pixel edges on the left, right and top, all starting at y 92.
		/// </summary>
		public void Draw(Graphics g)
		{
			if(!this.ShowLogicPanel) return;
			
			Brush pB;
			if(this.isMouseOn)
				pB=this.BackBrush;
			else
				pB=this.BackBrush;
			
			Rectangle pR = new Rectangle(Head.ShowX, 0, this.Width, this.Height);
			g.FillRectangle(pB,pR);
            g.FillRectangle(this.EageBrush, Head.ShowX, 92, 1, this.Height);
            g.FillRectangle(this.EageBrush, Head.ShowX + this.Width - 1, 92, 1, this.Height);
            g.FillRectangle(this.EageBrush, Head.ShowX, 92, this.Width-1,1);
			// The translation puts buttons in panel coordinates. Saving the state and restoring it
			// keeps that shift from affecting whatever the caller draws afterwards.
			GraphicsState pS=g.Save();
            g.TranslateTransform(Head.ShowX, this.SY);
			
			for(int i=0;i<C_MyButtonListLength;i++)
			{
				this.C_MyButtonList[i].Draw(g);
			}
			
			g.Restore(pS);
		}
		
		/// <summary>
		/// Returns false if the panel is hidden or the pointer is not over it. Otherwise it always
		/// returns true, so the caller treats the click as handled whether a button was hit or a
		/// drag started.
		/// </summary>
		public bool LeftMouseDown(int mX,int mY)
		{
			if(!this.ShowLogicPanel) return false;
			if(!this.isMouseOn) return false;
			for(int i=0;i<C_MyButtonListLength;i++)
			{
				// Buttons are hit-tested in panel-relative coordinates, so a click at (100, 300)
				// with `SX` 0 and `SY` 120 is tested as (100, 180).
				if(this.C_MyButtonList[i].MouseDown(mX-this.SX,mY-this.SY))
				{
					this.C_MyButtonList[i].isPress=false;
                    // The press clears the button's pressed state and hides the panel through the
                    // field, so `HideEvent` is not raised. `NeedShow` lets `MouseMove` bring the
                    // panel back.
                    this.v_ShowLogicPanel = false;
                    NeedShow = true;
					return true;
				}
			}
			
			// A click on empty panel space starts a drag, and `MouseMove` uses the stored position
			// to shift `SY`.
			this.isMouseDown=true;
			this.LastX=mX;
			this.lastY=mY;
			return true;
		}
		
		/// <summary>
		/// Ends any drag and forwards the release to every button whether or not the panel is
		/// visible.
		/// </summary>
		public void LeftMouseUp(int mX,int mY)
		{
			this.isMouseDown=false;
			
			for(int i=0;i<C_MyButtonListLength;i++)
			{
				this.C_MyButtonList[i].MouseUp(mX,mY);
			}
		}
		
		public bool MouseMove(int mX,int mY)
		{
            // This reopen check runs before the `HeadShow` and visibility checks, so it works
            // while the panel is hidden. It needs the pointer right of `Width` and `Head.AutoHide`
            // off.
            if (this.NeedShow && mX > this.Width && !Head.AutoHide)
            {
                this.v_ShowLogicPanel = true;
                this.NeedShow = false;
            }
			if(!Head.HeadShow) return false;
			if(!this.ShowLogicPanel) return false;
			if(this.isMouseDown)
			{
				// Each drag step adds the vertical pointer change to `SY`. For example, a move
				// from y 300 to 320 raises `SY` by 20.
				this.SY+=mY-lastY;
				this.LastX=mX;
				this.lastY=mY;
			}
			
            // While dragging, the panel counts as hovered even when the pointer leaves its width,
            // so the drag is not cut off.
            if (this.isMouseDown || mX < this.Width)
			{
				this.isMouseOn = true;
				for(int i=0;i<C_MyButtonListLength;i++)
			       {
				bool pTemp=this.C_MyButtonList[i].MouseMove(mX-this.SX,mY-this.SY);
			       }
			}
			else
			{
                if (Head.AutoHide)
                {
                    // Leaving the panel hides it through the property, which raises `HideEvent`,
                    // but only when `Head.AutoHide` is on.
                    this.ShowLogicPanel = false;
                }
                this.isMouseOn = false;
			}
			
			return this.isMouseOn;
		}
		
		/// <summary>
		/// Returns false without scrolling if the pointer is right of the panel. Otherwise it adds
		/// `Delta` straight to `SY`.
		/// </summary>
		public bool Scroll(int mX,int mY,int Delta)
		{
			if(!Head.HeadShow) return false;
			
			if(!this.ShowLogicPanel) return false;
			if(mX>this.Width) return false;
			
			this.SY+=Delta;
			// The `MouseMove` call runs hover tests for the buttons at their new offset.
			this.MouseMove(mX,mY);
			return true;
		}
	}
}
