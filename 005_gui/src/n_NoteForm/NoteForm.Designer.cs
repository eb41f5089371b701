namespace n_NoteForm
{
    partial class NoteForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteForm));
            this.button确定 = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.buttonSetStart = new System.Windows.Forms.Button();
            this.buttonImage = new System.Windows.Forms.Button();
            this.buttonAuto = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // button确定
            // 
            this.button确定.BackColor = System.Drawing.Color.CornflowerBlue;
            resources.ApplyResources(this.button确定, "button确定");
            this.button确定.ForeColor = System.Drawing.Color.White;
            this.button确定.Name = "button确定";
            this.button确定.UseVisualStyleBackColor = false;
            this.button确定.Click += new System.EventHandler(this.Button确定Click);
            this.button确定.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Button确定MouseDown);
            // 
            // richTextBox1
            // 
            this.richTextBox1.AcceptsTab = true;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RichTextBox1MouseDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button确定);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Controls.Add(this.buttonSetStart);
            this.panel2.Controls.Add(this.buttonImage);
            this.panel2.Controls.Add(this.buttonAuto);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items")});
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.ComboBox1SelectedIndexChanged);
            // 
            // buttonSetStart
            // 
            this.buttonSetStart.BackColor = System.Drawing.Color.CornflowerBlue;
            resources.ApplyResources(this.buttonSetStart, "buttonSetStart");
            this.buttonSetStart.ForeColor = System.Drawing.Color.White;
            this.buttonSetStart.Name = "buttonSetStart";
            this.buttonSetStart.UseVisualStyleBackColor = false;
            this.buttonSetStart.Click += new System.EventHandler(this.ButtonSetStartClick);
            // 
            // buttonImage
            // 
            this.buttonImage.BackColor = System.Drawing.Color.CornflowerBlue;
            resources.ApplyResources(this.buttonImage, "buttonImage");
            this.buttonImage.ForeColor = System.Drawing.Color.White;
            this.buttonImage.Name = "buttonImage";
            this.buttonImage.UseVisualStyleBackColor = false;
            this.buttonImage.Click += new System.EventHandler(this.ButtonImageClick);
            // 
            // buttonAuto
            // 
            this.buttonAuto.BackColor = System.Drawing.Color.CornflowerBlue;
            resources.ApplyResources(this.buttonAuto, "buttonAuto");
            this.buttonAuto.ForeColor = System.Drawing.Color.White;
            this.buttonAuto.Name = "buttonAuto";
            this.buttonAuto.UseVisualStyleBackColor = false;
            this.buttonAuto.Click += new System.EventHandler(this.ButtonAutoClick);
            // 
            // NoteForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NoteForm";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NoteFormFormClosing);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
