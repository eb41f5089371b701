/*
 * VarToText turns a panel into two outputs: generated system code, kept in SysCode, and a returned
 * text of comment-line records that describe the workbench, map, components, wires and CLines.
 * TextToVar reads such text back through GetConfigFromText and hands each record to a matching
 * Config handler. It then calls SetFollowVisible, links file-module interfaces by name and centers
 * the view on the loaded content. Both directions share static state of the partial class, such as
 * t_GPanel, DefineCode, InitCode and the error fields, which the helper methods fill or read.
 */
using System;
using n_OS;
using n_UserFunctionIns;
using n_MidPortList;
using n_MyFileObject;
using n_MyIns;
using n_EventIns;
using n_Shape;
using n_CLineList;
using n_Head;
using n_ForeverIns;
using n_LoopIns;
using n_ExtIns;
using n_ElseIns;
using n_CondiEndIns;
using n_WhileIns;
using n_IfElseIns;
using n_WaitIns;
using n_FuncIns;
using n_SimPanel;
using n_HardModule;
using n_ImagePanel;
using n_Common;
using n_MyObject;
using n_VarList;
using n_MyObjectList;
using n_GUIset;
using n_GroupList;
using n_UIModule;

namespace n_GUIcoder
{
	public static partial class GUIcoder
	{
		#region 新GUIcoder.VarToText
		
		/// <summary>
		/// Works in two stages. First it builds the system code: C-style code through the
		/// Add/Convert helpers, or Python system code when in Python mode and not simulating. Then
		/// it builds and returns a config block in which each record is "//[tag] value," on its own
		/// line. When SaveProgram is set, the system code and the user program are placed ahead of
		/// that block.
		/// </summary>
		public static string VarToText(ImagePanel GPanel)
		{
			// Stores the panel in the shared static field so the helpers called below can reach it
			// without a parameter.
			t_GPanel = GPanel;
			//---------------------------------------------------------------------------
			ExistError = false;
			// Error and clash state is reset on every call, so messages from an earlier run do not
			// carry over. LoadStringLib is cleared so that the string library include at the end
			// is added only if a helper sets it during this run.
			ErrorMessage = null;
			ErrorObject = null;                                     //[GUInoError.Add]
			n_Debug.Warning.ClashMessage = null;
			LoadStringLib = false;

			// DebugOpen follows DebugOpenSet only when the library panel's lab type is '1'. It is
			// forced off again below when the current panel has fewer than 8 events.
			if (DebugOpenSet && n_ModuleLibPanel.MyModuleLibPanel.LabType == '1') {     //[O]Bug303万年船.Evt
				DebugOpen = true;
			} else {
				DebugOpen = false;
			}
            
			DebugUART_ID = "0";

			if (G.CGPanel != null) {
				if (G.CGPanel.EventNumber < 8) {
					DebugOpen = false;          //[O]R680,门禁卡.[v5.00]
				}
			}
			ClearControlList(GPanel);

			// A panel with RAM_Save below 2 and fewer than 8 events is raised to RAM_Save 2 and 8
			// events; for example 0 and 4 become 2 and 8, while RAM_Save 1 with 10 events is left
			// as is. The raised EventNumber is the value the config block writes later.
			if (GPanel.RAM_Save < 2) {
				if (GPanel.EventNumber < 8) {
					GPanel.RAM_Save = 2;
					GPanel.EventNumber = 8;
				}
			}

			string CodeString = "";

			// C-style generation runs outside Python mode, and also in Python mode while
			// simulating.
			if (!isPyMode || SimulateMode) {

				CodeString += AddPreDefine();

				string OS_VarInit_code = null;

				for (int n = 0; n < ControlNumber; n ++) {
					// DefineCode and InitCode are reset to their openings on each pass. Helpers
					// called below append to them, and they are emitted after the pass's module
					// code, so OS_VarInit is opened here and closed by the brace at the end of the
					// pass.
					DefineCode = "uint8 x_TempAddEvent;\n";
                    
					InitCode = "void OS_VarInit()\n{\n";

					// GroupReplace is on only while modules are converted, and it is turned off
					// again before the SMOS and define sections are written.
					MyObject.GroupReplace = true;

					CodeString += AddBoxCode(n, GPanel.myModuleList);

					// ConvertCode fills OS_VarInit_code by reference and AutoFlowCode reads it
					// afterwards, so these two calls must stay in this order.
					CodeString += ConvertCode(n, GPanel.myModuleList, ref OS_VarInit_code);

					if (n_GUIset.GUIset.UseOS) {
						CodeString += AutoFlowCode(n, GPanel.myModuleList, OS_VarInit_code);
					}

					// Net text from the CLine list is added only for auto, simulation or save
					// runs. When CLines exist, the init body also calls the comm init and C_Init.
					if (isAuto || SimulateMode || SaveProgram) {
						CodeString += GPanel.myCLineList.GetNet();

						if (GPanel.myCLineList.Exist) {
							InitCode += "\t#.SYS_CTCOM.Init();\n";
							InitCode += "\tC_Init();\n";
						}
					}
					//---------------------------------------------------------------------------
					CodeString += AutoDefineCode(n, GPanel.myModuleList);
					//---------------------------------------------------------------------------
					MyObject.GroupReplace = false;
					//-------------------
					if (SMOS) {
						// The bodies of OS_run and OS_run100us come from lists gathered during the
						// helper calls above, so they can only be emitted after those calls.
						CodeString += "void OS_run()\n";                                      //[SMOS]OS_run解析 
						CodeString += "{\n";
						CodeString += SMOS_OS_runList;
						CodeString += "}\n";

						CodeString += "void OS_run100us()\n";                                 //[SMOS]OS_run100us解析
						CodeString += "{\n";
						CodeString += SMOS_OS_run100usList;
						CodeString += "}\n";
					}

					// Output order for a pass: module code, SMOS run functions, DefineCode plus
					// SMOS defines, user code, then the OS_VarInit body from InitCode plus the
					// SMOS init.
					CodeString += DefineCode;

					if (SMOS) {
						CodeString += SMOS_OS_runDefine;
					}

					CodeString += "\n";

					CodeString += ConvertUserCode(n, GPanel.myModuleList);

					CodeString += InitCode;

					if (SMOS) {
						CodeString += SMOS_OS_runInit;
					}

					CodeString += "}\n";

					//---------------------------------------------------------------------------

					if (cputype1 == "AVR") {
						if (GPanel.RAM_Save > 0) {
							n_Interrupt.Interrupt.MaxNumber = 200;
						} else {
							n_Interrupt.Interrupt.MaxNumber = 200;
						}
					} else {
						n_Interrupt.Interrupt.MaxNumber = 200;
					}

				}
				// The string library include is appended once, after all passes, and only if some
				// helper set LoadStringLib.
				if (LoadStringLib) {
					CodeString += "#include <system\\CommonRef\\sys_string_lib.txt>\n\n";
				}
				//---------------------------------------------------------
			} else {
				//go to Python Mode
				CodeString += n_Py_GUIcoder.Py_GUIcoder.Py_GetSysCode(GPanel);
			}
			// SysCode keeps the generated code. From here on CodeString is reused for the config
			// text that is returned.
			SysCode = CodeString;


			//开始处理配置代码
            
			CodeString = "";
            
			CodeString += "//[图形界面],\n";
			CodeString += "//以下配置信息和程序代码由linkboy图形界面自动生成,请勿手动修改\n";
			CodeString += "//可在www.download-site.example下载最新版软件打开此文件\n\n";

			if (SaveProgram) {
				CodeString += SysCode + "\n" + GetUserProgram();
			}

			CodeString += "//-----------------------------------------------";
			CodeString += "\n";
			//-------------------------------------
			CodeString += "//[配置信息开始],\n";
			CodeString += "//[工作台],\n";
			// Workbench records start here. The RAM_Save record is always written as 0, whatever
			// the panel holds.
			CodeString += "//[语言] " + GPanel.myModuleList.Language + ",\n";
			CodeString += "//[模块放缩] " + HardModule.Scale + ",\n";
			CodeString += "//[软件加速] " + GPanel.voffset + ",\n";
			CodeString += "//[VEX驱动周期] " + GPanel.VEX_Tick + ",\n";
			CodeString += "//[RAM节约] 0,\n";
			CodeString += "//[隐藏导线] " + GPanel.HideLine + ",\n";
			CodeString += "//[隐藏名称] " + GPanel.HideName + ",\n";
			CodeString += "//[连线拟合] " + n_HardModule.Port.C_Rol + ",\n";
			CodeString += "//[事件池] " + GPanel.EventNumber + ",\n";
			CodeString += "//[界面类型] " + n_ModuleLibPanel.MyModuleLibPanel.LabType + ",\n";
			string mGMes = GPanel.mGroupList.GetConfig();
			if (mGMes != null) {
				CodeString += "//[分组] " + mGMes + "\n";
			}
			if (GPanel.OSPath != null) {
				CodeString += "//[操作系统] " + GPanel.OSPath + ",\n";
			}
			if (GPanel.SysMes != null) {
				CodeString += "//[系统信息] " + GPanel.SysMes + ",\n";
			}
			if (GPanel.UserMes != null) {
				// The user text is escaped so it fits on one record line: newlines become \n and
				// spaces become \s, so "a b" followed by a newline and "c" is written as a\sb\nc.
				CodeString += "//[用户信息] " + GPanel.UserMes.Replace("\n", "\\n").Replace(" ", "\\s") + ",\n";
			}
			CodeString += "//[版本号] 4.63.0818,\n";
			CodeString += "//[工作台结束],\n";
			//-------------------------------------
			CodeString += "//[地图],\n";
			// The map records come from static SimPanel state, not from the panel passed in. Path
			// and background image are written only when set; the other map records are always
			// written.
			if (SimPanel.MapImgFile != null) {
				CodeString += "//[路径] " + SimPanel.MapImgFile + ",\n";
			}
			if (SimPanel.BackIamgePath != null) {
				CodeString += "//[背景图] " + SimPanel.BackIamgePath + ",\n";
			}
			CodeString += "//[背景图属性] " + SimPanel.BackImgX + " " + SimPanel.BackImgY + " " + SimPanel.BackImgWidth + " " + SimPanel.BackImgHeight + ",\n";
			CodeString += "//[放大] " + SimPanel.MapDotNumber + ",\n";
			// The background color is written as three decimal channels: R, G and B.
			CodeString += "//[颜色] " + SimPanel.myBackColor.R + " " + SimPanel.myBackColor.G + " " + SimPanel.myBackColor.B + ",\n";
			CodeString += "//[CamMidX] " + SimPanel.BackCamMidX + ",\n";
			CodeString += "//[CamMidY] " + SimPanel.BackCamMidY + ",\n";
			CodeString += "//[CamAngle] " + SimPanel.BackCamAngle + ",\n";
			CodeString += "//[CamScale] " + SimPanel.BackCamZ + ",\n";
			CodeString += "//[宽度] " + SimPanel.UWidth + ",\n";                                //[Pie00289]地图编辑器
			CodeString += "//[高度] " + SimPanel.UHeight + ",\n";                               //[Pie00289]地图编辑器
			CodeString += "//[地图结束],\n";
			//-------------------------------------
			foreach (MyObject tempObject in GPanel.myModuleList) {
				if (tempObject is UIModule) {
					UIModule ctrlObject = (UIModule)tempObject;
					//---------------------
					string event_value = null;
					// In the event, parameter and interface tables, element 0 of each row is the
					// value and element 2 is the name. Rows with an empty value are skipped. Each
					// string starts null and concatenation treats null as empty, so a module with
					// no filled rows adds nothing.
					for (int n = 0; n < ctrlObject.EventList.Length; n ++) {
						if (ctrlObject.EventList[n][0] != "") {
							event_value += "//[事件] " + ctrlObject.EventList[n][2] + " -> " + ctrlObject.EventList[n][0] + ",\n";
						}
					}
					string var_value = null;
					for (int n = 0; n < ctrlObject.VarList.Length; n ++) {
						if (ctrlObject.VarList[n][0] != "") {
							var_value += "//[参数] " + ctrlObject.VarList[n][2] + " = " + ctrlObject.VarList[n][0] + ",\n";
						}
					}
					string tempInterface = null;
					for (int n = 0; n < ctrlObject.LinkInterfaceList.Length; n ++) {
						if (ctrlObject.LinkInterfaceList[n][0] != "") {
							tempInterface += "//[接口] " + ctrlObject.LinkInterfaceList[n][2] + " -> " + ctrlObject.LinkInterfaceList[n][0] + ",\n";
						}
					}
					string tempEX = null;
					// Extended properties are written only for names found in UIModuleEXList.
					// Colors are written as ARGB integers and the font through
					// Common.GetStringFromFont. Any name starting with "button+" writes
					// ExtendValue. Unknown names only raise a warning.
					if (ctrlObject.UIModuleEXList != null) {
						foreach (string EX in ctrlObject.UIModuleEXList) {
							if (EX == "背景颜色") {
								tempEX += "//[背景颜色] " + ctrlObject.BackColor.ToArgb() + ",\n";
							} else if (EX == "边框颜色") {
								tempEX += "//[边框颜色] " + ctrlObject.FrameColor.ToArgb() + ",\n";
							} else if (EX == "文字颜色") {
								tempEX += "//[文字颜色] " + ctrlObject.ForeColor.ToArgb() + ",\n";
							} else if (EX == "文字") {
								tempEX += "//[文字] " + ctrlObject.Text + ",\n";
							} else if (EX.StartsWith("button+")) {
								tempEX += "//[扩展参数] " + ctrlObject.ExtendValue + ",\n";
							} else if (EX == "字体") {
								tempEX += "//[字体] " + Common.GetStringFromFont(ctrlObject.TextFont) + ",\n";
							} else {
								n_Debug.Warning.BUG("<VarToText> 未处理的控件属性: " + EX);
							}
						}
					}
					//---------------------         

					CodeString += "//[组件],\n";
					CodeString += "//[组件路径] " + ctrlObject.IncPackFilePath + ",\n";
					CodeString += "//[名称] " + ctrlObject.Name + ",\n";
					CodeString += "//[语言] " + ctrlObject.Language + ",\n";
					CodeString += event_value;
					CodeString += var_value;
					CodeString += tempInterface;
					CodeString += tempEX;
					CodeString += "//[坐标] X = " + ctrlObject.SX + ",\n";
					CodeString += "//[坐标] Y = " + ctrlObject.SY + ",\n";
					// Width and height are saved only for GUI controls other than MachineArm.
					if (ctrlObject.isGUIControl() && ctrlObject.GetControlType() != "MachineArm") {
						CodeString += "//[尺寸] Width = " + ctrlObject.Width + ",\n";
						CodeString += "//[尺寸] Height = " + ctrlObject.Height + ",\n";
					}
					CodeString += "//[角度] " + ctrlObject.Angle + ",\n";
					CodeString += "//[组件结束],\n";
				} else {
					//文件模块
					string TempConfig = SaveConfig(tempObject);
					if (TempConfig != null) {
						CodeString += TempConfig;
					} else {
						n_Debug.Warning.BUG("<VarToText>解析图形界面时发现未知的类型: " + tempObject.GetType());
					}
				}
			}
			//---------------------
			if (GPanel != null) {
				// Called before the midpoint loops below, which clear isFirstMult on a shared
				// point the first time they write it.
				GPanel.myMidPortList.StartSwitch();
			}
			// This second pass writes port, Z-wire and instruction links. Because it follows every
			// component record, the loader reads all components before any link.
			foreach (MyObject tempObject in GPanel.myModuleList) {
				if (tempObject is HardModule) {
					HardModule tempHardModule = (HardModule)tempObject;
					for (int i = 0; i < tempHardModule.PORTList.Length; i ++) {
						if (tempHardModule.PORTList[i].TargetPort != null) {
							string ThisName = tempHardModule.PORTList[i].Name;
							string TargetName = tempHardModule.PORTList[i].TargetPort.Name;
							// A port whose ExtValue starts with '0', or that is changeable, VCC or
							// GND, is written as "#index" instead of by name; a GND port at index
							// 3 becomes "#3".
							bool isDot = tempHardModule.PORTList[i].ExtValue [0] == '0';
							bool isTargetDot = tempHardModule.PORTList[i].TargetPort.ExtValue [0] == '0';
							if (tempHardModule.PORTList[i].CanChange ||
								tempHardModule.PORTList[i].FuncName == ",VCC," ||
								tempHardModule.PORTList[i].FuncName == ",GND," ||   //[Debug.20170119]
								isDot
							) {
								ThisName = "#" + tempHardModule.PORTList[i].Index;
							}
							if (tempHardModule.PORTList[i].TargetPort.CanChange ||
								tempHardModule.PORTList[i].TargetPort.FuncName == ",VCC," ||
								tempHardModule.PORTList[i].TargetPort.FuncName == ",GND," ||//[Debug.20170119]
								isTargetDot
							) {
								TargetName = "#" + tempHardModule.PORTList[i].TargetPort.Index;
							}
							// Each record takes the form "module port ->#color targetModule
							// targetPort", optionally followed by a midpoint list index and its
							// points.
							string BName = tempHardModule.PORTList[i].TargetPort.Owner.Name + " " + TargetName;

							CodeString += "//[链接] ";
							CodeString += tempHardModule.Name;
							CodeString += " ";
							CodeString += ThisName;
							CodeString += " ->#";
							CodeString += tempHardModule.PORTList[i].ColorIndex;
							CodeString += " ";
							CodeString += BName;
							//------------------
							if (tempHardModule.PORTList[i].MidPortIndex != -1) {
								CodeString += " " + tempHardModule.PORTList[i].MidPortIndex;

								int MPI_Length = GPanel.myMidPortList.GetLength(tempHardModule.PORTList[i].MidPortIndex);
								for (int n = 0; n < MPI_Length; n ++) {
									MidPort mp = GPanel.myMidPortList.GetPoint(tempHardModule.PORTList[i].MidPortIndex, n);
									if (mp.MultPort > 1) {
										if (mp.isFirstMult) {
											mp.isFirstMult = false;
											mp.ListIndex = tempHardModule.PORTList[i].MidPortIndex;
											mp.Index = n;
											CodeString += " " + mp.X + "," + mp.Y;

										} else {
											CodeString += " " + "&" + mp.ListIndex + "," + mp.Index;
										}
									} else {                     
										CodeString += " " + mp.X + "," + mp.Y;
									}

								}
							}
							//------------------
							CodeString += ",\n";

						} else {
							// A port with no target but with bend points still gets a record, with
							// "* *" as its target, so the drawn wire is kept.
							if (tempHardModule.PORTList[i].MidPortIndex != -1) {
								string ThisName = tempHardModule.PORTList[i].Name;
								bool isDot = tempHardModule.PORTList[i].ExtValue [0] == '0';
								if (tempHardModule.PORTList[i].CanChange ||
									tempHardModule.PORTList[i].FuncName == ",VCC," ||
									tempHardModule.PORTList[i].FuncName == ",GND," ||   //[Debug.20170119]
									isDot
								) {
									ThisName = "#" + tempHardModule.PORTList[i].Index;
								}
								string BName = "* *";
								CodeString += "//[链接] ";
								CodeString += tempHardModule.Name;
								CodeString += " ";
								CodeString += ThisName;
								CodeString += " ->#";
								CodeString += tempHardModule.PORTList[i].ColorIndex;
								CodeString += " ";
								CodeString += BName;
								//------------------
								if (tempHardModule.PORTList[i].MidPortIndex != -1) {
									CodeString += " " + tempHardModule.PORTList[i].MidPortIndex;

									int MPI_Length = GPanel.myMidPortList.GetLength(tempHardModule.PORTList[i].MidPortIndex);
									for (int n = 0; n < MPI_Length; n ++) {
										MidPort mp = GPanel.myMidPortList.GetPoint(tempHardModule.PORTList[i].MidPortIndex, n);
										if (mp.MultPort > 1) {
											if (mp.isFirstMult) {
												mp.isFirstMult = false;
												mp.ListIndex = tempHardModule.PORTList[i].MidPortIndex;
												mp.Index = n;
												CodeString += " " + mp.X + "," + mp.Y;

											} else {
												CodeString += " " + "&" + mp.ListIndex + "," + mp.Index;
											}
										} else {                     
											CodeString += " " + mp.X + "," + mp.Y;
										}

									}
								}
								//------------------
								CodeString += ",\n";
							}

						}

						// A link to a whole module is written as a separate, simpler record that
						// uses the plain port name.
						if (tempHardModule.PORTList[i].TargetModule != null) {
							string BName = tempHardModule.PORTList[i].TargetModule.Name;
							CodeString += "//[链接] ";
							CodeString += tempHardModule.Name;
							CodeString += " " + tempHardModule.PORTList[i].Name + " -> " + BName;
							CodeString += ",\n";
						}

					}

					// Z wires use plain names at both ends, with no index form and no midpoints.
					for (int i = 0; i < tempHardModule.ZWireList.Length; i ++) {
						if (tempHardModule.ZWireList[i].TargetPort != null) {
							string BName = tempHardModule.ZWireList[i].TargetPort.Owner.Name + " " + tempHardModule.ZWireList[i].TargetPort.Name;
							CodeString += "//[链接] ";
							CodeString += tempHardModule.Name;
							CodeString += " " + tempHardModule.ZWireList[i].Name + " -> " + BName;
							CodeString += ",\n";
						}
						if (tempHardModule.ZWireList[i].TargetModule != null) {
							string BName = tempHardModule.ZWireList[i].TargetModule.Name;
							CodeString += "//[链接] ";
							CodeString += tempHardModule.Name;
							CodeString += " " + tempHardModule.ZWireList[i].Name + " -> " + BName;
							CodeString += ",\n";
						}
					}
				}

				// Instruction objects write their own link records through SaveInsLink.
				if (tempObject is MyIns) {
					MyIns myIns = (MyIns)tempObject;
					CodeString += SaveInsLink(myIns);
				}
			}

			//处理CLine
			for (int i = 0; i < GPanel.myCLineList.Length; i ++) {
				// Empty CLine slots are skipped. Each remaining line writes the coordinates of
				// both end ports.
				if (GPanel.myCLineList.CL_List[i] == null) {
					continue;
				}

				CPort c1 = GPanel.myCLineList.CL_List [i] [0];
				CPort c2 = GPanel.myCLineList.CL_List [i] [1];

				CodeString += "//[CLine] " + c1.X + "," + c1.Y + " " + c2.X + "," + c2.Y + ",\n";
			}

			CodeString += "//[配置信息结束],\n";

			return CodeString;
		}


		#endregion

		/// <summary>
		/// Runs after loading. It hides followers of EventIns and UserFunctionIns whose ShowFollow
		/// is false. It pairs each event-type UserFunctionIns with the first UserFunctionIns named
		/// by its tempTargetName, setting both Target fields. It registers object groups not yet
		/// listed, then collapses the groups named in tempGroupMes.
		/// </summary>
		public static void SetFollowVisible(MyObjectList mlist, ImagePanel CGPanel)
		{
			foreach (MyObject obj in mlist) {
				if (obj is EventIns) {
					EventIns EIObject = (EventIns)obj;
					// SetFollowVisible is called only when ShowFollow is false, so visible
					// followers are left untouched.
					if (!EIObject.ShowFollow) {
						EIObject.SetFollowVisible(EIObject.ShowFollow);
					}
				}

				if (obj is UserFunctionIns) {
					UserFunctionIns UFIObject = (UserFunctionIns)obj;
					if (!UFIObject.ShowFollow) {
						UFIObject.SetFollowVisible(UFIObject.ShowFollow);
					}
					if (UFIObject.isEvent) {
						foreach (MyObject item in mlist) {
							if (item is UserFunctionIns) {
								if (item.Name == UFIObject.tempTargetName) {
									UFIObject.Target = (UserFunctionIns)item;
									((UserFunctionIns)item).Target = UFIObject;
									break;
								}
							}
						}
					}

				}
				//---------
				if (obj.GroupMes != null) {
					if (CGPanel.mGroupList.FindGroup(obj.GroupMes) == null) {
						CGPanel.mGroupList.AddGroup(obj.GroupMes);
					}
				}
			}
			//
			if (CGPanel.tempGroupMes != null) {
				// tempGroupMes is a comma-separated list of GMes values. Each matching group is
				// collapsed and its display refreshed; for example, "A,B" collapses A and B and
				// leaves the others expanded.
				foreach (n_GroupList.Group item in CGPanel.mGroupList) {
					string[] strs = CGPanel.tempGroupMes.Split(',');
					foreach (string str in strs) {
						if (item.GMes == str) {
							item.Expand = false;
							item.RefreshExpandStatus(CGPanel);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Restores a panel from config text; null text does nothing. Element 0 of each record is
		/// its bracket tag. A handler returns the index the loop continues from, and the increment
		/// then moves one record further. An unknown tag only raises a ConfigError and advances by
		/// one.
		/// </summary>
		public static void TextToVar(ImagePanel vGPanel, MyObjectList myModuleList, MidPortList myMidPortList, string GUItext)
		{
			if (GUItext == null) {
				return;
			}                                          

			string[][] values = GetConfigFromText(GUItext);
			int i = 0;
			//----------     
			for (; i < values.Length; i ++) {
				switch (values[i][0]) {

				case "[工作台]":
					i = TableConfig(vGPanel, values, i);
					break;

				case "[地图]":      //[Pie00289]地图编辑器从这里接入
					i = MapConfig(myModuleList, values, i);
					break;

				case "[描述]":
					i = NoteConfig(myModuleList, values, i);
					break;

				case "[组件]":
					i = ModuleConfig(vGPanel, myModuleList, values, i);
					break;

				case "[变量]":
					i = VarConfig(myModuleList, values, i);
					break;
				//---------------------------
				case "[EventIns]":
					i = EventInsConfig(myModuleList, values, i);
					break;

				case "[ForeverIns]":
					i = ForeverInsConfig(myModuleList, values, i);
					break;

				case "[LoopIns]":
					i = LoopInsConfig(myModuleList, values, i);
					break;

				case "[ExtIns]":
					i = ExtInsConfig(myModuleList, values, i);
					break;

				case "[IfIns]":
					// The "[IfIns]" tag is handled by WhileInsConfig.
					i = WhileInsConfig(myModuleList, values, i);
					break;

				case "[IfElseIns]":
					i = IfElseInsConfig(myModuleList, values, i);
					break;

				case "[ElseIns]":
					i = ElseInsConfig(myModuleList, values, i);
					break;

				case "[CondiEndIns]":
					i = CondiEndInsConfig(myModuleList, values, i);
					break;

				case "[WaitIns]":
					i = WaitInsConfig(myModuleList, values, i);
					break;
                    
				case "[FuncIns]":
					i = FuncInsConfig(myModuleList, values, i);
					break;
				//------------------------
				case "[UserFunctionIns]":
					i = UserFunctionInsConfig(myModuleList, values, i);
					break;
				//------------------------
				case "[链接]":
					i = LinkConfig(myModuleList, myMidPortList, values, i);
					break;

				case "[CLine]":
					i = CLineConfig(vGPanel, values, i);
					break;

				case "[指令链接]":
					i = LinkInsConfig(myModuleList, values, i);
					break;

				case "[UserFunction结构链接]":
					i = LinkUserFunctionConfig(myModuleList, values, i);
					break;

				case "[Event结构链接]":
					i = LinkEventConfig(myModuleList, values, i);
					break;

				case "[Loop结构链接]":
					i = LinkLoopConfig(myModuleList, values, i);
					break;

				case "[Ext结构链接]":
					i = LinkExtConfig(myModuleList, values, i);
					break;

				case "[Forever结构链接]":
					i = LinkForeverConfig(myModuleList, values, i);
					break;

				case "[While结构链接]":
					i = LinkWhileConfig(myModuleList, values, i);
					break;

				case "[IfElse结构链接]":
					i = LinkIfElseConfig(myModuleList, values, i);
					break;

				case "[Else结构链接]":
					i = LinkElseConfig(myModuleList, values, i);
					break;

				case "[IfElseEnd结构链接]":
					i = LinkIfElseEndConfig(myModuleList, values, i);
					break;

				default:
					ConfigError("<配置类型解析> 未知的配置项: " + values[i][0]);
					break;
				}
			}
			//------------------
			SetFollowVisible(vGPanel.myModuleList, vGPanel);  //for EventIns and UserFunctionIns
			bool crossOK = vGPanel.myCLineList.GetCrossOK();

			//------------------
			foreach (MyObject item in vGPanel.myModuleList) {
				if (!(item is MyFileObject)) {
					continue;
				}
				MyFileObject floder = (MyFileObject)item;

				for (int n = 0; n < floder.LinkInterfaceList.Length; n ++) {
					if (floder.LinkInterfaceList [n] [0] != "") {
						string value = floder.LinkInterfaceList [n] [0];
						string toObject = value.Split('.')[0];
						string toInterface = value.Split('.')[1];
						bool linked = false;
						foreach (MyObject item2 in vGPanel.myModuleList) {
							if (!(item2 is MyFileObject)) {
								continue;
							}
							MyFileObject floder2 = (MyFileObject)item2;
							if (floder2.Name != toObject) {
								continue;
							}
							for (int i2 = 0; i2 < floder2.InterfaceList.Length; i2 ++) {
								if (floder2.InterfaceList [i2] [2] != toInterface) {
									continue;
								}
								try {
									// Outgoing ports sit after the module's own interface ports in
									// IPortList, so link n uses index InterfaceList.Length + n;
									// with 3 interfaces, link 0 uses port 3. An out-of-range index
									// only logs a warning, and the search still stops there.
									floder.IPortList [floder.InterfaceList.Length + n].TargetIPort = floder2.IPortList [i2];
								} catch {
									n_Debug.Warning.BUG("<TextToVar> 出现异常: + " + floder.InterfaceList.Length + "," + n + "," + floder.IPortList.Length);
								}
								linked = true;
								break;
							}
							if (linked) {
								break;
							}
						}

					}
				}
 
			}
            
			//--------------------------
			//镜头跳转，保持显示内容的中点为窗口中点
			float VarugeX = 0;
			float VarugeY = 0;
			float minX = 0;
			float minY = 0;
			float maxX = 0;
			float maxY = 0;
			float cenX = 0;
			float cenY = 0;

			// GetArea fills in the bounding box and center of all modules on the panel.
			Shape.GetArea(vGPanel, vGPanel.myModuleList, ref minX, ref minY, ref maxX, ref maxY, ref VarugeX, ref VarugeY, ref cenX, ref cenY);
			// The visible area is the panel minus a left column of 210 plus Head.ShowX, and minus
			// 53 pixels of height. StartX and StartY place the content's center at that area's
			// center. For example, with width 1210 and ShowX 0 the area is 1000 wide; content
			// spanning x 0 to 400 gives StartX = -(200 - 500 - 210) = 510.
			int ModuleList_w = 210 + Head.ShowX;
			int lastWidth = vGPanel.Width - ModuleList_w;
			int lastHeigh = vGPanel.Height - 53;// 工作区窗口减去模块列表&函数列表
			vGPanel.StartX = (int)(-((maxX + minX) / 2.0f - lastWidth / 2 - ModuleList_w));
			vGPanel.StartY = (int)(-((maxY + minY) / 2.0f - lastHeigh / 2 - 53.0f));
   
		}
	}
}
