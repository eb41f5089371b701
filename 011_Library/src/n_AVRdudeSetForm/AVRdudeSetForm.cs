/*
 * Shows a fixed-size dialog where the user picks a serial port and edits chip type and baud rate,
 * then returns them as one space-separated string. Run skips the dialog while a port is still
 * selected, so the choice carries over between calls. The port list is re-read when the dialog
 * opens and each time the drop-down expands.
 */
namespace n_AVRdudeSetForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_MySerialPort;

	//Arduino 下载设置窗口: 选择串口号, 确认芯片型号和波特率, 显示主板的接线提示图片
	public class AVRdudeSetForm : Form
	{
		/// <summary>
		/// Public so outside code can reset SelectedIndex, which Run checks to decide whether to
		/// show the dialog.
		/// </summary>
		public ComboBox comboBoxPort;
		TextBox textBoxType;
		TextBox textBoxSpeed;
		PictureBox pictureBoxWarning;
		Button buttonOK;
		Button buttonCancel;

		public AVRdudeSetForm()
		{
			this.Text = "下载设置";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(360, 150);

			AddLabel("串口号", 15);
			comboBoxPort = new ComboBox();
			comboBoxPort.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxPort.SetBounds(90, 12, 255, 24);
			comboBoxPort.DropDown += new EventHandler(ComboBoxPortDropDown);
			Controls.Add(comboBoxPort);

			AddLabel("芯片型号", 45);
			textBoxType = new TextBox();
			textBoxType.SetBounds(90, 42, 255, 24);
			Controls.Add(textBoxType);

			AddLabel("波特率", 75);
			textBoxSpeed = new TextBox();
			textBoxSpeed.SetBounds(90, 72, 255, 24);
			Controls.Add(textBoxSpeed);

			buttonOK = new Button();
			buttonOK.Text = "下载";
			buttonOK.SetBounds(170, 110, 80, 28);
			buttonOK.Click += new EventHandler(ButtonOKClick);
			Controls.Add(buttonOK);

			buttonCancel = new Button();
			buttonCancel.Text = "取消";
			buttonCancel.SetBounds(265, 110, 80, 28);
			buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.Add(buttonCancel);

			pictureBoxWarning = new PictureBox();
			pictureBoxWarning.SizeMode = PictureBoxSizeMode.Zoom;
			// Placed at y=150, just below the default client height, so SetWarningImage must grow
			// the form to 360 for it to show.
			pictureBoxWarning.SetBounds(15, 150, 330, 200);
			pictureBoxWarning.Visible = false;
			Controls.Add(pictureBoxWarning);

			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
		}

		void AddLabel(string t, int y)
		{
			Label l = new Label();
			l.Text = t;
			l.SetBounds(15, y, 75, 20);
			Controls.Add(l);
		}

		//返回 "串口号 芯片型号 波特率", 用户取消时返回 null.
		//已经选好串口时直接返回; 串口出错后 AVRdude 把选择清为 -1, 这时打开窗口重新选择
		public string Run(string AvrType, string Speed)
		{
			if(comboBoxPort.SelectedIndex == -1) {
				textBoxType.Text = AvrType;
				textBoxSpeed.Text = Speed;
				RefreshPortList();
				if(ShowDialog() != DialogResult.OK) {
					return null;
				}
				// Only values typed in the dialog are trimmed; when the dialog is skipped the
				// arguments pass through unchanged.
				AvrType = textBoxType.Text.Trim();
				Speed = textBoxSpeed.Text.Trim();
			}
			return MySerialPort.GetComName(comboBoxPort.Text) + " " + AvrType + " " + Speed;
		}

		//显示主板的接线提示图片, null 表示没有提示
		public void SetWarningImage(string Path)
		{
			if(Path == null) {
				pictureBoxWarning.Image = null;
			}
			else {
				pictureBoxWarning.Image = new Bitmap(Path);
			}
			pictureBoxWarning.Visible = Path != null;
			this.ClientSize = new Size(360, Path != null ? 360 : 150);
		}

		public bool ExistWarning()
		{
			return pictureBoxWarning.Image != null;
		}

		//重新读取串口列表, 保留原来选中的串口
		void RefreshPortList()
		{
			// The text is saved first because Clear drops the selection; if the old port is gone,
			// the index stays -1.
			string old = comboBoxPort.Text;
			comboBoxPort.Items.Clear();
			string[] list = MySerialPort.GetFullNameList();
			// With no ports the list stays empty, so OK cannot close the dialog.
			if(list == null) {
				return;
			}
			for(int i = 0; i < list.Length; i++) {
				comboBoxPort.Items.Add(list[i]);
				if(list[i] == old) {
					comboBoxPort.SelectedIndex = i;
				}
			}
		}

		void ComboBoxPortDropDown(object sender, EventArgs e)
		{
			RefreshPortList();
		}

		void ButtonOKClick(object sender, EventArgs e)
		{
			// Without a port the click is ignored and the dialog stays open, so Run never builds a
			// string without a port.
			if(comboBoxPort.SelectedIndex == -1) {
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
