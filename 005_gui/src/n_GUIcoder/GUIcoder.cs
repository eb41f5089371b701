/*
 * Reads the tokenized canvas configuration back into objects and writes instruction links. Each
 * *Config reader gets the index of a block's opening tag and walks forward to its end tag,
 * collecting settings. It then builds the object, adds it to the list and returns the end line's
 * index so the caller carries on after it. Unknown keys go to ConfigError. SetErrorMes fills the
 * shared static error fields that CCode.SaveTo checks after saving.
 */
namespace n_GUIcoder
{
	using System;
	using System.Drawing;
	using n_MyObject;
	using n_MyObjectList;
	using n_ImagePanel;
	using n_HardModule;
	using n_MyFileObject;
	using n_UIModule;
	using n_GNote;
	using n_GVar;
	using n_MyIns;
	using n_EventIns;
	using n_ForeverIns;
	using n_LoopIns;
	using n_WaitIns;
	using n_FuncIns;
	using n_UserFunctionIns;
	using n_ExtIns;
	using n_WhileIns;
	using n_IfElseIns;
	using n_ElseIns;
	using n_SimPanel;
	using n_GroupList;
	using n_Debug;

	//图形界面文本的读取 (工作台, 地图, 描述, 变量和指令) 和指令链接的保存
	public static partial class GUIcoder
	{
		//分组中的局部名称 ($开头) 换成全称
		public static string GetFullName(this string GroupMes, string Name)
		{
			// A null group or name returns the name unchanged.
			return Group.GetFullName(GroupMes, Name);
		}

		//编译错误对应到画布上的对象
		public static void SetErrorMes(MyObject o, string Mes)
		{
			// Only the latest error is kept; each call overwrites both the message and the object.
			ExistError = true;
			ErrorMessage = Mes;
			ErrorObject = o;
		}

		//控制模块列表, 以及需要生成程序的芯片数
		static void ClearControlList(ImagePanel p)
		{
			// The array is sized to the whole module list; the slots left over after the control
			// modules stay null.
			ControlList = new MyObject[p.myModuleList.MLength];
			int n = 0;
			int MaxChip = 0;
			foreach (MyObject mo in p.myModuleList) {
				if (mo.ChipIndex > MaxChip) {
					MaxChip = mo.ChipIndex;
				}
				if (mo is MyFileObject && ((MyFileObject)mo).isControlModule) {
					ControlList[n] = mo;
					n++;
				}
			}
			// The highest chip index plus one becomes the count, so modules on chips 0 and 2 give
			// 3. Every module counts here, not only control modules.
			ControlNumber = MaxChip + 1;
		}

		//电脑端控件: 通信通道为芯片上的通道模块; 每个界面控件模块的驱动得到它的控件ID (driver.ID, 见 UIModule.GetID),
		//模块的文字和扩展参数 (以0结尾的字符串 driver.Text, driver.Extend, 如串口名称, 键盘设置的按键)
		static string ConvertClientGUI(int ChipIndex, MyObjectList ml, ref string TopCode, ref string ClientChannelName)
		{
			// Only modules on the given chip are used; if there are several client channels, the
			// last one found gives the name. The method always returns null, and its output goes
			// through the ref parameters.
			foreach (MyObject mo in ml) {
				if (mo.ChipIndex == ChipIndex && mo is HardModule && ((HardModule)mo).isClientChannel) {
					ClientChannelName = mo.Name;
				}
				if (mo.ChipIndex == ChipIndex && mo is UIModule) {
					// For a UIModule named "btn", this adds a constant btn_control_ID and assigns
					// it to btn.driver.ID, then string constants btn_text and btn_extend for the
					// driver's Text and Extend.
					TopCode += "const uint8 " + mo.Name + "_control_ID = " + ((UIModule)mo).GetID() + ";\n";
					TopCode += mo.Name + ".driver.ID = " + mo.Name + "_control_ID;\n";
					TopCode += "[#.code uint8*?] " + mo.Name + "_text = @\"" + ((UIModule)mo).Text + "\";\n" + mo.Name + ".driver.Text = " + mo.Name + "_text;\n";
					TopCode += "[#.code uint8*?] " + mo.Name + "_extend = @\"" + ((UIModule)mo).ExtendValue + "\";\n" + mo.Name + ".driver.Extend = " + mo.Name + "_extend;\n";
				}
			}
			return null;
		}

		//从第n个单词开始, 以空格连接
		static string JoinFrom(string[] Config, int n)
		{
			// For example, ["[名称]","a","b"] from 1 gives "a b"; an array too short gives "" rather
			// than failing.
			if (Config.Length <= n) {
				return "";
			}
			return string.Join(" ", Config, n, Config.Length - n);
		}

		//读取 [参数] 到 [参数结束] 之间的原样文本行
		static string ReadValue(string[][] ConfigList, ref int i)
		{
			string v = null;
			// Reading starts on the line after [参数]. i is left on the [参数结束] line, which the
			// caller's loop then steps past; if the end is missing, i reaches the list length.
			// With no lines in between, the result is "", not null.
			for (i++; i < ConfigList.Length; i++) {
				if (ConfigList[i].Length == 1 && ConfigList[i][0] == "[参数结束]") {
					break;
				}
				v = v == null ? string.Join(" ", ConfigList[i]) : v + "\n" + string.Join(" ", ConfigList[i]);
			}
			return v == null ? "" : v;
		}

		//[坐标] X = n 和 [尺寸] Width = n
		static void ReadXY(string[] Config, ref int x, ref int y)
		{
			// Lines look like "[坐标] X = 40": index 1 names the axis and index 3 holds the number.
			// Width and Height use the same slots, so one helper serves both position and size.
			if (Config[1] == "X" || Config[1] == "Width") {
				x = int.Parse(Config[3]);
			}
			else if (Config[1] == "Y" || Config[1] == "Height") {
				y = int.Parse(Config[3]);
			}
			else {
				ConfigError("<坐标> 未知的配置项: " + Config[1]);
			}
		}

		//工作台的设置, 粘贴时只读取分组
		static int TableConfig(ImagePanel p, string[][] ConfigList, int i)
		{
			for (i++; i < ConfigList.Length; i++) {
				string[] Config = ConfigList[i];
				if (Config[0] == "[工作台结束]") {
					break;
				}
				// In paste mode only the group line is applied, so the current workbench settings
				// are left as they are.
				if (PasteMode && Config[0] != "[分组]") {
					continue;
				}
				switch (Config[0]) {
					case "[语言]": p.myModuleList.Language = Config[1]; break;
					// Some settings go into static fields of other classes (HardModule.Scale,
					// Port.C_Rol, LabType) rather than onto the panel.
					case "[模块放缩]": HardModule.Scale = float.Parse(Config[1]); break;
					case "[软件加速]": p.voffset = int.Parse(Config[1]); break;
					case "[VEX驱动周期]": p.VEX_Tick = int.Parse(Config[1]); break;
					case "[RAM节约]": p.RAM_Save = int.Parse(Config[1]); break;
					case "[隐藏导线]": p.HideLine = int.Parse(Config[1]); break;
					case "[隐藏名称]": p.HideName = Config[1] == "True"; break;
					case "[连线拟合]": Port.C_Rol = int.Parse(Config[1]); break;
					case "[事件池]": p.EventNumber = int.Parse(Config[1]); break;
					case "[界面类型]": n_ModuleLibPanel.MyModuleLibPanel.LabType = Config[1][0]; break;
					case "[分组]": p.tempGroupMes = Config[1]; break;
					case "[操作系统]": p.OSPath = JoinFrom(Config, 1); break;
					case "[系统信息]": p.SysMes = JoinFrom(Config, 1); break;
					// Spaces are stored as "\s" and newlines as "\n" escapes; both are restored
					// here.
					case "[用户信息]": p.UserMes = JoinFrom(Config, 1).Replace("\\s", " ").Replace("\\n", "\n"); break;
					case "[版本号]": break;
					default: ConfigError("<TableConfig> 未知的配置项: " + Config[0]); break;
				}
			}
			return i;
		}

		//仿真地图的设置
		static int MapConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			// Unlike TableConfig, this reader returns from inside the switch on its end tag;
			// leaving the loop means the end tag was missing and i equals the list length.
			for (i++; i < ConfigList.Length; i++) {
				string[] Config = ConfigList[i];
				switch (Config[0]) {
					case "[地图结束]": return i;
					case "[路径]": SimPanel.MapImgFile = JoinFrom(Config, 1); break;
					case "[背景图]": SimPanel.BackIamgePath = JoinFrom(Config, 1); break;
					case "[背景图属性]":
						SimPanel.BackImgX = int.Parse(Config[1]);
						SimPanel.BackImgY = int.Parse(Config[2]);
						SimPanel.BackImgWidth = int.Parse(Config[3]);
						SimPanel.BackImgHeight = int.Parse(Config[4]);
						break;
					case "[放大]": SimPanel.MapDotNumber = float.Parse(Config[1]); break;
					case "[颜色]": SimPanel.myBackColor = Color.FromArgb(int.Parse(Config[1]), int.Parse(Config[2]), int.Parse(Config[3])); break;
					case "[CamMidX]": SimPanel.BackCamMidX = float.Parse(Config[1]); break;
					case "[CamMidY]": SimPanel.BackCamMidY = float.Parse(Config[1]); break;
					case "[CamAngle]": SimPanel.BackCamAngle = float.Parse(Config[1]); break;
					case "[CamScale]": SimPanel.BackCamZ = float.Parse(Config[1]); break;
					case "[宽度]": SimPanel.UWidth = int.Parse(Config[1]); break;
					case "[高度]": SimPanel.UHeight = int.Parse(Config[1]); break;
					default: ConfigError("<MapConfig> 未知的配置项: " + Config[0]); break;
				}
			}
			return i;
		}

		//描述框
		static int NoteConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			// The defaults are a 120×30 note that is not a code box, with isCX true.
			string Name = null, Group = null, Value = "", ImagePath = null;
			int x = 0, y = 0, w = 120, h = 30;
			bool isCode = false, isCX = true;
			for (i++; i < ConfigList.Length; i++) {
				string[] Config = ConfigList[i];
				if (Config[0] == "[描述结束]") break;
				switch (Config[0]) {
					case "[名称]": Name = JoinFrom(Config, 1); break;
					case "[代码]": isCode = Config[1] == "True"; break;
					case "[图片]": ImagePath = JoinFrom(Config, 1); break;
					case "[cx]": isCX = Config[1] == "True"; break;
					case "[分组]": Group = Config[1]; break;
					case "[坐标]": ReadXY(Config, ref x, ref y); break;
					case "[尺寸]": ReadXY(Config, ref w, ref h); break;
					case "[参数]": Value = ReadValue(ConfigList, ref i); break;
					default: ConfigError("<NoteConfig> 未知的配置项: " + Config[0]); break;
				}
			}
			GNote n = new GNote();
			n.SetUserValue(Name, Group, Value, x, y, w, h);
			n.isCode = isCode;
			n.isCX = isCX;
			if (ImagePath != null) {
				n.SetImage(ImagePath);
			}
			ml.Add(n);
			return i;
		}

		//变量
		static int VarConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			string Name = null, Group = null, Type = "int32", Store = "", Value = "";
			bool isConst = false;
			// w and h stay -1 unless a [尺寸] line appears; the size is passed on only for bitmap
			// and font variables.
			int x = 0, y = 0, w = -1, h = -1;
			for (i++; i < ConfigList.Length; i++) {
				string[] Config = ConfigList[i];
				if (Config[0] == "[变量结束]") break;
				switch (Config[0]) {
					case "[名称]": Name = Config[1]; break;
					case "[分组]": Group = Config[1]; break;
					case "[常量]": isConst = Config[1] == "True"; break;
					case "[类型]": Type = Config[1]; break;
					case "[存储]": Store = JoinFrom(Config, 1); break;
					case "[参数]": Value = ReadValue(ConfigList, ref i); break;
					case "[坐标]": ReadXY(Config, ref x, ref y); break;
					case "[尺寸]": ReadXY(Config, ref w, ref h); break;
					default: ConfigError("<VarConfig> 未知的配置项: " + Config[0]); break;
				}
			}
			GVar v = new GVar();
			if (w != -1 && (Type == "bitmap" || Type == "font")) {
				v.SetUserValue(Name, Group, Type, Store, Value, isConst, x, y, w, h);
			}
			else {
				v.SetUserValue(Name, Group, Type, Store, Value, isConst, x, y);
			}
			ml.Add(v);
			return i;
		}

		//指令的公共配置项, 返回false表示不是公共配置项
		static bool InsItem(string[] Config, ref string Name, ref string Group, ref bool isNote, ref string Par, ref int x, ref int y, ref int Angle, ref bool ShowFollow)
		{
			// These keys are shared by every instruction block; returning false lets the caller
			// handle its own keys or report them.
			switch (Config[0]) {
				case "[名称]": Name = Config[1]; return true;
				case "[分组]": Group = Config[1]; return true;
				case "[禁用]": isNote = Config[1] == "True"; return true;
				case "[参数]": Par = JoinFrom(Config, 1); return true;
				case "[坐标]": ReadXY(Config, ref x, ref y); return true;
				case "[角度]": Angle = int.Parse(Config[1]); return true;
				case "[展开]": ShowFollow = Config[1] == "True"; return true;
				default: return false;
			}
		}

		//事件, 反复执行, 以及带一个表达式参数的指令: 循环, 等待, 功能
		static int ParInsConfig(MyObjectList ml, string[][] ConfigList, int i, MyIns ins, string End)
		{
			string Name = null, Group = null, Par = null;
			int x = 0, y = 0, Angle = 0;
			bool isNote = false, ShowFollow = true;
			// The loop stops at the given end tag, so one reader serves five instruction kinds.
			// Par stays null if there is no [参数] line.
			for (i++; i < ConfigList.Length && ConfigList[i][0] != End; i++) {
				if (!InsItem(ConfigList[i], ref Name, ref Group, ref isNote, ref Par, ref x, ref y, ref Angle, ref ShowFollow)) {
					ConfigError("<" + End + "> 未知的配置项: " + ConfigList[i][0]);
				}
			}
			// Each type gets only what its SetUserValue takes: ForeverIns gets no Par, and only
			// EventIns receives ShowFollow.
			if (ins is EventIns) ((EventIns)ins).SetUserValue(Name, Group, Par, x, y, Angle, ShowFollow);
			if (ins is ForeverIns) ((ForeverIns)ins).SetUserValue(Name, Group, x, y, Angle);
			if (ins is LoopIns) ((LoopIns)ins).SetUserValue(Name, Group, Par, x, y, Angle);
			if (ins is WaitIns) ((WaitIns)ins).SetUserValue(Name, Group, Par, x, y, Angle);
			if (ins is FuncIns) ((FuncIns)ins).SetUserValue(Name, Group, Par, x, y, Angle);
			ins.isNote = isNote;
			ml.Add(ins);
			return i;
		}

		/// <summary>
		/// Each wrapper pairs a new instruction with its block's closing tag.
		/// </summary>
		static int EventInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			return ParInsConfig(ml, ConfigList, i, new EventIns(), "[/EventIns]");
		}

		static int ForeverInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			return ParInsConfig(ml, ConfigList, i, new ForeverIns(), "[/ForeverIns]");
		}

		static int LoopInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			return ParInsConfig(ml, ConfigList, i, new LoopIns(), "[/LoopIns]");
		}

		static int WaitInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			return ParInsConfig(ml, ConfigList, i, new WaitIns(), "[/WaitIns]");
		}

		static int FuncInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			return ParInsConfig(ml, ConfigList, i, new FuncIns(), "[/FuncIns]");
		}

		//自定义功能: [映射] 为框架事件的目标功能 (由SetFollowVisible连接)
		static int UserFunctionInsConfig(MyObjectList ml, string[][] ConfigList, int i)
		{
			string Name = null, Group = null, Par = null, Target = null;
			int x = 0, y = 0, Angle = 0;
			bool isNote = false, ShowFollow = true, isEvent = false;
			for (i++; i < ConfigList.Length && ConfigList[i][0] != "[/UserFunctionIns]"; i++) {
				string[] Config = ConfigList[i];
				// [映射] marks the function as a framework event; the literal "null" means it has no
				// target.
				if (Config[0] == "[映射]") {
					isEvent = true;
					Target = Config[1] == "null" ? null : Config[1];
				}
				else if (!InsItem(Config, ref Name, ref Group, ref isNote, ref Par, ref x, ref y, ref Angle, ref ShowFollow)) {
					ConfigError("<UserFunctionInsConfig> 未知的配置项: " + Config[0]);
				}
			}
			UserFunctionIns ins = new UserFunctionIns();
			ins.SetUserValue(Name, Group, Par, x, y, Angle, ShowFollow);
			ins.isNote = isNote;
			ins.isEvent = isEvent;
			ins.tempTargetName = Target;
			ml.Add(ins);
			return i;
		}

		//粘贴的模块重名时, 和从模块库放到画布上一样取新名称; 粘贴文本中后面用到它的名称的事件链接和指令随之改名
		static string PasteName(ImagePanel p, MyObjectList ml, HardModule m, string[][] ConfigList, int i)
		{
			string Name = ConfigList[i][1];
			// The name is free only if neither the canvas nor the objects already read in this
			// paste use it.
			if (!p.myModuleList.NameisUsed(Name) && !ml.NameisUsed(Name)) {
				return Name;
			}
			int li = 0;
			string New = n_ModuleLibPanel.MyModuleLibPanel.NewName(m, ml, ref li);
			// Rewrites every later token except the tag that equals the old name or starts with
			// the name plus "_". For example, renaming "led" to "led2" turns "led_ON" into
			// "led2_ON". The change is made in place in ConfigList, so the readers that follow see
			// the new name.
			for (i++; i < ConfigList.Length; i++) {
				for (int k = 1; k < ConfigList[i].Length; k++) {
					if (ConfigList[i][k] == Name || ConfigList[i][k].StartsWith(Name + "_")) {
						ConfigList[i][k] = New + ConfigList[i][k].Remove(0, Name.Length);
					}
				}
			}
			return New;
		}

		//指令的前后链接和结构链接
		public static string SaveInsLink(MyIns m)
		{
			// Each link is one comment line of the form "//[kind] name field -> target,". PreIns,
			// NextIns, and the UserFunction and Event ends are written only when set.
			string s = "";
			if (m.PreIns != null) {
				s += "//[指令链接] " + m.Name + " PreIns -> " + m.PreIns.Name + ",\n";
			}
			if (m.NextIns != null) {
				s += "//[指令链接] " + m.Name + " NextIns -> " + m.NextIns.Name + ",\n";
			}
			if (m is UserFunctionIns && ((UserFunctionIns)m).InsEnd != null) {
				s += "//[UserFunction结构链接] " + m.Name + " CondiEnd -> " + ((UserFunctionIns)m).InsEnd.Name + ",\n";
			}
			if (m is EventIns && ((EventIns)m).InsEnd != null) {
				s += "//[Event结构链接] " + m.Name + " CondiEnd -> " + ((EventIns)m).InsEnd.Name + ",\n";
			}
			// The Loop, Ext, Forever, While and Else ends are written without a null check, so
			// these instructions must have InsEnd set when saving.
			if (m is LoopIns) {
				s += "//[Loop结构链接] " + m.Name + " CondiEnd -> " + ((LoopIns)m).InsEnd.Name + ",\n";
			}
			if (m is ExtIns) {
				s += "//[Ext结构链接] " + m.Name + " CondiEnd -> " + ((ExtIns)m).InsEnd.Name + ",\n";
			}
			if (m is ForeverIns) {
				s += "//[Forever结构链接] " + m.Name + " CondiEnd -> " + ((ForeverIns)m).InsEnd.Name + ",\n";
			}
			if (m is WhileIns) {
				s += "//[While结构链接] " + m.Name + " CondiEnd -> " + ((WhileIns)m).InsEnd.Name + ",\n";
			}
			if (m is IfElseIns) {
				IfElseIns ie = (IfElseIns)m;
				// An if with an else links to the else, and the ElseIns entry below carries the
				// end. Without an else, the if links straight to its end.
				if (ie.ElseIns != null) {
					s += "//[IfElse结构链接] " + m.Name + " ElseIns -> " + ie.ElseIns.Name + ",\n";
				}
				else {
					s += "//[IfElseEnd结构链接] " + m.Name + " CondiEnd -> " + ie.InsEnd.Name + ",\n";
				}
			}
			if (m is ElseIns) {
				s += "//[Else结构链接] " + m.Name + " CondiEnd -> " + ((ElseIns)m).InsEnd.Name + ",\n";
			}
			return s;
		}
	}
}
