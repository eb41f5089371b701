/*
 * Builds an expression choice in a modal dialog. Run fills the left list with the modules of the
 * given group, followed by three fixed categories, and selects the first entry, which triggers
 * ShowItems. ShowItems gets the entries of that category from EXPMember or GetOperList and fills
 * TypeList in step with Items. SelectItem joins the chosen entry's type tag and text into the
 * result. The value button produces a @WORD result and the clear button an empty string.
 */
namespace n_scommonEXPForm
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using n_EXP;
	using n_EXPcommon;
	using n_MyObject;
	using n_MyFileObject;
	using n_GroupList;

	//表达式编辑窗口: 左边选择模块/变量/自定义功能/运算, 右边选择一项; 也可以直接输入数值
	//返回 "@类型 单词...", 清空时返回"", 取消时返回null
	public class scommonEXPForm : Form
	{
		public EXP cExp;
		public int cExpIndex;

		ListBox GroupBox, ItemBox;
		TextBox WordBox;
		string Result;
		string NeedType;
		MyObject Owner;
		string OwnerGroup;
		List<string> TypeList = new List<string>();
		List<string> InnerNameList = new List<string>();
		List<string> VarTypeList = new List<string>();
		string[] Items;

		public scommonEXPForm()
		{
			Text = "选择指令或数值";
			ClientSize = new Size(560, 420);
			StartPosition = FormStartPosition.CenterScreen;
			GroupBox = new ListBox();
			GroupBox.SetBounds(10, 10, 160, 360);
			GroupBox.SelectedIndexChanged += delegate { ShowItems(); };
			ItemBox = new ListBox();
			ItemBox.SetBounds(180, 10, 370, 360);
			ItemBox.DoubleClick += delegate { SelectItem(); };
			WordBox = new TextBox();
			WordBox.SetBounds(10, 382, 160, 24);
			Button word = new Button();
			word.Text = "输入数值";
			word.SetBounds(180, 380, 90, 28);
			word.Click += delegate {
				string w = WordBox.Text.Trim();
				// Empty text or text with a space is refused, and the dialog stays open.
				if (w != "" && w.IndexOf(' ') == -1) {
					Result = "@WORD " + w;
					DialogResult = DialogResult.OK;
				}
			};
			Button ok = new Button();
			ok.Text = "确定";
			ok.SetBounds(280, 380, 80, 28);
			ok.Click += delegate { SelectItem(); };
			Button clear = new Button();
			clear.Text = "清空";
			clear.SetBounds(370, 380, 80, 28);
			clear.Click += delegate { Result = ""; DialogResult = DialogResult.OK; };
			Button cancel = new Button();
			cancel.Text = "取消";
			cancel.SetBounds(460, 380, 80, 28);
			cancel.Click += delegate { DialogResult = DialogResult.Cancel; };
			Controls.AddRange(new Control[] { GroupBox, ItemBox, WordBox, word, ok, clear, cancel });
		}

		public string Run(string ReturnType, string vNeedType, string ExpType, MyObject vOwner, string Value, string GroupMes, bool isFix)
		{
			Result = null;
			NeedType = vNeedType;
			Owner = vOwner;
			OwnerGroup = GroupMes;
			// The value box is prefilled only when the current expression is a @WORD.
			WordBox.Text = ExpType == "@WORD" && Value != null ? Value : "";
			GroupBox.Items.Clear();
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (mo is MyFileObject && mo.GroupMes == GroupMes) {
					GroupBox.Items.Add(mo.Name);
				}
			}
			GroupBox.Items.Add("变量");
			GroupBox.Items.Add("自定义功能");
			GroupBox.Items.Add("运算");
			// Setting the index after the list is cleared fires SelectedIndexChanged, so the item
			// list is filled before the dialog shows; with no matching modules, index 0 is the
			// variable category.
			GroupBox.SelectedIndex = 0;
			ShowDialog();
			return Result;
		}

		//左边选中的类别的所有项
		void ShowItems()
		{
			TypeList.Clear();
			InnerNameList.Clear();
			VarTypeList.Clear();
			string g = (string)GroupBox.SelectedItem;
			// A null group name skips the lookup, and null is passed on.
			Group gr = OwnerGroup == null ? null : G.CGPanel.mGroupList.FindGroup(OwnerGroup);
			if (g == "变量") {
				Items = EXPMember.GetVarlist(false, gr, OwnerGroup, NeedType, VarTypeList, InnerNameList, TypeList, Owner);
			}
			else if (g == "自定义功能") {
				Items = EXPMember.GetUserInsMember(gr, OwnerGroup, NeedType, InnerNameList, TypeList, false, false);
			}
			else if (g == "运算") {
				Items = GetOperList();
			}
			else {
				Items = EXPMember.GetModuleMember(NeedType, g, VarTypeList, InnerNameList, TypeList, false, false, false);
			}
			ItemBox.Items.Clear();
			for (int i = 0; Items != null && i < Items.Length; i++) {
				ItemBox.Items.Add(Items[i]);
			}
		}

		//需要的类型对应的运算
		string[] GetOperList()
		{
			string[] o;
			if (NeedType == "?bool") {
				o = new string[] {
					"( ?int32 ) > ( ?int32 )", "( ?int32 ) < ( ?int32 )", "( ?int32 ) = ( ?int32 )", "( ?int32 ) ≠ ( ?int32 )",
					"( ?int32 ) ≥ ( ?int32 )", "( ?int32 ) ≤ ( ?int32 )", "( ?bool ) 并且 ( ?bool )", "( ?bool ) 或者 ( ?bool )", "非 ( ?bool )"
				};
			}
			else if (NeedType == "?void") {
				o = new string[] { "( *int32 ) = ( ?int32 )", "( *fix ) = ( ?fix )", "( *bool ) = ( ?bool )" };
			}
			else {
				// Any needed type other than ?bool, ?void and ?fix gets the integer operations.
				string t = NeedType == "?fix" ? "?fix" : "?int32";
				o = new string[] {
					"( " + t + " ) + ( " + t + " )", "( " + t + " ) - ( " + t + " )", "( " + t + " ) * ( " + t + " )",
					"( " + t + " ) / ( " + t + " )", "( " + t + " ) % ( " + t + " )", "取负数 ( " + t + " )", "绝对值 ( " + t + " )"
				};
			}
			// One @OPER tag per entry keeps TypeList aligned with Items, which SelectItem indexes
			// together.
			for (int i = 0; i < o.Length; i++) {
				TypeList.Add("@OPER");
			}
			return o;
		}

		void SelectItem()
		{
			int i = ItemBox.SelectedIndex;
			// Separator lines and entries that start with ErrorConst cannot be chosen.
			if (i == -1 || Items[i] == "-" || Items[i].StartsWith(EXPMember.ErrorConst)) {
				return;
			}
			// Example: choosing the first addition entry for ?int32 gives @OPER ( ?int32 ) + (
			// ?int32 ).
			Result = TypeList[i] + " " + Items[i].Trim();
			DialogResult = DialogResult.OK;
		}
	}
}
