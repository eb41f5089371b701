/*
 * Fixed Chinese interface text for instructions, value types, loops, simulation results, first-use
 * hints and editor labels, with flags saying the interface language is Chinese. Being const, these
 * values are compiled into the code that uses them, so callers in other assemblies must be rebuilt
 * after a change.
 */
namespace n_Language
{
	//界面文字 (中文界面)
	public static class Language
	{
		public static bool isChinese = true;
		public static string UILanguage = "chinese";

		//指令和表达式
		public const string ModuleFunc = "?void";
		public const string NewIns = "新指令";
		/// <summary>
		/// Several names share the same text: BoolType and Bool, IntType and Int32, and FixType and
		/// Fix are equal, so code that compares displayed text cannot tell them apart.
		/// </summary>
		public const string BaseType = "基本量";
		public const string BoolType = "条件量";
		public const string IntType = "整数值";
		public const string FixType = "小数值";
		public const string FloatType = "浮点数";
		public const string RoleType = "角色";
		public const string Void = "无返回";
		public const string Bool = "条件量";
		public const string Int32 = "整数值";
		public const string Fix = "小数值";
		public const string Setting = "设置";
		public const string UserDefine = "自定义功能";
		public const string FlashTimes = "?void 新功能";

		public const string If = "如果";
		public const string Else = "否则";
		public const string AddElse = "添加否则";
		public const string DelElse = "删除否则";
		public const string End = "结束";
		public const string Forever = "反复执行";
		/// <summary>
		/// Forever and Loop1 have the same text; Loop1 and Loop2 go before and after the repeat
		/// count, reading as repeat N times.
		/// </summary>
		public const string Loop1 = "反复执行";
		public const string Loop2 = "次";
		/// <summary>
		/// I_While1 and I_While2 likewise go around the condition, reading as repeat while the
		/// condition holds.
		/// </summary>
		public const string I_While1 = "当";
		public const string I_While2 = "时反复执行";
		public const string I_Wait = "等待";
		public const string I_Return = "返回";
		public const string I_Break = "退出循环";
		public const string I_Continue = "继续循环";
		/// <summary>
		/// The order word (I_SHunXu or I_FanXu), the list and I_List together read as forward or
		/// reverse iteration over each item in the list.
		/// </summary>
		public const string I_SHunXu = "顺序遍历";
		public const string I_FanXu = "逆序遍历";
		public const string I_List = "中的每一个";
		/// <summary>
		/// In this prompt, Yes selects forward order and No selects reverse order.
		/// </summary>
		public const string I_IterSetMes1 = "选择遍历的顺序: 点击\"是\"按顺序遍历, 点击\"否\"按逆序遍历";
		public const string I_IterSetMes2 = "遍历顺序";

		//仿真
		public const string SIM_True = "成立";
		public const string SIM_False = "不成立";

		//首次添加时的提示
		public const string ModuleFuncMes = "点击蓝色的\"新指令\"框, 可以选择要执行的模块功能";
		public const string IfMes = "点击\"条件量\"框设置判断条件, 条件成立时执行下方的指令";
		public const string I_IterMes = "遍历指令依次处理列表中的每一个角色";
		public const string I_WhileMes = "条件成立时, 反复执行下方的指令";
		public const string GFixMes = "小数变量可以保存带小数点的数值, 例如 3.14";
		public const string MusicVarMes = "点击音乐变量可以编辑乐谱";

		//界面
		public const string Head_DeleteIns = "把指令拖到这里可以删除";
		public const string NotSave = "(未保存)";
		public const string MFP_Delete = "删除";
		public const string MFP_Left = "左转";
		public const string MFP_Right = "右转";
		public const string MFP_Swap = "翻转";
		public const string MFP_Mes = "说明";
		public const string MFP_Example = "示例";
	}
}
