/*
 * Checks that UI-control modules from the module library work when placed on the hub canvas and
 * simulated. Simulate copies data/hub.linkb to Dir/c.linkb, splicing in the module's component
 * block and swapping in the key-press instruction, then compiles it with CCode and calls Simlate.
 * Each test then drives the canvas, the simulation window or the control itself. It checks the
 * LED, pixels drawn by DrawSim, or lines written to the file named by WINMM_RECORD. Each test
 * calls Stop in finally, which makes the same Simlate call again and clears that variable.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using n_CCode;
using n_HardModule;
using n_ImagePanel;
using n_UIModule;
using Xunit;
using static linkboy.Tests.ControlCenterTests;

namespace linkboy.Tests
{
	//模块库中的界面控件模块放在画布上仿真: 编译出的驱动经过通道0 发出的帧到达模块的虚拟控件, 控件的应答和事件回到程序
	public class SimControlTests
	{
		//画布 data/hub.linkb (主控板, D13 上的LED, D2 上的按键) 加上模块库中的模块 common/Path (名称 Name, 配置行 Ex, 在 (300,450)),
		//按键按下时的指令换成 Ins (事件 Event 不为空时, 指令在这个事件中); 打开并开始仿真
		static UIModule Start(string Path, string Name, string Ins, string Ex = "", string Event = null)
		{
			// The module file is Pack.B inside the folder Path under common/.
			Simulate("common/" + Path + "/Pack.B", Name, Ins, Ex, Event);
			// The module is found by the name given in its config block, and the cast assumes a
			// UI-control module.
			return (UIModule)G.CGPanel.myModuleList.GetModuleFromName(Name);
		}

		//同上, 模块为模块库中的文件 ModuleFile
		internal static void Simulate(string ModuleFile, string Name, string Ins, string Ex = "", string Event = null)
		{
			Open();
			string s = File.ReadAllText("data/hub.linkb");
			if (Event != null) {
				// The key's press_down event line is dropped, and its handler header is renamed to
				// Name_Event, so Ins runs in the module's event instead; for Name 键盘 and Event
				// key_down the handler becomes 键盘_key_down.
				s = s.Replace("//[事件] press_down -> 按键_按下时,\n", "").Replace("//[参数] 按键_按下时,", "//[参数] " + Name + "_" + Event + ",");
				Ex += "//[事件] " + Event + " -> " + Name + "_" + Event + ",\n";
			}
			// The //[EventIns] marker is written back after the inserted component block, so the
			// file still has the marker.
			File.WriteAllText(Dir + "c.linkb", s.Replace("?void @MFUNC LED灯 点亮", Ins)
				.Replace("//[EventIns],", "//[组件],\n//[组件路径] ModuleLib " + ModuleFile + ",\n//[名称] " + Name + ",\n//[语言] chinese,\n" + Ex +
					"//[坐标] X = 300,\n//[坐标] Y = 450,\n//[组件结束],\n//[EventIns],"));
			G.ccode = new CCode(Dir + "c.linkb");
			n_SimForm.SimForm.Simlate();
			// If simulation mode or the VM does not start in time, the canvas warning message
			// becomes the failure text.
			Assert.True(Wait(() => G.SimulateMode && AVM_Running()), n_Debug.Warning.WarningMessage);
		}

		static bool AVM_Running() { return n_Interface.AVM.isRunning; }

		//按住画布上的按键, 直到条件成立, 再松开
		internal static bool Press(Func<bool> c)
		{
			// The release happens even if the condition times out, so the result is returned for
			// the caller to assert.
			HardModule key = (HardModule)G.CGPanel.myModuleList.GetModuleFromName("按键");
			G.CGPanel.LeftMouseDown(key.MidX, key.MidY);
			bool r = Wait(c);
			G.CGPanel.LeftMouseUp(key.MidX, key.MidY);
			return r;
		}

		static bool LedOn()
		{
			// The LED counts as on only when its first data value is exactly 1.
			return ((HardModule)G.CGPanel.myModuleList.GetModuleFromName("LED灯")).DataList[0] == 1;
		}

		//仿真时控件画在画布上的样子
		static Bitmap Draw(UIModule m)
		{
			// The bitmap reaches from the origin to the control's far edge, so DrawSim can draw at
			// canvas coordinates without an offset.
			Bitmap b = new Bitmap(m.SX + m.Width, m.SY + m.Height);
			using (Graphics g = Graphics.FromImage(b)) m.DrawSim(g);
			return b;
		}

		static void Stop()
		{
			n_SimForm.SimForm.Simlate();
			// Clearing the variable keeps later tests from writing into this test's record file.
			Environment.SetEnvironmentVariable("WINMM_RECORD", null);
		}

		//winmm 替身的记录文件
		static string Record()
		{
			// Record must run before Start, so the simulation sees the path when it begins.
			string r = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("WINMM_RECORD", r);
			return r;
		}

		static bool Recorded(string r, string Line)
		{
			// Matches whole lines exactly.
			return Array.IndexOf(File.ReadAllLines(r), Line) != -1;
		}

		//设置按键窗口给出的按键 A: 仿真窗口上按下 A, 键盘的 按下时 事件点亮LED
		[Fact]
		public void KeyboardReportsTheKeyToTheProgramsEvent()
		{
			Start("keyboard", "键盘", "?void @MFUNC LED灯 点亮", "//[扩展参数] A 500,\n", "key_down");
			try {
				Assert.False(LedOn());
				// OnKeyDown is protected on Control, so it is invoked through reflection on
				// G.SimBox as a press of A in the simulation window.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(G.SimBox, new object[] { new KeyEventArgs(Keys.A) });
				Assert.True(Wait(LedOn));
			}
			finally {
				Stop();
			}
		}

		//选择音色窗口给出的音色5 在开始时设置, 按键按下时演奏音符60
		[Fact]
		public void MidiSetsTheTimbreAndPlaysANote()
		{
			string r = Record();
			Start("midi", "音乐", "?void @MFUNC 音乐 演奏音符 ( ?int32 @WORD 60 )", "//[扩展参数] 5,\n");
			try {
				// Press waits for the note message, and the timbre message is checked afterwards
				// because it is sent when the program starts.
				Assert.True(Press(() => Recorded(r, "midiOutShortMsg 00643C91")));
				Assert.True(Recorded(r, "midiOutShortMsg 000005C1"));
			}
			finally {
				Stop();
			}
		}

		//添加声音文件 选择的第2个文件 (工程目录中的): 按键按下时经过宿主服务播放
		[Fact]
		public void SoundPlaysTheChosenFile()
		{
			string r = Record();
			Start("sound", "声音", "?void @MFUNC 声音 播放第 ( ?int32 @WORD 2 ) 个声音", "//[扩展参数] a.wav*b.wav*,\n");
			try {
				Assert.True(Press(() => Recorded(r, "mciSendString play calneno1")));
				// Files in the config are separated by *, so number 2 is b.wav, opened by its full
				// path in Dir.
				Assert.True(Recorded(r, "mciSendString open \"" + Dir + "b.wav\" alias calneno1"));
			}
			finally {
				Stop();
			}
		}

		//读视频识别的目标X (7) 设置LED的亮度
		[Fact]
		public void OpenCvAnswersItsRead()
		{
			UIModule m = Start("opencv", "视频识别", "?void @MFUNC LED灯 设置亮度为 ( ?int32 @MVAR 视频识别 目标X )");
			try {
				((n_SG_MyOpenCV.MyOpenCV)m.myControl).DL_Tx = 7;
				Assert.True(Press(LedOn));
			}
			finally {
				Stop();
			}
		}

		//蓝牙收到一个字节 (控件没有设备, 由测试送入), 程序读出它设置LED的亮度
		[Fact]
		public void Ble20AnswersItsRead()
		{
			UIModule m = Start("ble20", "蓝牙", "?void @MFUNC LED灯 设置亮度为 ( ?int32 @MFUNC 蓝牙 读取一个字节 )");
			try {
				// The private DataReceived method is invoked to deliver byte 5 as if it came from
				// a device.
				typeof(n_SG_MyBle20.MyBle20).GetMethod("DataReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m.myControl, new object[] { (byte)5 });
				Assert.True(Press(LedOn));
			}
			finally {
				Stop();
			}
		}

		//设置图片 选择的两个图片 (工程目录中的) 里的第一个 (蓝色) 画在控件移到的位置上
		[Fact]
		public void SpriteControlMoves()
		{
			// Dir must exist before Start, because the images are saved there first.
			Directory.CreateDirectory(Dir);
			foreach (Color c in new Color[] { Color.Blue, Color.Red }) {
				using (Bitmap b = new Bitmap(4, 4)) {
					using (Graphics g = Graphics.FromImage(b)) g.Clear(c);
					// Color.Name gives Blue.png and Red.png, the names used in the config line.
					b.Save(Dir + c.Name + ".png", System.Drawing.Imaging.ImageFormat.Png);
				}
			}
			UIModule m = Start("spritecontrol", "角色控件", "?void @MFUNC 角色控件 设置X坐标为 ( ?int32 @WORD 50 )", "//[扩展参数] Blue.png|Red.png,\n");
			try {
				Assert.True(Press(() => m.myControl.V_StaX == 50));
				// After the move to X 50, the control's centre pixel is at 50 + Width/2 and must
				// show the first image.
				using (Bitmap b = Draw(m)) Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(50 + m.Width / 2, m.SY + m.Height / 2).ToArgb());
			}
			finally {
				Stop();
			}
		}

		//添加的数值20 画在零线 (中间) 上方20处
		[Fact]
		public void WaveBoxDrawsTheAddedValue()
		{
			UIModule m = Start("wavebox", "波形图", "?void @MFUNC 波形图 添加数值 ( ?int32 @WORD 20 )");
			Func<bool> Curve = () => {
				using (Bitmap b = Draw(m)) {
					int n = 0;
					for (int x = m.SX; x < m.SX + m.Width; x++) {
						// Only rows from the top down to 10 above the middle are scanned, so a
						// reddish pixel can only come from the value 20 plotted above the zero
						// line.
						for (int y = m.SY; y < m.SY + m.Height / 2 - 10; y++) {
							Color c = b.GetPixel(x, y);
							n += c.R > 200 && c.G < 150 && c.B < 100 ? 1 : 0;
						}
					}
					return n > 0;
				}
			};
			try {
				Assert.False(Curve());
				Assert.True(Press(Curve));
			}
			finally {
				Stop();
			}
		}

		//在面板上按下鼠标: 面板的 按下时 事件读鼠标X 设置LED的亮度
		[Fact]
		public void PanelReportsThePressAndTheMouse()
		{
			UIModule m = Start("panel", "面板", "?void @MFUNC LED灯 设置亮度为 ( ?int32 @MVAR 面板 鼠标X )", "", "press_down");
			try {
				// The press on the panel's midpoint raises press_down, and its handler reads the
				// mouse X.
				G.CGPanel.LeftMouseDown(m.MidX, m.MidY);
				Assert.True(Wait(LedOn));
				G.CGPanel.LeftMouseUp(m.MidX, m.MidY);
			}
			finally {
				Stop();
			}
		}

		//点亮第3列第5行的点: 它的格子 (每格8点, 点阵居中) 是文字颜色
		[Fact]
		public void BitmapBoxSetsAPixel()
		{
			UIModule m = Start("bitmapbox", "点阵屏", "?void @MFUNC 点阵屏 点亮第 ( ?int32 @WORD 3 ) 列第 ( ?int32 @WORD 5 ) 行");
			Func<bool> Dot = () => {
				using (Bitmap b = Draw(m)) {
					// The grid is centred by the leftover pixels. With Width 100 the offset is
					// (100-96)/2 = 2, so x = SX+2+24+4 = SX+30. With Height 130 the offset is
					// (130-128)/2 = 1, so y = SY+1+40+4 = SY+45.
					return b.GetPixel(m.SX + (m.Width - (m.Width - 1) / 8 * 8) / 2 + 3 * 8 + 4, m.SY + (m.Height - (m.Height - 1) / 64 * 64) / 2 + 5 * 8 + 4).ToArgb() == m.ForeColor.ToArgb();
				}
			};
			try {
				Assert.False(Dot());
				Assert.True(Press(Dot));
			}
			finally {
				Stop();
			}
		}

		//模块的文字是串口名称; 没有这个串口时画布的提示中是打开失败
		[Fact]
		public void SerialPortOpensTheNamedPort()
		{
			// //[文字] sets the port name to one that does not exist, and the press waits for the
			// open-error warning.
			Start("serialport", "串口", "?void @MFUNC 串口 打开串口", "//[文字] /dev/ttyNONE,\n");
			try {
				Assert.True(Press(() => n_Debug.Warning.WarningMessage != null && n_Debug.Warning.WarningMessage.Contains("SerialPort Open Error")));
			}
			finally {
				Stop();
			}
		}
	}
}
