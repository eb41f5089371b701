/*
 * Wraps each chip's compiled assembly text with startup code, interrupt vectors, a constant-data
 * segment and a runtime library read from disk, producing the final assembly source for that
 * target. LoadFile must run before Pack, because the per-CPU pack routines append the library
 * strings it fills. Pack sets the chip index in Config before each OncePack call, and OncePack
 * picks a per-CPU routine from the CPU name. Each routine emits its header, turns CodeData lines
 * of the form "type value,value,..." into data directives, jumps to the start function's label,
 * then appends the program and the library. Shared helpers turn numbers or symbol names into
 * little-endian byte lists.
 */
using System;
using System.Text;

namespace n_Box
{
    using n_AddressList;
    using n_CodeData;
    using i_Compiler;
    using n_Config;
    using n_CPUType;
    using n_ET;
    using n_FunctionList;
    using n_Interrupt;
    using n_OS;
    using n_VarList;
    using n_VarType;
    using n_VdataList;

    //为编译好的汇编代码加上各芯片的启动程序和库
    public static class Box
    {
        /// <summary>
        /// Upper bound on the vector slots AddInterruptFor_VM emits; its loop stops once this many
        /// lines have been written.
        /// </summary>
        private const int IntNumber = 31;
        /// <summary>
        /// Library text fields are filled by LoadFile and appended verbatim after the program by
        /// the matching pack routine; they stay null until LoadFile runs.
        /// </summary>
        private static string MCS51_Lib;	//MCS51库:MCS51_Lib
        private static string ATMEGA_Lib;	//   AVR:ATMEGA_Lib
        private static string SPCE061A_Lib;	//   SPCE:SPCE061A_Lib
        private static string CORTEX_M0_Lib;  //   CORTEX M0:CORTEX_M0_Lib
        private static string PC80X86_Lib;     //IA32:PC80X86_Lib
        private static string VM_Lib;  

        //载入库文件
        public static void LoadFile()
        {
            // Path is Config.Path_compiler + "CPU" + separator + chip folder + separator +
            // "asmlink.lst"; the other libraries follow the same pattern.
            MCS51_Lib = Compiler.OpenCompileFile(Config.Path_compiler + "CPU" + OS.PATH_S + "MCS51" + OS.PATH_S + "asmlink.lst");
            // Keeps only the text before the "\n<end>" marker, then strips newlines at both ends;
            // if the marker is missing, IndexOf gives -1 and Remove throws
            // ArgumentOutOfRangeException.
            MCS51_Lib = MCS51_Lib.Remove(MCS51_Lib.IndexOf("\n<end>")).Trim('\n');

            ATMEGA_Lib = Compiler.OpenCompileFile(Config.Path_compiler + "CPU" + OS.PATH_S + "ATMEGA" + OS.PATH_S + "asmlink.lst");
            ATMEGA_Lib = ATMEGA_Lib.Remove(ATMEGA_Lib.IndexOf("\n<end>")).Trim('\n');

            SPCE061A_Lib = Compiler.OpenCompileFile(Config.Path_compiler + "CPU" + OS.PATH_S + "SPCE061A" + OS.PATH_S + "asmlink.lst");
            SPCE061A_Lib = SPCE061A_Lib.Remove(SPCE061A_Lib.IndexOf("\n<end>")).Trim('\n');

            CORTEX_M0_Lib = Compiler.OpenCompileFile(Config.Path_compiler + "CPU" + OS.PATH_S + "CORTEX M0" + OS.PATH_S + "asmlink.lst");
            CORTEX_M0_Lib = CORTEX_M0_Lib.Remove(CORTEX_M0_Lib.IndexOf("\n<end>")).Trim('\n');

            // No library file is read for PC80X86; appending this null to a StringBuilder adds
            // nothing, so PC80X86_Pack emits no library text.
            PC80X86_Lib = null;

            VM_Lib = Compiler.OpenCompileFile(Config.Path_compiler + "CPU" + OS.PATH_S + "VM" + OS.PATH_S + "asmlink.lst");
            VM_Lib = VM_Lib.Remove(VM_Lib.IndexOf("\n<end>")).Trim('\n');
        }



        //将编译好的asmCode打包,转换为正确的启动程序
        //参数Source:编译好的汇编代码,和启动程序一起连接在一起才是用户想要的完整启动程序
        //返回值:经过转换后的汇编代码,现在正是用户想要的启动程序
        public static string[] Pack(string[] Source)
        {
            // The result is sized by Config.ChipNumber while the loop runs over Source.Length, so
            // Source must not be longer than ChipNumber; slots past Source.Length stay null.
            string[] OutSource = new string[Config.ChipNumber];
            for (int i = 0; i < Source.Length; i++)
            {
                // The Config calls inside OncePack take no chip argument, so this call is what
                // makes them read the current chip's settings.
                Config.SetChipIndex(i);
                OutSource[i] = OncePack(Source[i],i);
            }
            return OutSource;
        }


        //只打包一个芯片的程序
        public static string OncePack(string Program,int ChipIndex)
        {
            // -1 means no start function was set; the error is written but packing still goes on
            // and builds a label from that index.
            int MainIndex = Config.GetStartFunction();	//得到引导程序索引
            if (MainIndex == -1)	   		//检测异常
            {
                ET.WriteLineError(0, 0, "在源程序工程中应定义一个连接器指向起始函数(类似C语言中的main函数)");
            }
            // The label is the function prefix followed by the index, e.g. index 3 gives prefix +
            // "3", the same naming used by the interrupt jumps and GetStaticVarAddr.
            string MainLabel = Config.PreLabel.Function + MainIndex;

            string CPU = Config.GetCPU();
            // The prefix tests run before the switch so any "MEGA..." or "MCS..." model matches,
            // e.g. "MEGA2560" goes to ATMEGA_Pack; the other CPUs need an exact name.
            if (CPU.StartsWith("MEGA"))
            {
                return ATMEGA_Pack(MainLabel,Program);
            }
            if (CPU.StartsWith("MCS"))
            {
                return MCS51_Pack(MainLabel, Program);
            }
            switch (CPU)
            {
                case "SPCE061A":
                    return SPCE061A_Pack(MainLabel,Program);
                case "LPC1114":
                    return CORTEX_M0_Pack(MainLabel, Program);
                case "PC80X86":
                    return PC80X86_Pack(MainLabel,Program);
                case "VM":
                    return VM_Pack(MainLabel,Program);
                default:
                    // For an unknown CPU an error is shown and null is returned, and Pack stores
                    // that null for the chip.
                    ET.ShowError("<OncePack> 未知的芯片类型: " + Config.GetCPU());
                    return null;
            }
        }





        //MCS51库打包
        private static string MCS51_Pack(string MainLabel,string Program)
        {
            int VBaseIndex = VdataList.GetIndex(VarType.VBase);
            int VBase = VdataList.Get(VBaseIndex).StartAddress;
            int Number = AddressList.Number[VBaseIndex];
            // The stack pointer is set to the last address of the VBase area, e.g. StartAddress 48
            // with Number 16 gives 63.
            int StackSP = VBase + Number - 1;

            StringBuilder output = new StringBuilder("");

            // The reset vector at 0 jumps to _main, past the interrupt vectors placed at their own
            // org addresses.
            output.Append("org 0000h\n");
            output.Append("ljmp _main\n");
            output.Append(AddInterruptFor_MCS51() + "\n");

            // "org 100" is decimal; constant data is placed from here, ahead of the _main startup
            // code.
            output.Append("org 100\n");
            output.Append(Switch_MCS51_CodeData());
            output.Append("_main:\n");
            // Clear loop: r0 starts at 0, the first store hits address 0, and djnz then wraps r0
            // to 255 and counts down, so addresses 0, 255, 254 ... 1 are zeroed (256 bytes) before
            // it stops at 0.
            output.Append("mov r0,#0\n");
            output.Append("mov a,#0\n");
            output.Append("sysinit:\n");
            output.Append("mov @r0,a\n");
            output.Append("djnz r0,sysinit\n");
            output.Append("mov sp,#" + StackSP + "\n");
            output.Append("ljmp " + MainLabel + "\n");

            // The compiled program follows the startup code, then the library, and "end" closes
            // the source.
            output.Append(Program);

            output.Append(MCS51_Lib + "\n");

            output.Append("end\n");
            return output.ToString();
        }

        //ATMEGA库打包
        private static string ATMEGA_Pack(string MainLabel, string Program)
        {
            int VBaseIndex = VdataList.GetIndex(VarType.VBase);
            // VMaxAddr is the first address past static data, split into low byte SP1 and high
            // byte SP2; e.g. a max address of 419 gives 420, so SP1 = 164 and SP2 = 1.
            int VMaxAddr = AddressList.StaticMaxAddr[VBaseIndex] + 1;
            int SP1 = VMaxAddr % 256;
            int SP2 = VMaxAddr / 256;

            // ConstAddr is where the zero-fill below starts; EndAddress becomes the hardware stack
            // top.
            int ConstAddr = VdataList.Get(VBaseIndex).StartAddressConst;
            int SRAM_END = VdataList.Get(VBaseIndex).EndAddress;

            StringBuilder Output = new StringBuilder("");
            // Reset vector first, then the interrupt vectors, then code after the vector table.
            Output.Append(AddStartCode());
            Output.Append(AddInterruptFor_ATMEGA());

            //根据CPU型号确定中断向量表之后的起始地址
            if (Config.GetCPU() == "MEGA2560")
            {
                // Code after the vector table starts at 0x0080 on MEGA2560 and at 0x0040 on every
                // other ATMEGA model.
                Output.Append(".org 0x0080\n");
            }
            else
            {
                Output.Append(".org 0x0040\n");
            }

            Output.Append(Switch_ATMEGA_CodeData());

            Output.Append("fmain:\n");
            // Z (r31:r30) starts at ConstAddr, and each pass stores r26 = 0 with post-increment
            // until Z equals VMaxAddr, high byte compared first; e.g. ConstAddr 0x100 and VMaxAddr
            // 0x104 zero 0x100 to 0x103.
            Output.Append("ldi r31," + ConstAddr / 256 + "\n");
            Output.Append("ldi r30," + ConstAddr % 256 + "\n");
            Output.Append("ldi r26,0\n");
            Output.Append("finit0:\n");
            Output.Append("cpi r31," + SP2 + "\n");
            Output.Append("brne finit1\n");
            Output.Append("cpi r30," + SP1 + "\n");
            Output.Append("brne finit1\n");
            Output.Append("jmp finitok\n");
            Output.Append("finit1:\n");
            Output.Append("st z+,r26\n");
            Output.Append("jmp finit0\n");
            Output.Append("finitok:\n");
            // I/O addresses 0x3d and 0x3e are the AVR SPL and SPH registers, so the hardware stack
            // starts at SRAM_END.
            Output.Append("ldi r28," + (SRAM_END % 256) + "\n");//ATMEGA8 & 168
            Output.Append("out 0x3d,r28\n");
            Output.Append("ldi r28," + (SRAM_END / 256) + "\n");
            Output.Append("out 0x3e,r28\n");

            // The Y pair r29:r28 is loaded with VMaxAddr, the first address past static data,
            // before the start function is called.
            Output.Append("ldi r28," + SP1 + "\n");
            Output.Append("ldi r29," + SP2 + "\n");
            Output.Append("call " + MainLabel + "\n");
            // If the start function returns, control goes back to fmain, which clears memory and
            // calls it again.
            Output.Append("jmp fmain\n");

            Output.Append(Program);

            Output.Append(ATMEGA_Lib);
            return Output.ToString();
        }

        //SPCE061A库打包
        private static string SPCE061A_Pack(string MainLabel, string Program)
        {
            StringBuilder Output = new StringBuilder("");
            // Constant data comes first, then _main sets r0 and jumps to the start function; no
            // interrupt vectors are emitted for this CPU.
            Output.Append(Switch_SPCE061A_CodeData());
            Output.Append("_main:\n");
            Output.Append("r0 = 0x07ff\n");
            Output.Append("goto " + MainLabel + "\n");

            Output.Append(Program + "\n");

            Output.Append(SPCE061A_Lib);
            return Output.ToString();
        }


        //CORTEX M0打包
        private static string CORTEX_M0_Pack(string MainLabel, string Program)
        {
            StringBuilder Output = new StringBuilder("");


            Output.Append("	EXPORT __initial_sp\n");
            Output.Append("	AREA STACK, NOINIT, READWRITE, ALIGN=3\n");
            // 0x00000200 reserves 512 bytes of stack, and __initial_sp labels its top.
            Output.Append("Stack_Mem SPACE 0x00000200\n");//为STACK指定512Byte空间
            Output.Append("__initial_sp\n");
            Output.Append("	AREA RESET, DATA, READONLY\n");//设置区名为RESET，DATA用于定义数据区
            Output.Append("__Vectors\n");
            // The Cortex-M vector table holds the initial stack pointer in its first word and the
            // reset handler address in its second.
            Output.Append("	DCD __initial_sp\n");//初始化SP(堆栈指针)
            Output.Append("	DCD Reset_Handler\n");//复位时跳转到Main函数
            Output.Append("	AREA |.text|, CODE, READONLY\n");//设置区名为.text，CODE表示代码区，READONLY为只读区
            Output.Append("	ENTRY\n");
            Output.Append("Reset_Handler\n");
            // The reset handler branches straight to the start function; no constant-data segment
            // is emitted for this CPU.
            Output.Append("	b " + MainLabel + "\n");
            Output.Append(Program + "\n");
            Output.Append(CORTEX_M0_Lib);
            return Output.ToString();
        }

        //PC80X86库打包
        private static string PC80X86_Pack(string MainLabel, string Program)
        {
            int VBaseIndex = VdataList.GetIndex(VarType.VBase);
            // Static size plus the interrupt stack count plus 1, then 100000 more, e.g. 500 + 10 +
            // 1 = 511 becomes 100511; it is added to the static_data address to form ebx.
            int MaxAddr = AddressList.StaticMaxAddr[VBaseIndex] + Interrupt.GetStackNumber() + 1;
            MaxAddr = MaxAddr + 100000;

            StringBuilder Out = new StringBuilder("");
            Out.Append(".386\n");
            Out.Append(".model Flat,stdcall\n");
            Out.Append("option casemap:none\n");

            Out.Append(".data" + "\n");
            // Switch_PC80X86_CodeData always defines at least const_data0, which the startup code
            // loads into esi.
            Out.Append(Switch_PC80X86_CodeData());

            Out.Append(".data?\n");
            Out.Append("static_data_callback dd 1 dup(?)" + "\n");
            // static_data reserves 200000 uninitialised bytes, and edi is pointed at its start.
            Out.Append("static_data db 200000 dup(?)" + "\n");

            Out.Append(".code" + "\n");
            Out.Append("start:" + "\n");
            Out.Append("lea edi,static_data" + "\n");
            Out.Append("lea esi,const_data0" + "\n");
            Out.Append("mov ebx,edi" + "\n");
            Out.Append("add ebx," + MaxAddr + "\n");
            Out.Append("mov eax,0" + "\n");
            // static_data_callback is cleared to 0 before the jump to the start function.
            Out.Append("mov static_data_callback,eax" + "\n");
            Out.Append("jmp " + MainLabel + "\n");

            // PROTO lines for interface functions go in the code section ahead of the program so
            // its calls to them can be assembled.
            Out.Append(GetFunctionLink());

            Out.Append(Program + "\n");

            Out.Append(PC80X86_Lib);

            // "end start" ends the source and names start as the entry point.
            Out.Append("end start" + "\n");
            return Out.ToString();
        }


        //VM打包
        private static string VM_Pack(string MainLabel, string Program)
        {
            int VBaseIndex = VdataList.GetIndex(VarType.VBase);
            // Same sum as on PC80X86 without the 100000 extra; it is passed to the stack-setting
            // instruction.
            int MaxAddr = AddressList.StaticMaxAddr[VBaseIndex] + Interrupt.GetStackNumber() + 1;

            StringBuilder Out = new StringBuilder("");
            // The first instruction jumps over the vector slots and constant data to _main.
            Out.Append("跳转 _main\n");
            Out.Append(AddInterruptFor_VM());

            // Switch_VM_CodeData returns null when there is no data, and appending null adds
            // nothing.
            Out.Append(Switch_VM_CodeData());

            Out.Append("指令对齐\n");
            Out.Append("标号 _main\n");
            Out.Append("设置堆栈 " + MaxAddr + "\n");

            Out.Append("跳转 " + MainLabel + "\n");

            Out.Append(Program + "\n");

            Out.Append(VM_Lib);

            Out.Append("结束\n");
            return Out.ToString();
        }

        //MCS51读取CodeData
        private static string Switch_MCS51_CodeData()
        {
            // Each CodeData line is "type value" with a comma-separated value list; an empty
            // segment emits nothing.
            string Code = CodeData.GetSeg();
            if (Code == "")
            {
                return "";
            }

            StringBuilder Out = new StringBuilder("");

            //                                         类型   值
            string[] CodeDataLines = Code.TrimEnd('\n').Split('\n');

            for (int i = 0; i < CodeDataLines.Length; i++)//i是行
            {
                // A line without a space makes Split(' ')[1] throw, and a value containing spaces
                // is cut at the first one.
                string Type = CodeDataLines[i].Split(' ')[0];//uin8、int8
                string Value = CodeDataLines[i].Split(' ')[1];

                // uint8 values are written as given, as one db line.
                if (Type == "uint8")
                {
                    Out.Append("db ");
                    Out.Append(Value);
                    Out.Append("\n");
                }
                else if (Type == "uint16")
                {
                    // Each uint16 value is turned into two little-endian bytes and the pairs are
                    // joined with commas; any other type only reports an error and the loop moves
                    // on to the next line.
                    Out.Append("db ");
                    string[] Cut0 = Value.Split(',');
                    for (int j = 0; j < Cut0.Length; j++)//j是列
                    {
                        Out.Append(AddUint16(new string[] { Cut0[j] }));
                        if (j != Cut0.Length - 1)
                        {
                            Out.Append(",");
                        }
                    }
                    Out.Append("\n");
                }
                else
                {
                    ET.ShowError("<Switch_MCS51_CodeData> 暂不支持此类型的常量: " + Type);
                }
            }

            return Out.ToString();

        }




        //ATMEGA读取CodeData
        private static string Switch_ATMEGA_CodeData()
        {
            string Code = CodeData.GetSeg();
            if (Code == "")
            {
                return "";
            }

            StringBuilder Out = new StringBuilder("");
            string[] CodeDataLines = Code.TrimEnd('\n').Split('\n');
            for (int i = 0; i < CodeDataLines.Length; i++)//i是行
            {
                string Type = CodeDataLines[i].Split(' ')[0];//uin8、int8
                string Value = CodeDataLines[i].Split(' ')[1];

                // Bit values become bytes: 0 stays 0, 1 becomes 255, and anything above 1 reports
                // an error and is written as 0, e.g. "0,1,1" gives ".db 0,255,255".
                if (Type == "bool" || Type == "bit")
                {
                    Out.Append(".db ");
                    string[] Cut0 = Value.Split(',');
                    for (int j = 0; j < Cut0.Length; j++)//j是列
                    {
                        int Val = int.Parse(Cut0[j]);
                        if (Val > 1)
                        {
                            ET.ShowError("<Switch_ATMEGA_CodeData> 位类型解析出错: " + Val);
                            Val = 0;
                        }
                        if (Val == 1)
                        {
                            Val = 255;
                        }
                        Out.Append(Val.ToString());//打印出来的是10进制最合适
                        if (j != Cut0.Length - 1)
                        {
                            Out.Append(",");
                        }
                    }
                    Out.Append("\n");
                }
                else if (Type == "uint8" || Type == "int8")
                {
                    Out.Append(".db ");
                    Out.Append(Value);
                    Out.Append("\n");
                }
                else if (Type == "uint16" || Type == "int16")
                {
                    Out.Append(".db ");
                    string[] Cut0 = Value.Split(',');
                    // 16-bit values go through AddUint16 as two bytes each, low byte first.
                    Out.Append(AddUint16(Cut0));
                    Out.Append("\n");
                }
                else if (Type == "uint32" || Type == "int32" || Type == "fix")
                {
                    Out.Append(".db ");
                    string[] Cut0 = Value.Split(',');
                    Out.Append(AddUint32(Cut0));
                    Out.Append("\n");
                }
                else
                {
                    ET.ShowError("<Switch_ATMEGA_CodeData> 暂不支持此类型的常量: " + Type);
                }
            }
            return Out.ToString();

        }



        //SPCE061A读取CodeData
        private static string Switch_SPCE061A_CodeData()
        {
            string Code = CodeData.GetSeg();
            if (Code == "")
            {
                return "";
            }

            StringBuilder Out = new StringBuilder("");
            string[] CodeDataLines = Code.TrimEnd('\n').Split('\n');
            for (int i = 0; i < CodeDataLines.Length; i++)//i是行
            {
                // Type is read but not checked; every line becomes a .dw line with its values
                // copied as given.
                string Type = CodeDataLines[i].Split(' ')[0];//uin8、int8
                string Value = CodeDataLines[i].Split(' ')[1];
                Out.Append(".dw ");
                Out.Append(Value);
                Out.Append("\n");
            }
            return Out.ToString();
        }


        //读取CodeData
        private static string Switch_PC80X86_CodeData()
        {
            string Code = CodeData.GetSeg();
            if (Code == "")
            {
                // With no constant data, a single byte is still defined so the const_data0 label
                // loaded by the startup code exists.
                return "const_data0 db 0\n";
            }

            StringBuilder Out = new StringBuilder("");
            string[] CodeDataLines = Code.TrimEnd('\n').Split('\n');
            // RowIndex advances once per line, so line N is labelled const_dataN.
            int RowIndex = 0;//行标
            for (int i = 0; i < CodeDataLines.Length; i++)//i是行
            {
                string Type = CodeDataLines[i].Split(' ')[0];//uin8、int8
                string Value = CodeDataLines[i].Split(' ')[1];
                string PreString = null;

                // uint8, uint16 and uint32 map to db, dw and dd; for any other type an error is
                // shown and PreString stays null, so nothing is printed in the directive's place.
                switch (Type)
                {
                    case "uint8":
                        PreString = "db";
                        break;
                    case "uint16":
                        PreString = "dw";
                        break;
                    case "uint32":
                        PreString = "dd";
                        break;
                    default:
                        ET.ShowError("未知的汇编code代码类型: " + Type);
                        break;
                }

                string[] Cut0 = Value.Split(',');

                Out.Append("const_data" + RowIndex + " " + PreString + " ");
                for (int j = 0; j < Cut0.Length; j++)//j是列
                {
                    Out.Append(Cut0[j]);
                    // After every 40th value a new line with the same directive starts instead of
                    // a comma, e.g. 41 values give 40 on the first line and 1 on the next.
                    if (j % 40 == 39)//40个数据就换下一行
                    {
                        Out.Append("\n" + PreString + " ");
                    }
                    else
                    {
                        if (j != Cut0.Length - 1)	//只要不是最后一个值,则继续打印","分开
                        {
                            Out.Append(",");
                        }
                    }
                }

                Out.Append("\n");
                RowIndex++;
            }
            return Out.ToString();
        }

        //读取CodeData
        private static string Switch_VM_CodeData()
        {
            string Code = CodeData.GetSeg();
            if (Code == "")
            {
                // Unlike the other converters, this one returns null rather than "" when there is
                // no data.
                return null;
            }

            StringBuilder Out = new StringBuilder("");
            string[] CodeDataLines = Code.TrimEnd('\n').Split('\n');
            for (int i = 0; i < CodeDataLines.Length; i++)//i是行
            {
                string Type = CodeDataLines[i].Split(' ')[0];//uin8、int8
                string Value = CodeDataLines[i].Split(' ')[1];

                string[] Cut0 = Value.Split(',');

                // Every line starts with "CODE "; 8-bit values are copied, and 16- and 32-bit
                // values are split into bytes.
                Out.Append("CODE ");
                if (Type == "uint8" || Type == "int8")
                {
                    for (int j = 0; j < Cut0.Length; j++)//j是列
                    {
                        Out.Append(Cut0[j]);
                        if (j != Cut0.Length - 1)
                        {
                            Out.Append(",");
                        }
                    }
                    Out.Append("\n");
                }
                else if (Type == "uint16" || Type == "int16")
                {
                    Out.Append(AddUint16(Cut0));
                    Out.Append("\n");
                }
                else if (Type == "uint32" || Type == "int32" || Type == "fix")
                {
                    Out.Append(AddUint32(Cut0));
                    Out.Append("\n");
                }
                else
                {
                    ET.ShowError("<Switch_VM_CodeData> 暂不支持此类型的常量: " + Type);
                }
            }
            return Out.ToString();

        }






        //CodeData增加uint16值<小尾端>
        private static string AddUint16(string[] cut)
        {
            // Each value becomes two bytes, low first, e.g. 4660 (0x1234) gives "52,18"; a symbol
            // becomes "&LName,&HName". Out starts null, so an empty array returns null.
            string Out = null;
            for (int i = 0; i < cut.Length; i++)
            {
                string Name = null;
                // GetStaticVarAddr sets Name only for symbols, so a non-null Name tells the label
                // case apart from a number.
                long s = GetStaticVarAddr(cut[i], ref Name);
                if (Name != null)
                {
                    Out += "&L" + Name;
                    Out += ",";
                    Out += "&H" + Name;
                }
                else
                {
                    Out += (s % 256).ToString();
                    Out += ",";
                    Out += (s / 256).ToString();
                }

                if (i != cut.Length - 1)
                {
                    Out += ",";
                }
            }
            return Out;
        }


        //CodeData增加uint32值<小尾端>
        private static string AddUint32(string[] cut)
        {
            // Each value becomes four bytes, low first, e.g. 1000000 (0x000F4240) gives
            // "64,66,15,0"; a symbol gives its &L, &H and &E bytes followed by a literal 0.
            string Out = null;
            for (int i = 0; i < cut.Length; i++)
            {
                string Name = null;
                long s = GetStaticVarAddr(cut[i], ref Name);
                if (Name != null)
                {
                    Out += "&L" + Name;
                    Out += ",";
                    Out += "&H" + Name;
                    Out += ",";
                    Out += "&E" + Name;
                    Out += ",";
                    Out += "0";
                }
                else
                {
                    Out += (s % 256).ToString();
                    Out += ",";
                    // Dividing by 256 after each byte shifts the next byte down into the low 8
                    // bits.
                    s /= 256;
                    Out += (s % 256).ToString();
                    Out += ",";
                    s /= 256;
                    Out += (s % 256).ToString();
                    Out += ",";
                    s /= 256;
                    Out += (s % 256).ToString();
                }
                if (i != cut.Length - 1)
                {
                    Out += ",";
                }
            }
            return Out;
        }








        /*****************************************************
         * 获得静态区变量的地址或者标号
         * ***************************************************/
        private static long GetStaticVarAddr(string Name0, ref string label)
        {
            // Text without "#" is parsed as a decimal number, so anything else throws. With "#"
            // the name is looked up and either an address is returned or label is set and 0 is
            // returned. The caller must pass label as null to tell the two cases apart.
            long Out = 0;
            if (Name0.StartsWith("#"))
            {
                string Name = Name0.Remove(0, 1);
                bool s_isW0 = false;

                //变量在基址寄存器值上加某偏移值返回实际地址
                if (Name0.StartsWith("#addrw0+"))
                {
                    Name = Name0.Remove(0, 8);
                    s_isW0 = true;
                }

                //是变量
                int VarIndex = VarList.GetStaticIndex(Name);
                // Lookup order is static variable, then function (giving the function label), then
                // the bare name used as a label.
                if (VarIndex == -1)
                {
                    //不是变量时先查找函数
                    int FunIndex = FunctionList.GetIndex(Name);
                    if (FunIndex != -1)
                    {
                        label = Config.PreLabel.Function + FunIndex;
                    }
                    else
                    {
                        //标号
                        label = Name;
                    }
                }
                else
                {
                    // CODE-store variables get 0x10000 added to their address, e.g. address "300"
                    // gives 65836.
                    if (VarType.StoreTypeisVcode(VarList.Get(VarIndex).Type))//CODE变量:加上0x10000的偏移
                    {
                        Out = 0x10000 + Int64.Parse(VarList.Get(VarIndex).Address);
                    }
                    else//正常变量
                    {
                        Out = Int64.Parse(VarList.Get(VarIndex).Address);
                    }
                    //屏蔽得到addrw0
                    if (s_isW0)
                    {
                        // The addrw0 form keeps only the low 16 bits, which drops the 0x10000 CODE
                        // offset again, e.g. 65836 becomes 300.
                        Out &= 0xffff;
                    }
                }
            }
            else
            {
                Out = Int64.Parse(Name0);
            }
            return Out;
        }





        //8051全型号通用,AT89c51
        private static string AddInterruptFor_MCS51()
        {
            // Each entry is "address functionIndex"; the address text is copied as given into org,
            // followed by an ljmp to that function's label. A null set emits nothing.
            string[] ss = Interrupt.GetSet();
            StringBuilder Out = new StringBuilder("");
            if (ss != null)
            {
                for (int n = 0; n < ss.Length; n++)
                {
                    string[] cut = ss[n].Split(' ');
                    Out.Append("org " + cut[0] + "\n" + "ljmp " + Config.PreLabel.Function + cut[1] + "\n");
                }
            }
            return Out.ToString();
        }

        //AVR单片机通用方式
        private static string AddInterruptFor_ATMEGA()
        {
            string[] ss = Interrupt.GetSet();
            StringBuilder Out = new StringBuilder("");
            if (ss != null)
            {
                for (int i = 0; i < ss.Length; i++)
                {
                    string[] cut = ss[i].Split(' ');
                    int addr = int.Parse(cut[0]);

                    // Models with short interrupt addresses use rjmp and the others use jmp, the
                    // same choice AddStartCode makes for the reset vector.
                    if (CPUType.isShortInterruptAddr(Config.GetCPU()))
                    {
                        Out.Append(".org " + addr + "\n" + "rjmp " + Config.PreLabel.Function + cut[1] + "\n");
                    }
                    else
                    {
                        Out.Append(".org " + addr + "\n" + "jmp " + Config.PreLabel.Function + cut[1] + "\n");
                    }
                }
            }
            return Out.ToString();
        }


        //SPCE061A单片机
        private static string AddInterruptFor_SPCE061A()
        {
            return null;
        }


        //VM虚拟机通用方式,未用的中断向量填入空跳转
        private static string AddInterruptFor_VM()
        {
            string[] ss = Interrupt.GetSet();
            StringBuilder o = new StringBuilder("");
            int BlankIndex = 0;
            int MaxTime = 0;

            // Emits up to IntNumber slots. Entry addresses are 1-based slot numbers and must be in
            // ascending order, and gaps are filled with unused-vector lines. E.g. entries "3 5"
            // and "5 7" give blank, blank, jump to function 5, blank, jump to function 7, then
            // blanks up to 31 slots. A null set gives 31 blank slots.
            for (int n = 0; n < IntNumber; n++)
            {
                if (ss == null || n >= ss.Length)
                {
                    o.Append("中断未用跳转\n");
                    MaxTime++;
                    if (MaxTime == IntNumber)
                    {
                        break;
                    }
                }
                else
                {
                    string[] cut = ss[n].Split(' ');
                    int addr = int.Parse(cut[0]);
                    // BlankIndex counts the gap slots already written, so num minus n is how many
                    // blanks are still needed before this entry's slot.
                    int num = addr - 1 - BlankIndex;
                    for (int i = n; i < num; i++)
                    {
                        o.Append("中断未用跳转\n");
                        MaxTime++;
                        BlankIndex++;
                    }
                    o.Append("跳转 " + Config.PreLabel.Function + cut[1] + "\n");
                    MaxTime++;
                    if (MaxTime == IntNumber)
                    {
                        break;
                    }
                }
            }
            return o.ToString();
        }


        //针对AVR的启动代码
        private static string AddStartCode()
        {
            StringBuilder o = new StringBuilder("");
            if (CPUType.isShortInterruptAddr(Config.GetCPU()))
            {
                // The reset vector at address 0 jumps to fmain, using rjmp on short-address models
                // and jmp on the others.
                o.Append(".org 0\n" + "rjmp fmain\n");
            }
            else
            {
                o.Append(".org 0\n" + "jmp fmain\n");
            }
            return o.ToString();
        }



        /******************************************
         * PC汇编主要的连接函数方式
         ******************************************/
        private static string GetFunctionLink()
        {
            StringBuilder sb = new StringBuilder("");
            // Only functions whose InterType is "interface" get a MASM PROTO line.
            for (int i = 0; i < FunctionList.length; i++)
            {
                if (FunctionList.Get(i).InterType != "interface")
                {
                    continue;
                }

                //写原型
                string FunctionName = FunctionList.Get(i).FunctionName;
                // Keeps the text after the last '.', e.g. "lib.Show" becomes "Show"; a name
                // without a dot is kept whole.
                FunctionName = FunctionName.Remove(0, FunctionName.LastIndexOf('.') + 1);
                sb.Append(FunctionName + " PROTO ");

                //解析参数的个数
                string Viil = FunctionList.Get(i).VarIndexList;
                // Each space-separated entry counts as one DWORD parameter, e.g. "3 4 5" gives
                // "Show PROTO :DWORD,:DWORD,:DWORD"; a null list gives a PROTO with no parameters.
                if (Viil != null)
                {
                    int ParaNumber = Viil.Split(' ').Length;
                    for (int j = 0; j < ParaNumber; j++)
                    {
                        sb.Append(":DWORD");
                        if (j != ParaNumber - 1)
                        {
                            sb.Append(",");
                        }
                    }
                }
                sb.Append("\n");
            }

            return sb.ToString();
        }


    }
}
