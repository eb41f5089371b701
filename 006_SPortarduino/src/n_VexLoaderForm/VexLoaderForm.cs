/*
 * Dialog that sends the most recently compiled target file to a board over a chosen serial port.
 * Run takes the path from TargetFile, fills the port list from MySerialPort and shows the dialog
 * modally. The Download button calls Send, which writes the file at 115200 baud in 64-byte blocks.
 * After each block it reports progress through the static ProgressStep hook.
 */
namespace n_VexLoaderForm
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.IO.Ports;
	using System.Windows.Forms;
	using n_MySerialPort;
	using n_TargetFile;

	//VEX下载窗口: 选择串口, 把编译生成的 vex 文件 (虚拟机字节码) 发送到主板; 进度在标题栏显示
	public class VexLoaderForm : Form
	{
		public delegate void deleProgressStep(int Max, int Current);
		/// <summary>
		/// Optional hook; when set, it receives the total byte count and the bytes sent so far
		/// after each block.
		/// </summary>
		public static deleProgressStep ProgressStep;

		ComboBox PortBox;
		Label MesLabel;
		string FilePath;

		public VexLoaderForm()
		{
			Text = "下载程序";
			ClientSize = new Size(360, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			Label l = new Label();
			l.Text = "串口号";
			l.SetBounds(15, 15, 70, 20);
			Controls.Add(l);
			PortBox = new ComboBox();
			PortBox.DropDownStyle = ComboBoxStyle.DropDownList;
			PortBox.SetBounds(90, 12, 255, 24);
			Controls.Add(PortBox);
			MesLabel = new Label();
			MesLabel.SetBounds(15, 45, 330, 20);
			Controls.Add(MesLabel);
			Button ok = new Button();
			ok.Text = "下载";
			ok.SetBounds(265, 72, 80, 28);
			ok.Click += delegate { Send(); };
			Controls.Add(ok);
		}

		//下载最近编译的目标文件 (控制中心调用时 Path 为 null)
		public void Run(string Path)
		{
			FilePath = TargetFile.GetTargetFilePath();
			MesLabel.Text = FilePath;
			PortBox.Items.Clear();
			string[] list = MySerialPort.GetFullNameList();
			for (int i = 0; list != null && i < list.Length; i++) {
				PortBox.Items.Add(list[i]);
			}
			ShowDialog();
		}

		void Send()
		{
			// Returns without any message when no port is selected or the file is missing.
			if (PortBox.SelectedIndex == -1 || FilePath == null || !File.Exists(FilePath)) {
				return;
			}
			byte[] b = File.ReadAllBytes(FilePath);
			try {
				// The selected entry's text is passed through GetComName to get the name given to
				// SerialPort; the using block closes the port even when a write throws.
				using (SerialPort p = new SerialPort(MySerialPort.GetComName(PortBox.Text), 115200)) {
					p.Open();
					for (int i = 0; i < b.Length; i += 64) {
						p.Write(b, i, Math.Min(64, b.Length - i));
						// Example: a 150-byte file reports 64, then 128, then 150.
						if (ProgressStep != null) ProgressStep(b.Length, Math.Min(i + 64, b.Length));
					}
				}
				MesLabel.Text = "下载完成: " + b.Length + " 字节";
			}
			catch (Exception e) {
				MesLabel.Text = "串口打不开: " + e.Message;
			}
		}
	}
}
