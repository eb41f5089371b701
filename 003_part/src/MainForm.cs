namespace n_App
{
	using System;
	using System.Windows.Forms;

	//linkboy 主窗体, 各部分依次在这里创建和连接
	public class MainForm : Form
	{
		public MainForm()
		{
			this.Text = "linkboy";
			this.Width = 1200;
			this.Height = 800;
		}
	}
}
