/*
 * Lists the project files in a module's example folder and opens the one that is double-clicked as
 * the current project.
 */
namespace n_ExampleForm
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using n_OS;
	using n_MyFileObject;

	//模块的示例程序: 模块目录下 example 文件夹中的工程文件, 双击打开
	public class ExampleForm : Form
	{
		ListBox FileList;
		string Folder;

		public ExampleForm()
		{
			Text = "示例程序";
			ClientSize = new Size(360, 300);
			StartPosition = FormStartPosition.CenterScreen;
			FileList = new ListBox();
			FileList.SetBounds(10, 10, 340, 280);
			FileList.DoubleClick += delegate {
				// If nothing is selected, or if the save prompt is cancelled, nothing happens and
				// the dialog stays open. Setting DialogResult closes the modal dialog.
				if (FileList.SelectedItem == null || !n_CCode.CCode.AskSave()) return;
				DialogResult = DialogResult.OK;
				G.ccode = new n_CCode.CCode(Folder + FileList.SelectedItem);
			};
			Controls.Add(FileList);
		}

		public void Run(MyFileObject m)
		{
			// BasePath is used as a directory prefix here, with "example" and a separator
			// appended.
			Folder = m.BasePath + "example" + OS.PATH_S;
			FileList.Items.Clear();
			if (Directory.Exists(Folder)) {
				foreach (string f in Directory.GetFiles(Folder, "*." + OS.LinkboyFile)) {
					FileList.Items.Add(Path.GetFileName(f));
				}
			}
			// With no example files, a canvas warning is set and no dialog is shown.
			if (FileList.Items.Count == 0) {
				n_Debug.Warning.WarningMessage = "该模块暂时没有示例程序: " + m.Name;
				return;
			}
			ShowDialog();
		}
	}
}
