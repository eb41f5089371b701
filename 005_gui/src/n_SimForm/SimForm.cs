/*
 * Hosts the simulation scene window and connects the virtual machine to the editor during a run.
 * SimStart wires the VM's byte channels and host-service callback, creates virtual controls for UI
 * modules, swaps each module's design-time scene object for a copy and starts a 40 ms timer. The
 * timer steps the scene and keyboard and repaints. SimEnd stops the timer and puts the design
 * objects back. SimBind answers VM service calls by name, reading arguments from VM.BASE at the
 * frame pointer and returning values in AVM.A.
 */
namespace n_SimForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_SimPanel;
	using n_Interface;
	using n_Linker;
	using n_VM;

	//仿真场景窗口 (角色, 地图): 画布上有场景物体的模块时显示, 仿真时按节拍推进场景中的副本
	public class SimForm : Form
	{
		public delegate void D_Simlate();
		//开始仿真 (由控制中心设置, 工具栏的仿真按钮调用)
		public static D_Simlate Simlate;

		public SimPanel SPanel;
		Timer RunTimer;

		public SimForm()
		{
			Text = "仿真";
			ClientSize = new Size(640, 480);
			SPanel = new SimPanel();
			SPanel.Dock = DockStyle.Fill;
			// The camera size follows the panel on every paint, so resizing the window changes the
			// visible scene area.
			SPanel.Paint += delegate(object s, PaintEventArgs e) {
				SimPanel.CamWidth = SPanel.Width;
				SimPanel.CamHeight = SPanel.Height;
				SimPanel.DrawScene(e.Graphics);
			};
			Controls.Add(SPanel);
			RunTimer = new Timer();
			// 40 ms gives 25 scene steps per second.
			RunTimer.Interval = 40;
			RunTimer.Tick += delegate {
				SimPanel.RunStep();
				n_KeyBoard.KeyBoard.Tick();
				SPanel.Invalidate();
			};
			//仿真时的按键和画布上的一样处理 (模块绑定的按键, 电脑键盘监听)
			KeyPreview = true;
			KeyDown += delegate(object s, KeyEventArgs e) { G.CGPanel.myModuleList.MyKeyDown(e.KeyCode); };
			KeyUp += delegate(object s, KeyEventArgs e) { G.CGPanel.myModuleList.MyKeyUp(e.KeyCode); };
			FormClosing += delegate(object s, FormClosingEventArgs e) {
				// Closing only hides the form, so the next run reuses the same panel and timer.
				e.Cancel = true;
				Visible = false;
			};
		}

		//仿真开始: 虚拟机的通道 (0 虚拟控件, 1 串口: 写入仿真的消息记录, 2 ESP8266) 和系统库的宿主服务连接到界面;
		//画布上的界面控件模块创建各自的虚拟控件 (之后 Linker.Run 通知各个控件); 场景中有物体时显示窗口
		public void SimStart()
		{
			AVM.SendByte = delegate(int Channel, byte b) {
				// Channel 0 feeds the control linker, channel 1 appends each byte as a character
				// to the message log, and channel 2 goes to the ESP8266 link; other channels are
				// dropped.
				if (Channel == 0) Linker.AddByte(b);
				if (Channel == 1) n_SYS.SYS.AddMessage(((char)b).ToString());
				if (Channel == 2) n_ESP8266.ESP8266.AddByte(b);
			};
			Linker.d_SendByte = delegate(byte b) { AVM.Receive(0, b); };
			n_ESP8266.ESP8266.d_SendByte = delegate(byte b) { AVM.Receive(2, b); };
			AVM.Bind = SimBind;
			AVM.ShowError = delegate(string Mes) { n_Debug.Warning.WarningMessage += Mes; };
			n_SG.SG.Running = true;
			Linker.Init();
			n_KeyBoard.KeyBoard.Init();
			//界面控件模块得到它的控件; 场景中有仿真数据的模块的物体换成它的副本 (运行不改变设计)
			foreach (n_MyObject.MyObject mo in G.CGPanel.myModuleList) {
				if (mo is n_UIModule.UIModule) ((n_UIModule.UIModule)mo).CreateControl();
				if (mo is n_HardModule.HardModule && ((n_HardModule.HardModule)mo).InitTargetSObject != null) {
					// Removing first keeps the design object and its copy from both being in the
					// scene.
					SPanel.Remove((n_HardModule.HardModule)mo);
					SimPanel.Add(((n_HardModule.HardModule)mo).CopySObject());
				}
			}
			Linker.Run();
			RunTimer.Enabled = true;
			// The scene list runs from O_Start to O_End, so the window opens only when at least
			// one object lies between them.
			if (SimPanel.O_Start.O_Next != SimPanel.O_End) {
				Show();
			}
		}

		//系统库 (Lib/system/os/remo_sim.txt) 的宿主服务: addr = 模块序号*65536+数据序号, 对应画布上模块的仿真数据;
		//PYVM 的单步服务由 n_PyVM 回答
		static bool SimBind(string Name)
		{
			//电路仿真 (Lib/circuit/COM.txt): 元件数据区, 节点表, 元件个数, ROM 交给电路引擎; 之后每次计算一步
			if (Name == "SYS_CTCOM.DLL_Reset") {
				// The arguments sit at frame offsets 0, 4, 8 (16-bit) and 12.
				n_CCEngine.CCEngine.DLL_Reset(BitConverter.ToUInt32(VM.BASE, AVM.FP), BitConverter.ToUInt32(VM.BASE, AVM.FP + 4), BitConverter.ToUInt16(VM.BASE, AVM.FP + 8), BitConverter.ToUInt32(VM.BASE, AVM.FP + 12));
				return true;
			}
			if (Name == "SYS_CTCOM.DLL_Run") {
				n_CCEngine.CCEngine.DLL_Run();
				return true;
			}
			if (Name.StartsWith("REMO_Sound")) return SoundBind(Name);
			if (Name != "REMO_ModuleWrite" && Name != "REMO_ModuleRead") {
				// Any other name goes to PyVM.Bind, which returns false for names it does not
				// know.
				return n_PyVM.PyVM.Bind(Name);
			}
			int Addr = BitConverter.ToInt32(VM.BASE, AVM.FP);
			// The high 16 bits pick the canvas slot and the low 16 bits the data entry, so
			// 0x00030005 is slot 3, entry 5.
			int Index = Addr >> 16;
			n_MyObject.MyObject mo = Index < G.CGPanel.myModuleList.MLength ? G.CGPanel.myModuleList.ModuleList[Index] : null;
			//场景中的物体 (角色, 电机) 的寄存器
			if (mo is n_HardModule.HardModule && ((n_HardModule.HardModule)mo).TargetSObject is n_Sprite.Sprite) {
				n_Sprite.Sprite s = (n_Sprite.Sprite)((n_HardModule.HardModule)mo).TargetSObject;
				if (Name == "REMO_ModuleWrite") s.DataReceiveError(Addr & 0xFFFF, BitConverter.ToInt32(VM.BASE, AVM.FP + 4));
				else AVM.A = s.DataRead(Addr & 0xFFFF);
				return true;
			}
			if (mo == null) {
				// An empty slot, or one at or beyond MLength, reads 0, and a write to it is
				// ignored.
				AVM.A = 0;
				return true;
			}
			if (Name == "REMO_ModuleWrite") {
				mo.DataList[Addr & 0xFFFF] = BitConverter.ToInt32(VM.BASE, AVM.FP + 4);
			}
			else {
				AVM.A = mo.DataList[Addr & 0xFFFF];
			}
			return true;
		}

		//声音模块 (Lib/common/sound) 的宿主服务: 参数为模块的控件ID (UIModule.GetID) 和 n;
		//播放模块的扩展参数中的第 n 个声音文件 (相对路径在工程目录中), 或者停止
		static bool SoundBind(string Name)
		{
			int ID = BitConverter.ToInt32(VM.BASE, AVM.FP);
			int n = BitConverter.ToInt32(VM.BASE, AVM.FP + 4);
			// Stop needs only the ID; n is read but not used on this path.
			if (Name == "REMO_SoundStop") {
				c_PlaySound.PlaySound.Stop(ID);
				return true;
			}
			foreach (n_MyObject.MyObject mo in G.CGPanel.myModuleList) {
				if (mo is n_UIModule.UIModule && ((n_UIModule.UIModule)mo).GetID() == ID) {
					n_ValueSet.ValueSet.SetValue(((n_UIModule.UIModule)mo).ExtendValue);
					// n is 1-based, so n = 2 plays the second file. An out-of-range n plays
					// nothing, and the call still succeeds.
					if (n >= 1 && n <= n_ValueSet.ValueSet.FileList.Length) c_PlaySound.PlaySound.Play(ID, n_CommonData.CommonData.Flag_GetRealPath(n_ValueSet.ValueSet.FileList[n - 1]));
				}
			}
			return true;
		}

		public void SimEnd()
		{
			n_SG.SG.Running = false;
			RunTimer.Enabled = false;
			SPanel.StartRun = false;
			//场景中的副本去掉, 设计时的物体放回
			foreach (n_MyObject.MyObject mo in G.CGPanel.myModuleList) {
				if (mo is n_HardModule.HardModule) {
					// Each hardware module is removed from the scene and its design object, if
					// any, is re-added, undoing the swap made in SimStart.
					SPanel.Remove((n_HardModule.HardModule)mo);
					if (((n_HardModule.HardModule)mo).InitTargetSObject != null) SimPanel.Add(((n_HardModule.HardModule)mo).InitTargetSObject);
				}
			}
			SPanel.Invalidate();
		}
	}
}
