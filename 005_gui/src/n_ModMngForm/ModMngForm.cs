/*
 * Lists the third-party library names from ModuleLibDecoder.OtherPath as check boxes, ticking each
 * name found in SystemData.LibOtherShow. On OK it rebuilds LibOtherShow from the ticked items,
 * marks the settings as changed, and reloads the module decoder and the module tree.
 */
namespace n_ModMngForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_ModuleLibDecoder;
	using n_ModuleLibPanel;
	using n_MainSystemData;

	//第三方模块库的管理: 选择在模块列表中显示的第三方模块库
	public class ModMngForm : Form
	{
		CheckedListBox LibList;

		public ModMngForm()
		{
			Text = "模块库管理";
			ClientSize = new Size(300, 300);
			StartPosition = FormStartPosition.CenterScreen;
			LibList = new CheckedListBox();
			LibList.SetBounds(10, 10, 280, 240);
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(210, 260, 80, 28);
			ok.Click += delegate {
				// The string starts with ';' and each name is followed by one, so every name is
				// wrapped as ";name;": ticking A and B gives ";A;B;".
				string s = ";";
				foreach (object o in LibList.CheckedItems) {
					s += o + ";";
				}
				SystemData.LibOtherShow = s;
				SystemData.isChanged = true;
				DialogResult = DialogResult.OK;
				ModuleLibDecoder.Init();
				ModuleTree.Reload(SystemData.StartMode);
			};
			Controls.AddRange(new Control[] { LibList, ok });
		}

		public void Run()
		{
			LibList.Items.Clear();
			foreach (string n in ModuleLibDecoder.OtherPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
				// Matching on ";name;" stops a name from matching inside a longer name.
				LibList.Items.Add(n, SystemData.LibOtherShow.IndexOf(";" + n + ";") != -1);
			}
			ShowDialog();
		}
	}
}
