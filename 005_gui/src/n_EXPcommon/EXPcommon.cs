/*
 * Builds the candidate lists for an expression picker from the shared G.CGPanel.myModuleList: user
 * function calls, module members (memory, functions, variables, constants, event commands) and
 * global or local variables, each checked against a required type string such as "?int32". For
 * every candidate a method returns, it appends a tag to the caller's TypeList and a name to
 * InnerNameList, and to VarTypeList where one is passed, so list positions follow the returned
 * strings. Candidates that do not fit the type get the ErrorConst prefix, or are dropped where
 * AddErrorItem is false.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using n_MyObject;
using n_MyIns;
using n_MyFileObject;
using n_GVar;
using n_UserFunctionIns;
using n_EventIns;
using n_GroupList;
using n_GUIcoder;

namespace n_EXPcommon
{
	static class EXPMember
	{
		/// <summary>
		/// Prefix put before a candidate's display text to mark it as not matching the needed type;
		/// the entry itself stays in the list.
		/// </summary>
		public const string ErrorConst = "(无效)";
		
		public static void Init()
		{
		}
		
		/// <summary>
		/// Returns one call string per UserFunctionIns in gr's group, or per ungrouped one when gr
		/// is null, or null if none qualify. Type mismatches are kept with the ErrorConst prefix
		/// rather than dropped.
		/// </summary>
		public static string[] GetUserInsMember(Group gr, string InsGroupMes, string NeedType, List<string> InnerNameList, List<string> TypeList, bool isSingle, bool AddErrorItem)
		{
			string[] Buffer = new string[100];
			int Number = 0;
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (!(mo is UserFunctionIns)) continue;
				// && binds tighter than ||: with gr.GMes set only objects of that group pass, with
				// gr null only ungrouped objects pass, and a gr whose GMes is null lets every
				// object through.
				if (gr != null && gr.GMes != null && mo.GroupMes != gr.GMes || gr == null && mo.GroupMes != null) {
					continue;
				}
				UserFunctionIns ins = (UserFunctionIns)mo;
				// Visibility is checked only when the caller's group differs from gr; a name with
				// no entry in gr.MM counts as visible.
				if (gr != null && InsGroupMes != gr.GMes && gr.MM != null) {
					MemberMes mm = gr.MM.GetMemberMessageFromName(ins.GetFuncName());
					if (mm != null && mm.Type != "public") {
						continue;
					}
				}
				TypeList.Add("@USER");
				InnerNameList.Add(ins.GetFuncName());
				string vType = ins.GetUserType();
				string Err = "";
				// User types carry no '?' prefix, so a function of type "int32" matches NeedType
				// "?int32".
				if ("?" + vType != NeedType) {
					Err = ErrorConst;
				}
				// Buffer starts at 100 slots and doubles when full; only the filled part is copied
				// out.
				if (Number == Buffer.Length) {
					Array.Resize(ref Buffer, Buffer.Length * 2);
				}
				Buffer[Number] = Err + ins.GetFuncCall();
				Number++;
			}
			if (Number == 0) {
				return null;
			}
			string[] Result = new string[Number];
			for (int i = 0; i < Result.Length; i++) {
				Result[i] = Buffer[i];
			}
			return Result;
		}
		
		public static MyFileObject GetModule(string ModuleName)
		{
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (!(mo is MyFileObject)) continue;
				MyFileObject mf = (MyFileObject)mo;
				if (mf.Name != ModuleName) continue;
				return mf;
			}
			return null;
		}
		
		/// <summary>
		/// Lists the elements of the first MyFileObject named ModuleName, or returns null if no
		/// such module exists. Each row el holds a kind tag in el[1] (e.g. "var_int32_w"), the
		/// inner name in el[2] and display text at el[mf.GetLC()]; names starting with "OS_" are
		/// skipped. isSingle puts the module name in the text and uses bare tags, otherwise the
		/// name goes into the tag.
		/// </summary>
		public static string[] GetModuleMember(string NeedType, string ModuleName, List<string> VarTypeList, List<string> InnerNameList, List<string> TypeList, bool isSingle, bool AddErrorItem, bool AddLine)
		{
			bool FuncAdded = false;
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (!(mo is MyFileObject)) continue;
				MyFileObject mf = (MyFileObject)mo;
				if (mf.Name != ModuleName) continue;
				
				int Number = 0;
				// The 128 spare slots hold the separator rows and the five rows added per event.
				string[] Buffer = new string[mf.ElementList.Length + 128];
				for (int i = 0; i < mf.ElementList.Length; i++) {
					string Err = "";
					string[] el = mf.ElementList[i];
					
					// A "split" row only adds a separator; the kind checks below still run on it.
					if (AddLine && el[1].StartsWith("split")) {
						TypeList.Add("-");
						Buffer[Number] = "-";
						InnerNameList.Add(el[2]);
						VarTypeList.Add("未用到");
						Number++;
					}
					if (el[1] == "memory" && !el[2].StartsWith("OS_")) {
						if ("?memory" != NeedType) {
							Err = ErrorConst;
							if (!AddErrorItem) continue;
						}
						if (isSingle) {
							Buffer[Number] = ModuleName + " " + Err + el[mf.GetLC()];
							TypeList.Add("@MVAR");
						}
						else {
							Buffer[Number] = Err + el[mf.GetLC()];
							TypeList.Add("@MVAR " + ModuleName);
						}
						VarTypeList.Add("?memory");
						InnerNameList.Add(el[2]);
						Number++;
					}
					// Function tags read "function_<return>_<param>_...", so cut[1] is the return
					// type and cut[2] onward are parameter types.
					if (el[1].StartsWith("function_") && !el[2].StartsWith("OS_")) {
						string[] cut = el[1].Split('_');
						if (cut.Length >= 3 && cut[2] == "old") continue;
						string t = "?" + cut[1];
						// Return type must equal NeedType, except that "?fix" also accepts int32
						// and "?bool" accepts int32, fix or bool; e.g. "function_Cstring" with
						// NeedType "?bool" is marked.
						bool fixOK = (t == "?int32" || t == "?fix") && NeedType == "?fix";
						if (t != NeedType && NeedType != "?bool" && !fixOK ||
						    t != "?fix" && t != "?int32" && t != "?bool" && NeedType == "?bool") {
							Err = ErrorConst;
							if (!AddErrorItem) continue;
						}
						// One separator is inserted before the first function when earlier rows
						// exist.
						if (!FuncAdded && Number != 0 && AddErrorItem) {
							TypeList.Add("-");
							Buffer[Number] = "-";
							InnerNameList.Add("-");
							VarTypeList.Add("未用到");
							Number++;
						}
						FuncAdded = true;
						// '#' marks each parameter slot: text "set#to#" with tag
						// "function_void_int32_bool" gives "set( ?int32 )to( ?bool )" plus the
						// empty tail after the last '#'.
						string[] parts = el[mf.GetLC()].Split('#');
						string text = "";
						if (isSingle) {
							text = ModuleName + " ";
							TypeList.Add("@MFUNC");
						}
						else {
							TypeList.Add("@MFUNC " + ModuleName);
						}
						text += Err;
						for (int j = 0; j < parts.Length - 1; j++) {
							try {
								// Types starting with '*' are written as is; the catch reports a
								// tag with fewer parameter types than '#' slots, or an empty one.
								if (cut[j + 2][0] == '*') {
									text = text + parts[j] + "( " + cut[j + 2] + " )";
								}
								else {
									text = text + parts[j] + "( ?" + cut[j + 2] + " )";
								}
							}
							catch {
								MessageBox.Show("ERROR <GetModuleMember> " + Buffer[Number] + ":" + parts.Length + "," + j + " " + cut.Length);
							}
						}
						text += parts[parts.Length - 1];
						Buffer[Number] = text;
						InnerNameList.Add(el[2]);
						VarTypeList.Add(t);
						Number++;
					}
					if ((el[1].StartsWith("var_") || el[1].StartsWith("linkvar_")) && !el[2].StartsWith("OS_")) {
						string[] cut = el[1].Split('_');
						if (cut.Length >= 3 && cut[2] == "old") continue;
						string t = "?" + cut[1];
						bool fixOK = (t == "?int32" || t == "?fix") && NeedType == "?fix";
						// Besides an exact match, a "*"+type need (writable reference) and "?void"
						// pass here, and "?fix" takes int32.
						if (t != NeedType && "*" + cut[1] != NeedType && NeedType != "?void" && NeedType != "?bool" && !fixOK ||
						    t != "?Cstring" && t != "?int32" && t != "?fix" && t != "?bool" && NeedType == "?bool") {
							Err = ErrorConst;
							if (!AddErrorItem) continue;
						}
						// Reference and "?void" needs require a third tag part "w": "var_int32_w"
						// passes, "var_int32" is marked.
						if ((NeedType == "*" + cut[1] || NeedType == "?void") && (cut.Length < 3 || cut[2] != "w")) {
							Err = ErrorConst;
							if (!AddErrorItem) continue;
						}
						if (isSingle) {
							Buffer[Number] = ModuleName + " " + Err + el[mf.GetLC()];
							TypeList.Add("@MVAR");
						}
						else {
							Buffer[Number] = Err + el[mf.GetLC()];
							TypeList.Add("@MVAR " + ModuleName);
						}
						InnerNameList.Add(el[2]);
						VarTypeList.Add(t);
						Number++;
					}
					if (el[1].StartsWith("const_") && !el[2].StartsWith("OS_")) {
						string[] cut = el[1].Split('_');
						string t = "?" + cut[1];
						// Constants must match exactly, except that "?bool" accepts int32, fix or
						// bool constants.
						if (t != NeedType && NeedType != "?bool" ||
						    t != "?int32" && t != "?fix" && NeedType == "?fix" ||
						    t != "?int32" && t != "?fix" && t != "?bool" && NeedType == "?bool") {
							Err = ErrorConst;
							if (!AddErrorItem) continue;
						}
						if (isSingle) {
							Buffer[Number] = ModuleName + " " + Err + el[mf.GetLC()];
							TypeList.Add("@MVAR");
						}
						else {
							Buffer[Number] = Err + el[mf.GetLC()];
							TypeList.Add("@MVAR " + ModuleName);
						}
						InnerNameList.Add(el[2]);
						VarTypeList.Add(t);
						Number++;
					}
				}
				if (AddErrorItem) {
					TypeList.Add("-");
					Buffer[Number] = "-";
					InnerNameList.Add("-");
					VarTypeList.Add("未用到");
					Number++;
				}
				// Each event owned by this module adds an entry row, three @SYS command rows and a
				// separator; inner names "-0" to "-3" tell the rows apart. They only fit NeedType
				// "?void".
				foreach (MyObject em in G.CGPanel.myModuleList) {
					if (!(em is EventIns)) continue;
					EventIns ev = (EventIns)em;
					if (ev.owner != mf) continue;
					
					string vType = "void";
					string Err = "";
					if ("?" + vType != NeedType) {
						Err = ErrorConst;
						if (!AddErrorItem) continue;
					}
					TypeList.Add("@USER");
					Buffer[Number] = Err + ev.EventEntry;
					InnerNameList.Add("-0");
					VarTypeList.Add("未用到");
					Number++;
					TypeList.Add("@SYS");
					Buffer[Number] = Err + "启用 " + ev.EventEntry;
					InnerNameList.Add("-1");
					VarTypeList.Add("未用到");
					Number++;
					TypeList.Add("@SYS");
					Buffer[Number] = Err + "禁用 " + ev.EventEntry;
					InnerNameList.Add("-2");
					VarTypeList.Add("未用到");
					Number++;
					TypeList.Add("@SYS");
					Buffer[Number] = Err + "结束 " + ev.EventEntry;
					InnerNameList.Add("-3");
					VarTypeList.Add("未用到");
					Number++;
					TypeList.Add("-");
					Buffer[Number] = "-";
					InnerNameList.Add("-");
					VarTypeList.Add("未用到");
					Number++;
				}
				string[] Result = new string[Number];
				for (int i = 0; i < Result.Length; i++) {
					// '+' in element text is shown as a space.
					Result[i] = Buffer[i].Replace('+', ' ');
				}
				return Result;
			}
			return null;
		}
		
		/// <summary>
		/// When gr is null and o is given, local variables of the enclosing user function come
		/// first, then a separator; then global GVar objects pass group, visibility and type
		/// filters. isExt lets an ungrouped caller also see grouped variables. Returns null if
		/// nothing matched.
		/// </summary>
		public static string[] GetVarlist(bool isExt, Group gr, string InsGroupMes, string NeedType, List<string> VarTypeList, List<string> InnerNameList, List<string> TypeList, MyObject o)
		{
			string Result = null;
			if (gr == null) {
				if (o != null) {
					// o must be a MyIns; walking PreIns reaches the first instruction of its
					// chain.
					MyIns ins = (MyIns)o;
					while (ins.PreIns != null) {
						ins = ins.PreIns;
					}
					if (ins is UserFunctionIns) {
						string[] vars = ((UserFunctionIns)ins).GetVarList(NeedType, TypeList, VarTypeList);
						for (int i = 0; vars != null && i < vars.Length; i++) {
							Result = Result + vars[i] + ";";
							InnerNameList.Add(vars[i]);
						}
					}
				}
				if (Result != null) {
					TypeList.Add("-");
					Result += "-;";
					InnerNameList.Add("-");
					VarTypeList.Add("未用到");
				}
			}
			foreach (MyObject mo in G.CGPanel.myModuleList) {
				if (gr != null && gr.GMes != null && mo.GroupMes != gr.GMes || !isExt && gr == null && mo.GroupMes != null) {
					continue;
				}
				if (!(mo is GVar)) continue;
				GVar v = (GVar)mo;
				if (gr != null && InsGroupMes != gr.GMes && gr.MM != null && gr.MM.GetMemberMessageFromName(v.Name) != null && gr.MM.GetMemberMessageFromName(v.Name).Type != "public") {
					continue;
				}
				string vt = "?" + v.VarType;
				// Accepts an exact type, a "*" reference, fix/int32 in either direction, and for
				// "?void" or "?bool" any int32 or fix variable ("?void" also bool).
				bool match = vt == NeedType || "*" + v.VarType == NeedType ||
					NeedType == "?fix" && vt == "?int32" ||
					NeedType == "?int32" && vt == "?fix" ||
					NeedType == "?void" && (vt == "?bool" || vt == "?int32" || vt == "?fix") ||
					NeedType == "?bool" && (vt == "?int32" || vt == "?fix");
				if (!match) continue;
				// A bitmap variable with a non-empty Value is excluded when a "*bitmap" reference
				// is needed.
				if (NeedType == "*bitmap" && vt == "?bitmap" && v.Value != "") {
					continue;
				}
				TypeList.Add("@VAR");
				VarTypeList.Add(vt);
				InnerNameList.Add(v.Name);
				Result = Result + mo.Name + ";";
			}
			if (Result == null) {
				return null;
			}
			// The trailing ';' is trimmed so the split yields no empty last name.
			return Result.TrimEnd(';').Split(';');
		}
	}
}
