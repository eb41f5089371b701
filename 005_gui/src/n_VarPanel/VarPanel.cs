/*
 * Builds the editing panel for a non-bitmap GVar, with the same name box, delete and storage
 * buttons and type label as the bitmap panel, plus an edit button shown only for constants. The
 * edit button opens a text input form for int32, fix, bool and Astring values, or a music form for
 * music values. Each form is created on first use and kept in a shared field, and any non-null
 * result is stored as the variable's value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_MyButton;
using n_MyControl;
using n_MyLabel;
using n_MyPanel;
using n_MyTextBox;
using n_Shape;
using n_SG;
using n_GUIset;
using n_GVar;

namespace n_VarPanel
{
  public class VarPanel : MyPanel
  {
    GVar owner;
    public MyTextBox NameTextBox;
    public MyButton NameButton;
    public MyButton DeleteButton;
    public MyButton EditButton;
    public MyButton StoreTypeButton;
    public MyLabel  MyLabelType;
    
    public VarPanel(GVar v)
    {
      owner=v;

      // The fill uses alpha 200, with a different red level from the bitmap panel.
      BackBrush  =new SolidBrush(Color.FromArgb(200,170,180,150));

      NameTextBox=new MyTextBox(this,owner.Name);
      NameTextBox.isName=true;

      NameTextBox.X=5;NameTextBox.Y=5;NameTextBox.Width=100;
      NameTextBox.MyTextChanged+=new MyTextBox.deleTextChanged(NameTextBoxTextChanged);
      AddControl(NameTextBox);

      DeleteButton=new MyButton(this);DeleteButton.AutoSize=true;
      DeleteButton.Text="删除";
      DeleteButton.X=5;DeleteButton.Y=40;
      DeleteButton.MyMouseDown+=new MyButton.deleMouseDown(DeleteButtonMouseDown);
      AddControl(DeleteButton);

      StoreTypeButton=new MyButton(this);StoreTypeButton.AutoSize=true;
      StoreTypeButton.Text="存放位置";
      StoreTypeButton.X=50;StoreTypeButton.Y=40;
      StoreTypeButton.MyMouseDown+=new MyButton.deleMouseDown(StoreTypeButtonMouseDown);
      AddControl(StoreTypeButton);
      if(owner.VarType=="int32"||owner.VarType=="fix"||owner.VarType=="bool"){
        StoreTypeButton.Visible=true;
      }else
      {
        StoreTypeButton.Visible=false;
      }

      EditButton=new MyButton(this);EditButton.AutoSize=true;
      EditButton.Text="编辑";
      EditButton.X=110;EditButton.Y=40;
      EditButton.MyMouseDown+=new MyButton.deleMouseDown(EditButtonMouseDown);
      AddControl(EditButton);
      // Only constant variables can have their value edited.
      EditButton.Visible=owner.isConst;

      MyLabelType=new MyLabel(this,"类型:"+owner.VarType);
      MyLabelType.X=110;MyLabelType.Y=5;

      AddControl(MyLabelType);


      // This panel is taller than the bitmap panel's 80.
      Width=250;Height=100;
    }

    void NameTextBoxTextChanged(object sender)
    {
      // Every keystroke in the name box lands here; invalid names are reverted with change events
      // suppressed, so the revert does not recurse.
      if(NameTextBox.Text!=null)
      {
        string oldname=owner.Name;
        string newname=NameTextBox.Text;

        if(isNameError(oldname,newname)){
          NameTextBox.ignoreTextChanged=true;
          NameTextBox.Text=oldname;
          NameTextBox.ignoreTextChanged=false;
        }else
        {
          owner.Name=newname;
          G.CGPanel.RenameModule(owner,true,oldname,newname);
        }
      }
    }

    void DeleteButtonMouseDown(object sender)
    {
      // Deletion is refused during simulation.
      if(G.SimulateMode){
        n_Debug.Warning.WarningMessage="仿真模式下无法删除模块, 请先结束仿真";
      }else
      {
        if(System.Windows.Forms.MessageBox.Show("您确定删除当前组件吗?","组件删除确认",MessageBoxButtons.OKCancel)==DialogResult.OK){
          owner.Remove();
        }
      }
    }
    void StoreTypeButtonMouseDown(object sender)
    {
      string s=G.extendEXPBox.Run("?memory");

      if(s!=null)
      {
        // Keeps the text after the first space and turns spaces into dots, so "a b c" is stored as
        // "b.c"; text containing 默认 clears StoreType instead.
        s=s.Remove(0,s.IndexOf(' ')+1);
        if(s.IndexOf("默认")!=-1)
        {
          owner.StoreType="";
        }else
        {
          owner.StoreType=s.Replace(' ','.');
        }
      }
    }

    void EditButtonMouseDown(object sender)
    {
      string s=null;
      if(owner.VarType=="int32"||owner.VarType=="fix"||
        owner.VarType=="bool"||owner.VarType=="Astring")
      {
        // The forms are created on first use and reused on later clicks.
        if(G.MyTextInputBox==null)G.MyTextInputBox=new n_TextForm.TextForm();
        s=G.MyTextInputBox.Run(owner.Value);
      }else if(owner.VarType=="music")
      {
        if(G.MusicBox==null)G.MusicBox=new n_MusicForm.MusicForm(null,false);
        s=G.MusicBox.Run(owner.Value);
      }else
      {
        // Unlisted types only get a message box, and s stays null.
        MessageBox.Show("<EditButtonMouseDown> 未处理的类型: "+owner.VarType);
      }

      // A null result, including one from an unlisted type, leaves Value unchanged.
      if(s!=null)
      {
        owner.Value=s;
      }
    }

  }
}
