/*
 * Modal viewer showing the Python program and the controller source side by side, in two read-only
 * 350-pixel text boxes that fill the 700x420 client area. Run fills both boxes and blocks until
 * the window closes.
 */
namespace n_PyLoaderForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//Python模式的下载窗口: 显示要下载的Python程序和主控源程序
	public class PyLoaderForm : System.Windows.Forms.Form
	{
		TextBox PyBox;
		TextBox CBox;

		public PyLoaderForm()
		{
			Text = "Python程序";
			ClientSize = new Size(700, 420);
			StartPosition = FormStartPosition.CenterScreen;
			PyBox = NewBox(0);
			CBox = NewBox(350);
		}

		TextBox NewBox(int x)
		{
			TextBox t = new TextBox();
			t.Multiline = true;
			t.ReadOnly = true;
			t.ScrollBars = ScrollBars.Both;
			t.SetBounds(x, 0, 350, 420);
			Controls.Add(t);
			return t;
		}

		public void Run(string Py, string CSource)
		{
			// A multi-line TextBox breaks lines only on CRLF, so bare newlines are converted; null
			// shows an empty box.
			PyBox.Text = Py == null ? "" : Py.Replace("\n", "\r\n");
			CBox.Text = CSource == null ? "" : CSource.Replace("\n", "\r\n");
			ShowDialog();
		}
	}
}
