namespace n_UserFuncEXPForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//自定义功能的名称和参数: "?返回类型 名称 ?类型 参数 ...", 选择框架事件时在前面加 *
	public class UserFuncEXPForm : Form
	{
		ComboBox TypeBox;
		TextBox NameBox;
		CheckBox EventBox;
		string Result;

		public UserFuncEXPForm()
		{
			Text = "自定义功能";
			ClientSize = new Size(420, 130);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			TypeBox = new ComboBox();
			TypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
			TypeBox.Items.AddRange(new object[] { "?void", "?int32", "?fix", "?bool", "?Cstring" });
			TypeBox.SetBounds(10, 10, 100, 24);
			NameBox = new TextBox();
			NameBox.SetBounds(120, 10, 290, 24);
			Label l = new Label();
			l.Text = "名称中的参数写成 ?类型 参数名, 例如: 设置 ?int32 速度";
			l.SetBounds(10, 42, 400, 20);
			EventBox = new CheckBox();
			EventBox.Text = "框架事件";
			EventBox.SetBounds(10, 90, 120, 24);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(330, 90, 80, 28);
			ok.Click += delegate {
				// Builds the same format that Run parses: "*" for a frame event, then the type, a
				// space and the trimmed name, e.g. "*?int32 设置 ?int32 速度".
				Result = (EventBox.Checked ? "*" : "") + TypeBox.Text + " " + NameBox.Text.Trim();
				DialogResult = DialogResult.OK;
			};
			Controls.AddRange(new Control[] { TypeBox, NameBox, l, EventBox, ok });
		}

		public string Run(string UserName)
		{
			// Cleared first so that closing the dialog without pressing OK returns null.
			Result = null;
			bool isEvent = UserName.StartsWith("*", StringComparison.Ordinal);
			if (isEvent) UserName = UserName.Remove(0, 1);
			// UserName must hold a space between the type and the name; with no space, i is -1 and
			// Remove throws.
			int i = UserName.IndexOf(' ');
			TypeBox.Text = UserName.Remove(i);
			NameBox.Text = UserName.Remove(0, i + 1);
			EventBox.Checked = isEvent;
			ShowDialog();
			return Result;
		}
	}
}
