namespace n_App
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_OS;
	using n_MainSystemData;
	using n_GUIset;
	using n_ImagePanel;
	using n_Head;
	using n_ModuleLibPanel;

	//linkboy 主窗体, 各部分依次在这里创建和连接
	public class MainForm : Form
	{
		public MainForm()
		{
			this.Text = "linkboy";
			this.Width = 1200;
			this.Height = 800;
			StartPosition = FormStartPosition.CenterScreen;

			G.InitMes = delegate(string Mes) { Text = "linkboy " + Mes.Trim(); };
			G.SystemError = delegate(string FileName, string Mes) { n_Debug.Warning.WarningMessage = FileName + ": " + Mes; };
			G.MyRefresh = delegate { G.CGPanel.MyRefresh(); };

			OS.Init();
			SystemData.Load();
			GUIset.GUIbackColor = SystemData.isBlack ? Color.FromArgb(40, 44, 52) : Color.FromArgb(230, 234, 238);
			GUIset.SoftLabel = "linkboy " + G.VersionShow;

			n_GUIcoder.ResourceList.Init();
			n_AVRdude.AVRdude.Init();
			n_PyCompiler.Compiler.FileLoadInit();
			G.Init();

			R_HeadLabel.Init();
			ImagePanel p = new ImagePanel(this);
			Controls.Add(p);
			MyModuleLibPanel.Init();
			n_CCEngine.CCEngine.Init();
			Text = "linkboy";

			FormClosed += delegate {
				G.Close();
				SystemData.Save();
			};
		}
	}
}
