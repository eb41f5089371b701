/*
 * Draws the strip above the canvas and routes mouse input to it: file buttons and
 * simulate/download buttons on the right, three tabs that switch the left bar between the module
 * library, instruction panel and variable panel, and the left, right and bottom sliders. Layout
 * values are static so other panels can read them. Only SizeChanged places the right-hand buttons,
 * so they have no position until it runs. Mouse presses go to buttons first, then tabs, then, only
 * while HeadShow is set, to sliders and panels, and finally to the header label.
 */
namespace n_Head
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_Head_MtButton;
	using n_InsPanel;
	using n_VarListPanel;
	using n_ModuleLibPanel;
	using n_MainSystemData;
	using n_GUIset;
	using n_ImagePanel;

	//画布上方的标题栏和工具按钮, 左边的模块/指令/变量面板, 左右滑动条 (屏幕坐标)
	public class Head
	{
		//左边栏 (宽210) 的显示位置, 完全显示时为0
		public static int ShowX;
		/// <summary>
		/// Taken from SystemData.LeftBarValue when Head is constructed.
		/// </summary>
		public static int HidWidth;
		public static int MaxWidth, MaxHeight;
		public static int ControlWidth = 60, ControlHeight = 38;
		//鼠标所在按钮的说明文字位置, 按钮序号, 右侧按钮的起始序号
		public static int CX;
		/// <summary>
		/// -1 when the mouse is over no right-hand button; MouseMove resets it on every call.
		/// </summary>
		public static int COnIndex;
		/// <summary>
		/// Set to the index of the first button after the three file buttons, which is the simulate
		/// button at index 3.
		/// </summary>
		public static int ExtStartIndex;
		public static bool AutoHide = false;
		public static bool HeadShow = true;
		public static Color InsButtonActiveColor = Color.FromArgb(210, 170, 30);
		public static Color ModButtonActiveColor = Color.FromArgb(100, 149, 237);
		public static Color VarButtonActiveColor = Color.FromArgb(60, 170, 120);

		const int TabY = 53;
		const int TabHeight = 38;

		public delegate void D_Auto(bool isShowForm, bool isThread);
		//编译并下载 (由控制中心设置)
		public D_Auto DeleAuto;

		public Form TargetForm;
		public bool isCompile, isDownLoad;

		public R_HeadLabel HeadLabel;
		public LeftSlider myLeftSlider;
		public RightSlider myRightSlider;
		public BotScroll myBotScroll;
		public InsPanel myInsPanel;
		public VarListPanel myVarListPanel;

		/// <summary>
		/// AddButton writes at index ButtonLength, so at most 10 buttons fit.
		/// </summary>
		C_MyButton[] ButtonList;
		int ButtonLength;
		public C_MyButton SimButton;
		C_MyButton[] TabList;
		//当前显示的左边栏: 0模块 1指令 2变量
		public int TabIndex;

		public Head(Form f)
		{
			TargetForm = f;
			HidWidth = SystemData.LeftBarValue;
			// ShowX is the hidden part of the 210-pixel bar, as a negative number: LeftBarValue
			// 210 gives 0, and 150 gives -60.
			ShowX = 0 - (210 - HidWidth);

			HeadLabel = new R_HeadLabel(this);
			myLeftSlider = new LeftSlider();
			myRightSlider = new RightSlider();
			myBotScroll = new BotScroll();
			myInsPanel = new InsPanel(0, 0);
			myVarListPanel = new VarListPanel(0, 0);

			TabList = new C_MyButton[3];
			TabList[0] = NewTab("模块", ModButtonActiveColor, 0);
			TabList[1] = NewTab("指令", InsButtonActiveColor, 1);
			TabList[2] = NewTab("变量", VarButtonActiveColor, 2);
			TabList[0].MouseDownEvent += delegate { SetTab(0); };
			TabList[1].MouseDownEvent += delegate { SetTab(1); };
			TabList[2].MouseDownEvent += delegate { SetTab(2); };

			ButtonList = new C_MyButton[10];
			ButtonLength = 0;
			AddButton("新建", "新建一个空白的设计图").MouseDownEvent += delegate { n_CCode.CCode.NewFile(); };
			AddButton("打开", "打开已保存的设计图").MouseDownEvent += delegate { n_CCode.CCode.OpenFile(); };
			// Saving is skipped when G.ccode is null.
			AddButton("保存", "保存当前的设计图").MouseDownEvent += delegate { if (G.ccode != null) G.ccode.Save(); };
			ExtStartIndex = ButtonLength;
			SimButton = AddButton("仿真", "在电脑上仿真运行当前的程序");
			SimButton.MouseDownEvent += delegate {
				if (n_SimForm.SimForm.Simlate != null) n_SimForm.SimForm.Simlate();
			};
			AddButton("下载", "编译程序并下载到主板").MouseDownEvent += delegate {
				if (DeleAuto != null) DeleAuto(true, true);
			};
			SetTab(0);
		}

		C_MyButton NewTab(string Text, Color c, int i)
		{
			C_MyButton b = new C_MyButton(C_MyButton.E_ButtonType.Text, 70, TabHeight, new SolidBrush(c));
			b.Text = Text;
			b.BackBrush0 = new SolidBrush(ControlPaint.Dark(c));
			// Only the Y of this location stays fixed; Draw recomputes X from ShowX on every
			// frame.
			b.SetLocation(new Point(i * 70, TabY));
			return b;
		}

		C_MyButton AddButton(string Text, string Tip)
		{
			C_MyButton b = new C_MyButton(C_MyButton.E_ButtonType.UText, ControlWidth, ControlHeight, new SolidBrush(Color.FromArgb(220, 228, 236)));
			b.Text = Text;
			b.TipText = Tip;
			ButtonList[ButtonLength] = b;
			ButtonLength++;
			return b;
		}

		public void SetTab(int i)
		{
			// Exactly one of the three left-bar views is enabled; leaving the module tab also
			// clears the module library's highlight.
			TabIndex = i;
			myInsPanel.ShowLogicPanel = (i == 1);
			myVarListPanel.ShowLogicPanel = (i == 2);
			MyModuleLibPanel.Visible = (i == 0);
			if (i != 0) {
				MyModuleLibPanel.CanelHilight();
			}
		}

		//窗口大小改变
		public void SizeChanged(int w, int h)
		{
			MaxWidth = w;
			MaxHeight = h;
			HeadLabel.SizeChanged();
			myLeftSlider.SizeChanged();
			myRightSlider.SizeChanged();
			myBotScroll.SizeChanged();
			myInsPanel.Height = h;
			myVarListPanel.Height = h;
			ModuleTree.Height = h;
			// Buttons are right-aligned with 4-pixel gaps. For width 1000 and 5 buttons, x = 1000
			// - 64*5 - 10 = 670, so buttons sit at 670, 734, 798, 862 and 926.
			int x = w - (ControlWidth + 4) * ButtonLength - 10;
			for (int i = 0; i < ButtonLength; i++) {
				ButtonList[i].SetLocation(new Point(x + i * (ControlWidth + 4), 8));
			}
			// The tip text for the hovered button starts 200 pixels left of the first button.
			CX = x - 200;
			RecycleChange();
		}

		//右边栏宽度改变时, 回收站跟随移动
		public void RecycleChange()
		{
			if (G.CGPanel != null && G.CGPanel.myRecycler != null) {
				// The recycler is placed left of the right bar: the window width minus
				// ImagePanel.RShowX, minus the recycler's own width, minus a 10-pixel margin.
				G.CGPanel.myRecycler.SX = MaxWidth - ImagePanel.RShowX - G.CGPanel.myRecycler.Width - 10;
				G.CGPanel.myRecycler.ResetLocation();
			}
		}

		public void Draw(Graphics g)
		{
			if (HeadShow) {
				if (TabIndex == 0) {
					MyModuleLibPanel.Draw(g);
				}
				myInsPanel.Draw(g);
				myVarListPanel.Draw(g);
				myLeftSlider.Draw(g);
				myRightSlider.Draw(g);
				myBotScroll.Draw(g);
			}
			HeadLabel.Draw(g);
			// The software title is drawn only when neither a compile nor a download is in
			// progress.
			if (!isCompile && !isDownLoad) {
				g.DrawString(HeadLabel.SoftText, GUIset.FormTextFont, Brushes.WhiteSmoke, 10, 14);
			}
			for (int i = 0; i < TabList.Length; i++) {
				// A tab is visible only while its right edge, ShowX + (i+1)*70, is past the
				// window's left edge. With ShowX -150, tabs 0 and 1 (right edges -80 and -10) are
				// hidden and tab 2 (right edge 60) shows.
				TabList[i].Visible = HeadShow && ShowX + (i + 1) * 70 > 0;
				TabList[i].X = ShowX + i * 70;
				TabList[i].TextBrush = (i == TabIndex) ? Brushes.White : Brushes.Black;
				TabList[i].Draw(g);
			}
			// A non-null tempValue overrides the simulate button's caption; otherwise the button
			// shows the default text.
			SimButton.Text = SimButton.tempValue != null ? SimButton.tempValue : "仿真";
			for (int i = 0; i < ButtonLength; i++) {
				ButtonList[i].Draw(g);
			}
		}

		/// <summary>
		/// Returns true at the first control that takes the press, so controls earlier in this
		/// order shadow later ones.
		/// </summary>
		public bool MouseDown(int mX, int mY)
		{
			for (int i = 0; i < ButtonLength; i++) {
				if (ButtonList[i].MouseDown(mX, mY)) return true;
			}
			for (int i = 0; i < TabList.Length; i++) {
				if (TabList[i].MouseDown(mX, mY)) return true;
			}
			if (HeadShow) {
				if (myLeftSlider.MouseDown(mX, mY)) return true;
				if (myRightSlider.MouseDown(mX, mY)) return true;
				if (myBotScroll.MouseDown(mX, mY)) return true;
				// The instruction and variable panels use left-bar coordinates, so x is shifted by
				// ShowX; the module library receives the raw screen x.
				if (myInsPanel.LeftMouseDown(mX - ShowX, mY)) return true;
				if (myVarListPanel.LeftMouseDown(mX - ShowX, mY)) return true;
				if (TabIndex == 0 && MyModuleLibPanel.MouseDown(mX, mY)) return true;
			}
			return HeadLabel.MouseDown(mX, mY);
		}

		public void MouseUp(int mX, int mY)
		{
			// Unlike MouseDown, the release goes to every control, with no early stop and whatever
			// the value of HeadShow.
			for (int i = 0; i < ButtonLength; i++) {
				ButtonList[i].MouseUp(mX, mY);
			}
			for (int i = 0; i < TabList.Length; i++) {
				TabList[i].MouseUp(mX, mY);
			}
			myLeftSlider.MouseUp(mX, mY);
			myRightSlider.MouseUp(mX, mY);
			myBotScroll.MouseUp(mX, mY);
			myInsPanel.LeftMouseUp(mX - ShowX, mY);
			myVarListPanel.LeftMouseUp(mX - ShowX, mY);
			HeadLabel.MouseUp(mX, mY);
		}

		//返回true表示鼠标在标题栏或者左边栏上
		public bool MouseMove(int mX, int mY)
		{
			bool On = false;
			COnIndex = -1;
			// Every button is tested without an early exit so each one updates its hover state; if
			// several report true, COnIndex keeps the last.
			for (int i = 0; i < ButtonLength; i++) {
				if (ButtonList[i].MouseMove(mX, mY)) {
					On = true;
					COnIndex = i;
				}
			}
			for (int i = 0; i < TabList.Length; i++) {
				On |= TabList[i].MouseMove(mX, mY);
			}
			if (HeadShow) {
				On |= myLeftSlider.MouseMove(mX, mY);
				On |= myRightSlider.MouseMove(mX, mY);
				On |= myBotScroll.MouseMove(mX, mY);
				On |= myInsPanel.MouseMove(mX - ShowX, mY);
				On |= myVarListPanel.MouseMove(mX - ShowX, mY);
				if (TabIndex == 0) {
					On |= MyModuleLibPanel.MouseMove(mX, mY);
				}
			}
			On |= HeadLabel.MouseMove(mX, mY);
			return On;
		}

		public bool Scroll(int mX, int mY, int Delta)
		{
			if (myInsPanel.Scroll(mX - ShowX, mY, Delta)) return true;
			if (myVarListPanel.Scroll(mX - ShowX, mY, Delta)) return true;
			// The module library scrolls only while its tab is the current one.
			return TabIndex == 0 && MyModuleLibPanel.Scroll(mX, mY, Delta);
		}
	}
}
