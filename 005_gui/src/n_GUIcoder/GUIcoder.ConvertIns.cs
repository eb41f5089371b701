/*
 * Turns one chip's instruction chains and modules into generated source text. ConvertOneMyIns
 * walks a chain of instructions through NextIns and writes brace-style code. The two Python
 * variants write indented Python from the same chain. All three track nesting in a tab string:
 * block openers lengthen it, and CondiEndIns or ElseIns shorten it. AddBoxCode reads the chip's
 * control module and sets shared static state such as DebugUART_ID, AVRdude.BoardType, os_type and
 * SMOS. ConvertCode uses DebugUART_ID, so it keeps its previous value unless AddBoxCode has set it
 * for this chip.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using n_EXP;

using n_EventIns;
using n_FuncIns;
using n_WaitIns;
using n_ForeverIns;

using n_IfElseIns;
using n_LoopIns;
using n_WhileIns;

using n_ElseIns;
using n_CondiEndIns;

using n_MyIns;

using n_MyObjectList;
using n_MyObject;
using n_HardModule;
using n_UIModule;

using n_Compiler;

using n_GroupList;


using n_MyFileObject;
using n_Debug;

using n_VarList;
using n_OS;

using n_AVRdude;

using n_GNote;


using n_ExtIns;
using n_UserFunctionIns;

namespace n_GUIcoder {
	public static partial class GUIcoder {

		/// <summary>
		/// Walks the chain from m until NextIns is null. An event or user-function head resets
		/// indentation to one tab. If the chain is empty the result stays null, and an unknown
		/// instruction type also returns null after a bug report.
		/// </summary>
		static string ConvertOneMyIns(int ChipIndex, MyIns m) {
			string   ret = null;

			// Keeps the chain head, because m moves forward; its GroupMes decides the group
			// wrapping at the end.
			MyIns t = m;

			string  tab = "\t";

			while(m != null) {
				if(m is EventIns) {
					EventIns e = (EventIns)m;

					// The warning is only raised; code for the ownerless event is still generated.
					if(isAuto && e.owner == null) {
						Warning.WarningMessage = "此事件<"+e.EventEntry+">为无效事件, 其中的程序永远都不会执行! 请删除此事件或者点击对应模块的事件按钮重新连接激活";
					}

					// Only the opening brace is written here; the closing brace comes from the
					// CondiEndIns whose InsStart is this event.
					ret += "void "+e.EventEntry+"()\n";
					ret += "{\n";

					tab = "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if((m is CondiEndIns && !m.isNote)
				|| (m is CondiEndIns && ((CondiEndIns)m).InsStart is EventIns)
				) {
					// The condition above lets an event-ending CondiEndIns through even when it is
					// marked as a note, so the function is always closed.
					ret += AddInsSim(tab, ChipIndex, m);

					// Ends the body of an extended loop by stepping the iterator to the next or
					// previous item, matching the first or last item chosen when the loop opened.
					if(((CondiEndIns)m).InsStart is ExtIns) {
						ExtIns ext = (ExtIns)((CondiEndIns)m).InsStart;

						if(ext.ShunXu) {
							ret += tab+ext.MyEXP.GetExpCode()+".设置为下一个();\n";
						}
						else {
							ret += tab+ext.MyEXP.GetExpCode()+".设置为上一个();\n";
						}
					}

					// An empty tab means more block ends than openers. The bug is reported and the
					// brace is written at column zero.
					if(tab.Length != 0) tab = tab.Remove(0, 1);
					else Warning.BUG("<ConvertOneMyIns> [Start] 刚刚捕获了一个小小的软件异常, 应该不会影响您的后续操作.");

					ret += tab+"}\n";

					m = m.NextIns;
				}
				else if(m.isNote) {
					m = m.NextIns;
				}
				else if(m is UserFunctionIns) {
					UserFunctionIns func = (UserFunctionIns)m;

					// AddNoteForIns tags the definition line with the instruction index, for
					// example " //#7 " for Index 7.
					ret += func.GetFuncDefine() + AddNoteForIns(m) + "\n";
					ret += "{\n";

					tab = "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is FuncIns) {
					FuncIns func = (FuncIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					ret += tab+func.MyEXP.GetExpCode()+";" + AddNoteForIns(m) + "\n";

					m = m.NextIns;
				}
				else if(m is WaitIns) {
					WaitIns wait = (WaitIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					// Busy-waits on the condition and calls the chip's scheduler on every pass so
					// other tasks can run, for example OS0.Schedule() for ChipIndex 0.
					ret += tab+"while( !("+wait.MyEXP.GetExpCode()+") ) { OS"+ChipIndex+".Schedule(); }" + AddNoteForIns(m) + "\n";
					m = m.NextIns;

				}
				else if(m is ForeverIns) {
					ForeverIns wait = (ForeverIns)m;
					// No note tag is written on this line. Schedule is placed at the top of the
					// body at the deeper indentation, so each pass yields first.
					ret += tab+"loop {\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					ret += tab+"OS"+ChipIndex+".Schedule();\n";

					m = m.NextIns;
				}
				else if(m is LoopIns) {
					LoopIns loop = (LoopIns)m;

					// The Schedule call sits inside the opened brace, so every iteration yields
					// before running its body; WhileIns below does the same.
					ret += tab+"loop( "+loop.MyEXP.GetExpCode()+" ) { OS"+ChipIndex+".Schedule();" + AddNoteForIns(m) + "\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is ExtIns) { // For 扩展循环指令集
					ExtIns ex = (ExtIns)m;

					// ModName is a shared static field and keeps this expression after the call
					// returns.
					ModName = ex.MyEXP.GetExpCode();

					if(ex.ShunXu) {
						ret += tab+ModName+".设置为第一个();" + AddNoteForIns(m) + "\n"; 
					}
					else {
						ret += tab+ModName+".设置为最后一个();" + AddNoteForIns(m) + "\n"; 
					}

					ret += tab+"while( "+ModName+".非空() ) {" + AddNoteForIns(m) + "\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is WhileIns) {
					WhileIns w = (WhileIns)m;

					ret += tab+"while( "+w.MyEXP.GetExpCode()+" ) { OS"+ChipIndex+".Schedule();" + AddNoteForIns(m) + "\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is IfElseIns) {
					IfElseIns ciei = (IfElseIns)m;

					ret += tab+"if( "+ciei.MyEXP.GetExpCode()+" ) {" + AddNoteForIns(m) + "\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is ElseIns) {
					// Closes the if block at one tab less, opens the else block on the next line,
					// and then restores the deeper indentation.
					tab = tab.Remove(0, 1);
					ret += tab+"}\n";

					ret += tab+"else {\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else {
					Warning.BUG("<ConvertOneMyIns> 未知的指令: "+m.GetType());
					return null;
				}
			}

			// The whole generated text is wrapped using the group data of the chain head only.
			if(t.GroupMes != null) { //This MyIns class is in a group list control
				ret = Group.GetFullName(t.GroupMes, ret);
			}

			return ret;
		}

		/// <summary>
		/// Builds the trailing tag that links a generated line to its instruction index.
		/// </summary>
		static string AddNoteForIns(MyIns m) {
			return " //#"+m.Index+" ";
		}

		/// <summary>
		/// Writes runnable Python. Before each function or event body it sets the shared static
		/// EXP.EFName to that name, and it passes the current tab to Py_GetExpCode. Note
		/// instructions get no special handling here.
		/// </summary>
		public static string ConvertOneMyInsForRealPython(int ChipIndex, MyIns m) {
			string   ret = null;

			string  tab = "\t";

			while(m != null) {
				if(m is UserFunctionIns) {
					UserFunctionIns func = (UserFunctionIns)m;

					n_EXP.EXP.EFName = func.GetFuncName();

					ret += func.GetFuncDefinePython() + "\n";

					tab = "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is EventIns) {
					EventIns e = (EventIns)m;

					ret += "def "+e.EventEntry+"():\n";

					tab = "\t";
					n_EXP.EXP.EFName = e.EventEntry;

					// Declares the event's _sys_time variable and 延时器_time as globals, then sets
					// the event's _sys_time to 1.
					ret += tab+"global "+e.EventEntry+"_sys_time, 延时器_time\n";
					ret += tab+"#<global>\n";
					ret += tab+n_EXP.EXP.EFName+"_sys_time = 1\n";
					// The yield makes the event function a Python generator, so it pauses here
					// until it is first resumed.
					ret += tab+"data = yield\n";
					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is FuncIns) {
					FuncIns func = (FuncIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					ret += tab+func.MyEXP.Py_GetExpCode(tab)+"\n";

					m = m.NextIns;
				}
				else if(m is WaitIns) {
					WaitIns wait = (WaitIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					// Unlike the C-style form, this wait spins with pass and calls no scheduler.
					ret += tab+"while not ("+wait.MyEXP.Py_GetExpCode(tab)+"): pass\n";
					m = m.NextIns;

				}
				else if(m is ForeverIns) {
					ForeverIns wait = (ForeverIns)m;
					ret += tab+"while True:\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is LoopIns) {
					LoopIns loop = (LoopIns)m;

					// Every counted loop uses the variable name n, so nested loops share the same
					// name.
					ret += tab+"for n in range("+loop.MyEXP.Py_GetExpCode(tab)+"):\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is ExtIns) {
					ExtIns wait = (ExtIns)m;
					ret += tab+"foreach("+wait.MyEXP.Py_GetExpCode(tab)+"):\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is WhileIns) {
					WhileIns w = (WhileIns)m;

					ret += tab+"while "+w.MyEXP.Py_GetExpCode(tab)+":\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is IfElseIns) {
					IfElseIns ciei = (IfElseIns)m;

					ret += tab+"if "+ciei.MyEXP.Py_GetExpCode(tab)+":\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is CondiEndIns) {
					ret += AddInsSim(tab, ChipIndex, m);

					// Python needs no closing token, so ending a block only dedents and writes a
					// blank line.
					if(tab.Length != 0) tab = tab.Remove(0, 1);
					else Warning.BUG("<ConvertOneMyInsForRealPython> 刚刚捕获了一个小小的软件异常, 应该不会影响您的后续操作.");
					ret += tab+"\n";

					m = m.NextIns;
				}
				else if(m is ElseIns) {
					// Steps back to the if's indentation for the else header, then indents again
					// for the else body.
					tab = tab.Remove(0, 1);
					ret += tab+"else :\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else {
					Warning.BUG("<ConvertOneMyIns> 未知的指令: "+m.GetType());
					return null;
				}
			}

			return ret;
		}

		/// <summary>
		/// Has the same structure as the runnable variant, but it uses GetExpCode, leaves
		/// EXP.EFName unset, and passes event names through GetPinYin after a comment line that
		/// holds the original name.
		/// </summary>
		static string ConvertOneMyInsForPython(int ChipIndex, MyIns m) {
			string   ret = null;

			string  tab = "\t";

			while(m != null) {
				if(m is UserFunctionIns) {
					UserFunctionIns func = (UserFunctionIns)m;

					ret += func.GetFuncDefinePython() + "\n";

					tab = "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is EventIns) {
					EventIns e = (EventIns)m;

					ret += "# 当事件："+e.EventEntry+" 成立则执行以下代码\n";
					ret += "def "+GetPinYin(e.EventEntry)+"():\n";

					tab = "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is FuncIns) {
					FuncIns func = (FuncIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					ret += tab+func.MyEXP.GetExpCode()+"\n";

					m = m.NextIns;
				}
				else if(m is WaitIns) {
					WaitIns wait = (WaitIns)m;

					ret += AddInsSim(tab, ChipIndex, m);

					ret += tab+"while not ("+wait.MyEXP.GetExpCode()+"): pass\n";
					m = m.NextIns;

				}
				else if(m is ForeverIns) {
					ForeverIns wait = (ForeverIns)m;
					ret += tab+"while True:\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is LoopIns) {
					LoopIns loop = (LoopIns)m;

					ret += tab+"for n in range("+loop.MyEXP.GetExpCode()+"):\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is ExtIns) {
					ExtIns wait = (ExtIns)m;
					ret += tab+"foreach("+wait.MyEXP.GetExpCode()+"):\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is WhileIns) {
					WhileIns w = (WhileIns)m;

					ret += tab+"while "+w.MyEXP.GetExpCode()+":\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is IfElseIns) {
					IfElseIns ciei = (IfElseIns)m;

					ret += tab+"if "+ciei.MyEXP.GetExpCode()+":\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else if(m is CondiEndIns) {
					ret += AddInsSim(tab, ChipIndex, m);

					if(tab.Length != 0) tab = tab.Remove(0, 1);
					else Warning.BUG("<ConvertOneMyInsForPython> 刚刚捕获了一个小小的软件异常, 应该不会影响您的后续操作.");
					ret += tab+"\n";

					m = m.NextIns;
				}
				else if(m is ElseIns) {
					tab = tab.Remove(0, 1);
					ret += tab+"else :\n";
					tab += "\t";

					ret += AddInsSim(tab, ChipIndex, m);

					m = m.NextIns;
				}
				else {
					Warning.BUG("<ConvertOneMyIns> 未知的指令: "+m.GetType());
					return null;
				}
			}

			return ret;
		}

		/// <summary>
		/// In SimulateMode it writes a module write whose first argument packs the index into the
		/// high 16 bits, for example Index 3 gives 3*65536+2 = 196610, followed by a CInsIndex
		/// assignment. Otherwise it returns null, which string concatenation treats as empty.
		/// </summary>
		static string AddInsSim(string Tab, int ChipIndex, MyIns m) {
			if(SimulateMode) {
				return Tab+"OS"+ChipIndex+".REMO_ModuleWrite( "+(m.Index*65536+2)+", 2 );\n"+
					Tab+"#.CInsIndex = "+m.Index+";\n"
					;
			}
			else
				return null;
		}

		/// <summary>
		/// Returns fixed declarations for three int32 and three bool scratch variables.
		/// </summary>
		static string LocalVarDefine() {
			string   ret = "";

			ret += "int32 D1;\n";
			ret += "int32 D2;\n";
			ret += "int32 D3;\n";

			ret += "bool B1;\n";
			ret += "bool B2;\n";
			ret += "bool B3;\n";

			return ret;
		}

		static string AddBoxCode(int ChipIndex, MyObjectList myModuleList) {
			string   ModuleName = null;
			string   TheModuleName = null;

			// BoardType stays null unless a control module name contains '-', or until the Nucleo
			// fallback below.
			AVRdude.BoardType = null;

			// VM is the chip name used when this chip has no control module.
			TheModuleName = "VM"; //For Simulate
			AVRdude.myAVRdudeSetForm.SetWarningImage(null);

			foreach(MyObject m in myModuleList) {
				if(m.ChipIndex != ChipIndex) continue;

				if(m is MyFileObject) {
					MyFileObject mfo = (MyFileObject)m;

					if(mfo != null && mfo.isControlModule) {
						// The first matching substring in MacroFilePath picks the debug UART; when
						// nothing matches it is 0. If there are several control modules, the last
						// one wins.
						if(mfo.MacroFilePath.IndexOf("nucleo411re") != -1) {
							DebugUART_ID = "2";
						}
						else if(mfo.MacroFilePath.IndexOf("STM32") != -1) {
							DebugUART_ID = "1";
						}
						else {
							DebugUART_ID = "0";
						}

						TheModuleName = mfo.ImageName;
						// Splits the image name on '-': "A-B" gives board "A" and chip "B". Any
						// parts after the second are ignored.
						if(TheModuleName.IndexOf("-")!= -1) {
							string[] br = TheModuleName.Split(new char[]{'-'});
							ModuleName = br[0];
							TheModuleName = br[1];

							//要下载到8芯端子标准控制板则统一为ISP
							if(AVRdude.tempISP) {
								AVRdude.BoardType = "ISP";
							}
							else {
								AVRdude.BoardType = ModuleName;
							}
						}

						// The control module is cast to HardModule, so it must be one.
						HardModule hm = (HardModule)mfo;
						// When the image list ends with ",w.png", its last entry is joined to
						// BasePath to give the warning image. Otherwise a "download:" system
						// message supplies a path under OS.SystemRoot.
						if(hm.ModuleImageList.EndsWith(",w.png")) {
							string[] br = hm.ModuleImageList.Split(new char[]{','});
							string   path = hm.BasePath+br[br.Length-1];
							AVRdude.myAVRdudeSetForm.SetWarningImage(path);
						}
						else {
							if(G.CGPanel != null && G.CGPanel.SysMes != null && G.CGPanel.SysMes.StartsWith("download:")) {
								string   path = OS.SystemRoot+G.CGPanel.SysMes.Remove(0, "download:".Length);
								AVRdude.myAVRdudeSetForm.SetWarningImage(path);
							}
						}
					}
				}
			}

			// With no '-' split found, the board defaults to Nucleo even when a control module
			// exists.
			if(ModuleName == null) {
				ModuleName = "Nucleo";
				AVRdude.BoardType = "Nucleo";
			}

			// DownType keeps the chip name from before the ControlPad or simulation switch to VM.
			string     DownType = TheModuleName;
			isVCC3_3 = false;
			cputype1 = TheModuleName;
			// cputype1 is "VM" only when no control module renamed the chip; any other name
			// becomes "AVR".
			if(cputype1 != "VM") {
				cputype1 = "AVR";
			}

			if(TheModuleName == "ControlPad" || SimulateMode) {
				TheModuleName = "VM";
			}

			string   DebugRun = "run";
			if(SimulateMode) DebugRun = "sim";

			string   MyRetData = "";
			// The default is 16 MHz. MINI8M and ISP2 use 8 MHz, and ISP1 uses 11059200 Hz.
			string   SYS_Freq = "16000000";

			if(ModuleName == "ISP") SYS_Freq = "16000000";
			if(ModuleName == "MINI8M") SYS_Freq = "8000000";
			if(ModuleName == "ISP1") SYS_Freq = "11059200";
			if(ModuleName == "ISP2") SYS_Freq = "8000000";

			// The tick defaults to 1. A real Nucleo build takes the panel's VEX_Tick and marks 3.3
			// V, and simulation without thread drive uses 10.
			int  tempTick = 1;
			if(!SimulateMode && ModuleName == "Nucleo") {
				tempTick = myModuleList.GPanel.VEX_Tick;
				isVCC3_3 = true;
			}
			if(SimulateMode && !G.ThreadDrive) {
				tempTick = 10;
			}

			// InitCode is appended to, not reset, so each call adds another SYS_Tick line.
			InitCode += "\t#.SYS_Tick = "+tempTick+";\n";

			MyRetData += "#define "+GetSysDefine("run")+" "+DebugRun+"\n";
			MyRetData += "#define "+GetSysDefine("board")+" "+ModuleName+"\n";
			MyRetData += "#define "+GetSysDefine("freq")+" "+SYS_Freq+"\n";
			MyRetData += "#define "+GetSysDefine("chip")+" "+TheModuleName+"\n";
			MyRetData += "#define "+GetSysDefine("cpu")+" "+DownType+"\n";
			MyRetData += "#define "+GetSysDefine("cpu1")+" "+cputype1+"\n";
			MyRetData += "#define "+GetSysDefine("voffset")+" "+myModuleList.GPanel.voffset+"\n";

			MyRetData += "#setcpu "+GetSysDefine("chip")+"\n";
			MyRetData += "#." + GetSysDefine("chip") + " = #.COM_MCU;\n";

			// SMOS is set only for chip names starting with "MCS", and the DRIVER OS type only for
			// MEGA8.
			SMOS = false;
			if(TheModuleName.StartsWith("MCS")) {
				SMOS = true;
			}

			if(TheModuleName == "MEGA8") {
				os_type = OS_Type.DRIVER;
			}
			else {
				os_type = OS_Type.DRIVER_TASK;
			}

			// Chip 0 returns the defines as they are; every other chip also gets a #resetcompiler
			// line.
			if(ChipIndex == 0) {
				return MyRetData;
			}

			MyRetData += "#resetcompiler\n";

			return MyRetData;
		}

		static string AddPreDefine() {
			return "#include <system"+OS.PATH_S+"predefine.txt>\n";
		}

		/// <summary>
		/// Resets the shared reference-code state and the resource list, then converts each module
		/// of this chip. A HardModule failure is reported and that module is skipped, while
		/// UIModule conversion has no catch. Debug, common reference, client and OS code are
		/// appended after that.
		/// </summary>
		static string ConvertCode(int ChipIndex, MyObjectList myModuleList, ref string ClientChannelName) {
			string   ret = null;
			string   ModuleCurrentIndex = null;

			CommonRefLoad   = "";
			CommonRefFunc1  = "";
			CommonRefFunc2  = "";

			// These accumulators start as a single separator character rather than empty.
			UsedCommonRefCode = ";";
			SYS_ServoID       = 0;
			HaseServo         = false;

			ProtocalNumber = 0;
			UsedMasterPort = ",";

			myModuleList.myResourceList.Clear();

			foreach(MyObject m in myModuleList) {
				if(m.ChipIndex != ChipIndex) continue;

				if(m is HardModule) {
					try {
						ret += ConvertOneModule(myModuleList, m.Index, ref ModuleCurrentIndex);
					}
					catch(Exception e) {
						Warning.BUG("<ConvertCode> 模块转换异常: "+m.Name+", "+myModuleList.ModuleList[m.Index].Name+" "+e.ToString());
					}
				}

				if(m is UIModule) {
					ret += ConvertOneControl(myModuleList, m.Index, ref ModuleCurrentIndex);
				}
			}

			if(DebugOpen) {
				// Uses the DebugUART_ID chosen by AddBoxCode from the control module.
				ret += "#define UART_NUMBER "+DebugUART_ID+"\n";
				ret += "SYS_Debug =\n";
				ret += @"#include <system\debug_v1\Pack.txt>"+"\n";
				ret += "SYS_Debug.SYS_FuncList = SYS_FuncList;\n";

				ret += GetAPI(myModuleList, true);
			}

			if(CommonRefLoad != "") {
				// With servos, each reference function body is closed with a brace before being
				// appended; without servos only the load code is added.
				if(HaseServo) {
					CommonRefFunc1 += "}\n";
					CommonRefFunc2 += "}\n";					
					ret += CommonRefLoad + CommonRefFunc1 + CommonRefFunc2;
				}
				else
					ret += CommonRefLoad;
			}

			string  TempClientChannelName = null;
			// ConvertClientGUI fills both channel names; the temporary one is passed to the OS
			// code, and the other goes back to the caller.
			string  ClientCode = ConvertClientGUI(ChipIndex, myModuleList, ref TempClientChannelName, ref ClientChannelName);

			ret += ConvertOSCode(ChipIndex, myModuleList, ModuleCurrentIndex, ClientCode, TempClientChannelName);

			return ret;
		}

		/// <summary>
		/// Joins this chip's code notes that have isCX set, each wrapped with its group name. The
		/// result is null when there are none.
		/// </summary>
		static string ConvertUserCode(int ChipIndex, MyObjectList myModuleList) {
			string   ret = null;

			foreach(MyObject m in myModuleList) {
				if(m.ChipIndex != ChipIndex) continue;

				if(m is n_GNote.GNote) {
					GNote gn = (GNote)m;
					if(gn.isCode && gn.isCX) {
						ret = ret + Group.GetFullName(gn.GroupMes, gn.Value) + "\n";
					}
				}			
			}

			return ret;
		}

		/// <summary>
		/// Takes the notes without isCX and adds no group wrapping, so their text is used exactly
		/// as written.
		/// </summary>
		public static string ConvertUserPythonCode(int ChipIndex, MyObjectList myModuleList) {
			string   ret = null;

			foreach(MyObject m in myModuleList) {
				if(m.ChipIndex != ChipIndex) continue;

				if(m is n_GNote.GNote) {
					GNote gn = (GNote)m;
					if(gn.isCode && !gn.isCX) {
						ret = ret + gn.Value + "\n";
					}
				}			
			}

			return ret;
		}

	}
}
