/*
 * Single-line or multi-line text entry dialog. Run fills the box, shows the dialog modally and
 * returns the edited text on OK, or null on Cancel or close.
 */
namespace n_TextForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//变量初始值的输入窗口
	public class TextForm : Form
	{
		TextBox ValueBox;
		string Result;

		public TextForm() : this("输入数值", false)
		{
		}

		//其他参数输入窗口共用这个窗体: 标题, 是否多行
		protected TextForm(string Title, bool Multiline)
		{
			// A multi-line form is 200 high and a single-line form 100; the box and buttons are
			// placed from this height.
			int h = Multiline ? 200 : 100;
			Text = Title;
			ClientSize = new Size(420, h);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ValueBox = new TextBox();
			ValueBox.Multiline = Multiline;
			ValueBox.SetBounds(10, 10, 400, h - 60);
			Controls.Add(ValueBox);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(240, h - 40, 80, 28);
			// Carriage returns are stripped so the stored text uses bare \n; Run converts it back
			// to \r\n for display.
			ok.Click += delegate { Result = ValueBox.Text.Replace("\r", ""); DialogResult = DialogResult.OK; };
			Button cancel = new Button();
			cancel.Text = "取消";
			cancel.SetBounds(330, h - 40, 80, 28);
			cancel.Click += delegate { DialogResult = DialogResult.Cancel; };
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
