/*
 * Dialog that edits a |-separated list of image paths. The add button appends a chosen file and
 * makes paths inside the project folder relative. OK returns the text with typed line breaks
 * turned into separators. Run returns null when the dialog is closed any other way.
 */
namespace n_SpriteSetForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_SG_MySprite;

	//角色控件的图片列表 (以|分隔的图片路径), 确定时返回新的列表
	public class SpriteSetForm : Form
	{
		TextBox ValueBox;
		string Result;

		public SpriteSetForm()
		{
			Text = "角色图片";
			ClientSize = new Size(420, 160);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ValueBox = new TextBox();
			ValueBox.Multiline = true;
			ValueBox.SetBounds(10, 10, 400, 100);
			Button add = new Button();
			add.Text = "添加图片";
			add.SetBounds(10, 120, 100, 28);
			add.Click += delegate {
				OpenFileDialog d = new OpenFileDialog();
				d.Filter = "图片文件|*.png;*.jpg;*.bmp";
				//和模块设置按钮选择的文件一样: 对话框从工程目录开始, 工程目录中的文件记录相对路径
				if (!G.ccode.isStartFile) d.InitialDirectory = G.ccode.FilePath;
				if (d.ShowDialog() == DialogResult.OK) {
					// Example: with project path D:\p\, the file D:\p\img\a.png is stored as
					// img\a.png.
					string f = d.FileName.StartsWith(G.ccode.FilePath) ? d.FileName.Remove(0, G.ccode.FilePath.Length) : d.FileName;
					ValueBox.Text = ValueBox.Text == "" ? f : ValueBox.Text + "|" + f;
				}
			};
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(330, 120, 80, 28);
			ok.Click += delegate { Result = ValueBox.Text.Replace("\r\n", "|"); DialogResult = DialogResult.OK; };
			Controls.AddRange(new Control[] { ValueBox, add, ok });
		}

		public string Run(MySprite s, string Value)
		{
			Result = null;
			ValueBox.Text = Value == null ? "" : Value;
			ShowDialog();
			return Result;
		}
	}
}
