/*
 * Drives compilation. Front runs loading, word cutting, parsing, member recording and tree
 * expansion, stopping at the first stage that leaves errors in ET. Compile then allocates
 * addresses, expands macros, packs assembly per chip and assembles each chip. The Config chip
 * index is shared state, switched per chip and set back to 0 between stages. CheckStep and
 * CompilingStep report progress.
 */
namespace n_Compiler
{
	using n_Accidence;
	using n_Box;
	using n_Config;
	using n_CPUType;
	using n_ET;
	using n_FunctionList;
	using n_Include;
	using n_Macro;
	using n_ParseNet;
	using n_VarList;
	using n_WordList;

	//编译器的驱动: 文件包含, 词法, 语法, 扫描成员, 展开语法树, 分配地址, 宏展开, 封装, 汇编
	public static class Compiler
	{
		public const int STEP_InitCompiler = 0;
		public const int STEP_LoadingFile = 1;
		public const int STEP_Accidence = 2;
		public const int STEP_Parsing = 3;
		public const int STEP_Recording = 4;
		public const int STEP_Deploy = 5;
		public const int STEP_ApplyAddress = 6;
		public const int STEP_DeployMacro = 7;
		public const int STEP_ASMPack = 8;
		public const int STEP_InitAssemble = 9;
		public const int STEP_Assemble = 10;
		public const int STEP_OK = 11;
		public const int STEP_Number = 11;

		public delegate void deleCheckStep(int StepIndex);
		public delegate void deleCompilingStep(int StepIndex);

		public static deleCheckStep CheckStep;
		public static deleCompilingStep CompilingStep;

		//界面生成的程序, 不为null时代替源文件的内容
		public static string SimTempSource;

		public static string GetDescribe(int StepIndex)
		{
			switch (StepIndex) {
				case STEP_InitCompiler: return "初始化编译器...";
				case STEP_LoadingFile: return "加载文件...";
				case STEP_Accidence: return "分析词法...";
				case STEP_Parsing: return "分析语法...";
				case STEP_Recording: return "扫描成员定义...";
				case STEP_Deploy: return "展开语法树...";
				case STEP_ApplyAddress: return "分配存储空间...";
				case STEP_DeployMacro: return "解析中间代码...";
				case STEP_ASMPack: return "封装汇编代码...";
				case STEP_InitAssemble: return "初始化汇编器...";
				case STEP_Assemble: return "转换机器代码...";
				case STEP_OK: return "";
				default: return "未定义的步骤: " + StepIndex;
			}
		}

		static void DefaultStep(int StepIndex)
		{
		}

		//装载编译器的数据文件, 初始化各个列表
		public static void FileLoadInit()
		{
			Config.Init();
			n_KeyWord.KeyWord.Init();
			n_COper.COper.LoadFile();
			Include.Init();
			WordList.Init();
			ParseNet.Init();
			VarList.Init();
			n_UnitList.UnitList.Init();
			n_VdataList.VdataList.Init();
			n_StructList.StructList.Init();
			FunctionList.Init();
			n_LabelList.LabelList.Init();
			n_UseFileList.UseFileList.Init();
			Macro.LoadFile();
			Box.LoadFile();
			n_CORTEX_M0_Assembler.CORTEX_M0_Assembler.LoadFile();
			n_ASMLabel.ASMLabel.Init();
			n_ATMEGA_Label.ATMEGA_Label.Init();
			n_Opti.Opti.Init();
			// An empty handler is attached so both step delegates can be called without a null
			// check.
			CompilingStep += DefaultStep;
			CheckStep += DefaultStep;
			SimTempSource = null;
		}

		/// <summary>
		/// Clears the per-compilation lists and error state so one compile does not carry over into
		/// the next.
		/// </summary>
		static void Reset()
		{
			ET.Clear();
			n_CDebug.Debug.Clear();
			Config.Reset();
			n_Param.Param.Clear();
			n_Opti.Opti.Reset();
			WordList.Clear();
			VarList.Clear();
			n_UnitList.UnitList.Clear();
			n_VdataList.VdataList.Clear();
			n_StructList.StructList.Clear();
			FunctionList.Clear();
			n_LabelList.LabelList.Clear();
			n_Interrupt.Interrupt.Reset();
			n_Link.Link.Clear();
			n_Deploy.Deploy.ChipIndex = 0;
		}

		//检查语法: 读取, 词法, 语法, 扫描成员, 展开语法树, 错误记录在ET中
		public static void Check(string Path)
		{
			CheckStep(STEP_InitCompiler);
			Front(Path, true);
		}

		//编译, 返回各个芯片的目标文件内容(AVR为HEX文本), 出错时返回null
		public static string[] Compile(string Path, bool Optimize)
		{
			CompilingStep(STEP_InitCompiler);
			if (!Front(Path, false)) {
				return null;
			}
			// Every chip's CPU is checked before any code generation starts.
			for (int i = 0; i < Config.ChipNumber; i++) {
				Config.SetChipIndex(i);
				if (!Config.GetCPU().StartsWith("MEGA") && Config.GetCPU() != "VM") {
					ET.WriteLineError(0, 0, "暂不支持为芯片 " + Config.GetCPU() + " 生成目标代码 (只支持 MEGA328/644/2560 和 VM)");
					return null;
				}
			}
			CompilingStep(STEP_ApplyAddress);
			Config.SetChipIndex(0);
			// Address allocation runs once from chip 0 and returns one code text per chip. Macro
			// and Box work on that whole array.
			string[] Code = n_Malloc.MallocAvr.ApplyAddress();
			if (ET.isErrors()) {
				return null;
			}
			CompilingStep(STEP_DeployMacro);
			Code = Macro.DeployMacro(Code);
			if (ET.isErrors()) {
				return null;
			}
			CompilingStep(STEP_ASMPack);
			string[] ASMList = Box.Pack(Code);
			if (ET.isErrors()) {
				return null;
			}
			CompilingStep(STEP_InitAssemble);
			string[] Target = new string[ASMList.Length];
			CompilingStep(STEP_Assemble);
			for (int i = 0; i < ASMList.Length; i++) {
				// Each chip is assembled with its own index selected, because Assemble reads the
				// CPU from Config.
				Config.SetChipIndex(i);
				Target[i] = Assemble(ASMList[i]);
			}
			Config.SetChipIndex(0);
			if (ET.isErrors()) {
				return null;
			}
			CompilingStep(STEP_OK);
			return Target;
		}

		//当前芯片的汇编程序转换为目标文件: AVR 为 Intel HEX 文本; VM 的字节码在 n_Decode.Decode 中, 返回null
		static string Assemble(string ASM)
		{
			// For VM chips the bytecode stays inside n_Decode.Decode and the target entry is null.
			if (Config.GetCPU().StartsWith("MEGA")) {
				return n_ATMEGA_Assembler.ATMEGA_Assembler.Assemble(ASM);
			}
			n_Decode.Decode.Assemble(ASM);
			return null;
		}

		static bool Front(string Path, bool isCheck)
		{
			Reset();
			Step(isCheck, STEP_LoadingFile);
			string Source = Include.IncludeAllFile(Path);
			if (ET.isErrors()) {
				return false;
			}
			Step(isCheck, STEP_Accidence);
			Accidence.CutSource(Source);
			if (ET.isErrors()) {
				return false;
			}
			Step(isCheck, STEP_Parsing);
			ParseNet.Parse();
			if (ET.isErrors()) {
				return false;
			}
			Step(isCheck, STEP_Recording);
			if (!RecordOK()) {
				return false;
			}
			Step(isCheck, STEP_Deploy);
			n_Deploy.Deploy.TurnToSupperASM();
			// The chip index is reset because the recording and deploy steps may leave another
			// chip selected.
			Config.SetChipIndex(0);
			return !ET.isErrors();
		}

		static void Step(bool isCheck, int StepIndex)
		{
			if (isCheck) {
				CheckStep(StepIndex);
			}
			else {
				CompilingStep(StepIndex);
			}
		}

		static bool RecordOK()
		{
			// Each group of records runs in this order and stops on errors, since later groups
			// read what earlier ones recorded.
			n_Unit.Unit.Record();
			if (ET.isErrors()) {
				return false;
			}
			n_Link.Link.Record();
			n_Const.Const.Record();
			if (ET.isErrors()) {
				return false;
			}
			n_Vdata.Vdata.Record();
			n_Struct.Struct.Record();
			n_StructLink.StructLink.Record();
			if (ET.isErrors()) {
				return false;
			}
			n_FunctionAndVar.FunctionAndVar.Record();
			if (ET.isErrors()) {
				return false;
			}
			n_Link.Link.RecordStart();
			// Each chip must have a known CPU, base and code storage areas, and a start function.
			// All problems are written before the result is returned.
			for (int i = 0; i < Config.ChipNumber; i++) {
				Config.SetChipIndex(i);
				if (!CPUType.isExist(Config.GetCPU())) {
					ET.WriteLineError(0, 0, "芯片 " + i + " 没有用 #setcpu 设置正确的芯片类型");
				}
				else if (n_VdataList.VdataList.GetIndex(n_VarType.VarType.VBase) == -1 || n_VdataList.VdataList.GetIndex(n_VarType.VarType.VCode) == -1) {
					ET.WriteLineError(0, 0, "缺少存储区定义 #.base 或 #.code (芯片的系统定义文件 system/" + Config.GetCPU() + ".txt)");
				}
				if (Config.GetStartFunction() == -1) {
					ET.WriteLineError(0, 0, "在源程序工程中应定义一个连接器指向起始函数(类似C语言中的main函数), 例如 #._start_ = main0;");
				}
			}
			Config.SetChipIndex(0);
			return !ET.isErrors();
		}
	}
}
