/*
 * Time picker dialog that starts at the current time; Run returns null unless OK was pressed.
 */
namespace n_timeEXPForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//时间的输入窗口: 表达式中返回 @WORD {时:分秒00} (十六进制, 打包为一个32位数), 其他情况返回 "年-月-日_时:分:秒"
	public class timeEXPForm : Form
	{
		DateTimePicker Picker;
		bool Ok;

		public timeEXPForm()
		{
			Text = "设置时间";
			ClientSize = new Size(260, 90);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			Picker = new DateTimePicker();
			Picker.Format = DateTimePickerFormat.Custom;
			Picker.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			Picker.SetBounds(10, 10, 240, 24);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(170, 50, 80, 28);
			ok.Click += delegate { Ok = true; DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { Picker, ok });
		}

		public string Run(bool isExp, string Value)
		{
			Ok = false;
			Picker.Value = DateTime.Now;
			ShowDialog();
			if (!Ok) return null;
			DateTime t = Picker.Value;
			if (isExp) {
				// Each part is written as two hex digits, followed by 00: 13:05:09 gives @WORD
				// {0D:050900}.
				return "@WORD {" + t.Hour.ToString("X2") + ":" + t.Minute.ToString("X2") + t.Second.ToString("X2") + "00}";
			}
			// Outside an expression, the decimal date and time are returned with an underscore
			// between them.
			return t.ToString("yyyy-MM-dd_HH:mm:ss");
		}
	}
}
