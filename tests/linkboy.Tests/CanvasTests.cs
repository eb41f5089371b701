/*
 * Drives the main canvas through its own mouse, key and selection methods, the way a user would.
 * It then checks the resulting modules, wires, instruction chains and generated text. Every test
 * starts from Canvas, which builds the main window once and then reuses and clears the shared
 * G.CGPanel, so all tests share one application instance. The helpers turn actions into event
 * sequences: a hover before each click, repeated moves before a drop, and a draw where event
 * blocks must attach.
 */
using System.Reflection;
using System.Drawing;
using n_OS;
using n_ImagePanel;
using n_HardModule;
using n_MyIns;
using n_EventIns;
using n_FuncIns;
using n_CondiEndIns;
using n_ModuleLibPanel;
using n_Debug;
using Xunit;

namespace linkboy.Tests
{
	//画布: 模块从模块库放到画布上, 拖动, 连线, 事件和指令, 删除, 框选
	public class CanvasTests
	{
		//整个程序只启动一次, 每个测试使用清空的画布
		public static ImagePanel Canvas()
		{
			// The panel is rebuilt only when missing or disposed. Clearing the warning lets each
			// test check Warning.WarningMessage against its own actions only.
			if (G.CGPanel == null || G.CGPanel.IsDisposed) {
				new n_App.MainForm();
			}
			G.CGPanel.Clear();
			Warning.WarningMessage = null;
			return G.CGPanel;
		}

		static void Move(ImagePanel p, int x, int y, int n = 4)
		{
			// Drags and drops use four identical moves by default, while clicks send one.
			for (int i = 0; i < n; i++) p.LeftMouseMove(x, y);
		}

		internal static void Click(ImagePanel p, int x, int y)
		{
			Move(p, x, y, 1);
			p.LeftMouseDown(x, y);
			p.LeftMouseUp(x, y);
		}

		//从模块库拿出一个模块 (Lib 中的文件夹), 跟随鼠标放到 (x,y)
		internal static HardModule Place(ImagePanel p, string Module, int x, int y)
		{
			// Releasing at (x, y) drops the new module with its center on that point, as the
			// 400,300 check in the first test confirms.
			HardModule m = MyModuleLibPanel.AddModule(OS.ModuleLibPath + Module + "/Module.M");
			Move(p, x, y);
			p.LeftMouseUp(x, y);
			return m;
		}

		//画一次画布 (事件框在绘制时连接到模块)
		internal static void Draw(ImagePanel p)
		{
			using (Bitmap b = new Bitmap(800, 600)) {
				p.DrawToBitmap(b, new Rectangle(0, 0, 800, 600));
			}
		}

		static void ClickPort(ImagePanel p, Port t)
		{
			// Port offsets are relative to the module center, so they are added to MidX and MidY.
			Click(p, (int)(t.Owner.MidX + t.X), (int)(t.Owner.MidY + t.Y));
		}

		[Fact]
		public void PlaceMoveAndWireModules()
		{
			ImagePanel p = Canvas();
			HardModule led = Place(p, "common/led", 400, 300);
			Assert.Equal(new int[] { 400, 300 }, new int[] { led.MidX, led.MidY });
			//模块文件中的针脚, 参数, 组件, 驱动和帮助信息
			Assert.Equal("LED", led.ImageName);
			Assert.Equal(new string[] { "D", "GND" }, new string[] { led.PORTList[0].Name, led.PORTList[1].Name });
			Assert.Equal(",IO,", led.PORTList[0].FuncName);
			Assert.Equal("闪烁时间", led.VarList[0][4]);
			Assert.Equal(5, led.ElementList.Length);
			Assert.Equal("LED灯", led.mm[1].UserName);
			Assert.Equal("点亮LED灯", led.mm[1].GetMemberMessageFromName("light").Mes);
			Assert.Equal("ModuleLib common/led/Pack.B", led.IncPackFilePath);
			Assert.False(led.isMousePress);

			//拖动模块
			p.LeftMouseDown(400, 300);
			Move(p, 450, 340);
			p.LeftMouseUp(450, 340);
			Assert.Equal(new int[] { 450, 340 }, new int[] { led.MidX, led.MidY });

			//LED的D针脚连接到主控板的D13
			HardModule uno = Place(p, "common/uno", 150, 150);
			// The first port click only selects. The second click, on a compatible port, wires the
			// two and clears the selection.
			ClickPort(p, led.GetPort("D"));
			Assert.Same(led.GetPort("D"), p.myModuleList.SelectPort);
			ClickPort(p, uno.GetPort("D13"));
			Assert.Same(uno.GetPort("D13"), led.GetPort("D").TargetPort);
			Assert.Null(p.myModuleList.SelectPort);

			//GND针脚不能连到数字针脚
			ClickPort(p, led.GetPort("GND"));
			ClickPort(p, uno.GetPort("D12"));
			Assert.Null(led.GetPort("GND").TargetPort);
			Assert.Contains("针脚类型不同", Warning.WarningMessage);
		}

		[Fact]
		public void EventBlockWithTwoChainedBlocks()
		{
			ImagePanel p = Canvas();
			HardModule key = Place(p, "common/button", 200, 200);

			//鼠标在模块上时显示信息面板, 点击面板上的事件按钮, 新的事件框跟随鼠标
			Move(p, 200, 200, 1);
			Assert.True(key.isHighLight);
			// EventButtonList is private, so reflection fetches the first event button. The +5
			// offsets put the click inside it.
			n_MyButton.MyButton b = ((n_MyButton.MyButton[])typeof(n_MyFileObjectPanel.MyFileObjectPanel)
				.GetField("EventButtonList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(key.VPanel))[0];
			Click(p, (int)(key.VPanel.X + b.X + 5), (int)(key.VPanel.Y + b.Y + 5));
			Move(p, 500, 200, 6);
			p.LeftMouseUp(500, 200);
			Draw(p);
			// @1 is the name the first event block gets. Until instructions are added, the block
			// is followed directly by a CondiEndIns.
			EventIns e = (EventIns)p.myModuleList.GetModuleFromName("@1");
			Assert.Equal("按键_按下时", e.EventEntry);
			Assert.Same(key, e.owner);
			Assert.IsType<CondiEndIns>(e.NextIns);

			//事件框下方的 + 按钮增加一条指令
			Move(p, e.SX - 10, e.SY + e.Height - 12, 1);
			p.LeftMouseDown(e.SX - 10, e.SY + e.Height - 12);
			p.LeftMouseUp(e.SX - 10, e.SY + e.Height - 12);
			Assert.IsType<FuncIns>(e.NextIns);

			//从指令面板拖出一条新指令, 放到事件框下面
			p.GHead.SetTab(1);
			MyIns funci = (MyIns)typeof(n_InsPanel.InsPanel).GetField("funci", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p.GHead.myInsPanel);
			p.GHead.MouseMove(60, funci.SY + 5);
			Assert.True(p.GHead.MouseDown(60, funci.SY + 5));
			// Pressing on the instruction panel appends the new instruction to ModuleList. While
			// it is dragged under e, TipIns names e as the drop target.
			MyIns f2 = (MyIns)p.myModuleList.ModuleList[p.myModuleList.MLength - 1];
			Move(p, e.SX + 60, e.SY + e.Height + 28, 6);
			Assert.Same(e, p.myModuleList.TipIns);
			p.LeftMouseUp(e.SX + 60, e.SY + e.Height + 28);
			Assert.Same(f2, e.NextIns);
			Assert.IsType<FuncIns>(f2.NextIns);
			Assert.IsType<CondiEndIns>(f2.NextIns.NextIns);

			//框选事件框的整个结构, 复制并粘贴: 新的一组指令, 名称不同, 链接相同
			p.RightMouseDown(e.SX - 30, e.SY - 30);
			Move(p, e.SX + 250, f2.NextIns.NextIns.SY + 40, 1);
			p.SelPanel.RightMouseUp(e.SX + 250, f2.NextIns.NextIns.SY + 40);
			p.CopySelect();
			MyIns e2 = (MyIns)n_GUIcoder.GUIcoder.AddTextToGPanel(p, ImagePanel.CopyText);
			Assert.IsType<EventIns>(e2);
			Assert.NotEqual(e.Name, e2.Name);
			Assert.IsType<CondiEndIns>(e2.NextIns.NextIns.NextIns);
			Assert.Same(e2, e2.NextIns.PreIns);
		}

		//点击面板上的右转后, 面板在模块新的右边: 鼠标从模块横向移到面板上时面板不关闭
		[Fact]
		public void PanelOfRotatedModuleStaysInReach()
		{
			ImagePanel p = Canvas();
			HardModule uno = Place(p, "common/uno", 300, 300);
			Move(p, 300, 300, 1);
			n_MyButton.MyButton b = ((n_MyFileObjectPanel.MyFileObjectPanel)uno.VPanel).RolRightButton;
			Click(p, (int)(uno.VPanel.X + b.X + 5), (int)(uno.VPanel.Y + b.Y + 5));
			Assert.True(uno.Width < uno.Height);
			Move(p, 700, 550, 1);
			// Stepping 5 pixels at a time along the panel's row, from the module to just inside
			// the panel's left edge, must keep the module highlighted.
			for (int x = 300; x <= uno.VPanel.X + 5; x += 5) Move(p, x, (int)uno.VPanel.Y + 5, 1);
			Assert.True(uno.isHighLight);
			//左转只转回来, 面板移动后说明按钮不会收到这次点击
			b = ((n_MyFileObjectPanel.MyFileObjectPanel)uno.VPanel).RolLeftButton;
			Click(p, (int)(uno.VPanel.X + b.X + 5), (int)(uno.VPanel.Y + b.Y + 5));
			Assert.True(uno.Width > uno.Height);
			Assert.False(G.DescriptionBox.Visible);

			//电路元件的缩放是 1: 在模块放缩为 0.5 的工程中转过来后长宽互换
			float scale = HardModule.Scale;
			// Scale is global, so it is changed only while placing and rotating, then restored
			// before the assert.
			HardModule.Scale = 0.5f;
			HardModule r = Place(p, "circuit/resistor", 600, 150);
			r.Rol(1);
			HardModule.Scale = scale;
			Assert.Equal(new[] { r.SourceHeight, r.SourceWidth }, new[] { r.Width, r.Height });
		}

		//框选画布上的全部对象, Ctrl+C, Ctrl+V: 粘贴的模块重名时取新名称, 粘贴的事件链接和指令使用新名称
		[Fact]
		public void PastedModulesGetFreeNames()
		{
			ImagePanel p = Canvas();
			// The loaded project includes the main board, LED and button named in the asserts.
			// Everything inside 0,0 to 1000,600 is then selected.
			n_GUIcoder.GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, System.IO.File.ReadAllText("data/hub.linkb").Replace("\r", ""));
			p.RightMouseDown(0, 0);
			Move(p, 1000, 600, 1);
			p.SelPanel.RightMouseUp(1000, 600);
			// OnKeyDown is protected on Control, so reflection sends Ctrl+C and then Ctrl+V.
			MethodInfo key = typeof(System.Windows.Forms.Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
			key.Invoke(p, new object[] { new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C) });
			key.Invoke(p, new object[] { new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V) });
			string t = n_GUIcoder.GUIcoder.VarToText(p);
			// An equal first and last index means the original LED name appears once, so the
			// pasted LED was renamed.
			Assert.Equal(t.IndexOf("//[名称] LED灯,"), t.LastIndexOf("//[名称] LED灯,"));
			Assert.Contains("//[名称] LED灯1,", t);
			Assert.Contains("//[名称] 主控板1,", t);
			Assert.Contains("//[名称] 按键1,\n//[语言] chinese,\n//[事件] press_down -> 按键1_按下时,", t);
			Assert.Contains("//[参数] 按键1_按下时,", t);
			Assert.Contains("//[参数] ?void @MFUNC LED灯1 点亮,", t);
			Assert.Contains("//[参数] ?void @MFUNC LED灯 点亮,", t);
		}

		[Fact]
		public void DeleteWiredModuleAndMoveSelection()
		{
			ImagePanel p = Canvas();
			HardModule uno = Place(p, "common/uno", 150, 150);
			HardModule led = Place(p, "common/led", 450, 150);
			HardModule key = Place(p, "common/button", 450, 300);
			ClickPort(p, led.GetPort("D"));
			ClickPort(p, uno.GetPort("D13"));

			//右键框选三个模块, 拖动选中的区域, 三个模块一起移动
			p.RightMouseDown(20, 60);
			Move(p, 600, 400, 1);
			p.SelPanel.RightMouseUp(600, 400);
			Assert.True(uno.isSelect && led.isSelect && key.isSelect);
			Move(p, 300, 250, 1);
			p.LeftMouseDown(300, 250);
			Move(p, 320, 280, 1);
			p.LeftMouseUp(320, 280);
			// Pressing at 300,250 and releasing at 320,280 shifts every selected module by 20,30.
			// So uno moves from 150,150 to 170,180, led from 450,150 to 470,180, and key from
			// 450,300 to 470,330.
			Assert.Equal(new int[] { 170, 180, 470, 180, 470, 330 }, new int[] { uno.MidX, uno.MidY, led.MidX, led.MidY, key.MidX, key.MidY });

			//只选中主控板, 按删除键; LED到主控板的导线随之删除
			p.SelPanel.CancelSelect();
			// This box reaches only to 300,260, covering uno at 170,180 but neither module at x =
			// 470.
			p.RightMouseDown(20, 60);
			Move(p, 300, 260, 1);
			p.SelPanel.RightMouseUp(300, 260);
			p.SelPanel.DeleteSelect();
			Assert.Null(p.myModuleList.GetModuleFromName(uno.Name));
			Assert.Null(led.GetPort("D").TargetPort);
		}

		//图片变量的编辑: 点阵编辑窗口第一次打开 16x16 的图片, 确定后第12行的点还在
		[Fact]
		public void BitmapEditorKeepsTheImage()
		{
			Canvas();
			// Row 12 lies on the second 8-row page, so the round trip covers more than the first
			// page.
			bool[,] d = new bool[16, 16];
			d[3, 12] = true;
			string v = n_LatticeForm.LatticeForm.Encode(d);
			n_GVar.GVar g = new n_GVar.GVar();
			g.SetUserValue("图片", "", "bitmap", "", v, true, 100, 100, 16, 16);
			var t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			// The editor is a modal dialog that blocks the reflected call below. A timer therefore
			// polls every 50 ms until the dialog is visible, then presses its OK button.
			t.Tick += delegate {
				if (!G.LatticeBox.Visible) return;
				t.Stop();
				foreach (System.Windows.Forms.Control c in G.LatticeBox.Controls) {
					if (c.Text == "确定") ((System.Windows.Forms.Button)c).PerformClick();
				}
			};
			t.Start();
			typeof(n_VarPanel.VarBitmapPanel).GetMethod("EditButtonMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(g.VPanel, new object[] { null });
			Assert.Equal(v, g.Value);
		}
	}
}
