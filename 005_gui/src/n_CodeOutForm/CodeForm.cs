/*
 * A read-only window for compiler output; SetByteCode and SetResult both replace all of its text.
 * Closing only hides the form, so Run can show the same instance again.
 */
namespace n_CodeOutForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//编译结果的显示窗口: Python程序的字节码和编译器内部列表
	public class CodeForm : Form
	{
		RichTextBox ResultBox;

		public CodeForm()
		{
			Text = "编译结果";
			ClientSize = new Size(600, 500);
			ResultBox = new RichTextBox();
			ResultBox.Dock = DockStyle.Fill;
			ResultBox.Font = new Font("Courier New", 10);
			ResultBox.ReadOnly = true;
			Controls.Add(ResultBox);
			FormClosing += delegate(object s, FormClosingEventArgs e) {
				e.Cancel = true;
				Visible = false;
			};
		}

		public void SetByteCode(string Code)
		{
			ResultBox.Text = Code;
		}

		public void SetResult(string Text)
		{
			ResultBox.Text = Text;
		}

		public void Run()
		{
			Show();
		}

		//选中第n行 (从0开始)
		public void SetLine(int n)
		{
			// Line numbers outside the text are ignored; the selection covers the whole line and
			// is then scrolled into view.
			if (n < 0 || n >= ResultBox.Lines.Length) return;
			int i = ResultBox.GetFirstCharIndexFromLine(n);
			ResultBox.Select(i, ResultBox.Lines[n].Length);
			ResultBox.ScrollToCaret();
		}
	}
}
