namespace n_SimForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_SimPanel;

	//仿真场景窗口 (角色, 地图): 仿真开始时显示并按节拍推进场景, 结束时隐藏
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
			SPanel.Paint += delegate(object s, PaintEventArgs e) {
				SimPanel.CamWidth = SPanel.Width;
				SimPanel.CamHeight = SPanel.Height;
				SimPanel.DrawScene(e.Graphics);
			};
			Controls.Add(SPanel);
			RunTimer = new Timer();
			RunTimer.Interval = 40;
			RunTimer.Tick += delegate {
				SimPanel.RunStep();
				SPanel.Invalidate();
			};
			FormClosing += delegate(object s, FormClosingEventArgs e) {
				e.Cancel = true;
				Visible = false;
			};
		}

		//仿真开始: 场景中有物体时显示窗口
		public void SimStart()
		{
			n_SG.SG.Running = true;
			RunTimer.Enabled = true;
			if (SimPanel.O_Start.O_Next != SimPanel.O_End) {
				Show();
			}
		}

		public void SimEnd()
		{
			n_SG.SG.Running = false;
			RunTimer.Enabled = false;
			SPanel.StartRun = false;
			Visible = false;
		}
	}
}
