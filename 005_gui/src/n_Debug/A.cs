/*
 * Holds the shared prompt windows used while compiling: an error text window that is built once
 * and reused, and a yes/no question about continuing.
 */
namespace n_Debug
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//控制中心使用的提示窗口: 编译错误的代码信息, 强制继续的确认
	public static class A
	{
		//图形界面模式: 编译错误对应到画布上的模块 (否则显示错误信息窗口)
		public static bool isGForm;

		/// <summary>
		/// Both instances are created once, when the class is first used.
		/// </summary>
		public static CodeErrForm CodeErrBox = new CodeErrForm();
		public static EMesForm EMesBox = new EMesForm();

		//编译错误信息窗口
		public class CodeErrForm
		{
			Form f;
			TextBox t;

			public void Run(string Mes)
			{
				// The form and text box are built on the first Run only; after that only the text
				// changes, and closing just hides the window.
				if (f == null) {
					f = new Form();
					f.Text = "编译错误";
					f.ClientSize = new Size(600, 300);
					f.StartPosition = FormStartPosition.CenterScreen;
					t = new TextBox();
					t.Multiline = true;
					t.ReadOnly = true;
					t.ScrollBars = ScrollBars.Both;
					t.Dock = DockStyle.Fill;
					f.Controls.Add(t);
					f.FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = true; f.Visible = false; };
				}
				// A multiline TextBox breaks lines only on "\r\n", so each "\n" is expanded.
				t.Text = Mes.Replace("\n", "\r\n");
				f.Show();
				f.BringToFront();
			}
		}

		//程序中有显示数值的指令而没有清除指令时, 询问是否继续; 继续时返回true
		public class EMesForm
		{
			public bool Run()
			{
				return MessageBox.Show("程序中有显示数值的指令, 但是没有清除显示的指令, 是否继续?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes;
			}
		}
	}
}
