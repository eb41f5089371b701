/*
 * Lists 128 entries whose list index is the timbre number. Double-clicking an entry returns that
 * index as a string; for example, the sixth entry returns 5. Closing without a choice returns
 * null.
 */
namespace n_YSelectForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	//MIDI模块的音色选择: 返回音色序号 (0-127)
	public class YSelectForm : Form
	{
		ListBox TimbreList;
		string Result;

		public YSelectForm()
		{
			Text = "选择音色";
			ClientSize = new Size(240, 360);
			StartPosition = FormStartPosition.CenterScreen;
			TimbreList = new ListBox();
			TimbreList.SetBounds(10, 10, 220, 340);
			for (int i = 0; i < 128; i++) TimbreList.Items.Add("音色 " + i);
			TimbreList.DoubleClick += delegate {
				if (TimbreList.SelectedIndex != -1) {
					Result = TimbreList.SelectedIndex.ToString();
					DialogResult = DialogResult.OK;
				}
			};
			Controls.Add(TimbreList);
		}

		public string Run()
		{
			Result = null;
			ShowDialog();
			return Result;
		}
	}
}
