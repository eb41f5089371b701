namespace n_PinForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//引脚输入/输出模块绑定的主板引脚
	public class PinForm : Form
	{
		TextBox ValueBox;
		string Result;

		public PinForm()
		{
			Text = "引脚绑定";
			ClientSize = new Size(420, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ValueBox = new TextBox();
			ValueBox.Multiline = false;
			ValueBox.SetBounds(10, 10, 400, 100 - 60);
			Controls.Add(ValueBox);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(240, 100 - 40, 80, 28);
			ok.Click += delegate { Result = ValueBox.Text.Replace("\r", ""); Visible = false; };
			Button cancel = new Button();
			cancel.Text = "取消";
			cancel.SetBounds(330, 100 - 40, 80, 28);
			cancel.Click += delegate { Visible = false; };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
		}

		//编辑数值, 确定时返回新的数值, 取消时返回null
		public string Run(string Value)
		{
			Result = null;
			ValueBox.Text = Value == null ? "" : Value.Replace("\n", "\r\n");
			ShowDialog();
			return Result;
		}
	}
}
