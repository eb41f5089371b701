/*
 * Modal picker listing candidates of one required type and returning the choice as a tagged
 * string. Run stores the type, fills the list through EXPMember and shows the dialog; a click
 * builds Result and closes it with OK.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using n_EXPcommon;
using n_OS;
using n_MyObject;
using n_MyIns;
using n_MyFileObject;
using c_FormMover;


using n_GVar;
using n_UserFunctionIns;
using n_EventIns;
using n_GroupList;

namespace n_extendEXPForm
{
	public partial class extendEXPForm : Form
	{
		bool isOK;
		string NeedType;
		
		string Result;
		
		List<string> InnerNameList;  
		List<string> ExpTypeList;
		List<string> VarTypeList;
		
		FormMover fm;
				
		public extendEXPForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			isOK = false;
			NeedType = null;
			Result = null;
			ExpTypeList = new List<string>();
			InnerNameList = new List<string>();
			VarTypeList = new List<string>();
			fm = new FormMover(this);
		}
		
		/// <summary>
		/// Returns null when the form is already open or closes without a pick.
		/// </summary>
		public string Run(string vNeedType)
		{
			NeedType = vNeedType;
			if (this.Visible == true) {
				return null;
			}
			isOK = false;
			
			
			RefreshModuleList(); 
			
			this.ShowDialog();
			if (isOK == true) {
				return Result;
			}
			else return null;
		}


		void RefreshModuleList()
		{
			listBox组件列表.Items.Clear();			
			ExpTypeList.Clear();
			InnerNameList.Clear();
			string[] listCanDo = EXPMember.GetVarlist(true,null, null, NeedType, VarTypeList, InnerNameList, ExpTypeList, null);
			if (listCanDo != null) {
				listBox组件列表.Items.AddRange(listCanDo);
			}
			if (NeedType=="?memory") {
				listBox组件列表.Items.Add("(默认位置)");
				ExpTypeList.Add("这个没用到");				
			}
			
			// Names are not read again here; only ExpTypeList must stay aligned with the list
			// items.
			InnerNameList.Clear();
			foreach(MyObject o in G.CGPanel.myModuleList) {
				if(!(o is MyFileObject)) continue;
				string vName = o.Name;
				// For "?module", sprite modules are offered by name alone.
				if (NeedType =="?module" && ((MyFileObject)o).ImageName=="SYS_Sprite") {
					listBox组件列表.Items.Add(vName);
					ExpTypeList.Add("这个没用到");
					continue;
				}
				
				// isSingle puts the module name in the text; AddErrorItem false drops mismatches.
				string[] pre = EXPMember.GetModuleMember(NeedType,vName, VarTypeList,InnerNameList, ExpTypeList,true,false,false);
				
				if(pre != null)
				{
					listBox组件列表.Items.AddRange(pre);
				}
			}
			
			this.listBox组件列表.SelectedIndex = -1;
		}
		
		void ListBox组件列表Click(object sender, EventArgs e)
		{
			if (listBox组件列表.SelectedIndex == -1) {
				return;
			}
			
			string vExpType = ExpTypeList[listBox组件列表.SelectedIndex];
			string vStr = listBox组件列表.SelectedItem.ToString();

			// Texts with a space get their tag: "Lamp value" under "@MVAR" becomes "@MVAR Lamp
			// value"; a bare global "x" becomes "@WORD x".
			if (vStr.IndexOf(' ') != -1) {
				Result = vExpType + " "+vStr;
			}
			else {
				Result = "@WORD "+vStr;
			}

			isOK = true;
			this.DialogResult = DialogResult.OK;
		}
		void ExtendEXPFormFormClosing(object sender, FormClosingEventArgs e)
		{
			this.Visible = false;
		}
	}
}
