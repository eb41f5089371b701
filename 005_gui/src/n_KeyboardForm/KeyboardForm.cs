/*
 * Edits a setting string made of a key name, a space and an interval in milliseconds. Run splits
 * the incoming value into the two boxes and shows the dialog modally. It returns the new string
 * only when OK was clicked, and null otherwise.
 */
namespace n_KeyboardForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//键盘模块监控的按键和触发间隔: 返回 "按键 间隔毫秒"; 按键的名称是键盘控件认识的 (n_SG_MyKeyBoard.SetKeyValue)
	public class KeyboardForm : Form
	{
		ComboBox KeyBox;
		NumericUpDown TickBox;
		string Result;

		public KeyboardForm()
		{
			Text = "键盘设置";
			ClientSize = new Size(300, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			KeyBox = new ComboBox();
			KeyBox.SetBounds(100, 10, 190, 24);
			for (char c = 'A'; c <= 'Z'; c++) KeyBox.Items.Add(c.ToString());
			for (char c = '0'; c <= '9'; c++) KeyBox.Items.Add(c.ToString());
			KeyBox.Items.AddRange(new object[] { "空格", "ENTER", "Ctrl", "Alt", "↑", "↓", "←", "→" });
			TickBox = new NumericUpDown();
			TickBox.SetBounds(100, 40, 190, 24);
			// The minimum stays at the NumericUpDown default of 0.
			TickBox.Maximum = 100000;
			Label l1 = new Label();
			l1.Text = "监控按键";
			l1.SetBounds(10, 13, 85, 20);
			Label l2 = new Label();
			l2.Text = "触发间隔(毫秒)";
			l2.SetBounds(10, 43, 85, 20);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(210, 75, 80, 28);
			// The interval is truncated to an int, so key A with 500 gives "A 500".
			ok.Click += delegate { Result = KeyBox.Text + " " + (int)TickBox.Value; DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { KeyBox, TickBox, l1, l2, ok });
		}

		public string Run(string Value)
		{
			Result = null;
			// A null value is treated as empty, so the key box gets empty text and the interval
			// falls back to 500.
			string[] s = (Value == null ? "" : Value).Split(' ');
			KeyBox.Text = s[0];
			int t;
			// A missing or non-numeric interval defaults to 500; a number outside 0 to 100000
			// makes the Value setter throw ArgumentOutOfRangeException.
			TickBox.Value = s.Length > 1 && int.TryParse(s[1], out t) ? t : 500;
			ShowDialog();
			return Result;
		}
	}
}
