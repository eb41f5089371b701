/*
 * Floating panel for one GNote with a delete and an edit button. Edit opens a code editor or a
 * note editor depending on isCode, each created on first use and kept on G. Accepted text is
 * stored in the note, which then recomputes its height.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_Debug;
using n_MyPanel;
using n_MyButton;
using n_GUICommon;
using n_MyTextBox;
using n_MyLabel;
using n_GNote;

namespace n_NotePanel 
{
	public class NotePanel:MyPanel
	{
		GNote owner = null;
		
		public MyTextBox NameTextBox;
		public MyButton NameButton;
		public MyButton DeleteButton;
		public MyButton EditButton;
		
		public MyLabel MyLabelType;
		
		public NotePanel(GNote v)
		{
			owner = v;

			BackBrush = new SolidBrush(Color.FromArgb(200,150,200,150));
			
			DeleteButton = new MyButton(this);
			DeleteButton.Text = "删除";
			DeleteButton.X = 5;
			DeleteButton.Y = 40;
			DeleteButton.MyMouseDown += DeleteButtonMouseDown;
			AddControl(DeleteButton);
			
			EditButton = new MyButton(this);
			EditButton.Text = "编辑";
			EditButton.X = 70;
			EditButton.Y = 40;
			EditButton.MyMouseDown += EditButtonMouseDown;
			AddControl(EditButton);

			// A fixed size that fits the two buttons at Y 40.
			Width = 114;
			Height = 80;
		}
		
		/// <summary>
		/// Empty text is skipped, so the note's name is never set to an empty string here.
		/// </summary>
		private void NameTextBoxTextChanged(object sender)
		{
			if(NameTextBox.Text != "")
			{
				owner.Name = NameTextBox.Text;
			}
		}
		
		private void DeleteButtonMouseDown(object sender)
		{
			// Deletion is refused while simulating; a warning is set instead.
			if(G.SimulateMode)
			{
				Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
				return;
			}
			if(MessageBox.Show("您确定删除当前组件吗?","组件删除确认",MessageBoxButtons.OKCancel)== DialogResult.OK)
			{
				owner.Remove();
			}
		}
		
		private void EditButtonMouseDown(object sender)
		{
			if(owner.isCode)
			{
				if(G.UserCodeBox == null)
				{
					G.UserCodeBox = new n_UserCodeForm.UserCodeForm();
				}
				// Null means the editor was cancelled. On accept, both the text and the editor's
				// isCX choice are saved before RefreshHeight, so the height reflects the new
				// content.
				string s = G.UserCodeBox.Run(owner,owner.Value, owner.isCX);
				if(s!=null)
				{
					owner.Value = s;
					owner.isCX = G.UserCodeBox.isCX();
					owner.RefreshHeight();
				}
			}
			else
			{
				if(G.NoteBox == null)
				{
					G.NoteBox = new n_NoteForm.NoteForm();
				}
				string s = G.NoteBox.Run(owner,owner.Value);
				if(s!=null)
				{
					owner.Value = s;
					owner.RefreshHeight();
				}
			}
		}
	}//end class NotePanel
}//end namespace n_NotePanel
