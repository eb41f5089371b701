namespace n_ImagePanelSetForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//图片面板控件的扩展参数设置窗口 (图片路径等)
	public class ImagePanelSetForm : Form
	{
		TextBox ValueBox;
		string Result;

		public ImagePanelSetForm()
		{
			Text = "图片面板设置";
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
			ok.Click += delegate { Result = ValueBox.Text.Replace("\r", ""); Visible = false; };
			Button cancel = new Button();
			cancel.Text = "取消";
			cancel.SetBounds(330, 200 - 40, 80, 28);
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
