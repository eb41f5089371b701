/*
 * Opens a copy of the LED module's pack file in the module configuration form and edits one word
 * in its text box. It then saves through the form's save button and reads the file back through
 * GUIcoder to confirm that the parsed element list changed. The copy sits in a per-process folder
 * under the module library, and the finally block deletes that folder even when an assertion
 * fails.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using n_GUIcoder;
using n_OS;
using Xunit;

namespace linkboy.Tests
{
	public class CommToolTests
	{
		/// <summary>
		/// Depth-first search through the whole control tree. It returns the first control whose
		/// Text matches exactly, or null when none does.
		/// </summary>
		static Control Find(Control c, string text)
		{
			foreach (Control x in c.Controls) {
				if (x.Text == text) return x;
				Control r = Find(x, text);
				if (r != null) return r;
			}
			return null;
		}

		[Fact]
		public void EditsAndSavesAModuleFile()
		{
			CanvasTests.Canvas();
			//LED 模块的副本, 配置文件加上组件文件一项以便单独读取
			string led = OS.ModuleLibPath + "common" + OS.PATH_S + "led" + OS.PATH_S;
			string dir = OS.ModuleLibPath + "commtool" + System.Diagnostics.Process.GetCurrentProcess().Id + OS.PATH_S;
			string path = dir + "Pack.B";
			Directory.CreateDirectory(dir + "Pack");
			foreach (string f in Directory.GetFiles(led + "Pack"))
				File.Copy(f, dir + "Pack" + OS.PATH_S + Path.GetFileName(f), true);
			File.Copy(led + "Module.M", dir + "Module.M", true);
			// Replace only matches the start marker when it is followed by a bare \n. The inserted
			// line names the Module.M copied beside the pack.
			File.WriteAllText(path, File.ReadAllText(led + "Pack.B").Replace("//[配置信息开始],\n", "//[配置信息开始],\n//[组件文件] Module.M,\n"));
			try {
				var form = new n_ModuleConfigForm.ModuleConfigForm(path);
				form.Show();
				TextBox box = form.Controls.OfType<TextBox>().First();
				// The text box shows the file with \r\n line endings. Turning them back into \n
				// makes its text comparable with the file's contents.
				Assert.Equal(VIO.OpenTextFile(path), box.Text.Replace("\r\n", "\n"));
				box.Text = box.Text.Replace("close close 熄灭", "close close 关闭");
				((Button)Find(form, "保存")).PerformClick();
				form.Close();
				var m = GUIcoder.GetModuleFromMacroFile(path);
				Assert.Contains(m.ElementList, e => string.Join(" ", e).Contains("关闭"));
				Assert.DoesNotContain(m.ElementList, e => string.Join(" ", e).Contains("熄灭"));
			}
			finally {
				Directory.Delete(dir, true);
			}
		}
	}
}
