/*
 * Text editor window for module config files: a toolbar with Open, Save and Save As above a
 * multiline box that fills the rest. FileName holds the current file and is changed only through
 * SetFileName, which also updates the title. Save with no file name falls back to Save As. Files
 * are read and written through VIO, with line endings converted between LF in the file and CRLF in
 * the box.
 */
namespace n_ModuleConfigForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_OS;

	//模块配置工具的主窗体: 打开模块的配置文件(.B), 编辑后保存
	public class ModuleConfigForm : Form
	{
		string FileName;
		TextBox ConfigBox;

		public ModuleConfigForm(string fileName)
		{
			Font = new Font("宋体", 10.5F);
			Width = 800;
			Height = 600;

			ConfigBox = new TextBox();
			ConfigBox.Multiline = true;
			ConfigBox.ScrollBars = ScrollBars.Both;
			ConfigBox.WordWrap = false;
			ConfigBox.AcceptsTab = true;
			ConfigBox.Dock = DockStyle.Fill;

			FlowLayoutPanel Bar = new FlowLayoutPanel();
			Bar.Dock = DockStyle.Top;
			Bar.Height = 34;
			Bar.Controls.Add(NewButton("打开", OpenClick));
			Bar.Controls.Add(NewButton("保存", SaveClick));
			Bar.Controls.Add(NewButton("另存为", SaveAsClick));

			// The Fill box is added before the Top bar, so docking gives the bar its strip first.
			Controls.Add(ConfigBox);
			Controls.Add(Bar);

			if (fileName != null && fileName != "") {
				Open(fileName);
			}
			else {
				SetFileName(null);
			}
		}

		Button NewButton(string Text, EventHandler Click)
		{
			Button b = new Button();
			b.Text = Text;
			b.AutoSize = true;
			b.Click += Click;
			return b;
		}

		void SetFileName(string Name)
		{
			FileName = Name;
			Text = "模块配置工具 - " + (Name == null ? "未命名" : Name);
		}

		void Open(string Name)
		{
			// A multiline TextBox breaks lines only on CRLF, so LF is widened on load.
			ConfigBox.Text = VIO.OpenTextFile(Name).Replace("\n", "\r\n");
			SetFileName(Name);
		}

		void Save(string Name)
		{
			// Converted back to LF before writing, so a file opened and saved unchanged keeps LF
			// endings.
			VIO.SaveTextFile(Name, ConfigBox.Text.Replace("\r\n", "\n"));
			SetFileName(Name);
		}

		void OpenClick(object sender, EventArgs e)
		{
			OpenFileDialog d = new OpenFileDialog();
			d.Filter = "模块配置文件 (*.B)|*.B|所有文件|*.*";
			if (d.ShowDialog() == DialogResult.OK) {
				Open(d.FileName);
			}
		}

		void SaveClick(object sender, EventArgs e)
		{
			if (FileName == null) {
				SaveAsClick(sender, e);
			}
			else {
				Save(FileName);
			}
		}

		void SaveAsClick(object sender, EventArgs e)
		{
			SaveFileDialog d = new SaveFileDialog();
			d.Filter = "模块配置文件 (*.B)|*.B|所有文件|*.*";
			if (d.ShowDialog() == DialogResult.OK) {
				Save(d.FileName);
			}
		}
	}
}
