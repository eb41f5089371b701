/*
 * Runs the control center and simulation end to end on a real canvas. Each test works on a project
 * copied into a per-process temp folder. It then checks, compiles, simulates, downloads or runs
 * Python, and watches the results through warning messages, VM memory, module data and the canvas
 * bitmap. Background work reports back through the message loop, so Wait pumps Application events
 * while it polls. SimForm.Simlate both starts and stops simulation, so most tests call it again in
 * finally, and a simulation left running would carry into the next test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using n_AVRdude;
using n_CCode;
using n_ControlCenter;
using n_ControlCenter.n_CThread;
using n_GUIcoder;
using n_HardModule;
using n_ImagePanel;
using n_MainSystemData;
using n_Interface;
using n_PyVar;
using n_PyVM;
using n_UIModule;
using n_VM;
using Xunit;

namespace linkboy.Tests
{
	//控制中心: 检查, 编译, 仿真, 下载 (画布 data/hub.linkb: 主控板, D13 上的LED, D2 上的按键, 按下时点亮LED)
	public class ControlCenterTests
	{
		internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "lb-hub-" + Process.GetCurrentProcess().Id) + Path.DirectorySeparatorChar;

		//打开工程 (复制到临时目录)
		internal static ImagePanel Open()
		{
			// Reuses the canvas set up by CanvasTests and copies hub.linkb so saves never touch
			// data/. It also clears SimTempSource.
			ImagePanel p = CanvasTests.Canvas();
			Directory.CreateDirectory(Dir);
			Directory.CreateDirectory(CompilerFrontTests.Dir);
			File.Copy("data/hub.linkb", Dir + "hub.linkb", true);
			G.ccode = new CCode(Dir + "hub.linkb");
			n_Compiler.Compiler.SimTempSource = null;
			return p;
		}

		//处理界面消息, 直到条件成立 (最多约5秒)
		internal static bool Wait(Func<bool> c)
		{
			// 250 passes of 20 ms come to about 5 s. The condition is checked once more after the
			// loop, so a success on the last pass still returns true.
			for (int i = 0; i < 250 && !c(); i++) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return c();
		}

		[Fact]
		public void CheckShowsSyntaxErrorsAndHidesThemWhenCorrect()
		{
			Open();
			// The error delegates are static and shared, so the originals are saved here and
			// restored in finally.
			CThread.deleShowError show = CThread.D_ShowError;
			CThread.deleHiddError hide = CThread.D_HiddError;
			string r = null;
			CThread.D_ShowError = b => r = "show " + n_ET.ET.Show();
			CThread.D_HiddError = () => r = "hide";
			try {
				G.ccode.UserText = "#setcpu VM\nvoid main0()\n{\n\tbreak;\n}\n#._start_ = main0;\n";
				G.ccode.Save();
				// The check finishes asynchronously, and the replacement delegates record whether
				// errors were shown or hidden.
				ControlCenter.Check(false, false);
				Assert.True(Wait(() => r != null));
				Assert.Contains("第4行有错: break语句不能独立出现", r);

				r = null;
				G.ccode.UserText = G.ccode.UserText.Replace("break;", "");
				G.ccode.Save();
				ControlCenter.Check(false, true);
				Assert.True(Wait(() => r != null));
				Assert.Equal("hide", r);
			}
			finally {
				CThread.D_ShowError = show;
				CThread.D_HiddError = hide;
			}
		}

		//编译器自己报告的错误 (ET.ShowError, 如存储空间不足) 和语法错误一起留在画布的提示中
		[Fact]
		public void CompilerErrorsStayInTheWarning()
		{
			Open();
			// The same 3000-byte array as in the back-end test, this time reached through
			// ControlCenter.Compile.
			G.ccode.UserText = "#setcpu MEGA328\n[uint8*3000] big;\nvoid main0() { big[1] = 2; }\n#._start_ = main0;\n";
			G.ccode.Save();
			ControlCenter.Compile(false, false);
			Assert.True(Wait(() => n_Debug.Warning.WarningMessage != null && n_Debug.Warning.WarningMessage.StartsWith("出现了语法错误")));
			Assert.Contains("存储空间不足: #.base 需要 3000 字节", n_Debug.Warning.WarningMessage);
		}

		//下载时的语法错误: 控制中心 (编译错误, 请检查程序) 和 CThread (出现了语法错误) 先后都显示它, 提示中只有一次
		[Fact]
		public void ParseErrorsStayOnceInTheWarning()
		{
			Open();
			G.ccode.UserText = "#setcpu MEGA328\nvoid main0() { break; }\n#._start_ = main0;\n";
			G.ccode.Save();
			ControlCenter.Compile(false, true);
			int n = 0;
			// n++ > 15 keeps pumping about 16 more passes after the warning appears, which gives a
			// second report time to arrive. Splitting on the message then gives 2 pieces only if
			// the message is there exactly once.
			Assert.True(Wait(() => n_Debug.Warning.WarningMessage != null && n_Debug.Warning.WarningMessage.StartsWith("出现了语法错误") && n++ > 15));
			Assert.Equal(2, n_Debug.Warning.WarningMessage.Split(new[] { "break语句不能独立出现" }, StringSplitOptions.None).Length);
		}

		[Fact]
		public void CompileWritesTheHexOfACanvasProject()
		{
			Open();
			//保存时把界面生成的程序也写入工程文件, 编译的是这个文件
			GUIcoder.SaveProgram = true;
			G.ccode.Save();
			GUIcoder.SaveProgram = false;
			// The old hex is deleted first, so reading it back proves that this compile wrote it.
			File.Delete(Dir + "hub.linkb.hex");
			ControlCenter.Compile(false, false);
			Assert.False(n_ET.ET.isErrors(), n_ET.ET.Show());
			CompilerBackTests.CheckHex(File.ReadAllText(Dir + "hub.linkb.hex"));
		}

		[Fact]
		public void SimulationRunsTheCanvasOnTheVmAndLightsTheLed()
		{
			ImagePanel p = Open();
			HardModule key = (HardModule)p.myModuleList.GetModuleFromName("按键");
			HardModule led = (HardModule)p.myModuleList.GetModuleFromName("LED灯");
			n_SimForm.SimForm.Simlate();
			Assert.True(Wait(() => G.SimulateMode), n_Debug.Warning.WarningMessage);
			// The D13 output is read as a byte straight from VM memory at the variable's static
			// address.
			n_VarNode.VarNode pin = n_VarList.VarList.Get(n_VarList.VarList.GetStaticIndex("#.主控板.D13.D0_OUT"));
			Func<byte> Pin = () => VM.BASE[int.Parse(pin.Address)];
			Assert.True(Wait(() => led.DataList[0] == 0 && Pin() == 0 && AVM.isRunning), "A " + led.DataList[0] + Pin() + AVM.isRunning + n_Debug.Warning.WarningMessage);

			//仿真时按下画布上的按键, 事件中的指令点亮LED
			p.LeftMouseDown(key.MidX, key.MidY);
			Assert.True(Wait(() => Pin() == 1 && led.DataList[0] == 1), "B " + led.DataList[0] + Pin() + AVM.isRunning + n_Debug.Warning.WarningMessage);
			p.LeftMouseUp(key.MidX, key.MidY);
			// While simulating, the canvas head's button shows the stop label, and the next
			// Simlate call stops the simulation.
			Assert.Equal("停止仿真", p.GHead.SimButton.tempValue);

			n_SimForm.SimForm.Simlate();
			Assert.False(AVM.isRunning);
			Assert.False(G.SimulateMode);
		}

		//用户设置文件中 CreatTempSimFile=True: 仿真时询问是否停止生成, 回答否, 生成的程序写到工程文件旁边
		[Fact]
		public void SimulationWritesTheTempFileWhenTheSettingsAskForIt()
		{
			Open();
			string pre = n_OS.OS.SystemPrePath;
			// Points SystemData.Load at the settings file written just below.
			n_OS.OS.SystemPrePath = Dir;
			File.WriteAllText(Dir + "SystemData.txt", "CreatTempSimFile=True\n");
			File.Delete(Dir + "hub.linkb.sim.txt");
			string q = null;
			// A WinForms timer runs on the UI thread while Simlate's message box is open. It finds
			// the box by its type name, records its title and answers No.
			var t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			t.Tick += delegate {
				foreach (Form f in Application.OpenForms) {
					if (f.GetType().Name == "MessageBoxForm") {
						t.Stop();
						q = f.Text;
						f.DialogResult = DialogResult.No;
						break;
					}
				}
			};
			try {
				n_MainSystemData.SystemData.Load();
				t.Start();
				n_SimForm.SimForm.Simlate();
				Assert.Equal("是否停止后续仿真文件生成", q);
				Assert.Contains("LED灯.driver.D = 主控板.D13;", File.ReadAllText(Dir + "hub.linkb.sim.txt"));
				Assert.True(Wait(() => G.SimulateMode), n_Debug.Warning.WarningMessage);
			}
			finally {
				t.Stop();
				n_SimForm.SimForm.Simlate();
				n_OS.OS.SystemPrePath = pre;
				// Load set this to true from the file, so it is reset here for later tests.
				n_MainSystemData.SystemData.CreatTempSimFile = false;
			}
		}

		//电路: 电源, 开关, 电阻 (1千欧) 和发光二极管从模块库放到画布上, 用导线连成一圈; 仿真时电路引擎计算元件的电流,
		//发光二极管不亮, 按下开关后有电流流过, 它点亮
		[Fact]
		public void SimulationRunsTheCircuitAndTheKeyLightsTheLed()
		{
			ImagePanel p = CanvasTests.Canvas();
			Directory.CreateDirectory(Dir);
			// Keeps only the first six lines of hub.linkb as the new project.
			File.WriteAllText(Dir + "cc.linkb", string.Join("\n", File.ReadAllLines("data/hub.linkb"), 0, 6));
			G.ccode = new CCode(Dir + "cc.linkb");
			HardModule power = CanvasTests.Place(p, "circuit/power", 380, 320);
			HardModule key = CanvasTests.Place(p, "circuit/key", 200, 200);
			HardModule res = CanvasTests.Place(p, "circuit/resistor", 380, 200);
			HardModule led = CanvasTests.Place(p, "circuit/led", 560, 200);
			//导线: 点击一个端口, 再点击另一个端口 (从这里开始的下一段导线跟随鼠标, 在空白处右击取消它)
			Action<Port, Port> Wire = (a, b) => {
				// Port positions are offsets from the owning module's centre, so adding MidX and
				// MidY gives the canvas point to click.
				CanvasTests.Click(p, a.Owner.MidX + (int)a.X, a.Owner.MidY + (int)a.Y);
				CanvasTests.Click(p, b.Owner.MidX + (int)b.X, b.Owner.MidY + (int)b.Y);
				p.LeftMouseMove(700, 500);
				p.RightMouseDown(700, 500);
			};
			Wire(power.GetPort("1"), key.GetPort("1"));
			Wire(key.GetPort("2"), res.GetPort("1"));
			Wire(res.GetPort("2"), led.GetPort("1"));
			Wire(led.GetPort("2"), power.GetPort("2"));
			// The resistor's first setting is 1, the kilo-ohm value that the current check below
			// relies on.
			Assert.Equal("1", res.VarList[0][0]);

			//其他测试重建了虚拟机的存储器 (VM.Init), 电路引擎保存的是界面启动时的那个
			n_CCEngine.CCEngine.BASE = VM.BASE;
			// The byte code list is reattached for the same reason as BASE.
			n_CCEngine.CCEngine.ByteCodeList = VM.ByteCodeList;
			n_SimForm.SimForm.Simlate();
			try {
				//引擎算出了电源的电压
				Assert.True(Wait(() => G.SimulateMode && AVM.isRunning && n_CCEngine.CCEngine.ElmList[power.CC_ID][6] > 4900), n_Debug.Warning.WarningMessage);
				// Gives the engine time to run before checking that the LED stays dark while the
				// switch is open.
				Thread.Sleep(300);
				Assert.Equal(0, led.DataList[0]);

				p.LeftMouseDown(key.MidX, key.MidY);
				Assert.True(Wait(() => led.DataList[0] == 1), n_Debug.Warning.WarningMessage);
				//(5伏 - 0.5伏) / 1千欧: 约4.5毫安
				double I = n_CCEngine.CCEngine.ElmList[led.CC_ID][7];
				Assert.True(I > 4 && I < 5, I.ToString());
				p.LeftMouseUp(key.MidX, key.MidY);
				Assert.True(Wait(() => led.DataList[0] == 0), n_Debug.Warning.WarningMessage);
			}
			finally {
				n_SimForm.SimForm.Simlate();
			}
		}

		//画布上的界面控件模块 (标签, 按驱动文件保存): 仿真开始时得到ID为1的虚拟标签, 按键事件中的指令经过通道0 让它显示数值,
		//画布上显示出来; 画布上的鼠标按下交给虚拟标签
		[Fact]
		public void SimulationGivesTheLabelModuleItsVirtualControl()
		{
			ImagePanel p = Open();
			// Replaces the key event's LED instruction with a label instruction and inserts a
			// label component block, placed at 300, 450, before the event section.
			File.WriteAllText(Dir + "label.linkb", File.ReadAllText("data/hub.linkb").Replace("?void @MFUNC LED灯 点亮", "?void @MFUNC 标签 显示数值 ( ?int32 @WORD -123 )")
				.Replace("//[EventIns],", "//[组件],\n//[组件路径] ModuleLib common/label/Pack.B,\n//[名称] 标签,\n//[语言] chinese,\n//[坐标] X = 300,\n//[坐标] Y = 450,\n//[组件结束],\n//[EventIns],"));
			G.ccode = new CCode(Dir + "label.linkb");
			UIModule label = (UIModule)p.myModuleList.GetModuleFromName("标签");
			HardModule key = (HardModule)p.myModuleList.GetModuleFromName("按键");
			//标签中间的区域 (屏幕坐标) 里深色的像素数
			Func<int> Dark = () => {
				int n = 0;
				using (Bitmap b = new Bitmap(p.Width, p.Height)) {
					p.DrawToBitmap(b, new Rectangle(0, 0, p.Width, p.Height));
					for (int x = label.SX + 3; x < label.SX + label.Width - 3; x++) {
						for (int y = label.SY + 3; y < label.SY + label.Height - 3; y++) {
							// Canvas coordinates are shifted by StartX and StartY, then scaled by
							// AScale/1024 into bitmap pixels. Brightness below 0.3 counts as dark,
							// and 3 pixels are skipped at each edge.
							n += b.GetPixel((x + p.StartX) * ImagePanel.AScale / 1024, (y + p.StartY) * ImagePanel.AScale / 1024).GetBrightness() < 0.3 ? 1 : 0;
						}
					}
				}
				return n;
			};
			n_SimForm.SimForm.Simlate();
			try {
				Assert.True(Wait(() => G.SimulateMode && AVM.isRunning), n_Debug.Warning.WarningMessage);
				n_SG_MyLabel.MyLabel c = (n_SG_MyLabel.MyLabel)label.myControl;
				// The linker's control list holds the label under ID 1, and the control starts at
				// the module's screen position.
				Assert.Same(c, n_Linker.Linker.ControlList[1]);
				Assert.Equal(new[] { 1, label.SX, label.SY }, new[] { c.ID, c.V_StaX, c.V_StaY });
				Assert.Equal(0, Dark());

				p.LeftMouseDown(key.MidX, key.MidY);
				Assert.True(Wait(() => c.Text == "-123"), c.Text + n_Debug.Warning.WarningMessage);
				p.LeftMouseUp(key.MidX, key.MidY);
				Assert.True(Dark() > 20);

				p.LeftMouseDown(label.MidX, label.MidY);
				Assert.True(c.isTouchDown);
				p.LeftMouseUp(label.MidX, label.MidY);
				Assert.False(c.isTouchDown);
			}
			finally {
				n_SimForm.SimForm.Simlate();
			}
		}

		//画布 data/wifi.linkb: 按键按下时 WiFi模块发送文字 "hello", 收到数据时点亮LED. 仿真的 ESP8266 连接设置中的服务器 (这里是本机的
		//TcpListener): 驱动启动时的 AT+CIPSTART 建立连接, 按下按键时服务器收到这一行, 服务器发回的一行触发事件
		[Fact]
		public void SimulationConnectsTheWiFiModuleToTheServer()
		{
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			SystemData.ESP8266Web = "127.0.0.1";
			SystemData.ESP8266Port = ((IPEndPoint)server.LocalEndpoint).Port;
			ImagePanel p = Open();
			File.Copy("data/wifi.linkb", Dir + "wifi.linkb", true);
			G.ccode = new CCode(Dir + "wifi.linkb");
			HardModule key = (HardModule)p.myModuleList.GetModuleFromName("按键");
			HardModule led = (HardModule)p.myModuleList.GetModuleFromName("LED灯");
			n_SimForm.SimForm.Simlate();
			try {
				// The connection made by the driver's AT+CIPSTART shows up as pending on the
				// listener.
				Assert.True(Wait(() => server.Pending()), n_Debug.Warning.WarningMessage);
				using (TcpClient c = server.AcceptTcpClient()) {
					c.ReceiveTimeout = 5000;
					StreamReader r = new StreamReader(c.GetStream());
					p.LeftMouseDown(key.MidX, key.MidY);
					Assert.Equal("hello", r.ReadLine());
					p.LeftMouseUp(key.MidX, key.MidY);
					Assert.Equal(0, led.DataList[0]);
					// Sends a one-character line ending in CR LF (13, 10), and receiving it fires
					// the event that lights the LED.
					c.GetStream().Write(new byte[] { 0x31, 13, 10 }, 0, 3);
					Assert.True(Wait(() => led.DataList[0] == 1), n_Debug.Warning.WarningMessage);
				}
			}
			finally {
				n_SimForm.SimForm.Simlate();
				server.Stop();
			}
		}

		//精灵模块 (有仿真数据的模块): 仿真开始时它的物体的副本放进场景, 场景窗口显示出来; 按键事件中的指令经过
		//REMO_ModuleWrite 让场景中的精灵前进; 停止后场景中又是设计时的物体, 保存的工程中还是开始时的位置
		[Fact]
		public void SimulationShowsTheSpriteInTheSceneAndItsDriverMovesIt()
		{
			SimControlTests.Simulate("sim/sprite/Module.M", "精灵", "?void @MFUNC 精灵 前进 ( ?int32 @WORD 50 )", "//[仿真] 100,50,0,True,120,120,\n");
			HardModule sprite = (HardModule)G.CGPanel.myModuleList.GetModuleFromName("精灵");
			try {
				// The scene is a linked list from O_Start to O_End. The sprite's running copy must
				// be its only entry, starting at X 100, Y 50 and width 120.
				n_SOblect.SObject o = n_SimPanel.SimPanel.O_Start.O_Next;
				Assert.Same(sprite.TargetSObject, o);
				Assert.Same(n_SimPanel.SimPanel.O_End, o.O_Next);
				Assert.True(G.SimBox.Visible);
				Assert.Equal(new float[] { 100, 50, 120 }, new[] { o.MidX, o.MidY, o.Width });

				// Forward 50 moves X from 100 to 150.
				Assert.True(SimControlTests.Press(() => o.MidX == 150), o.MidX + n_Debug.Warning.WarningMessage);
			}
			finally {
				n_SimForm.SimForm.Simlate();
			}
			// After stopping, the scene holds the design-time object again, and the saved line
			// still has the starting position 100,50.
			Assert.Same(sprite.InitTargetSObject, n_SimPanel.SimPanel.O_Start.O_Next);
			G.ccode.Save();
			Assert.Contains("//[仿真] 100,50,0,True,120,120,\n//[S_Image] ModuleLib sim/sprite/sprite.png,", File.ReadAllText(Dir + "c.linkb"));
		}

		//从模块库放上精灵, 场景窗口显示它的物体 (在视野中心); 在场景中把它向左拖动 100, 保存的工程中是新的位置
		[Fact]
		public void DraggingTheSpriteInTheSceneIsWhatTheProjectSaves()
		{
			HardModule sprite = CanvasTests.Place(Open(), "sim/sprite", 300, 450);
			Assert.True(G.SimBox.Visible);
			int x = (int)n_SimPanel.SimPanel.CamWidth / 2, y = (int)n_SimPanel.SimPanel.CamHeight / 2;
			// Calls Control's protected mouse handlers on the scene panel through reflection. Each
			// event is at the view centre, moved horizontally by dx.
			Action<string, int> Mouse = (On, dx) => typeof(Control).GetMethod(On, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(G.SimBox.SPanel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x + dx, y, 0) });
			Mouse("OnMouseMove", 0);
			Mouse("OnMouseDown", 0);
			Mouse("OnMouseMove", -100);
			Mouse("OnMouseUp", -100);
			Assert.Equal(-100, sprite.InitTargetSObject.MidX);
			Assert.True(G.ccode.isChanged);
			G.ccode.Save();
			// The dragged X of −100 is what gets saved.
			Assert.Contains("//[仿真] -100,0,0,True,300,300,\n", File.ReadAllText(Dir + "hub.linkb"));

			//二十一张图片的精灵
			sprite.SpriteFilePath = string.Join("|", System.Linq.Enumerable.Repeat("ModuleLib sim/sprite/sprite.png", 21));
			sprite.CreateSObject();
			Assert.Equal(21, ((n_Sprite.Sprite)sprite.InitTargetSObject).ILength);
		}

		//下载: 画布程序编译后经过 Debian 的 avrdude 写入电路板的替身 (stubs/uno-board, 伪终端上的 UNO 引导程序), 它的 flash 就是 hex 文件的内容
		[Fact]
		public void DownloadWritesTheHexIntoTheBoard()
		{
			DownloadTests.BaseDirectoryEndsWithSlash();
			Directory.CreateDirectory(Dir);
			// The board stub gets a pseudo-terminal path and a flash image file. Reading its first
			// output line waits until it is ready.
			var board = Process.Start(new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "uno-board", Dir + "ttyACM0 " + Dir + "flash.bin") { UseShellExecute = false, RedirectStandardOutput = true });
			try {
				board.StandardOutput.ReadLine();
				Open();
				AVRdude.myAVRdudeSetForm.comboBoxPort.SelectedIndex = AVRdude.myAVRdudeSetForm.comboBoxPort.Items.Add(Dir + "ttyACM0");
				ControlCenter.Auto(false, false);
				Assert.True("下载完成" == n_Debug.Warning.WarningMessage, AVRdude.OutputResult);
				// The expected flash starts as 32 KB of erased 0xFF bytes. Each data record (type
				// 00) writes its byte count of bytes at its 16-bit address, and other record types
				// loop zero times.
				byte[] flash = new byte[32768];
				for (int i = 0; i < flash.Length; i++)
					flash[i] = 0xFF;
				//下载后 hex 文件已删除, 它的内容还在 TargetFile 中
				foreach (string r in n_TargetFile.TargetFile.TargetHEXFileList[0].Trim().Split('\n'))
					for (int i = 0; r.Substring(7, 2) == "00" && i < Convert.ToInt32(r.Substring(1, 2), 16); i++)
						flash[Convert.ToInt32(r.Substring(3, 4), 16) + i] = Convert.ToByte(r.Substring(9 + i * 2, 2), 16);
				Assert.Equal(flash, File.ReadAllBytes(Dir + "flash.bin"));
			}
			finally {
				board.Kill();
			}
		}

		//工程的用户文本是 Python 程序: 仿真时 PYVM 执行它, Python 代码窗口显示程序, 变量查看器读出全局变量, 单步按钮让程序停在下一行
		[Fact]
		public void SimulationRunsThePythonUserTextAndTheCodeViewStepsIt()
		{
			Open();
			// After the first two lines a = 7 and b = 21. Every pass of the loop sets a = 22 and
			// then b = 21, so the globals settle at 22 and 21.
			G.ccode.UserText = "a = 7\nb = a * 3\nwhile True:\n    a = b + 1\n    b = a - 1\n";
			//其他测试重建了虚拟机的存储器 (VM.Init), 查看器保存的是界面启动时的那个
			PyVar.BASE = VM.BASE;
			n_SimForm.SimForm.Simlate();
			Func<string, int> Global = Name => {
				// Each global has a 16-bit little-endian word in the frame, which PyRAM.Deal turns
				// into the value.
				int a = PyVar.FrameAddr + n_PyVarList.VarList.Get(n_PyVarList.VarList.GetStaticIndex(Name)).Addr * 2;
				PyRAM o = new PyRAM();
				o.Deal(PyVar.BASE[a] + PyVar.BASE[a + 1] * 256);
				return (int)o.Value;
			};
			try {
				Assert.True(Wait(() => G.SimulateMode), n_Debug.Warning.WarningMessage);
				Assert.True(Wait(() => Global("a") == 22 && Global("b") == 21), n_Debug.Warning.WarningMessage);
				Button Step = (Button)G.CodeViewBox.Controls.Find("buttonStep", true)[0];
				Step.PerformClick();
				int Line = PyVar.CLine;
				Assert.True(Line >= 3 && Line <= 5 && !PyVM.isOk, Line + " " + PyVM.isOk);
				Step.PerformClick();
				Assert.Equal(Line == 5 ? 3 : Line + 1, PyVar.CLine);
				//代码窗口选中这一行
				Assert.Equal((PyVar.CLine - 1).ToString(), G.CodeViewBox.Text);
			}
			finally {
				n_SimForm.SimForm.Simlate();
				G.CodeViewBox.Close();
			}
			// Python debug mode is off again once simulation stops.
			Assert.False(PyVM.Debug);
		}

		//画布上没有主控板 (目标为虚拟机), 只有 Python 程序: PyAuto 编译它并在虚拟机上运行, 不仿真画布
		[Fact]
		public void PyAutoRunsThePythonProgramOnTheVm()
		{
			CanvasTests.Canvas();
			Directory.CreateDirectory(Dir);
			// The Python program comes before the first six project lines.
			File.WriteAllText(Dir + "py.linkb", "a = 6\nb = a * 7\n" + string.Join("\n", File.ReadAllLines("data/hub.linkb"), 0, 6));
			G.ccode = new CCode(Dir + "py.linkb");
			try {
				ControlCenter.PyAuto(false, false, true);
				Assert.True(G.SimulateMode, n_Debug.Warning.WarningMessage);
				Func<string, int> Addr = Name => int.Parse(n_VarList.VarList.GetAddr(n_VarList.VarList.GetStaticIndex("#.PYVM." + Name)));
				// b's frame slot holds an offset into the RAM area, and the int32 at that offset +
				// 6 is its value, expected to be 6 * 7 = 42.
				int Slot = Addr("Frame") + n_PyVarList.VarList.Get(n_PyVarList.VarList.GetStaticIndex("b")).Addr * 2;
				Assert.True(Wait(() => BitConverter.ToInt32(VM.BASE, Addr("RAM") + BitConverter.ToUInt16(VM.BASE, Slot) + 6) == 42));
				//再次 PyAuto 停止运行
				ControlCenter.PyAuto(false, false, true);
				Assert.False(AVM.isRunning);
			}
			finally {
				ControlCenter.StopSim();
				ControlCenter.linkboySim = true;
			}
		}
	}
}
