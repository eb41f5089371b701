/*
 * A note editor window that Run shows and keeps running until the user confirms or closes it. Run
 * returns the edited text on confirm and null otherwise. The window is hidden rather than closed,
 * so one instance can be reused. When a GNote owner is given, extra tools appear: one builds a
 * template text from the variables and functions in the owner's group, one sets the owner's image,
 * and one copies the text to G.CGPanel.UserMes.
 */
namespace n_NoteForm
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using c_FormMover;
    using n_GNote;
    using n_MyObject;
    using n_GVar;
    using n_UserFunctionIns;

    public partial class NoteForm : Form
    {
        private bool isOK;
        private FormMover fm;

        private GNote myOwner = null;
        private ComboBox comboBox1;
        private Button buttonSetStart;
        private Button buttonImage;
        private Panel panel2;
        private Button buttonAuto;
        private Panel panel1;
        private RichTextBox richTextBox1;
        private Button button确定;

        public NoteForm()
        {
            this.InitializeComponent();
            this.ImeMode = ImeMode.Off;
            this.isOK = false;
            this.fm = new FormMover(this);
        }

        /// <summary>
        /// myOwner and the tool panel are set before the visibility check. A call made while the
        /// form is already open, which the DoEvents loop allows, returns null at once.
        /// </summary>
        public string Run(GNote o, string Mes)
        {
            myOwner = o;

            if (o == null)
            {
                panel2.Visible = false;
            }
            else
            {
                panel2.Visible = true;
            }

            if (this.Visible)
            {
                return null;
            }
            // This exact text counts as a placeholder and is shown in gray; a mouse-down in the
            // box clears it.
            if (Mes == "请在此输入您的注释信息")
            {
                richTextBox1.ForeColor = Color.Gray;
            }
            else
            {
                richTextBox1.ForeColor = Color.Black;
            }

            richTextBox1.Text = Mes;
            richTextBox1.SelectionStart = Mes.Length;

            this.Visible = true;
            // Pumps messages until the form hides. Every way of hiding it sets isOK first, so the
            // result below matches the button used.
            while (this.Visible)
            {
                Application.DoEvents();
            }
            if (isOK)
            {
                return richTextBox1.Text;
            }
            return null;
        }

        private void Button确定Click(object sender, EventArgs e)
        {
            richTextBox1.Focus();
            this.isOK = true;
            this.Visible = false;
        }

        private void RichTextBox1MouseDown(object sender, MouseEventArgs e)
        {
            if (richTextBox1.Text == "请在此输入您的注释信息")
            {
                richTextBox1.Text = "";
                richTextBox1.ForeColor = Color.Black;
            }
        }

        private void NoteFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled so the form survives for the next Run; hiding with isOK false
            // ends Run's loop as a cancel.
            e.Cancel = true;

            richTextBox1.Focus();
            this.isOK = false;
            this.Visible = false;
        }

        /// <summary>
        /// Needs a non-null myOwner. The button sits on panel2, which Run hides when no owner is
        /// given. All matching GVar entries are written before any UserFunctionIns entries, because
        /// of the two passes. An object matches when its GroupMes equals the owner's, both null
        /// included.
        /// </summary>
        private void ButtonAutoClick(object sender, EventArgs e)
        {
            string Ret = "";

            if (myOwner.GroupMes == null)
            {
                Ret = Ret + "<name> # #,\n";
            }
            else
            {
                Ret = Ret + "<name> " + myOwner.GroupMes + " " + myOwner.GroupMes + ",\n";
            }

            Ret = Ret + "未找到此框架:" + myOwner.GroupMes + "的描述信息\n";
            Ret = Ret + "</name>\n";

            foreach (object obj in G.CGPanel.myModuleList)
            {
                MyObject theObj = (MyObject)obj;
                if ((myOwner.GroupMes == null && theObj.GroupMes == null) || myOwner.GroupMes == theObj.GroupMes)
                {
                    if (theObj is GVar)
                    {
                        Ret = Ret + "<member> temp " + theObj.Name + " " + theObj.Name + ",\n";
                        Ret = Ret + "这是用户的自定义变量:" + theObj.Name + ", 未找到此变量的描述信息\n";
                        Ret = Ret + "</member>\n";
                    }
                }
            }

            foreach (object obj in G.CGPanel.myModuleList)
            {
                MyObject theObj = (MyObject)obj;
                if ((myOwner.GroupMes == null && theObj.GroupMes == null) || myOwner.GroupMes == theObj.GroupMes)
                {
                    if (theObj is UserFunctionIns)
                    {
                        UserFunctionIns Fun = (UserFunctionIns)theObj;

                        Ret = Ret + "<member> temp " + Fun.GetFuncName() + " " + Fun.GetFuncName() + ",\n";
                        Ret = Ret + "这是用户的自定义函数:" + Fun.GetFuncName() + ", 未找到此函数的描述信息\n";
                        Ret = Ret + "</member>\n";
                    }
                }
            }

            richTextBox1.Text = Ret;
            richTextBox1.ForeColor = Color.Black;
        }

        private void ButtonImageClick(object sender, EventArgs e)
        {
            OpenFileDialog OpenDlg = new OpenFileDialog();
            OpenDlg.Filter = "所有类型文件 | *.*";
            OpenDlg.Title = "请选择文件";
            OpenDlg.InitialDirectory = G.ccode.FilePath;

            DialogResult result = OpenDlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Only files under G.ccode.FilePath are accepted, and the owner gets a relative
                // path. For FilePath "C:\p\", the file "C:\p\img\a.png" gives "img\a.png".
                if (!OpenDlg.FileName.StartsWith(G.ccode.FilePath))
                {
                    MessageBox.Show("建议先把图片放到和源文件同一个目录下, 再打开");
                }
                else
                {
                    string Ret = OpenDlg.FileName.Remove(0, G.ccode.FilePath.Length);
                    myOwner.SetImage(Ret);
                }
            }
        }

        private void Button确定MouseDown(object sender, MouseEventArgs e)
        {
            buttonAuto.Visible = true;
        }

        private void ButtonSetStartClick(object sender, EventArgs e)
        {
            string Str = richTextBox1.Text;

            // When the text starts with "<start-mes>", that whole first line is removed before
            // storing.
            if ( Str.StartsWith("<start-mes>") )
            {
                Str = Str.Remove(0, Str.IndexOf('\n') + 1);
            }

            G.CGPanel.UserMes = Str;
        }

        private void ComboBox1SelectedIndexChanged(object sender, EventArgs e)
        {
            // Appends the chosen item's text to the end of the note.
            richTextBox1.Text = richTextBox1.Text + comboBox1.Text;
        }

    }
}
