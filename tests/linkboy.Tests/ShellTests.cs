/*
 * Drives the main window, the module library panel, a text dialog and the canvas text format
 * without a user. Tree clicks go straight to MyModuleLibPanel's MouseMove and MouseDown at item
 * positions read from the private ModuleTree.List. The canvas test reads data/canvas.linkb, turns
 * it into modules and links, writes it back as text, and requires a second round to give the same
 * text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using n_GUIcoder;
using n_HardModule;
using n_ImagePanel;
using n_ModuleLibPanel;
using Xunit;

namespace linkboy.Tests
{
	//程序的启动, 画布和文本的相互转换
	public class ShellTests
	{
		[Fact]
		public void StartFillsCanvasAndModuleTree()
		{
			var f = new n_App.MainForm();
			f.Show();
			Application.DoEvents();
			// The canvas must be the form's first control.
			Assert.Same(G.CGPanel, f.Controls[0]);
			Assert.True(ModuleTree.CurrentLine >= 1);
			Assert.NotNull(G.ccode);
			f.Close();
		}

		//模块库: 点击 主控板 显示它的模块列表, 鼠标经过列表中的模块回到分类树点击 灯光: 点击到达分类树, 不被模块列表拿走
		[Fact]
		public void TreeGetsTheClickAfterTheModuleList()
		{
			ImagePanel p = CanvasTests.Canvas();
			// List is private, so it is read by reflection; its entries may be null, which Item
			// skips.
			ModuleTree.ItemView[] List = (ModuleTree.ItemView[])typeof(ModuleTree).GetField("List", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Func<string, ModuleTree.ItemView> Item = t => Array.Find(List, v => v != null && v.Text == t);
			Action<string> Click = t => {
				// The move comes before the press at the same point, as with a real click.
				MyModuleLibPanel.MouseMove(MyModuleLibPanel.SX + 50, MyModuleLibPanel.SY + Item(t).Y + 5);
				MyModuleLibPanel.MouseDown(MyModuleLibPanel.SX + 50, MyModuleLibPanel.SY + Item(t).Y + 5);
			};
			//展开 基础 (分类树在每次绘制时显示一项)
			if (!Item("灯光").Visible) Click("基础");
			// The ten draws let the tree show its items, one per draw.
			for (int i = 0; i < 10; i++) CanvasTests.Draw(p);
			Click("主控板");
			HardModule uno = (HardModule)ModuleDetail.myModuleList.ModuleList[0];
			// Hovers the middle of the list's first module, offset by the list position SX, SY.
			MyModuleLibPanel.MouseMove(MyModuleLibPanel.SX + (int)ModuleDetail.SX + uno.MidX, MyModuleLibPanel.SY + (int)ModuleDetail.SY + uno.MidY);
			Assert.Same(uno, ModuleDetail.myModuleList.MouseOnObject);
			Click("灯光");
			Assert.Same(Item("灯光"), ModuleTree.CurrentItemView);
			// The hover and click must not have dropped a 主控板 onto the canvas.
			Assert.Null(p.myModuleList.GetModuleFromName("主控板"));
			MyModuleLibPanel.CanelHilight();
		}

		//对话框关闭后主窗口仍然接受输入 (Mono 下以 Visible = false 结束的模态对话框不会恢复主窗口)
		[Fact]
		public void DialogHandsInputBack()
		{
			var f = new n_App.MainForm();
			f.Show();
			var d = new n_TextForm.TextForm();
			var t = new Timer();
			t.Interval = 50;
			// Tick waits until the dialog is shown, then clicks its 确定 button once.
			t.Tick += delegate {
				if (!d.Visible) return;
				t.Stop();
				foreach (Control c in d.Controls) {
					if (c.Text == "确定") ((Button)c).PerformClick();
				}
			};
			t.Start();
			// Run returns the text unchanged after 确定.
			Assert.Equal("12", d.Run("12"));
			Assert.True(f.Enabled);
			f.Close();
		}

		[Fact]
		public void CanvasTextRoundTrip()
		{
			ImagePanel p = CanvasTests.Canvas();
			// Removing \r makes the text compare the same whatever the file's line endings.
			string Text = File.ReadAllText("data/canvas.linkb").Replace("\r", "");
			GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, Text);
			string t1 = GUIcoder.VarToText(p);
			Assert.Contains("//[链接] LED灯 D ->#3 主控板 D13,\n", t1);
			Assert.Contains("//[IfElse结构链接] @2 ElseIns -> @4,\n", t1);
			Assert.Contains("//[分组] 灯组,\n", t1);
			Assert.Contains("//[参数] ?bool @OPER ( ?int32 @VAR N ) > ( ?int32 @WORD 3 ),\n", t1);
			Assert.Contains("LED灯.driver.D = 主控板.D13;", GUIcoder.SysCode);
			p.Clear();
			GUIcoder.TextToVar(p, p.myModuleList, p.myMidPortList, t1);
			// Loading the produced text again after Clear must give the same text back.
			Assert.Equal(t1, GUIcoder.VarToText(p));
		}
	}
}
