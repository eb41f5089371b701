/*
 * Modal code editor with a choice between two kinds of code. Run loads the text with \n converted
 * to \r\n for the box and sets the radio buttons from isCX. OK returns the text with \r removed;
 * any other close returns null. isCX reports the radio choice after the dialog closes.
 */
namespace n_UserCodeForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_GNote;

	//代码框的编辑窗口: linkboy代码或者Python代码
	public class UserCodeForm : Form
	{
		TextBox CodeBox;
		RadioButton CXButton, PyButton;
		string Result;

		public UserCodeForm()
		{
			Text = "编辑代码";
			ClientSize = new Size(600, 420);
			StartPosition = FormStartPosition.CenterScreen;
			CodeBox = new TextBox();
			CodeBox.Multiline = true;
			// AcceptsTab lets Tab insert indentation instead of moving the focus.
			CodeBox.AcceptsTab = true;
			CodeBox.ScrollBars = ScrollBars.Both;
			CodeBox.Font = new Font("Courier New", 11);
			CodeBox.SetBounds(10, 10, 580, 360);
			CXButton = new RadioButton();
			CXButton.Text = "linkboy代码";
			CXButton.SetBounds(10, 380, 120, 24);
			PyButton = new RadioButton();
			PyButton.Text = "Python代码";
			PyButton.SetBounds(140, 380, 120, 24);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(510, 380, 80, 28);
			ok.Click += delegate { Result = CodeBox.Text.Replace("\r", ""); DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { CodeBox, CXButton, PyButton, ok });
		}

		public string Run(GNote n, string Value, bool isCX)
		{
			Result = null;
			CodeBox.Text = Value.Replace("\n", "\r\n");
			CXButton.Checked = isCX;
			PyButton.Checked = !isCX;
			ShowDialog();
			return Result;
		}

		public bool isCX()
		{
			return CXButton.Checked;
		}
	}
}
