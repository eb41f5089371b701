/*
 * Data entry dialog. Run strips square brackets from the given value, and OK wraps the cleaned
 * text as a @WORD expression; Cancel or close returns null.
 */
namespace n_protocolEXPForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//通信协议数据的输入窗口: 逗号分隔的数据, 返回 @WORD [数据]
	public class protocolEXPForm : Form
	{
		TextBox ValueBox;
		string Result;

		public protocolEXPForm()
		{
			Text = "协议数据";
			ClientSize = new Size(420, 200);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ValueBox = new TextBox();
			ValueBox.Multiline = true;
			ValueBox.SetBounds(10, 10, 400, 200 - 60);
			Controls.Add(ValueBox);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(240, 200 - 40, 80, 28);
			// Line breaks and spaces are removed, then commas at both ends are trimmed: 1, 2,
			// followed by a line break and 3, becomes @WORD [1,2,3].
			ok.Click += delegate { Result = "@WORD [" + ValueBox.Text.Replace("\r", "").Replace("\n", "").Replace(" ", "").Trim(',') + "]"; DialogResult = DialogResult.OK; };
			Button cancel = new Button();
			cancel.Text = "取消";
			cancel.SetBounds(330, 200 - 40, 80, 28);
			cancel.Click += delegate { DialogResult = DialogResult.Cancel; };
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
		}

		//编辑协议数据, 确定时返回 @WORD [数据], 取消时返回null
		public string Run(string Value)
		{
			Result = null;
			ValueBox.Text = Value == null ? "" : Value.Trim('[', ']');
			ShowDialog();
			return Result;
		}
	}
}
