/*
 * Shows the help text of a hardware or UI module in a window that is reused between calls. Run
 * picks the module's ModuleMessage for the current language index and hands it to the MesPanel for
 * drawing. It also fills in the buttons that open an external document or the driver folder in
 * Explorer. Closing only hides the form, so the same instance and its panel serve every later call
 * to Run, and resizing passes the new width on to the panel. SearchHeight is a static helper that
 * estimates the pixel height needed to lay out a ModuleMessage.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using n_MesPanel;
using n_GUIset;
using n_MyFileObject;
using n_HardModule;
using n_UIModule;
using n_GUIcoder;
using n_OS;
using n_Shape;

namespace n_DescriptionForm
{
	/// <summary>
	/// Description of DescriptionForm.
	/// </summary>
	public class DescriptionForm : System.Windows.Forms.Form
	{
		private const int GWidth=900;
		private const int MesWidth=GWidth-40;
		
		//
		private MesPanel GPanel;
		private SolidBrush backb;
		private MyFileObject cm;
		private ModuleMessage MM;
		private System.Windows.Forms.Label labelPath;
		private System.Windows.Forms.Button buttonOpenDriver;
		private System.Windows.Forms.Button buttonFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel1;
		private System.ComponentModel.IContainer components = null;
		public DescriptionForm()
		{
			InitializeComponent();
			//
			GPanel=new MesPanel();
			GPanel.Visible=true;
			Controls.Add(GPanel);
			// BringToFront places the message panel above panel1, which InitializeComponent added
			// earlier.
			GPanel.BringToFront();
			//
			backb=new SolidBrush(Color.WhiteSmoke);
		}
		
		/// <summary>
		/// Only HardModule and UIModule objects carry messages; for any other file object, or when
		/// the slot at the language index is null, Run returns without showing or changing the
		/// form.
		/// </summary>
		public void Run(MyFileObject c)
		{
			cm=c;
			MM=null;
			//判断是否为模型文件
			Int32 LI=0;
			if (cm is HardModule) {
				LI=cm.GetLIndex();
				MM=((HardModule)cm).mm[LI];
			}
			if (cm is UIModule) {
				LI=cm.GetLIndex();
				MM=((UIModule)cm).mm[LI];
			}

			if (MM==null)
				return;
			//
			//绘制外部文档按钮
			if (cm.MesFilePath!=null) {
				// A document path hides the "no document" label and is put on the button;
				// ButtonFileClick later reads the same path back from cm.
				buttonFile.Visible=true;
				label1.Visible=false;
				buttonFile.Text="打开 "+cm.MesFilePath;
			} else {
				buttonFile.Visible=false;
				label1.Visible=true;
			}
			//
			GPanel.MM=MM;
			GPanel.StartY=0;
			if (cm is HardModule) {
				LI=cm.GetLIndex();
				MM=((HardModule)cm).mm[LI];
			}
			if (cm is UIModule) {
				LI=cm.GetLIndex();
				MM=((UIModule)cm).mm[LI];
			}

			if (MM==null)
				return;
			//
			//使用模型所在文件夹的图标路径和列表
			GPanel.SetImageList(cm.BasePath,cm.ModuleImageList);
			//
			GPanel.GWidth=Width;
			// The driver path is the text after the first space of IncPackFilePath, so "pack
			// drv\\a" gives "Lib\\drv\\a"; with no space IndexOf gives -1, nothing is removed and
			// the whole string is kept. The result is stored in the button's Name for
			// ButtonOpenDriverClick.
			buttonOpenDriver.Name="Lib\\"+cm.IncPackFilePath.Remove(0,cm.IncPackFilePath.IndexOf(' ')+1);
			buttonOpenDriver.Text="打开模块驱动程序文件夹: "+buttonOpenDriver.Name;
			labelPath.Text="UI模型文件夹: "+cm.BasePath;
			GPanel.Invalidate();
			Visible=true;
		}
		//
		public static Int32 SearchHeight(ModuleMessage MM,Int32 MesWidth)
		{
			// The height is 40 as a base, plus the module text wrapped at MesWidth-20, plus 25 for
			// the spacing and heading of each member not named "OS_...", plus that member's
			// wrapped text unless it starts with ":", plus 20 at the end. Example: module text 30
			// high and one member whose text starts with ":" give 40+30+25+20=115.
			Int32 TotalHeight=40;
			//
			SizeF vSizeF=GUIset.mg.MeasureString(MM.ModuleMes,MesPanel.extendFont,MesWidth-20);
			TotalHeight+=(Int32)vSizeF.Height;

			for (Int32 i=0;i<MM.MemberMesList.Length;i++) {
				if (MM.MemberMesList[i].UserName.StartsWith("OS_"))
					continue;
				
				TotalHeight+=5;//顶部距离
				TotalHeight+=20;//绘制指令
				//
				if (!MM.MemberMesList[i].Mes.StartsWith(":")) {
					vSizeF=GUIset.mg.MeasureString(MM.MemberMesList[i].Mes,MesPanel.extendFont,MesWidth-20);
					TotalHeight+=(Int32)vSizeF.Height;
				}
			}
			
			return TotalHeight+20;
		}
		//
		void UnitLibFormFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Cancelling the close and hiding keeps the form and GPanel alive for the next Run.
			e.Cancel=true;
			Visible=false;
		}
		//
		void DescriptionFormSizeChanged(object sender, EventArgs e)
		{
			if (GPanel!=null) {
				GPanel.GWidth=Width;
				GPanel.Invalidate();
			}
		}
		//
		void ButtonFileClick(object sender, System.EventArgs e)
		{
			Process help=new Process();
			help.StartInfo.WindowStyle=ProcessWindowStyle.Normal;
			//
			String path=cm.MesFilePath;
			// A ":" prefix names a file opened by the shell relative to the application base
			// directory; on failure the message points the user at the Lib folder instead.
			if (path.StartsWith(":")) {
				path=path.Remove(0,1);
				help.StartInfo.WorkingDirectory=AppDomain.CurrentDomain.BaseDirectory;
				help.StartInfo.FileName=path;
				try {
					help.Start();
				} catch {
					MessageBox.Show("无法打开文档，可以进入文件夹自行打开查看: "+AppDomain.CurrentDomain.BaseDirectory+"Lib\\"+path);
				}
			}
			//
			if (path.StartsWith("+")) {
				path=path.Remove(0,1);
				//打开
				String args=OS.SystemRoot+path;
				String nargs=String.Format("/Select, {0}",args);
				try {
					Process.Start(new ProcessStartInfo("Explorer.exe",nargs));
				} catch {
					MessageBox.Show("无法打开文件夹，请自行打开查看: "+args);
				}
			}
		}
		//
		void ButtonOpenDriverClick(object sender, System.EventArgs e)
		{
			//打开
			String args=OS.SystemRoot+buttonOpenDriver.Name;
			// "/Select," makes Explorer open the containing folder with the item highlighted.
			String nargs=String.Format("/Select, {0}",args);
			try {
				Process.Start(new ProcessStartInfo("Explorer.exe",nargs));
			} catch {
				MessageBox.Show("无法打开文件夹，请自行打开查看: "+args);
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DescriptionForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelPath = new System.Windows.Forms.Label();
			this.buttonOpenDriver = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonFile = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
			this.panel1.Controls.Add(this.labelPath);
			this.panel1.Controls.Add(this.buttonOpenDriver);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.buttonFile);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// labelPath
			// 
			resources.ApplyResources(this.labelPath, "labelPath");
			this.labelPath.ForeColor = System.Drawing.Color.DarkSlateGray;
			this.labelPath.Name = "labelPath";
			// 
			// buttonOpenDriver
			// 
			this.buttonOpenDriver.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(209)))), ((int)(((byte)(201)))));
			resources.ApplyResources(this.buttonOpenDriver, "buttonOpenDriver");
			this.buttonOpenDriver.Name = "buttonOpenDriver";
			this.buttonOpenDriver.UseVisualStyleBackColor = false;
			this.buttonOpenDriver.Click += new System.EventHandler(this.ButtonOpenDriverClick);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.DarkSlateGray;
			this.label1.Name = "label1";
			// 
			// buttonFile
			// 
			this.buttonFile.BackColor = System.Drawing.Color.LightSalmon;
			resources.ApplyResources(this.buttonFile, "buttonFile");
			this.buttonFile.Name = "buttonFile";
			this.buttonFile.UseVisualStyleBackColor = false;
			this.buttonFile.Click += new System.EventHandler(this.ButtonFileClick);
			// 
			// DescriptionForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panel1);
			this.Name = "DescriptionForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitLibFormFormClosing);
			this.SizeChanged += new System.EventHandler(this.DescriptionFormSizeChanged);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
