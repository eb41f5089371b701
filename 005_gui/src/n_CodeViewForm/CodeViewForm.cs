/*
 * Shows Python source in an editable text box beside a PyPanel, and steps PyVM through its static
 * flags Debug, PCStep and isOk. A step button raises isOk and waits briefly for it to fall. It
 * then refreshes the variable view and the panel and marks where execution stopped, as a source
 * line here or as a PC position in G.CodeBox. A 50 ms timer repaints the panel once Run has shown
 * the form, and closing only hides the form, so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using n_CCode;
using n_GUIcoder;
using n_OS;
using n_PyAccidence;
using n_PyFunctionList;
using n_PyLabelList;
using n_PyPanel;
using n_PyParseNet;
using n_PyUnitList;
using n_PyVM;
using n_PyVar;
using n_PyVarList;
using n_PyWordList;

namespace n_CodeViewForm
{
	public class CodeViewForm : System.Windows.Forms.Form
	{
		private PyPanel GPanel;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button buttonDrawType;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Button buttonSaveAs;
		private System.Windows.Forms.Button buttonPCStep;
		private System.Windows.Forms.Button buttonStep;
		private System.Windows.Forms.Button buttonResult;
		public System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The panel is added after InitializeComponent because splitContainer1 only exists once
		/// that call has run.
		/// </summary>
		public CodeViewForm()
		{
			InitializeComponent();
			this.GPanel =new  PyPanel();
			this.splitContainer1.Panel2.Controls.Add(GPanel);
		}

		/// <summary>
		/// Clearing isOk matters because both step handlers turn a press away while isOk is still
		/// set.
		/// </summary>
		public void ResetSim()
		{
			GPanel.ResetSim();
			PyVM.Debug = false;
			PyVM.isOk = false;
		}

		public void Run()
		{
			this.timer1.Enabled = true;
			this.Visible = true;
		}

		public void SetUserText(string s)
		{
			this.richTextBox1.Text = s;

			// Any exception while applying the font is swallowed, so the text set above stays in
			// the box either way.
			try
			{
				this.richTextBox1.SelectAll();
				this.richTextBox1.SelectionFont = new Font("Consolas", 12);
				this.richTextBox1.Font=new Font("Consolas",12);
			}
			catch
			{

			}

			// Collapses the selection left by SelectAll and puts the caret at the start of the
			// text.
			this.richTextBox1.SelectionStart = 0;
			this.richTextBox1.SelectionLength = 0;
		}

		public string GetUserText()
		{
			return this.richTextBox1.Text;
		}

		/// <summary>
		/// Shows the line number in the window title and selects that whole line; line is a
		/// zero-based index and must be below Lines.Length for the Lines lookup.
		/// </summary>
		private void SetCLine(int line)
		{
			this.Text = line.ToString();
			int start = this.richTextBox1.GetFirstCharIndexFromLine(line);
			this.richTextBox1.SelectionStart = start;
			this.richTextBox1.SelectionLength = this.richTextBox1.Lines[line].Length;
			this.richTextBox1.Focus();
		}


		/// <summary>
		/// The close is cancelled, so the form and its controls stay alive and only the timer and
		/// visibility are switched off.
		/// </summary>
		private void FindFormFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			//当窗口处于关闭状态时
			timer1.Enabled = false;
			Visible = false;

			//设置对话框不会被销毁
			e.Cancel = true;
			PyVM.Debug = false;
		}

		private void ButtonResultClick(object sender, System.EventArgs e)
		{
			G.ccode.UserText = GetUserText();
			string GL_UserProgram = GUIcoder.GetUserProgram();

			StringBuilder sb = new StringBuilder("");
			sb.Append("****************类列表:****************\n");
			// Each listing is appended in its own try block, so if one Show call throws, its
			// header stays and the listings after it are still collected.
			try
			{
				sb.Append(UnitList.Show());
			}
			catch
			{
			}
			sb.Append("****************函数列表:****************\n");
			try
			{
				sb.Append(FunctionList.Show());
			}
			catch
			{ 
			}
			sb.Append("****************变量列表:****************\n");
			try
			{
				sb.Append(VarList.Show());
			}
			catch
			{ 
			}
			sb.Append("****************标号列表:****************\n");
			try
			{
				sb.Append(LabelList.Show());
			}
			catch
			{ 
			}
			sb.Append("****************词法列表:****************\n");
			try
			{
				sb.Append(WordList.Show());
			}
			catch
			{ 
			}
			sb.Append("****************语法列表:****************\n");
			try
			{
				sb.Append(ParseNet.Show());
			}
			catch
			{ 
			}
			sb.Append("****************源程序:****************\n");
			try
			{
				sb.Append(Accidence.Source);
			}
			catch
			{ 
			}

			G.CodeBox.SetResult(sb.ToString());
			G.CodeBox.Run();
		}

		private void ButtonStepClick(object sender, System.EventArgs e)
		{
			// A new step is refused while isOk is still set from an earlier press.
			if (PyVM.isOk)
			{
				return;
			}

			PyVM.PCStep = false;
			PyVM.Debug = true;
			PyVM.isOk = true;
			// Polls at most ten times with 50 ms sleeps, about 500 ms on the UI thread, and stops
			// early once PyVM.isOk is false again.
			for (int i = 0; ( PyVM.isOk ) && (i < 10); i++)
			{
				Thread.Sleep(50);
			}

			PyVar.MyRefresh();
			this.GPanel.MyRefresh();

			// CLine is reduced by one to get a zero-based text box line, so CLine 5 selects
			// Lines[4].
			SetCLine(PyVar.CLine - 1);
		}

		private void ButtonPCStepClick(object sender, System.EventArgs e)
		{
			if (PyVM.isOk)
			{
				return;
			}

			// Same handshake as ButtonStepClick, but with PCStep set, and the stop is shown by PC
			// in G.CodeBox instead of as a source line.
			PyVM.PCStep = true;
			PyVM.Debug = true;
			PyVM.isOk = true;
			for (int i = 0; ( PyVM.isOk ) && (i < 10); i++)
			{
				Thread.Sleep(50);
			}

			PyVar.MyRefresh();
			this.GPanel.MyRefresh();

			G.CodeBox.SetLine(PyVar.PC);
			G.CodeBox.Activate();
		}

		private void ButtonOpenClick(object sender, System.EventArgs e)
		{

			OpenFileDialog myOpenFileDialog = new OpenFileDialog();
			myOpenFileDialog.Filter = "python程序文件|*.py|所有文件|*.*";
			myOpenFileDialog.Title = "请选择文件";
			myOpenFileDialog.InitialDirectory = OS.SystemRoot + "\\python";
			DialogResult a = myOpenFileDialog.ShowDialog();
			if (a == DialogResult.OK)
			{
				string s = VIO.OpenTextFile(myOpenFileDialog.FileName);
				SetUserText(s);
			}

		}

		private void ButtonSaveAsClick(object sender, System.EventArgs e)
		{
			SaveFileDialog mySaveFileDialog = new SaveFileDialog();
			mySaveFileDialog.Filter = "python程序文件|*.py|所有文件|*.*";
			mySaveFileDialog.Title = "文件另存为..."; ;
			mySaveFileDialog.FileName = CCode.GetLinkboyFileName();
			DialogResult a = mySaveFileDialog.ShowDialog();
			if (a == DialogResult.OK)
			{
				string s = mySaveFileDialog.FileName;

				// A name that does not end in .py in any letter case gets a dot and OS.LinkboyFile
				// appended, so demo is saved as "demo." followed by that extension.
				if (!s.ToLower().EndsWith(".py"))
				{
					s = s + "." + OS.LinkboyFile;
				}

				VIO.SaveTextFile(s, GetUserText());
			
			}
		}

		private void RichTextBox1KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Any key press, including one that does not edit the text, sets G.ccode.isChanged
			// whenever G.ccode exists.
			if( G.ccode!=null)
			{
				G.ccode.isChanged = true;
			}
		}

		private void ButtonDrawTypeClick(object sender, System.EventArgs e)
		{
			// Toggles DrawType between 0 and 1: 1 steps to 2 and is reset to 0.
			PyVar.DrawType++;
			if (PyVar.DrawType == 2)
			{
				PyVar.DrawType = 0;
			}
		}

		private void Timer1Tick(object sender, System.EventArgs e)
		{
			GPanel.MyRefresh();
		}

#region 自动生成的代码,不要动
		/// <summary>
		/// components owns timer1, so disposing it also disposes the timer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CodeViewForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonDrawType = new System.Windows.Forms.Button();
			this.buttonSaveAs = new System.Windows.Forms.Button();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.buttonPCStep = new System.Windows.Forms.Button();
			this.buttonStep = new System.Windows.Forms.Button();
			this.buttonResult = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.Controls.Add(this.buttonDrawType);
			this.panel1.Controls.Add(this.buttonSaveAs);
			this.panel1.Controls.Add(this.buttonOpen);
			this.panel1.Controls.Add(this.buttonPCStep);
			this.panel1.Controls.Add(this.buttonStep);
			this.panel1.Controls.Add(this.buttonResult);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// buttonDrawType
			// 
			this.buttonDrawType.BackColor = System.Drawing.Color.Gainsboro;
			resources.ApplyResources(this.buttonDrawType, "buttonDrawType");
			this.buttonDrawType.Name = "buttonDrawType";
			this.buttonDrawType.UseVisualStyleBackColor = false;
			this.buttonDrawType.Click += new System.EventHandler(this.ButtonDrawTypeClick);
			// 
			// buttonSaveAs
			// 
			this.buttonSaveAs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			resources.ApplyResources(this.buttonSaveAs, "buttonSaveAs");
			this.buttonSaveAs.Name = "buttonSaveAs";
			this.buttonSaveAs.UseVisualStyleBackColor = false;
			this.buttonSaveAs.Click += new System.EventHandler(this.ButtonSaveAsClick);
			// 
			// buttonOpen
			// 
			this.buttonOpen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
			resources.ApplyResources(this.buttonOpen, "buttonOpen");
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.UseVisualStyleBackColor = false;
			this.buttonOpen.Click += new System.EventHandler(this.ButtonOpenClick);
			// 
			// buttonPCStep
			// 
			this.buttonPCStep.BackColor = System.Drawing.Color.Gainsboro;
			resources.ApplyResources(this.buttonPCStep, "buttonPCStep");
			this.buttonPCStep.Name = "buttonPCStep";
			this.buttonPCStep.UseVisualStyleBackColor = false;
			this.buttonPCStep.Click += new System.EventHandler(this.ButtonPCStepClick);
			// 
			// buttonStep
			// 
			this.buttonStep.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(128)))));
			resources.ApplyResources(this.buttonStep, "buttonStep");
			this.buttonStep.Name = "buttonStep";
			this.buttonStep.UseVisualStyleBackColor = false;
			this.buttonStep.Click += new System.EventHandler(this.ButtonStepClick);
			// 
			// buttonResult
			// 
			this.buttonResult.BackColor = System.Drawing.Color.Gainsboro;
			resources.ApplyResources(this.buttonResult, "buttonResult");
			this.buttonResult.Name = "buttonResult";
			this.buttonResult.UseVisualStyleBackColor = false;
			this.buttonResult.Click += new System.EventHandler(this.ButtonResultClick);
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.Color.Gainsboro;
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.richTextBox1);
			// 
			// richTextBox1
			// 
			this.richTextBox1.AcceptsTab = true;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RichTextBox1KeyDown);
			// 
			// timer1
			// 
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler(this.Timer1Tick);
			// 
			// CodeViewForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.panel1);
			this.Name = "CodeViewForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FindFormFormClosing);
			this.panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
#endregion
	}
}
