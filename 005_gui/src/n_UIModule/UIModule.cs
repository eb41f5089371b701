/*
 * Wraps a HardModule and copies its fields when constructed; at design time the module is drawn as
 * a rounded, coloured box. When simulation starts, CreateControl builds a virtual control that
 * matches the module's image name, numbers it by its position among the UIModules and registers it
 * with Linker. In simulation mode, mouse events go to that control instead of dragging the module.
 * MouseMove1 returns 0 when the mouse is outside, 1 when hovering and 2 when the module moved. A
 * newly placed module counts isNewTick down on each mouse move, is dragged with the cursor
 * meanwhile, and is not drawn until the count reaches zero.
 */
namespace n_UIModule
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using n_MyObject;
	using n_MyFileObject;
	using n_HardModule;
	using n_MyFileObjectPanel;
	using n_Shape;
	using n_Common;

	//电脑端的界面控件模块 (模块文件中 [isClientModule] True): 按背景/边框/文字颜色和文字绘制
	public class UIModule : MyFileObject
	{
		//仿真界面上对应的虚拟控件
		public n_SG_MyControl.MyControl myControl;

		int Start_mX, Start_mY;

		public UIModule(HardModule m)
		{
			Name = m.Name;
			GroupMes = m.GroupMes;
			Language = m.Language;
			Version = m.Version;
			ImageName = m.ImageName;
			NameList = m.NameList;
			isClientChannel = m.isClientChannel;
			isControlModule = m.isControlModule;
			isUserPathMod = m.isUserPathMod;
			CanSwap = m.CanSwap;
			ResourceList = m.ResourceList;
			UIModuleEXList = m.UIModuleEXList;
			IncPackFilePath = m.IncPackFilePath;
			PyFilePath = m.PyFilePath;
			MacroFilePath = m.MacroFilePath;
			MacroFilePathPart = m.MacroFilePathPart;
			IncBasePath = m.IncBasePath;
			BasePath = m.BasePath;
			SimulateType = m.SimulateType;
			PyValue = m.PyValue;
			CommonRefFile = m.CommonRefFile;
			ModuleImageList = m.ModuleImageList;
			ChipType = m.ChipType;
			MesFilePath = m.MesFilePath;
			EXMes = m.EXMes;
			LanguageList = m.LanguageList;
			InterfaceList = m.InterfaceList;
			LinkInterfaceList = m.LinkInterfaceList;
			EventList = m.EventList;
			VarList = m.VarList;
			ElementList = m.ElementList;
			mm = m.mm;
			BackColor = m.BackColor;
			FrameColor = m.FrameColor;
			ForeColor = m.ForeColor;
			TextFont = m.TextFont;
			Text = m.Text;
			ExtendValue = m.ExtendValue;
			ExtendValue1 = m.ExtendValue1;
			SX = m.SX;
			SY = m.SY;
			Width = m.Width;
			Height = m.Height;
			Angle = m.Angle;
			CreateIPortList();
			VPanel = new MyFileObjectPanel(this);
			RefreshPanelLocation();
		}

		//有控件属性的模块是界面控件
		public bool isGUIControl()
		{
			return UIModuleEXList != null;
		}

		public string GetControlType()
		{
			return ImageName;
		}

		//控件的ID: 画布上的第几个界面控件模块 (从1开始), 芯片端的驱动用它 (driver.ID) 访问仿真界面上的虚拟控件
		public int GetID()
		{
			// Counts the UIModules up to and including this one: in the list [module, UI a,
			// module, UI b], b gets 2. If this module is not in the list, the total count is
			// returned.
			int n = 0;
			foreach (MyObject mo in myObjectList) {
				if (mo is UIModule) n++;
				if (mo == this) break;
			}
			return n;
		}

		//仿真开始: 按控件类型创建虚拟控件, 放在模块的位置, 按ID登记到 Linker; 没有对应的虚拟控件时为 null
		public void CreateControl()
		{
			switch (GetControlType()) {
				case "Label": myControl = new n_SG_MyLabel.MyLabel(BackColor, Text, (int)TextFont.Size, ForeColor, SX, SY, Width, Height); break;
				case "SYS_Keyboard": myControl = new n_SG_MyKeyBoard.MyKeyBoard(); break;
				case "MIDI": myControl = new n_SG_MyMIDI.MyMIDI(); break;
				case "OpenCV": myControl = new n_SG_MyOpenCV.MyOpenCV(BackColor, TextFont.Size, ForeColor, SX, SY, Width, Height); break;
				case "Sprite": myControl = new n_SG_MySprite.MySprite(ExtendValue, SX, SY, Width, Height); break;
				case "WaveBox": myControl = new n_SG_MyWaveBox.MyWaveBox(BackColor, (int)TextFont.Size, ForeColor, SX, SY, Width, Height); break;
				case "Panel": myControl = new n_SG_MyPanel.MyPanel(SX, SY, Width, Height); break;
				case "BitmapBox": myControl = new n_SG_MyBitmapBox.MyBitmapBox(BackColor, ForeColor, SX, SY, Width, Height); break;
				case "Ble20": myControl = new n_SG_MyBle20.MyBle20(BackColor, TextFont.Size, ForeColor, SX, SY, Width, Height); break;
				case "SerialPort": myControl = new n_SG_MySerialPort.MySerialPort(BackColor, TextFont.Size, ForeColor, SX, SY, Width, Height); break;
				// Unknown types return early, so no properties are set and nothing is registered.
				default: myControl = null; return;
			}
			myControl.V_StaX = SX;
			myControl.V_StaY = SY;
			myControl.DL_Width = Width;
			myControl.DL_Height = Height;
			myControl.FrameColor = FrameColor;
			// The ID is computed when the control is created, so it follows the canvas order at
			// the start of simulation.
			myControl.ID = GetID();
			n_Linker.Linker.AddControl(myControl);
		}

		//仿真时面板控件记下鼠标在面板中的位置和按下的状态 (它的寄存器, 见 n_SG_MyPanel)
		void SetMouse(int mX, int mY)
		{
			// Coordinates are made relative to the module's top-left corner before they are
			// stored.
			if (myControl is n_SG_MyPanel.MyPanel) ((n_SG_MyPanel.MyPanel)myControl).SetMouseLocation(mX - SX, mY - SY);
		}

		public override void Remove()
		{
			CommonRemove();
		}

		public override bool MouseIsInEX(int mX, int mY)
		{
			return false;
		}

		public override void Draw1(Graphics g)
		{
			if (isNewTick != 0) return;
			GraphicsPath p = Shape.CreateRoundedRectanglePath(new Rectangle(SX, SY, Width, Height));
			g.FillPath(BackBrush, p);
			g.DrawPath(isMouseOnBase || isSelect ? Pens.OrangeRed : FramePen, p);
			g.DrawString(Text, TextFont, ForeBrush, new Rectangle(SX, SY, Width, Height), n_GUIset.GUIset.MidFormat);
			g.DrawString(Name, n_GUIset.GUIset.ModuleNameFont, Brushes.LightSlateGray, SX, SY - 20);
		}

		public override void Draw2(Graphics g)
		{
			if (isNewTick != 0) return;
			if (myObjectList.MouseOnObject == this) DrawInterface(g);
		}

		public override void Draw3(Graphics g)
		{
		}

		public override void DrawSim(Graphics g)
		{
			if (myControl == null) return;
			n_SG.SG.SetObject(g);
			myControl.Draw();
			n_SG.SG.SetPreObject();
		}

		public override void DrawHighLight(Graphics g)
		{
			// The property panel is hidden while the module is being dragged.
			if (isNewTick != 0 || isMousePress) return;
			VPanel.Draw(g);
		}

		public override bool MouseDown1(int mX, int mY)
		{
			// In simulation the press goes only to the virtual control, so the module cannot be
			// moved and its ports cannot be clicked.
			if (G.SimulateMode && myControl != null) {
				bool Down = myControl.TouchDown(mX, mY);
				SetMouse(mX, mY);
				return Down;
			}
			// A click outside the module clears the highlight and returns false.
			if (!MouseIsInside(mX, mY)) {
				isHighLight = false;
				return false;
			}
			if (IPortListMouseDown(mX, mY)) return true;
			// A drag starts only when the module is under the mouse on its body; the press point
			// and the start position are kept for MouseMove1.
			if (myObjectList.MouseOnObject == this && isMouseOnBase) {
				isMousePress = true;
				Last_mX = mX;
				Last_mY = mY;
				Start_mX = SX;
				Start_mY = SY;
			}
			return true;
		}

		public override void MouseUp1(int mX, int mY)
		{
			if (G.SimulateMode && myControl != null) {
				myControl.TouchUp(mX, mY);
				SetMouse(mX, mY);
			}
			// During placement the release is ignored, so the module stays attached to the cursor.
			if (isNewTick == 0) {
				isMousePress = false;
				ignoreHit = false;
			}
		}

		public override int MouseMove1(int mX, int mY)
		{
			// On the first move after placement the module is centred on the cursor and a drag
			// starts there; for example, width 100 and mouse X 300 give SX 250.
			if (isNewTick == 3) {
				isNewTick--;
				isMousePress = true;
				SX = mX - Width / 2;
				SY = mY - Height / 2;
				Start_mX = SX;
				Start_mY = SY;
				Last_mX = mX;
				Last_mY = mY;
				RefreshPanelLocation();
				return 2;
			}
			if (isNewTick > 0) isNewTick--;
			if (G.SimulateMode && myControl != null) {
				myControl.TouchMove(mX, mY);
				SetMouse(mX, mY);
			}
			if (!MouseIsInside(mX, mY) && !isMousePress) return 0;
			// Records any port under the mouse; if several match, the last one wins.
			for (int i = 0; i < IPortList.Length; i++) {
				if (IPortList[i].isMouseInPort(mX, mY)) myObjectList.MouseOnIPort = IPortList[i];
			}
			if (!isMousePress) return 1;
			// The new position is the start position plus the mouse offset since the press: SX 80,
			// pressed at X 100 and moved to X 130, gives 110 before GetCrossValue.
			SX = Common.GetCrossValue(Start_mX + mX - Last_mX);
			SY = Common.GetCrossValue(Start_mY + mY - Last_mY);
			RefreshPanelLocation();
			return 2;
		}
	}
}
