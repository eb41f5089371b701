namespace n_SimForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_SimPanel;

	//仿真场景窗口 (角色, 地图); 仿真开始时显示, 结束时隐藏
	public class SimForm : Form
	{
		public delegate void D_Simlate();
		//开始仿真 (由控制中心设置, 工具栏的仿真按钮调用)
		public static D_Simlate Simlate;

		public SimPanel SPanel;

		public SimForm()
		{
			Text = "仿真";
			ClientSize = new Size(640, 480);
			StartPosition = FormStartPosition.Manual;
			SPanel = new SimPanel();
			Controls.Add(SPanel);
			FormClosing += delegate(object s, FormClosingEventArgs e) {
				e.Cancel = true;
				Visible = false;
			};
		}

		public void SimStart()
		{
			n_SG.SG.Running = true;
			SPanel.StartSim();
			if (SPanel.ExistObject()) {
				Show();
			}
		}

		public void SimEnd()
		{
			n_SG.SG.Running = false;
			SPanel.StopSim();
			Visible = false;
		}
	}
}
