/*
 * Turns one hardware module from the module list into generated source text: wiring assignments
 * for its ports and pin wires, constants and initialisers for its parameters, resource claims,
 * defines, include lines, simulation hooks and servo helper code. Errors are reported through the
 * shared ExistError, ErrorMessage and ErrorObject fields, and clashes and warnings go through
 * Warning. Statements that must run at start-up are appended to the caller's VarInit string
 * instead of the returned text. Other shared state is carried between calls for different modules:
 * UsedMasterPort, UsedCommonRefCode, CommonRefLoad, CommonRefFunc1, CommonRefFunc2, SYS_ServoID,
 * DebugOpen and the users recorded in the resource list.
 */
using System;
using System.Windows.Forms;
using n_GUIcoder;
using n_OS;
using n_ConstString;
using n_MyObject;
using n_MyObjectList;
using n_HardModule;
using n_HModCommon;
using n_Debug;

namespace n_GUIcoder
{
	using System;

	public static partial class GUIcoder
	{
		private static string ConvertOneModule(MyObjectList ml,int Index,ref string VarInit)
		{
			// 对某一个模块进行转换
			HardModule me = (HardModule)ml.ModuleList[Index];
			var res = ml.myResourceList;
			string tmp = null;		// 用来送出的代码

			string VVV,WWW;
			string UARTValue = null;
			int pindx;
			// Each port is either skipped, reported as unconnected, or turned into one assignment
			// line. Each error assignment replaces ErrorMessage, so only the last error found for
			// the module remains.
			for(pindx=0; pindx<me.PORTList.Length; pindx++)
			{
				// 完整性检查
				// 这个模块可能所有的管脚都被连接了(也可能没有), 现在检查一下
				// 只要有一个管脚没有连接, 说明这个模块没有完全被连接
				// 有的话, 生成代码

				if(me.PORTList[pindx].FuncName == ",GND,") continue;
				if(me.PORTList[pindx].FuncName == ",VCC,") continue;
				if(me.PORTList[pindx].FuncName == ",VCC3.3V,") continue;
				if(me.PORTList[pindx].FuncName == ",VCC6V-9V,") continue;
				if(me.PORTList[pindx].FuncName == ",VCCA,") continue;
				if(me.PORTList[pindx].FuncName == ",UNUSED,") continue;
				if(me.PORTList[pindx].FuncName == ",RESET,") continue;
				if(me.PORTList[pindx].FuncName == ",AREF,") continue;
				if(me.PORTList[pindx].FuncName == ",PULL,") continue;

				if(me.PORTList[pindx].ClientType == "MASTER")
				{
					continue;
				}

				// A port with neither a target port nor a target module is an error, except on the
				// "mbb" image and for the optional functions listed below.
				if(me.PORTList[pindx].TargetPort == null && me.PORTList[pindx].TargetModule == null)
				{
					// 这个端口没有连接, 错误
					if(me.ImageName != "mbb"
						&& me.PORTList[pindx].FuncName != ",LINE,"
						&& me.PORTList[pindx].FuncName != ",PULL,"
						&& me.PORTList[pindx].FuncName != ",C-Analog,"
						&& me.PORTList[pindx].FuncName != ",C-Digital,"
						&& me.PORTList[pindx].FuncName != ",UNUSED,"
					)
					{
						ExistError=true;
						ErrorMessage="模块 ["+me.Name+"] 的这个端口 ["+me.PORTList[pindx].Name+"] 需要连接到控制板的端口上.";
						ErrorObject = me;
					}
				}
				else
				{
					VVV = me.PORTList[pindx].Name;    // 本模块的端口
					// INTERFACE ports point at a whole module, so they read TargetModule; every
					// other connected port is expected to have a TargetPort with an Owner.
					if(me.PORTList[pindx].FuncName == "INTERFACE")
					{
						// 指向另外一个模块
						tmp += me.Name + "." + VVV  + " = " + me.PORTList[pindx].TargetModule.Name + ";\n";
					}
					else
					{
						WWW = me.PORTList[pindx].TargetPort.Owner.Name + "." + me.PORTList[pindx].TargetPort.Name;       // 和它相连模块的端口
						HardModule tog = (me.PORTList[pindx].TargetPort.Owner);

						if(tog.isControlModule)
						{
							string hererName = me.PORTList[pindx].TargetPort.Name;
							if(!IgnoreError && UsedMasterPort.IndexOf(","+hererName+",") != -1)
							{// 主控板的资源被重复占用了
								ExistError=true;
								ErrorMessage="模块 ["+me.Name+"] 的这个端口 ["+me.PORTList[pindx].Name+"] 所连接到的主板端口 ["+hererName+"] 已经被占用, 请更换为其他空闲的端口.";
								ErrorObject = me;
							}
							else
							{
								UsedMasterPort += hererName + ",";
							}
						}

						string type = null;
						// The serial group is taken from the text after ",RxD" in the board port's
						// function. For example ",RxD1,..." gives "1,...", whose first character
						// is '1'. The group is cleared when this module's own port is not RxD.
						int tmp1 = me.PORTList[pindx].TargetPort.FuncName.IndexOf(",RxD");
						if(tmp1 != -1)
						{
							type = me.PORTList[pindx].TargetPort.FuncName.Remove(0,tmp1+4);
							// 只需要RxD (移除 RxD)
							tmp1 = me.PORTList[pindx].FuncName.IndexOf(",RxD,");
							if(tmp1 == -1)
							{
								type = null;
							}
						}

						tmp1 = me.PORTList[pindx].TargetPort.FuncName.IndexOf(",TxD");
						if(tmp1 != -1)
						{
							type = me.PORTList[pindx].TargetPort.FuncName.Remove(0,tmp1+4);
							// 只需要TxD (移除 TxD)
							tmp1 = me.PORTList[pindx].FuncName.IndexOf(",TxD,");
							if(tmp1 == -1)
							{
								type = null;
							}
						}

						// A board port tagged ",UART," takes the group from its name after the
						// first four characters: "UART2" gives "2", and "UART" gives "" and falls
						// back to "0". This check runs last, so it overrides the RxD and TxD
						// results.
						tmp1 = me.PORTList[pindx].TargetPort.FuncName.IndexOf(",UART,");
						if(tmp1 != -1)
						{
							type = me.PORTList[pindx].TargetPort.Name.Remove(0,4);
							if(type == "")
							{
								type = "0";
							}
						}

						if(type != null)
						{
							string type_str = "";
							// 判断是哪个串口
							switch(type[0])
							{
							case '0':
								type_str = "0";
								break;
							case '1':
								type_str = "1";
								break;
							case '2':
								type_str = "2";
								break;
							case '3':
								type_str = "3";
								break;
							case '4':
								type_str = "4";
								break;

							case '5':
								type_str = "5";
								break;
							case '6':
								type_str = "6";
								break;
							case '7':
								type_str = "7";
								break;
							case '8':
								type_str = "8";
								break;
							case '9':
								type_str = "9";
								break;
							default:
								type_str = "0";
								break;
							}
							// The first serial port of the module fixes the group and emits
							// UART_NUMBER once. A later port on a different group, such as RX0
							// with TX1, is an error.
							if(UARTValue == null)
							{
								UARTValue = type_str;
								tmp += "#define UART_NUMBER " + UARTValue + "\n";
							}
							else
							{
								if(UARTValue != type_str)
								{
									ExistError = true;
									ErrorMessage = "模块 ["+me.Name+"] 的RX和TX引脚需要连接到主板同序号(同组)的串口引脚上, 不允许分开, 例如可连接到主板的 RX0和TX0, RX1和TX1... 但不允许分别连接到RX0和TX1";
									ErrorObject=me;
								}
							}

							// Here tmp1 still holds the ",UART," search, so this warning covers
							// fixed pins on group 0 that are wired through RxD or TxD. It is
							// skipped if the download form already holds a warning, so a module
							// with two such pins warns once.
							if(isAuto && me.PORTList[pindx].CanChange == false && tmp1==-1 && type_str=="0")
							{
								// 有两个针脚需要连接，这种情况下只提示一次
								if(n_AVRdude.AVRdude.myAVRdudeSetForm.ExistWarning() == false)
								{
									n_Debug.Warning.WarningMessage = "请注意, 此模块："+me.Name+"占用了主板的串口针脚, 由于主板下载程序也是通过串口通信, 两者会冲突. \n建议先拔掉此模块和实物主板的杜邦线, 等下载完成后, 再把它连接到实物主控板上.(程序界面的连线不需要断开)\n";
								}
							}
							// 0是出错指示串口
							if(me.PORTList[pindx].CanChange == false && type_str=="0")
							{
								if(DebugOpen) DebugOpen = false;
							}
						}
						tmp += me.Name + ".driver." + VVV + " = " + WWW + ";\n";
					}
				}
			}

			// Pin wires follow the same pattern as ports, but every unconnected non-power wire is
			// an error, with no exemptions.
			for(pindx=0; pindx<me.ZWireList.Length; pindx++)
			{
				// 完整性检查
				// 这个模块可能所有的管脚都被连接了(也可能没有), 现在检查一下
				// 只要有一个管脚没有连接, 说明这个模块没有完全被连接
				// 有的话, 生成代码

				if(me.ZWireList[pindx].ClientType == "MASTER")
				{
					continue;
				}

				if(me.ZWireList[pindx].FuncName == ",POWER,")
				{
					// 电源连接, 暂时忽略
					continue;
				}

				if(me.ZWireList[pindx].TargetPort == null && me.ZWireList[pindx].TargetModule == null)
				{
					// 这个端口没有连接, 错误
					ExistError=true;
					ErrorMessage="模块 ["+me.Name+"] 的这个针脚 ["+me.ZWireList[pindx].Name+"] 需要连接到控制板的针脚上.";
					ErrorObject = me;
				}
				else
				{
					if(me.ZWireList[pindx].FuncName == ",POWER,")
					{
						// 电源连接, 暂时忽略
						continue;
					}
					VVV = me.ZWireList[pindx].Name;    // 本模块的端口
					WWW = me.ZWireList[pindx].TargetPort.Owner.Name + "." + me.ZWireList[pindx].TargetPort.Name;       // 和它相连模块的端口
					tmp += me.Name + ".driver." + VVV + " = " + WWW + ";\n";
				}
			}

			// 配置
			// config/link data;

			// config/link/const--------------------

			int i;
			char[] ch = {'_'};

			// VarList rows hold the value in column 0 and a descriptor in column 1, split on '_'.
			// Part 0 is the kind, part 1 the type, and part 3 an optional "秒" unit. GetLC picks
			// the column holding the member name.
			for(i=0; i<me.VarList.Length; i++)
			{
				// 跳过改过的, 说明没有任何空的参数
				if(me.VarList[i][0] != "")
				{
					string[] buff = me.VarList[i][1].Split(ch);
					if((buff[0] + "_") == "linkconst_")
					{
						// A link constant assigns the member from a constant named Module_member,
						// which is declared just below.
						tmp += me.Name + "." + me.VarList[i][me.GetLC()] + " = " + me.Name + "_" + me.VarList[i][me.GetLC()] + ";\n";
						if(buff.Length>= 4 && buff[3]=="秒")
						{
							string str = null;
							// Seconds are scaled by FixScale and cast to int in a checked context.
							// A parse failure or overflow is caught and reported, and str stays
							// null, so the constant is emitted with no value.
							try
							{
								str=checked((int)(float.Parse(me.VarList[i][0])*ConstString.FixScale)).ToString();
							}
							catch
							{
								Warning.AddClashMessage("C: 模块[" + me.Name + "]的参数[" + me.VarList[i][me.GetLC()] + "]数据格式不正确: " + me.VarList[i][0]);
							}
							tmp += "const " + buff[1] + " " + me.Name + "_" + me.VarList[i][me.GetLC()] + " = " + str + ";\n";
						}
						else if(buff[1] == "fix" && me.VarList[i][0].IndexOf(".") == -1)
						{
							// fix类型, 样式
							string str = me.VarList[i][0] + ".0";
							tmp += "const " + buff[1] + " " + me.Name + "_" + me.VarList[i][me.GetLC()] + " = " + str + ";\n";
						}
						else
						{
							tmp += "const " + buff[1] + " " + me.Name + "_" + me.VarList[i][me.GetLC()] + " = " + me.VarList[i][0] + ";\n";
						}
					}
					else if((buff[0] + "_") == "linkvar_")
					{
						// Link variables become start-up assignments in VarInit rather than
						// constants, using the same seconds scaling as above.
						if(buff.Length>= 4 && buff[3]=="秒")
						{
							string str = null;
							try
							{
								str=checked((int)(float.Parse(me.VarList[i][0])*ConstString.FixScale)).ToString();
							}
							catch
							{
								Warning.AddClashMessage("V: 模块[" + me.Name + "]的参数[" + me.VarList[i][me.GetLC()] + "]数据格式不正确: " + me.VarList[i][0]);
							}
							VarInit += "\t" + me.Name + "." + me.VarList[i][me.GetLC()] + " = " + str + ";\n";
						}
						else
						{
							VarInit += "\t" + me.Name + "." + me.VarList[i][me.GetLC()] + " = " + me.VarList[i][0] + ";\n";
						}
					}
					else
					{
						Warning.BUG("未知的配置参数类型："+buff[0]);
					}
				}
				else
				{
					// 这个参数没有设置
					Warning.AddClashMessage("模块 [" + me.Name + "] 的参数 [" + me.VarList[i][me.GetLC()] + "] 需要进行设置");
				}
			}

			// 接口处理

			for(i=0; i<me.LinkInterfaceList.Length; i++)
			{
				// Column 0 holds the name of the linked target. An empty name only adds a clash
				// message and emits nothing.
				string LinkName = me.LinkInterfaceList[i][0];
				if(LinkName != "")
				{
					tmp += me.Name + "." + me.LinkInterfaceList[i][me.GetLC()] + " = " + LinkName + ";\n";
				}
				else
				{
					// 这个参数没有设置
					Warning.AddClashMessage("模块 [" + me.Name + "] 需要连接到目标设备才能运行");
				}
			}

			// 公共资源占用
			string MyRes;
			// Resource claims are skipped for the servo image, for a null list, and for a list
			// holding a single empty entry.
			if(me.ImageName != "servo"
				&& me.ResourceList != null
				&& !(me.ResourceList.Length==1 && me.ResourceList[0]=="")
			)
			{
				for(i=0; i<me.ResourceList.Length; i++)
				{
					MyRes = me.ResourceList[i];
					int ress = res.GetIndex(MyRes);
					if(ress == -1)
					{
						Warning.BUG("未知的资源名称: "+MyRes);
						continue;
					}
					// The EA resource only produces a warning and is then recorded without a clash
					// check. Any other resource already held by another module is a clash, except
					// USART, which can be shared.
					if(MyRes == "EA")
					{
						// DHT系列模块读取的时候, 关闭和打开中断会造成大约7ms的时延, AD转换相对安全(0.1ms)
						if(isAuto && res.ExistResUser != null)
						{
							Warning.WarningMessage += "[" + me.Name + "] 读取传感器数值的时候会反复关闭中断, 可能会影响 [" + res.ExistResUser + "] 使用的资源 <" + res.ExistRes + ">, "+"\n所以您应该降低传感器参数读取频率, 例如十秒钟读取一次. \n";
						}
					}
					else
					{
						// 如果需要开启中断的模块存在, 则AD等模块, 会有错误提示:
						if(isAuto && res.ExistEAUser != null && MyRes != "TIMER0" && me.ImageName == "NOT_EA")
						{
							Warning.WarningMessage += "[" + res.ExistEAUser + "] 读取传感器数值的时候会反复关闭中断, 可能会影响 [" + me.Name + "] 使用的资源 <" + MyRes + ">, "+"\n所以您应该降低传感器参数读取频率, 例如十秒钟读取一次. \n";
						}
						string ExResUser = res.GetUser(ress);
						if(ExResUser != null && MyRes != "USART")
						{
							Warning.AddClashMessage("[" + me.Name + "] 和 [" + ExResUser + "] 不能同时使用, 因为它们需要相同的资源 <" + MyRes +">");
							continue;
						}
					}

					if(MyRes != "EA")
					{
						string ExUser = res.GetUser(ress);
						if(ExUser != null && MyRes != "USART")
						{
							Warning.AddClashMessage("[" + me.Name + "] 和 [" + ExUser + "] 不能同时使用, 因为它们需要相同的资源 <" + MyRes +">");
							continue;
						}
					}

					// Recording the user here is what lets modules converted later detect a clash
					// with this one.
					res.SetUser(ress,me.Name, me.ImageName);
				}
			}
			// On the VM CPU type, any module that lists the AVR resource is reported as unusable.
			if(cputype1 == "VM" && me.ResourceList != null)
			{
				for(i=0; i<me.ResourceList.Length; i++)
				{
					MyRes = me.ResourceList[i];
					if(MyRes == "AVR")
					{
						Warning.AddClashMessage("[" + me.Name + "] 不能用于32位主板, 请删除此模块, 并在模块列表中找到附近的同类模块 (如超声波/扬声器等都有用于arduino和32位主板的对应版本)");
					}
					else
					{
						// 不是AVR专用模块.
					}
				}
			}

			// 检查模块用到的额外的IO端口
			if(me.ExtendValue != "")
			{
				if(me.ImageName == "SYS_Keyboard")
				{
					// 键盘模块不需要处理额外的端口
				}
				else
				{
					// Pin input and output modules are wired to the named IO block only in auto
					// mode. Other modules with an extra value get it as driver.Mem.
					if(me.ImageName == "SYS_PinInput")
					{
						// 连接电路图
						if(isAuto)
						{
							// 自动连接
							tmp += me.Name + ".driver.D0_DIR = #.SYS_CTCOM.IO." + me.ExtendValue + ".D0_DIR;\n";
							tmp += me.Name + ".driver.D0_PUL = #.SYS_CTCOM.IO." + me.ExtendValue + ".D0_PUL;\n";
							tmp += me.Name + ".driver.D0_IN = #.SYS_CTCOM.IO." + me.ExtendValue + ".D0_IN;\n";
						}
					}
					else if(me.ImageName == "SYS_PinOutput")
					{
						// 连接电路图
						if(isAuto)
						{
							tmp += me.Name + ".driver.D0_DIR = #.SYS_CTCOM.IO." + me.ExtendValue + ".D0_DIR;\n";
							tmp += me.Name + ".driver.D0_OUT = #.SYS_CTCOM.IO." + me.ExtendValue + ".D0_OUT;\n";
						}
					}
					else
					{
						// 连接电路图
						tmp += me.Name + ".driver.Mem = " + me.ExtendValue + ";\n";
					}
				}
			}
			else
			{
				// 没有设置额外IO端口的参数
				// 检查参数
				if((me.ImageName=="SYS_PinInput" || me.ImageName=="SYS_PinOutput") && isAuto)
				{
					ExistError = true;
					ErrorMessage = "模块 ["+ me.Name +"] 需要绑定目标芯片针脚, 请点击设置";
					ErrorObject = me;
				}
			}

			// 模块特殊参数
			if(me.ExtendValue1 != "")
			{
				VarInit += "\t" + me.Name + ".设置时间为_( " + me.ExtendValue1 + " );\n";
			}

			// define
			if(me.ConfigList != null)
			{
				tmp += HModCommon.GetDefine(me.ConfigList);
			}
			tmp += "#define " + GetSysDefine("language") + " " + me.Language + "\n";

			// 生成调用代码
			tmp += "public " + me.Name + " =\n";
			// The include path keeps only the text after the first space. User-path modules use
			// quotes, the rest use angle brackets.
			if(me.isUserPathMod)
				tmp += "#include \""+me.IncPackFilePath.Remove(0,me.IncPackFilePath.IndexOf(' ')+1) + "\"\n";
			else
				tmp += "#include <"+me.IncPackFilePath.Remove(0,me.IncPackFilePath.IndexOf(' ')+1) + ">\n";
			// The module's position in the list becomes its simulation ID.
			tmp += "const uint16 " + me.Name + "_simsurport_ID = " + Index + ";\n";
			tmp += me.Name + ".driver.ID = " + me.Name + "_simsurport_ID;\n";
			if(me.isCircuit)
			{
				tmp += "const int16 " + me.Name + "_circuit_ID = " + me.CC_ID + ";\n";
				tmp += me.Name + ".driver.CC_ID = " + me.Name + "_circuit_ID;\n";
			}

			if(SimulateMode)
			{
				// 仿真代码
				if(me.SimulateType == 2)
				{
					tmp += me.Name + "_simsurport.ID = " + me.Name + "_simsurport_ID;\n";
					tmp += me.Name + "_simsurport.driver = " + me.Name + ".driver;\n";

					tmp += "public " + me.Name + "_simsurport =\n";
					string SurFile = me.IncPackFilePath.Remove(0,me.IncPackFilePath.LastIndexOf('\\')+1);
					// Drops the last two characters of the file name, so "abc12" becomes "abc".
					SurFile = SurFile.Remove(SurFile.Length-2);
					// 默认文件夹中的代码
					tmp += "#include <" + me.IncBasePath.Remove(0,me.IncBasePath.IndexOf(' ')+1) + "driver\\" + SurFile + "_surport.txt>\n";
				}
				else if(me.SimulateType == 1)
				{
					// 没有仿真文件
				}
				else
				{
					ExistError = true;
					ErrorMessage = "很抱歉通知您, 这个模块暂时还不支持仿真: " + me.Name;
					ErrorObject = me;
				}
			}

			if(SimulateMode == false && me.CommonRefFile != null)
			{
				// UsedCommonRefCode is a semicolon-joined list, so each shared file is loaded once
				// per build. The name is recorded on every CPU type, but the include is only added
				// on AVR.
				if(UsedCommonRefCode.IndexOf(me.CommonRefFile) == -1)
				{
					if(cputype1 == "AVR")
					{
						CommonRefLoad += "#include <" + me.CommonRefFile + ">\n";
					}
					UsedCommonRefCode += me.CommonRefFile + ";";
					// The first AVR servo module opens the bodies of the two servo helper
					// functions; each servo module then adds its own lines inside them.
					if(me.CommonRefFile=="system\\CommonRef\\Servo.txt" && cputype1=="AVR")
					{
						// 构造SYS_Servo.OS_init();
						HaseServo = true;
						VarInit += "\tSYS_Servo.OS_init();\n";
						CommonRefFunc1 += "#param FUNCTION_USED\n";
						CommonRefFunc1 += "void SYS_Servo_Clear()\n";
						CommonRefFunc1 += "{\n";
						CommonRefFunc2 += "#param FUNCTION_USED\n";
						CommonRefFunc2 += "void SYS_Servo_SetPin()\n";
						CommonRefFunc2 += "{\n";
					}
				}
				if(me.CommonRefFile=="system\\CommonRef\\Servo.txt")
				{
					// 伺服处理
					if(cputype1 == "AVR")
					{
						// 伺服处理
						CommonRefFunc1 += "\t#." + me.Name + ".driver.D.D0_OUT = 0;\n";
						// Each servo gets the bit number SYS_ServoID, and sbrc/sbrs on r31 select
						// whether its output line is set to 1 or 0.
						CommonRefFunc2 += "\t#asm \"sbrc r31," + SYS_ServoID + "\"\n";
						CommonRefFunc2 += "\t#." + me.Name + ".driver.D.D0_OUT = 1;\n";
						CommonRefFunc2 += "\t#asm \"sbrs r31," + SYS_ServoID + "\"\n";
						CommonRefFunc2 += "\t#." + me.Name + ".driver.D.D0_OUT = 0;\n";
					}
					tmp += me.Name + ".driver.SERVO_ID = SYS_ServoID" + SYS_ServoID + ";\n";
					tmp += "const uint8 SYS_ServoID" + SYS_ServoID + " = " + SYS_ServoID + ";\n";
					// Incrementing after use gives each servo module its own numbered constant and
					// bit.
					SYS_ServoID++;
				}
			}

			// The result is never null, because the language define and include lines are always
			// appended.
			return tmp;
		}
	}
}
