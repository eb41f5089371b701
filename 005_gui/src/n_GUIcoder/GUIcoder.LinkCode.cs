using System;
using System.Collections.Generic;
using n_MyObjectList;
using n_MyIns;
using n_Debug;
using n_MyObject;
using n_ImagePanel;
using n_GVar;
using n_MyFileObject;
using n_GroupList;


namespace n_GUIcoder
{
    public static partial class GUIcoder {

        /// <summary>
        /// Handles a port connection line. Field 1 is the module name, 2 the port name, 3 carries
        /// an optional "#colour" suffix, 4 and 5 are the target module and port, and 6 onward
        /// describe mid-port waypoints. An unknown module or port only raises a warning and leaves
        /// the line unapplied. The index is returned as is, so the line counts as one entry.
        /// </summary>
        static private int LinkConfig( MyObjectList myModuleList, n_MidPortList.MidPortList myMidPortList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_HardModule.HardModule myModule = (n_HardModule.HardModule)myModuleList.GetModuleFromName( ConfigLine[1] );
            if( myModule == null ) {
                Warning.BUG( "<连线配置> 未知的模块: " + ConfigLine[1] );
                return i;
            }

            n_HardModule.Port myPort = myModule.GetPort( ConfigLine[2] );
            if( myPort == null ) {
                Warning.BUG( "<连线配置> 未知的模块针脚: " + ConfigLine[2] );
                return i;
            }

            // An INTERFACE port links to a whole module instead of a port, so field 5 is not read
            // here.
            if( myPort.FuncName == "INTERFACE" ) {
                myPort.TargetModule = (n_HardModule.HardModule)myModuleList.GetModuleFromName( ConfigLine[4] );
            }
            else if( ConfigLine[4] != "*" ) {
                // If the target lookup yields null, GetPort throws NullReferenceException. If it
                // yields a non-HardModule, the cast throws InvalidCastException. Both are caught
                // here, TargetPort is not assigned, and the null check below then warns as well.
                try {
                    myPort.TargetPort = ( (n_HardModule.HardModule)myModuleList.GetModuleFromName( ConfigLine[4] ) ).GetPort( ConfigLine[5] );
                }
                catch {
                    Warning.BUG( "模块引脚连接异常: " + ConfigLine[4] + "." + ConfigLine[5] );
                }

                if( myPort.TargetPort == null ) {
                    Warning.BUG( "不存在的模块引脚: " + ConfigLine[4] + "." + ConfigLine[5] );
                }
            }

            // Everything after the first '#' must be an integer. For example "p#12" gives
            // ColorIndex 12. A non-numeric suffix makes int.Parse throw.
            int HashIndex = ConfigLine[3].IndexOf( '#' );
            if( HashIndex != -1 ) {
                string ColorIndexString = ConfigLine[3].Remove( 0, HashIndex+1 );
                myPort.ColorIndex = int.Parse( ColorIndexString );
            }

            // A line with only six fields has no waypoint data, so MidPortIndex and the mid-port
            // list are left untouched.
            if( ConfigLine.Length > 6 ) {
                int MidPortIndex = int.Parse( ConfigLine[6] );

                myPort.MidPortIndex = MidPortIndex;

                // SetList runs before any AddPort/AddExistPort call for this MidPortIndex, so the
                // points below are attached to the list it prepares.
                myMidPortList.SetList( MidPortIndex );

                // Each remaining field is either "&module,port" (two integer indexes of an
                // existing port to join) or "x,y" (a float waypoint). Fields are added in file
                // order.
                for( int j = 7; j < ConfigLine.Length; j++ ) {
                    if( ConfigLine[j].StartsWith( "&" ) ) {
                        string RelateModuleInfo = ConfigLine[j].Remove( 0, 1 );
                        string[] str = RelateModuleInfo.Split( ',' );
                        int RelateModuleIndex = int.Parse( str[0] );
                        int RelatePortIndex = int.Parse( str[1] );
                        myMidPortList.AddExistPort( MidPortIndex, RelateModuleIndex, RelatePortIndex );
                    }
                    else {
                        string[] str = ConfigLine[j].Split( ',' );
                        float x = float.Parse( str[0] );
                        float y = float.Parse( str[1] );
                        myMidPortList.AddPort( MidPortIndex, x, y );
                    }
                }
            }
           
            return i;
        }

        /// <summary>
        /// Adds one panel line from two "x,y" integer fields. For example "10,20" and "30,40"
        /// produce AddList(false, 10, 20, 30, 40).
        /// </summary>
        static private int CLineConfig( ImagePanel GPanel, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            string[] q = ConfigLine[1].Split(',');
            string[] w = ConfigLine[2].Split(',');

            int x = int.Parse( q[0] );
            int y = int.Parse( q[1] );
            int x1 = int.Parse( w[0] );
            int y1 = int.Parse( w[1] );

            GPanel.myCLineList.AddList( false, x,y,x1,y1 );

            return i;
        }

        /// <summary>
        /// Sets either the PreIns or the NextIns link of the instruction named in field 1 to the
        /// instruction named in field 4. Field 2 selects which link, and any other value only
        /// warns. This sets one direction only, so the reverse link comes from its own line.
        /// </summary>
        static private int LinkInsConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            MyIns Ins1 = (MyIns)myModuleList.GetModuleFromName( ConfigLine[1] );
            MyIns Ins2 = (MyIns)myModuleList.GetModuleFromName( ConfigLine[4] );

            if( ConfigLine[2] == "PreIns" ) {
                Ins1.PreIns = Ins2;
            }
            else if( ConfigLine[2] == "NextIns" ) {
                Ins1.NextIns = Ins2;
            }
            else {
                Warning.BUG("<LinkInsConfig> 未知的配置项: "+ConfigLine[2] );
            }

            return i;
        }

        /// <summary>
        /// Pairs a user-function instruction with its end marker in both directions. Setting
        /// CanLinked to false on the end stops it from being offered as a link target, as is also
        /// done for events but not for loop-type blocks.
        /// </summary>
        static private int LinkUserFunctionConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_UserFunctionIns.UserFunctionIns Ins = (n_UserFunctionIns.UserFunctionIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            EndIns.CanLinked = false;

            return i;
        }

        /// <summary>
        /// Same two-way start/end pairing as for user functions, applied to an event instruction.
        /// The end is again marked not linkable.
        /// </summary>
        static private int LinkEventConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_EventIns.EventIns Ins = (n_EventIns.EventIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            EndIns.CanLinked = false;

            return i;
        }

        /// <summary>
        /// Two-way pairing of a loop block with its end marker. Unlike the function and event
        /// handlers, CanLinked stays as it was.
        /// </summary>
        static private int LinkLoopConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_LoopIns.LoopIns Ins = (n_LoopIns.LoopIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// Two-way pairing of an ExtIns block with its end marker. CanLinked is left unchanged.
        /// </summary>
        static private int LinkExtConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_ExtIns.ExtIns Ins = (n_ExtIns.ExtIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// Two-way pairing of a forever block with its end marker. CanLinked is left unchanged.
        /// </summary>
        static private int LinkForeverConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_ForeverIns.ForeverIns Ins = (n_ForeverIns.ForeverIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// Two-way pairing of a while block with its end marker. CanLinked is left unchanged.
        /// </summary>
        static private int LinkWhileConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_WhileIns.WhileIns Ins = (n_WhileIns.WhileIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// Links an if-else block to its else marker. The marker's InsStart must point back to the
        /// IfElseIns, because LinkElseConfig later reads it.
        /// </summary>
        static private int LinkIfElseConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_IfElseIns.IfElseIns Ins = (n_IfElseIns.IfElseIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_ElseIns.ElseIns EndIns = (n_ElseIns.ElseIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.ElseIns = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// For an if-else block with no else branch: ElseIns is cleared and the end marker is
        /// attached directly to the if block.
        /// </summary>
        static private int LinkIfElseEndConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_IfElseIns.IfElseIns Ins = (n_IfElseIns.IfElseIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.ElseIns = null;
            Ins.InsEnd = EndIns;
            EndIns.InsStart = Ins;

            return i;
        }

        /// <summary>
        /// Requires LinkIfElseConfig to have run earlier for this else marker, since Ins.InsStart
        /// is dereferenced. The end marker is attached to both the else and the owning if block,
        /// and its InsStart points to the if block, not to the else.
        /// </summary>
        static private int LinkElseConfig( MyObjectList myModuleList, string[][] ConfigList, int i ) {

            string[] ConfigLine = ConfigList[i];

            n_ElseIns.ElseIns Ins = (n_ElseIns.ElseIns)myModuleList.GetModuleFromName(ConfigLine[1] );
            n_CondiEndIns.CondiEndIns EndIns = (n_CondiEndIns.CondiEndIns)myModuleList.GetModuleFromName(ConfigLine[4] );

            Ins.InsEnd = EndIns;
            Ins.InsStart.InsEnd = EndIns;
            EndIns.InsStart = Ins.InsStart;

            return i;
        }

        // <自动生成代码> 定义命令
        static private string AutoDefineCode( int ChipIndex, MyObjectList myModuleList ) {

            //所有的 芯片变量定义
            string DefineCode = null;

            //芯片图像和字库占用的内存
            int BufferLength = 0;

            // Only global variables on the requested chip contribute. DefineCode starts as null,
            // and C# concatenation treats null as empty, so the result stays null when nothing
            // matches.
            foreach( MyObject myObject in myModuleList ) {
                if( myObject is GVar ) {
                    GVar myGVar = (GVar)myObject;
                    if( myGVar.ChipIndex != ChipIndex ) continue;

                    // A non-empty StoreType is written as a prefix before whichever declaration
                    // form follows.
                    if( myGVar.StoreType != "" ) {
                        DefineCode += myGVar.StoreType + " ";
                    }

                    if( myGVar.isConst == false ) {
                        DefineCode += myGVar.VarType + " " + myGVar.Name + ";\n";
                    }
                    else if( myGVar.VarType == "int32" ) {
                        DefineCode += "const " + myGVar.VarType + " " + myGVar.Name + " = " + myGVar.Value + ";\n";
                    }
                    else if( myGVar.VarType == "fix" ) {
                        DefineCode += "const " + myGVar.VarType + " " + myGVar.Name + " = " + myGVar.Value + ";\n";
                    }
                    else if( myGVar.VarType == "Astring" ) {
                        // Astring and Rstring constants differ only in the element type of the
                        // code-space array, int8 versus uint8. Value is inserted verbatim as the
                        // initializer.
                        DefineCode += "[#.code int8*?] " + myGVar.Name + " = " + myGVar.Value + ";\n";
                    }
                    else if( myGVar.VarType == "Rstring" ) {
                        DefineCode += "[#.code uint8*?] " + myGVar.Name + " = " + myGVar.Value + ";\n";
                    }
                    else if( myGVar.VarType == "bitmap" || myGVar.VarType == "font" ) {

                        if( myGVar.Value != "" ) {
                            //去掉V1头信息
                            string InputData = myGVar.Value;

                            // "V1_RightDown" is 12 characters, so removing 13 also drops the one
                            // separator character that follows the header.
                            if( InputData.StartsWith( "V1_RightDown" ) ) {
                                InputData = InputData.Remove( 0, 13 );
                            }

                            DefineCode += "[#.code uint8*?] " + myGVar.Name + " =\n[\n" + InputData + "\n];\n";
                        }
                        else {
                            // A bitmap or font with no data becomes an icon allocated at start-up,
                            // so its creation call goes into InitCode instead of DefineCode.
                            DefineCode += "->struct GUI.icon " + myGVar.Name + ";\n";

                            int width = myGVar.BitmapWidth;
                            int height = myGVar.BitmapHeight;

                            InitCode += "\t" + myGVar.Name + " -> GUI.OS_CreateIcon( " + width + ", " + height + " );\n";

                            // Integer division rounds the height down to whole 8-pixel rows. For
                            // example, 128x64 adds 9 + 128*8 = 1033, and a height of 10 counts as
                            // one row.
                            BufferLength += ( 9 + width * ( height / 8 ) );
                        }
                    }
                    else if( myGVar.VarType == "music" ) {

                        string InputData = myGVar.Value;

                        // An empty value becomes "\n\n", which splits into three empty strings, so
                        // str[1] and str[2] exist below.
                        if( InputData == "" ) {
                            InputData = "\n\n";
                        }

                        string[] str = InputData.Split( new char[] { '\n' } );
                        str[1] += "255,";
                        str[2] += "255,";

                        int length = 6;

                        for( int j = 0; j < str[1].Length; j++ ) {
                            if( str[1][j] == ',' ) length++;
                        }

                        DefineCode += "[#.code uint8*?] " + myGVar.Name + " =\n[\n";
                        // The length is written low byte then high byte. For example, 300 gives
                        // 44,1.
                        DefineCode += "2,0,6,0," + length % 256 + "," + length / 256 + ",\n";

                        DefineCode += str[1] + "\n" + str[2] + "\n];\n";

                    }
                    else Warning.BUG( "<AutoDefineCode> 未处理的变量类型: " + myGVar.VarType );
                }
            }

            // The buffer-length assignment and constant are emitted only when at least one empty
            // bitmap/font was seen.
            if( BufferLength != 0 ) {
                DefineCode += "GUI.OS_BufferLength = GUI_OS_BufferLength;\n";
                DefineCode += "const int16 GUI_OS_BufferLength = " + BufferLength + ";\n";
            }

            return DefineCode;
        }
        //--------------------------------------------------------------------------------
        // <工具> 生成 用户代码
        public static string GetUserCode( bool c, int ChipIndex, MyObjectList myModuleList ) {

            // The user instructions are wrapped between the userspaceon and userspaceoff params.
            // The c argument does not affect the output.
            string Code = "#param userspaceon\n";

            foreach( MyObject myObject in myModuleList ) {
                // Only top-level event and user-function instructions are converted. Each one is
                // passed the chip index, and no chip filter is applied here.
                if( myObject is n_EventIns.EventIns || myObject is n_UserFunctionIns.UserFunctionIns ) {

                    if( myObject is n_UserFunctionIns.UserFunctionIns ) {
                        n_UserFunctionIns.UserFunctionIns UFIns = (n_UserFunctionIns.UserFunctionIns)myObject;
                        // A user function flagged as an event that has a Target is skipped.
                        if( UFIns.isEvent && UFIns.Target != null ) {
                            continue;
                        }
                    }

                    // CodePython selects the converter for every instruction in the pass.
                    if( CodePython ) {
                        Code += ConvertOneMyInsForPython( ChipIndex, (MyIns)myObject );
                    }
                    else {
                        Code += ConvertOneMyIns( ChipIndex, (MyIns)myObject );
                    }
                }
            }
            Code += "#param userspaceoff\n";

            return Code;

        }
        // <自动生成代码> 主任务循环
        static private string AutoFlowCode( int ChipIndex, MyObjectList myModuleList ,string ClientChannelName ) {

            // Starts from the dispatch loop. Only chip 0 then gets the user code appended. Every
            // other chip gets an extra closing brace instead.
            string FlowCode = SwitchLoopCode( ChipIndex, myModuleList, ClientChannelName);

            if( ChipIndex != 0 ) return FlowCode + "}\n";

            FlowCode += GetUserCode(true, ChipIndex, myModuleList );

            return FlowCode;
        }

        //--------------------------------------------------------------------------------

        //处理 switch-loop
        static string SwitchLoopCode( int ChipIndex, MyObjectList myModuleList ,string ClientChannelName) {

            // Both start as null and are concatenated as empty. If several control modules exist
            // on the chip, the last one seen names the watchdog call.
            string loopCode = null;
            string ControlModuleName = null;
            foreach( MyObject myModule in myModuleList ) {
                if( myModule.ChipIndex != ChipIndex ) continue;
                if( myModule is MyFileObject == false ) continue;
                MyFileObject myFileObject = (MyFileObject)myModule;

                if( myFileObject != null ) {
                    if( myFileObject.isControlModule ) {
                        ControlModuleName = myFileObject.Name;
                    }
                }

                string ModuleCode = "";
                // Each non-empty event slot i of a module becomes one flag test in the loop body.
                // Empty names are skipped.
                for( int i = 0; i < myFileObject.EventList.Length; i++ ) {

                    if( myFileObject.EventList[i][0] == "" ) continue;

                    // This is always 1, so each flag bit is cleared right after it tests set.
                    int isAutoClearEventFlag = 1;

                    // In DRIVER_TASK mode, each event gets its own resource counter and enable
                    // flag, and the flag starts true at init.
                    if( os_type == OS_Type.DRIVER_TASK ) {
                        DefineCode += "uint8 x_" + myFileObject.Name + "_" + i + "_ResCount;\n";
                        DefineCode += "bool " + myFileObject.GroupMes.GetFullName( myFileObject.EventList[i][0] ) + "_enable;\n";
                        InitCode += "\t" + myFileObject.GroupMes.GetFullName( myFileObject.EventList[i][0] ) + "_enable = true;\n";
                    }

                    // Events 0-31 map to bits of OS_EventFlag, and higher slots map to
                    // OS_EventFlag1 at i-32. For example, event 35 tests OS_EventFlag1.3.
                    if( i < 32 ) {
                        ModuleCode += "\t\tif( " + myFileObject.Name + ".OS_EventFlag." + i + "(bit) == 1 ) {\n";
                        if( isAutoClearEventFlag != 0 ) {
                            ModuleCode += "\t\t\t" + myFileObject.Name + ".OS_EventFlag." + i + "(bit) = 0;\n";
                        }
                    }
                    else {
                        ModuleCode += "\t\tif( " + myFileObject.Name + ".OS_EventFlag1." + ( i - 32 ) + "(bit) == 1 ) {\n";
                        if( isAutoClearEventFlag != 0 ) {
                            ModuleCode += "\t\t\t" + myFileObject.Name + ".OS_EventFlag1." + ( i - 32 ) + "(bit) = 0;\n";
                        }
                    }

                    // SMOS and DRIVER builds call the handler inline. Other modes start it as a
                    // task.
                    if( SMOS || os_type == OS_Type.DRIVER ) {
                        ModuleCode += "\t\t\t" + myFileObject.EventList[i][0] + "();\n";
                    }
                    else {

                        // The enable flag is named from the group-qualified handler name. With
                        // debugging on, the check also requires that the user code is not stopped.
                        string EnableString = myFileObject.GroupMes.GetFullName( myFileObject.EventList[i][0] ) + "_enable";
                        if( DebugOpen ) {
                            EnableString = "!SYS_Debug.StopUser && "+EnableString;
                        }

                        if( myFileObject.ImageName == "SYS_Sprite" ) {
                            ModuleCode += "\t\t\tif( " + EnableString + " && x_" + myFileObject.Name + "_" + i + "_ResCount == 0 ) {\n";
                        }
                        else {
                            ModuleCode += "\t\t\tif( " + EnableString + " && x_" + myFileObject.Name + "_" + i + "_ResCount == 0 ) {\n";
                        }


                        if( i < 32 ) {
                            if( isAutoClearEventFlag == 0 ) {
                                ModuleCode += "\t\t\t" + myFileObject.Name + ".OS_EventFlag." + i + "(bit) = 0;\n";
                            }
                        }
                        else {
                            if( isAutoClearEventFlag == 0 ) {
                                ModuleCode += "\t\t\t" + myFileObject.Name + ".OS_EventFlag1." + ( i - 32 ) + "(bit) = 0;\n";
                            }
                        }

                        // Binds the current task's e_res_count to this event's counter. A new task
                        // for the same event is created only while that counter is zero.
                        ModuleCode += "\t\t\t\tOS0.AppTCB[OS0.CurrentTaskIndex].e_res_count -> x_" + myFileObject.Name + "_" + i + "_ResCount;\n";

                        if( myFileObject.EventList[i][0] != "" ) {
                            // Only SYS_Sprite modules pass the new task id to their 设置事件ID_ member
                            // before the event is triggered.
                            string extString = myFileObject.Name + ".设置事件ID_( x_TempAddEvent ); ";
                            if( myFileObject.ImageName != "SYS_Sprite" ) {
                                extString = "";
                            }

                            ModuleCode += "\t\t\t\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr " + myFileObject.GroupMes.GetFullName( myFileObject.EventList[i][0] ) + " ); " + extString + "OS" + ChipIndex + ".TrigEvent( x_TempAddEvent );\n";
                        }
                        else {
                            ModuleCode += "\t\t\t\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr " + myFileObject.Name + "_" + myFileObject.EventList[i][myFileObject.GetLC()] + " ); OS" + ChipIndex + ".TrigEvent( x_TempAddEvent );\n";
                        }

                        ModuleCode += "\t\t\t}\n";
                    }
                    ModuleCode += "\t\t}\n";
                }

                // The control module's block is placed ahead of everything gathered so far, so its
                // events are tested first in each pass.
                if( myFileObject != null ) {
                    if( myFileObject.isControlModule ) {
                        loopCode = ModuleCode + loopCode;
                    }
                    else {
                        loopCode += ModuleCode;
                    }
                }
            }

            // Wraps the gathered tests in the dispatch label and the loop. The loop is closed at
            // the end of this method.
            loopCode = "\tdispatch:\n\tloop {\n" + loopCode;

            // The Python VM is started as a task using the same counter gating as events.
            // x_SYS_PYVM_ResCount is declared after the loop whether or not this block is emitted.
            if( G.ccode.ExistPython() ) {
                //执行python代码
                loopCode += "\t\tif( x_SYS_PYVM_ResCount == 0 ) {\n";
                loopCode += "\t\t\tOS0.AppTCB[OS0.CurrentTaskIndex].e_res_count -> x_SYS_PYVM_ResCount;\n";
                loopCode += "\t\t\tx_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr PYVM.Run );\n";
                loopCode += "\t\t\tOS" + ChipIndex + ".TrigEvent( x_TempAddEvent );\n";
                loopCode += "\t\t}\n";
            }

            //运行library
            foreach( MyObject myModule in myModuleList ) {
                if( myModule.ChipIndex != ChipIndex ) continue;
                if( myModule is MyFileObject == false ) continue;
                MyFileObject myFileObject = (MyFileObject)myModule;
                // Every module on this chip that has an OS_thread function gets a direct OS_thread
                // call in every loop pass.
                if( Contain( myFileObject, "function_", "OS_thread" ) ) {
                    loopCode += "\t\t" + myModule.Name + ".OS_thread();\n";
                }
            }

            if( SMOS == false ) {
                if( os_type == OS_Type.DRIVER_TASK ) {
                    loopCode += "\t\tOS" + ChipIndex + ".Schedule();\n";
                    if( DebugOpen ) {
                        loopCode += "\t\tSYS_Debug.Debug_loop();\n";
                        // Debug values are sent only when debugging is open and more than 100
                        // DebugTick units have passed, and the tick is reset each time.
                        loopCode += "\t\tif( SYS_Debug.Open && OS0.DebugTick > 100 ) {\n";
                        loopCode += "\t\t\tOS0.DebugTick = 0;\n";
                        loopCode += GetModuleMember( myModuleList );
                        loopCode += "\t\t}\n";
                    }
                }
            }
            if( os_type == OS_Type.DRIVER_TASK ) {
                // Only the control module's watchdog is cleared. Nothing is emitted when the chip
                // has none.
                if( ControlModuleName != null ) {
                    loopCode += "\t\t" + ControlModuleName + ".OS_ClearWatchDog();\n";
                }

                // Simulation builds end each loop pass with a syscmd instruction.
                if( SimulateMode ) {
                    loopCode += "\t\t#asm \"syscmd\"\n";
                }
            }
            loopCode += "\t}\n";
            loopCode += "}\n";

            loopCode += "uint8 x_SYS_PYVM_ResCount;\n";

            return loopCode;
        }

        /// <summary>
        /// Builds the send_data lines for debug output, across all modules with no chip filter.
        /// When isAuto is set, it also switches off DebugOpen on every file module and global
        /// variable it visits.
        /// </summary>
        static string GetModuleMember( MyObjectList myModuleList ) {

            string Code = "";

            foreach( MyObject myObject in myModuleList ) {

                if( myObject is MyFileObject ) {
                    MyFileObject myFileObject = (MyFileObject)myObject;
                    if(isAuto)     myFileObject.DebugOpen = false;

                    for( int i = 0; i < myFileObject.ElementList.Length; i++ ) {

                        // A function element qualifies when the third '_'-separated part of its
                        // kind is "debug" and its name does not start with "OS_". For example
                        // "function_x_debug" splits into function, x, debug. The emitted value is
                        // a call, hence the "()".
                        if( myFileObject.ElementList[i][1].StartsWith( "function_" ) && !myFileObject.ElementList[i][2].StartsWith( "OS_" ) ) {
                            string[] str = myFileObject.ElementList[i][1].Split( '_' );
                            if( str.Length >= 3 && str[2] == "debug" ) {
                                Code += AddValue( myObject.Index, myFileObject.Name + "." + myFileObject.ElementList[i][myFileObject.GetLC()] + "()" );
                            }
                        }

                        // var_ and linkvar_ elements use the same debug marker rule but are read
                        // as plain members. GetLC picks which column supplies the member name.
                        if( ( myFileObject.ElementList[i][1].StartsWith( "var_" ) || myFileObject.ElementList[i][1].StartsWith( "linkvar_" ) ) && !myFileObject.ElementList[i][2].StartsWith( "OS_" ) ) {
                            string[] str = myFileObject.ElementList[i][1].Split( '_' );
                            if( str.Length >= 3 && str[2] == "debug" ) {
                                Code += AddValue( myObject.Index, myFileObject.Name + "." + myFileObject.ElementList[i][myFileObject.GetLC()] );
                            }
                        }
                    }
                }

                if( myObject is n_GVar.GVar ) {
                    GVar myGVar = (GVar)myObject;
                    if(isAuto)     myGVar.DebugOpen = false;

                    // Among global variables, only int32 ones are sent.
                    if( "?" + myGVar.VarType == "?int32" ) {
                        Code += AddValue( myObject.Index, myGVar.Name );
                    }
                }
            }

            return Code;
        }

        /// <summary>
        /// Three tabs indent the line inside the DebugTick block emitted by SwitchLoopCode. The
        /// first argument is the object's Index.
        /// </summary>
        static string AddValue( int i, string Data ) {
            string Code = "\t\t\tSYS_Debug.send_data( " + i + ", " + Data + " );\n";
            return Code;
        }

    }
}
