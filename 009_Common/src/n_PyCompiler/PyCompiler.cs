/*
 * Drives compilation of a source file through static stage classes. FileLoadInit must run once
 * first: it initialises every table and attaches no-op step handlers. Check or Compile then runs
 * include expansion, lexing, parsing, symbol recording and tree expansion in that order. Each
 * stage reports its step number to a delegate before it runs. After the include, parse, record and
 * expand stages, any error recorded in ET ends the run early. Compile also turns Deploy.Result
 * into assembly text and returns null on failure.
 */
using System.IO;  
using n_ASM;
using n_PyAccidence;
using n_PyConfig;
using n_PyCOper;
using n_PyDeploy;
using n_PyET;
using n_PyFuncMap;
using n_PyFunctionList;
using n_PyInclude;
using n_PyKeyWord;
using n_PyLabelList;
using n_PyOperation;
using n_PyOpti;
using n_PyParseNet;
using n_PyStructList;
using n_PySysFlag;
using n_PyUnitList;
using n_PyUserString;
using n_PyVarList;
using n_PyVdataList;
using n_PyWordList;

namespace n_PyCompiler
{
	public static class Compiler
	{
		//阶段：初始化
		public const int STEP_record = 0;
		/// <summary>
		/// Step numbers for Check, passed to CheckStep and turned into progress text by
		/// GetCheckDescribe; STEP_record shares the value 0 with STEP_cInitCompiler.
		/// </summary>
		public const int STEP_cInitCompiler = 0;
		public const int STEP_cLoadingFile = 1;
		public const int STEP_cAccidence = 2;
		public const int STEP_cParsing = 3;
		public const int STEP_cRecording = 4;
		public const int STEP_cDeploy = 5;

		/// <summary>
		/// Step numbers for Compile and GetDescribe; Compile itself reports only steps 0 through 5.
		/// </summary>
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
		
		/// <summary>
		/// Both delegates are invoked without a null check, so a handler must be attached, as
		/// FileLoadInit does, before Check or Compile is called.
		/// </summary>
		public static deleCheckStep CheckStep;
		public static deleCompilingStep CompilingStep;
		
		

		//汇编源代码文本
		public static string Source;
		//汇编源代码列表
		public static string[] ASMList;
		
		
		public static string SimTempSource;

		/// <summary>
		/// 获取检查阶段的描述信息
		/// </summary>
		public static string GetCheckDescribe(int StepIndex)
		{
			// Unknown step numbers fall to default, so 9 yields the undefined-step text followed
			// by "9".
			switch(StepIndex)
			{
				case STEP_cInitCompiler:
					return "准备检查...";
					
				case STEP_cLoadingFile:
					return "检查文件完整性...";
					
				case STEP_cAccidence:
					return "检查词法...";
					
				case STEP_cParsing:
					return "检查语法...";
					
				case STEP_cRecording:
					return "检查成员定义...";
					
				case STEP_cDeploy:
					return "检查表达式...";
				default:
					return "未定义的步骤: " + StepIndex;
			}
		}
		
		public static string GetDescribe(int StepIndex)
		{
			switch(StepIndex)
			{
					//公共阶段
				case STEP_InitCompiler:
					return "初始化编译器...";
					
				case STEP_LoadingFile:
					return "加载文件...";
					
				case STEP_Accidence:
					return "分析词法...";
					
				case STEP_Parsing:
					return "分析语法...";
					
				case STEP_Recording:
					return "扫描成员定义...";
					
				case STEP_Deploy:
					return "展开语法树...";
					
				case STEP_ApplyAddress:
					return "分配存储空间...";
					
				case STEP_DeployMacro:
					return "解析中间代码...";
					
				case STEP_ASMPack:
					return "封装汇编代码...";
					
				case STEP_InitAssemble:
					return "初始化汇编器...";
					
				case STEP_Assemble:
					return "转换机器代码...";
					
				// STEP_OK maps to an empty string, so a progress display shows nothing once
				// compilation is done.
				case STEP_OK:
					return "";
				default:
					return "未定义的步骤: " + StepIndex;
			}
		}
		
		/// <summary>
		/// No-op handler attached in FileLoadInit so that the step delegates are never null.
		/// </summary>
		static void DefaultStep(int StepIndex)
		{
		}

		/// <summary>
		/// 文件读取步骤初始化
		/// </summary>
		public static void FileLoadInit()
		{
			// Sets up the tables that persist across runs; Reset clears only its own smaller
			// subset, so this must run before the first Check or Compile.
			Config.Init();

			KeyWord.Init();
			
			COper.LoadFile();

			Operation.LoadFile();
			Include.Init();
			WordList.Init();
			
			Accidence.Init();
			ParseNet.Init();
			VarList.Init();
			UnitList.Init();
			VdataList.Init();
			
			FunctionList.Init();
			StructList.Init();
			LabelList.Init();
			PyUserString.Init();
			
			PyFuncMap.Init();
			ASM.Init();
			Opti.Init();
			
			// The += keeps any handlers callers have already attached; calling FileLoadInit again
			// adds DefaultStep a second time, which has no effect because it does nothing.
			CompilingStep += new deleCompilingStep(DefaultStep);
			CheckStep += new deleCheckStep(DefaultStep);
			
			SimTempSource = null;
		}
		
		/// <summary>
		/// 关闭
		/// </summary>
		public static void Close()
		{
			
			// Only the include loader is closed here; the other tables keep their state.
			Include.Close();
		}
		
		public delegate void deleCheckStep(int StepIndex);

		public delegate void deleCompilingStep(int StepIndex);


		/// <summary>
		/// Runs the same stages as Compile but reports through CheckStep and returns nothing;
		/// callers read the outcome from ET.
		/// </summary>
		public static void Check(string Path)
		{
			//初始化编译器
			CheckStep(STEP_cInitCompiler);
			// Reset runs before loading so that errors left from an earlier run don't stop this
			// one at the first ET check.
			Reset();
			//读取文件
			CheckStep(STEP_cLoadingFile);
			Source = Include.IncludeAllFile(Path);
			if(ET.isErrors())
			{
				return;
			}
			//原子分析阶段
			CheckStep(STEP_cAccidence);
			// No error check follows lexing; ET is cleared only in Reset, so any lexing errors are
			// caught by the check after parsing.
			Accidence.CutSource(Source);
			//语法分析阶段
			CheckStep(STEP_cParsing);
			ParseNet.Parse();
			if(ET.isErrors())
			{
				return;
			}
			//符号扫描阶段
			CheckStep(STEP_cRecording);
			// RecordOK already checks ET after each pass, so a false result needs no further test
			// here.
			if(!RecordOK())
			{
				return;
			}
			//语法校正阶段
			CheckStep(STEP_cDeploy);
			Deploy.TurnToSupperASM();
			if(ET.isErrors())
			{
				return;
			}
		}

		/// <summary>
		/// 编译
		/// </summary>
		public static string Compile(string Path)
		{
			//初始化编译器
			CompilingStep(STEP_InitCompiler);
			// Each early return below gives null, so a null result from Compile means ET holds
			// errors.
			Reset();
			//读取文件
			CompilingStep(STEP_LoadingFile);
			Source = Include.IncludeAllFile(Path);
			if(ET.isErrors())
			{
				return null;
			}
			//原子分析阶段
			CompilingStep(STEP_Accidence);
			
			Accidence.CutSource(Source);
			//语法分析阶段
			CompilingStep(STEP_Parsing);
			
			ParseNet.Parse();
			if(ET.isErrors())
			{
				return null;
			}
			//符号扫描阶段
			CompilingStep(STEP_Recording);
			if(!RecordOK())
			{
				return null;
			}
			//语法校正阶段
			CompilingStep(STEP_Deploy);
			Deploy.TurnToSupperASM();
			
			if(ET.isErrors())
			{
				return null;
			}
			
			//编译完成阶段
			return ASM.GetASM(Deploy.Result);
		}

		/// <summary>
		/// Clears per-run state: errors, debug info, configuration, parameters, system flags and
		/// the function map.
		/// </summary>
		private static void Reset()
		{
			ET.Clear();
			
			n_PyCDebug.Debug.Clear();
			Config.Reset();
			n_PyParam.Param.Clear();
			n_PyOpti.Opti.Reset();
			PySysFlag.Clear();
			n_PyFuncMap.PyFuncMap.Clear();
		}
		
		
		
		/// <summary>
		/// Records symbol kinds in a fixed sequence, each kind's Link pass after its Record pass,
		/// and stops with false at the first pass that leaves an error in ET.
		/// </summary>
		private static bool RecordOK()
		{
			n_PyUnit.Unit.Record();
			if(ET.isErrors())
			{
				return false;
			}
			n_PyUnitLink.UnitLink.Record();
			if(ET.isErrors())
			{
				return false;
			}
			
			n_PyConst.Const.Record();
			if(ET.isErrors())
			{
				return false;
			}

			n_PyConstLink.ConstLink.Record();
			if(ET.isErrors())
			{
				return false;
			}
			
			n_PyVdata.Vdata.Record();
			if(ET.isErrors())
			{
				return false;
			}
			n_PyVdataLink.VdataLink.Record();
			if(ET.isErrors())
			{
				return false;
			}
			
			n_PyStruct.Struct.Record();
			if(ET.isErrors())
			{
				return false;
			}
			n_PyStructLink.StructLink.Record();
			if(ET.isErrors())
			{
				return false;
			}
			
			n_PyFunctionAndVar.FunctionAndVar.Record();
			if(ET.isErrors())
			{
				return false;
			}
			
			return true;
		}

		

		
		#region 保存
		private static void Save(string[] ChipList, string ExName)
		{
		}
		
		#endregion
	}
}
