/*
 * Holds the project that is currently open, which keeps the user's text and the canvas
 * configuration text together in one file. The path constructor splits the file with
 * GUIcoder.CodeSplit, clears G.CGPanel and rebuilds the panel's modules from the canvas part.
 * Saving writes UserText followed by GUIcoder.VarToText of the same panel. isStartFile marks a
 * file with no chosen location yet, so Save asks for a path once and then clears the flag. The
 * static toolbar methods call AskSave on the current G.ccode before they replace it.
 */
namespace n_CCode
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using n_OS;
	using n_GUIcoder;
	using n_MyObject;
	using n_GNote;

	//当前打开的工程文件: 用户文本 (Python或linkboy代码) 加上图形界面的配置文本
	public class CCode
	{
		public string FilePath;     //所在目录, 以分隔符结尾
		public string FileName;     //不带目录的文件名
		public string PathAndName;
		public string UserText;
		public bool isChanged;
		public bool isStartFile;    //还没有保存过的新文件
		public bool b_ExistPython;

		//新建的空白文件, 保存时选择位置
		public CCode()
		{
			FilePath = OS.SystemPrePath;
			FileName = "未命名." + OS.LinkboyFile;
			PathAndName = FilePath + FileName;
			UserText = "";
			isStartFile = true;
			isChanged = false;
		}

		//打开一个工程文件, 图形界面加载到当前画布
		public CCode(string Path)
		{
			SetPath(Path);
			isStartFile = false;
			string GCode = null;
			GUIcoder.CodeSplit(VIO.OpenTextFile(Path), ref UserText, ref GCode);
			G.CGPanel.Clear();
			GUIcoder.TextToVar(G.CGPanel, G.CGPanel.myModuleList, G.CGPanel.myMidPortList, GCode);
			isChanged = false;
		}

		void SetPath(string Path)
		{
			PathAndName = Path;
			// FilePath keeps everything up to and including the last separator. For example,
			// "C:\a\b.lb" gives FilePath "C:\a\" and FileName "b.lb". With no separator,
			// LastIndexOf gives -1, so FilePath is empty and FileName is the whole path.
			FilePath = Path.Remove(Path.LastIndexOf(OS.PATH_S) + 1);
			FileName = Path.Remove(0, FilePath.Length);
		}

		//是否有Python程序: 用户文本或者Python代码框
		public bool ExistPython()
		{
			// The user text counts only if something other than spaces, tabs and newlines remains;
			// any GNote that is a code box with isCX false also sets the flag.
			b_ExistPython = UserText.Trim(" \t\n".ToCharArray()) != "";
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (mo is GNote && ((GNote)mo).isCode && !((GNote)mo).isCX) {
					b_ExistPython = true;
				}
			}
			return b_ExistPython;
		}

		//保存文件 (新文件先选择位置); 取消或者图形界面有错误时返回false
		public bool Save()
		{
			if (isStartFile) {
				SaveFileDialog d = new SaveFileDialog();
				d.Filter = "linkboy文件 | *." + OS.LinkboyFile;
				d.FileName = GetLinkboyFileName();
				if (d.ShowDialog() != DialogResult.OK) {
					return false;
				}
				SetPath(d.FileName);
				isStartFile = false;
			}
			return SaveTo(PathAndName);
		}

		public bool SaveTo(string Path)
		{
			string GText = GUIcoder.VarToText(G.CGPanel);
			// Creates the target directory, taking the directory part the same way SetPath does.
			Directory.CreateDirectory(Path.Remove(Path.LastIndexOf(OS.PATH_S) + 1));
			// The two texts are joined with nothing between them; CodeSplit separates them again
			// when the file is opened.
			VIO.SaveTextFile(Path, UserText + GText);
			isChanged = false;
			// The file has already been written and isChanged cleared by this point, so a false
			// result here still leaves the new text on disk; it only adds the error to the message
			// panel.
			if (GUIcoder.ExistError) {
				G.CGPanel.AddMesPanel(GUIcoder.ErrorMessage, 3, GUIcoder.ErrorObject);
				return false;
			}
			return true;
		}

		//仿真时的完整源程序, 保存在工程文件旁边
		public void SaveSim(string Source)
		{
			// For example, "C:\a\b.lb" is saved alongside as "C:\a\b.lb.sim.txt".
			VIO.SaveTextFile(PathAndName + ".sim.txt", Source);
		}

		//保存对话框的默认文件名
		public static string GetLinkboyFileName()
		{
			return GUIcoder.GetUserFileName(0, G.CGPanel.myModuleList) + "." + OS.LinkboyFile;
		}

		//工具栏: 新建和打开
		public static void NewFile()
		{
			if (!AskSave()) return;
			// The empty constructor does not touch the panel, so NewFile clears it here itself.
			G.CGPanel.Clear();
			G.ccode = new CCode();
		}

		public static void OpenFile()
		{
			if (!AskSave()) return;
			OpenFileDialog d = new OpenFileDialog();
			d.Filter = "linkboy文件 | *." + OS.LinkboyFile;
			if (d.ShowDialog() == DialogResult.OK) {
				// If the dialog is cancelled, the current G.ccode stays in place.
				G.ccode = new CCode(d.FileName);
			}
		}

		//当前文件有改动时询问是否保存, 选择取消时返回false
		public static bool AskSave()
		{
			// There is nothing to ask when no file is open or nothing has changed.
			if (G.ccode == null || !G.ccode.isChanged) return true;
			DialogResult r = MessageBox.Show("当前的设计图还没有保存, 是否保存?", "提示", MessageBoxButtons.YesNoCancel);
			if (r == DialogResult.Cancel) return false;
			// Yes returns Save's result, so a cancelled save dialog or a canvas error also stops
			// the caller; No returns true and the changes are dropped.
			if (r == DialogResult.Yes) return G.ccode.Save();
			return true;
		}
	}
}
