using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using n_AVRdude;
using n_CCode;
using n_ControlCenter;
using n_ControlCenter.n_CThread;
using n_GUIcoder;
using n_HardModule;
using n_ImagePanel;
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
			CThread.deleShowError show = CThread.D_ShowError;
			CThread.deleHiddError hide = CThread.D_HiddError;
			string r = null;
			CThread.D_ShowError = b => r = "show " + n_ET.ET.Show();
			CThread.D_HiddError = () => r = "hide";
			try {
				G.ccode.UserText = "#setcpu VM\nvoid main0()\n{\n\tbreak;\n}\n#._start_ = main0;\n";
				G.ccode.Save();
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

		[Fact]
		public void CompileWritesTheHexOfACanvasProject()
		{
			Open();
			//保存时把界面生成的程序也写入工程文件, 编译的是这个文件
			GUIcoder.SaveProgram = true;
			G.ccode.Save();
			GUIcoder.SaveProgram = false;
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
			n_VarNode.VarNode pin = n_VarList.VarList.Get(n_VarList.VarList.GetStaticIndex("#.主控板.D13.D0_OUT"));
			Func<byte> Pin = () => VM.BASE[int.Parse(pin.Address)];
			Assert.True(Wait(() => led.DataList[0] == 0 && Pin() == 0 && AVM.isRunning), "A " + led.DataList[0] + Pin() + AVM.isRunning + n_Debug.Warning.WarningMessage);

			//仿真时按下画布上的按键, 事件中的指令点亮LED
			p.LeftMouseDown(key.MidX, key.MidY);
			Assert.True(Wait(() => Pin() == 1 && led.DataList[0] == 1), "B " + led.DataList[0] + Pin() + AVM.isRunning + n_Debug.Warning.WarningMessage);
			p.LeftMouseUp(key.MidX, key.MidY);
			Assert.Equal("停止仿真", p.GHead.SimButton.tempValue);

			n_SimForm.SimForm.Simlate();
			Assert.False(AVM.isRunning);
			Assert.False(G.SimulateMode);
		}

		//画布上的界面控件模块 (标签, 按驱动文件保存): 仿真开始时得到ID为1的虚拟标签, 按键事件中的指令经过通道0 让它显示数值,
		//画布上显示出来; 画布上的鼠标按下交给虚拟标签
		[Fact]
		public void SimulationGivesTheLabelModuleItsVirtualControl()
		{
			ImagePanel p = Open();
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

		[Fact]
		public void DownloadCompilesAndStartsAvrdude()
		{
			//假的 avrdude 放在 PATH 的最前面, 记录参数和下载的文件
			DownloadTests.BaseDirectoryEndsWithSlash();
			string bin = Dir + "bin";
			Directory.CreateDirectory(bin);
			string fake = Path.Combine(bin, "avrdude");
			File.WriteAllText(fake, "#!/bin/sh\necho \"$@\" > '" + Dir + "args'\nf=${7#-Uflash:w:}\ncp \"${f%:i}\" '" + Dir + "flash.hex'\n");
			Process.Start("chmod", "+x " + fake).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			try {
				Open();
				AVRdude.myAVRdudeSetForm.comboBoxPort.Items.Add("/dev/ttyUSB9");
				AVRdude.myAVRdudeSetForm.comboBoxPort.SelectedIndex = 0;
				ControlCenter.Auto(false, false);
				Assert.Equal("-v -pm328p -carduino -P/dev/ttyUSB9 -b115200 -D -Uflash:w:" + Dir + "hub.linkb.hex:i\n", File.ReadAllText(Dir + "args"));
				CompilerBackTests.CheckHex(File.ReadAllText(Dir + "flash.hex"));
				Assert.Equal("下载完成", n_Debug.Warning.WarningMessage);
			}
			finally {
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(bin, true);
			}
		}

		//工程的用户文本是 Python 程序: 仿真时 PYVM 执行它, Python 代码窗口显示程序, 变量查看器读出全局变量, 单步按钮让程序停在下一行
		[Fact]
		public void SimulationRunsThePythonUserTextAndTheCodeViewStepsIt()
		{
			Open();
			G.ccode.UserText = "a = 7\nb = a * 3\nwhile True:\n    a = b + 1\n    b = a - 1\n";
			//其他测试重建了虚拟机的存储器 (VM.Init), 查看器保存的是界面启动时的那个
			PyVar.BASE = VM.BASE;
			n_SimForm.SimForm.Simlate();
			Func<string, int> Global = Name => {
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
			Assert.False(PyVM.Debug);
		}

		//画布上没有主控板 (目标为虚拟机), 只有 Python 程序: PyAuto 编译它并在虚拟机上运行, 不仿真画布
		[Fact]
		public void PyAutoRunsThePythonProgramOnTheVm()
		{
			CanvasTests.Canvas();
			Directory.CreateDirectory(Dir);
			File.WriteAllText(Dir + "py.linkb", "a = 6\nb = a * 7\n" + string.Join("\n", File.ReadAllLines("data/hub.linkb"), 0, 6));
			G.ccode = new CCode(Dir + "py.linkb");
			try {
				ControlCenter.PyAuto(false, false, true);
				Assert.True(G.SimulateMode, n_Debug.Warning.WarningMessage);
				Func<string, int> Addr = Name => int.Parse(n_VarList.VarList.GetAddr(n_VarList.VarList.GetStaticIndex("#.PYVM." + Name)));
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
