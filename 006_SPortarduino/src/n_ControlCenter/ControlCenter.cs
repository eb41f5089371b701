/*
 * Coordinates what the user's build actions do: check, compile, download, simulate and the debug
 * scope. Each action first stops any running simulation or debug session as needed, then saves the
 * program and rejects code that has errors. It then starts a job on CThread, either directly or on
 * its worker by setting CThread.runType. For worker jobs, ISPTimer polls every 100 ms until the
 * worker returns to Wait. TimerTick then shows compiler errors or, depending on SetSimMode, either
 * starts the virtual machine simulation or calls DownLoad. Synchronous callers call TimerTick
 * themselves straight after the compile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using n_AVRdude ;
using n_OS;
using n_CodeData;
using n_VexLoaderForm;
using n_ControlCenter.n_CThread;
using n_MainSystemData;
using n_GUIcoder;
using n_VM;
using n_SimPanel;
using n_Decode;
using n_Config;
using n_TargetFile;
using n_Compiler;
using n_HardModule;
using n_Debug;
using n_ET;
using n_Language;
using n_PyLoaderForm;


namespace n_ControlCenter
{
    static public class ControlCenter
    {
        public delegate void D_UseSerialPort();
        public delegate void deleEnd();
        public delegate void deleStartCompile(bool ShowForm);

	   /// <summary>
	   /// Called with a flag that says whether a form should be shown. Several entry points call it
	   /// once with true and again with the caller's flag.
	   /// </summary>
	   static public deleStartCompile D_StartCompile ; //编译之前的操作, 由保存程序按钮激活
        /// <summary>
        /// Called by TimerTick after every finished compile, whether it succeeded or failed.
        /// </summary>
        static public deleEnd DealEnd ; //下载完之后的操作, 由保存程序按钮激活
        /// <summary>
        /// Called before a serial download through AVRdude or the Curie/Nucleo loader.
        /// </summary>
        static public D_UseSerialPort deleUseSerialPort ; //调用ISP所需的窗体




        /// <summary>
        /// Enabled only while a worker compile is pending. TimerTick disables it again once the
        /// worker is idle.
        /// </summary>
        static private Timer ISPTimer ;
        static ProcessStartInfo Info ;
        static Process Proc ;
	    /// <summary>
	    /// Chooses TimerTick's success path: simulation when true, download when false.
	    /// CThread.Compile also reads it and skips writing the .vex file when it is true.
	    /// </summary>
	    static public bool SetSimMode ;
        /// <summary>
        /// When true, simulation start and stop also reset the module list, wires, engine and the
        /// simulate button. PyAuto clears it, and only Init sets it back to true.
        /// </summary>
        static public bool linkboySim ;
	   /// <summary>
	   /// When set, Simulate stops after generating SimTempSource and starts no compile.
	   /// </summary>
	   static public bool OnlyPython ;
	  
	   static public void Init()
        {
	    	Proc = null;
            Info =new ProcessStartInfo();
            Info.WindowStyle = ProcessWindowStyle.Hidden; 
            Info.WorkingDirectory = OS.SystemRoot ;
            Info.FileName = "linka.exe" ;


            // Created disabled. Compile, Auto, PyAuto and Simulate enable it only when they hand
            // work to the worker.
            ISPTimer = new Timer();
            ISPTimer.Interval = 100;
            ISPTimer.Enabled = false;
            ISPTimer.Tick += new System.EventHandler(TimerTick);
 
            // The worker thread and its timer start here, so CThread must not be used before Init.
            // The BASE assignments below read VM.BASE after VM.Init has run.
            CThread.Init();
            n_Interface.AVM.Init();
            n_VM.VM.Init();
            n_UserModule.UserModule.BASE = n_VM.VM.BASE;
            n_CLineList.CLineList.BASE = n_VM.VM.BASE;
            n_HardModule.Elm.BASE = n_VM.VM.BASE;
            n_CCEngine.CCEngine.BASE = n_VM.VM.BASE;
	    	n_CCEngine.CCEngine.ByteCodeList = n_VM.VM.ByteCodeList;
            linkboySim = true ;
            // Lets the simulation form start a simulation through Simulate.
            n_SimForm.SimForm.Simlate = new n_SimForm.SimForm.D_Simlate(Simulate);
            n_RemoPad.RemoPad.DebugInit();
        }





        static public void Close()
        {
            CThread.Close();
            n_Interface.AVM.Close();
        }












        /// <summary>
        /// Without a code object, it shows an error and stops. If the program has changed, a failed
        /// save ends the check. Because ISPTimer is not enabled, TimerTick never runs for a check;
        /// the result appears only through CThread.Command.
        /// </summary>
        static public void Check(bool isShowForm, bool isThread)
        {
            if (G.ccode == null)
            {
                n_Debug.A.CodeErrBox.Run("无法编译, 没有编译目标");
                return;
            }

             //编译前的操作
            if (D_StartCompile != null)
            {
                D_StartCompile(isShowForm);
            }

            //如果程序是否有修改, 则先保存程序
            if (G.ccode.isChanged)
            {
                //如果校验的时候, 有程序语法方面的错误, 则直接结束, 不执行下面的步骤
                if (!G.ccode.Save()) return;
            }
	    
            // In threaded mode, the worker picks up the job within about 100 ms, and this call
            // returns at once.
            if (isThread)
            {
                CThread.runType = CThread.RunType.Check ;
            }
	    else
            {
                CThread.Check() ;
            }
         }





        static public void Compile( bool isShowForm , bool isThread )
        {
            if (G.ccode != null)
            {
                //如果校验的时候, 有程序语法方面的错误, 则直接结束, 不执行下面的步骤
                if (G.ccode.isStartFile)
                {
                    // Only a start file is saved before compiling. Unlike Check, the isChanged
                    // flag is not consulted.
                    if (!G.ccode.Save()) return;
                } 

                //编译前的操作
                if (D_StartCompile != null)
                {
                    D_StartCompile(isShowForm);
                }

                // In threaded mode, TimerTick downloads or simulates once the worker finishes. In
                // synchronous mode, nothing further runs here.
                if (isThread)
                {
                    ISPTimer.Enabled = true ;
                    CThread.runType = CThread.RunType.Compiling;
                }
                else {
                    CThread.Compile(SystemData.CreateHEXFile);
                }
            }
	     else {
                // With nothing to compile, the panel is simply told that the download has ended.
                if (G.CGPanel != null)
                {
                    G.CGPanel.EndDownLoad();
                }
            }
        }




        static public  void CompileAndDown(bool isShowForm, bool isThread)
        {
            Compile(isShowForm,isThread);
            // In threaded mode, DownLoad is left to TimerTick after the worker finishes. It runs
            // here only after a synchronous compile, or when there is no code, in which case the
            // previously registered target is used.
            if (!isThread || G.ccode == null) DownLoad( 0);
        }





        /// <summary>
        /// Acts as a toggle: a second call stops the scope. It is refused while simulating and when
        /// RemoPad cannot open the debug link.
        /// </summary>
        static public void Debug()
        {
            if (G.DebugMode)
            {
                StopDebug();
                return;
            }
            if (G.SimulateMode)
            {
                Warning.WarningMessage = "仿真模式下暂不支持开启示波器";
                return;
            }

            if (!n_RemoPad.RemoPad.OpenDebugOk()) return;

            n_RemoPad.RemoPad.Debug_Open(1);

            G.DebugMode = true;
        }




        static public void StopDebug()
        {
            n_RemoPad.RemoPad.StopDebug();

            G.DebugMode = false;
        }



        static public void Auto(bool isShowForm, bool isThread)
        {
            // Returns before isAuto is set, so this exit needs no cleanup. Every later exit clears
            // isAuto again.
            if (AbortForShowNumber()) return;

            //先停止运行
            if (G.SimulateMode)
            {
                StopSim();
            }
            StopDebug();

            //编译前的操作
            if (D_StartCompile != null)
            {
                D_StartCompile(true);
            }

            // SetSimMode false sends TimerTick to DownLoad instead of the simulator.
            SetSimMode = false;
            GUIcoder.isAuto = true;
            GUIcoder.SimulateMode  = false ;

            //如果程序是否有修改, 则先保存程序
            if (G.ccode != null)
            {
                //如果校验的时候, 有程序语法方面的错误, 则直接结束, 不执行下面的步骤
                if (!G.ccode.Save()) { GUIcoder.isAuto = false; return; }

                //如果程序中有语法错误, 则先解决语法错误
                if (GUIcoderExistError())
                {
                    GUIcoder.isAuto = false;
                    return;
                }

                //编译前的操作
                if (D_StartCompile != null)
                {
                    D_StartCompile(isShowForm);
                }

                //判断是哪个编译器来执行编译
                if (!GUIcoder.isPyMode)
                {
                    //编译目标程序
                    n_Compiler.Compiler.SimTempSource = GUIcoder.SysCode + "\n" + GUIcoder.GetUserProgram();
                    // Value 3 is SHOW_PY_ERROR, so CThread's timer shows the errors as Python
                    // errors.
                    if (n_PyET.ET.isErrors())
                    {
                        CThread.Command = 3;
                        GUIcoder.isAuto = false;
                        return;
                    }

                    //执行下载
                    if (isThread)
                    {
                        ISPTimer.Enabled = true;
                        CThread.runType = CThread.RunType.Compiling;
                    }
                    else
                    {
                        CThread.Compile(SystemData.CreateHEXFile);
                        // TimerTick finds the worker idle and processes the result of the compile
                        // that just finished synchronously.
                        TimerTick( null, null);
                    }
                }
                else
                {
                    // In Python mode, nothing is compiled here. TimerTick then reaches DownLoad,
                    // which hands this text to the Python loader.
                    TargetFile.TargetPyFile = GUIcoder.SysCode;
                    TimerTick( null, null);
                }
            }
            else
            {
                // No code object exists, so the previously registered target is downloaded as it
                // is.
                DownLoad( 0);
                if (G.CGPanel != null)
                {
                    G.CGPanel.EndDownLoad();
                }
            }
            GUIcoder.isAuto = false;
        }



        static public void PyAuto(bool isShowForm, bool isThread, bool sim)
        {
            if (AbortForShowNumber()) return;


	    	// This turns off linkboy module simulation for this and all later StopSim and
	    	// TimerTick calls, until Init runs again.
	    	linkboySim = false ;

            //先停止运行
            if (G.SimulateMode)
            {
                // Unlike Auto, a running simulation is only stopped, so calling again restarts the
                // flow.
                StopSim();
                return ;
            }

            // The caller decides whether TimerTick simulates or downloads after the compile.
            SetSimMode = sim;
            GUIcoder.isAuto = true;
            GUIcoder.SimulateMode  = false ;

            //如果程序是否有修改, 则先保存程序
            if (G.ccode != null)
            {
                //如果校验的时候, 有程序语法方面的错误, 则直接结束, 不执行下面的步骤
                if (!G.ccode.Save()) { GUIcoder.isAuto = false; return; }

                //如果程序中有语法错误, 则先解决语法错误
                if (GUIcoderExistError()) return;

                //编译前的操作
                if (D_StartCompile != null)
                {
                    D_StartCompile(isShowForm);
                }

                n_Compiler.Compiler.SimTempSource = GUIcoder.SysCode + "\n" + GUIcoder.GetUserProgram();
                if (n_PyET.ET.isErrors())
                {
                    CThread.Command = 3;
                    GUIcoder.isAuto = false;
                    return;
                }
                //执行下载
                if (isThread)
                {
                    ISPTimer.Enabled = true;
                    CThread.runType = CThread.RunType.Compiling;
                }
                else
                {
                    CThread.Compile(SystemData.CreateHEXFile);
                    TimerTick( null, null);
                }

            }
            else
            {
                DownLoad( 0);
                if (G.CGPanel != null)
                {
                    G.CGPanel.EndDownLoad();
                }
            }
            GUIcoder.isAuto = false;
        }


        


        /// <summary>
        /// Acts as a toggle: a running simulation is stopped instead of started. The compile always
        /// goes through the worker, and TimerTick then starts the virtual machine because
        /// SetSimMode is true.
        /// </summary>
        static public void Simulate()
        {
            //如果正在运行, 则结束(这可能不会执行, 因为没了停止仿真的button)
            if (G.SimulateMode)
            {
                StopSim();
                return;
            }
             //如果仿真器测试模式, 则先停止下载
            if (G.DebugMode)
            {
                StopDebug();
            }

            //如果程序中存在遗留的显示语句, 则让用户选择是否要强制结束...
            if (AbortForShowNumber()) return;


             //编译前的操作
            if (D_StartCompile != null)
            {
                D_StartCompile(true);
            }

            if (G.ccode != null)
            {
                // Stays true while saving and generating the source. It is cleared at the point
                // where the source is ready, and not on the earlier returns.
                GUIcoder.SimulateMode = true;
                // 如果校验的时候, 有程序语法方面的错误, 则直接结束, 不执行下面的步骤
                if (!G.ccode.Save()) return;



                //标记仿真进行中
                G.SimBox.SPanel.StartRun = true;


                    // Client (animation) programs cannot be simulated. The user is told to compile
                    // and run them directly instead.
                    if (GUIcoder.isClientProgram)
                    {
                        MessageBox.Show("动画类型的程序不支持仿真, 请点击左侧按钮直接编译运行");
                        return;
                    }
                //如果程序中有语法错误, 则先解决语法错误
                if (GUIcoderExistError()) return;


                //编译目标程序
                n_Compiler.Compiler.SimTempSource = GUIcoder.SysCode + "\n" + GUIcoder.GetUserProgram();
                // With OnlyPython set, only the source is generated; no compile or simulation
                // follows.
                if (OnlyPython) return ;
                if (n_PyET.ET.isErrors())
                {
                    CThread.Command = 3;
                    return;
                }
                GUIcoder.SimulateMode = false;


                // Marks the program as unchanged before the compile starts.
                G.ccode.isChanged = false;
                SetSimMode = true;

                //如果要求临时文件, 则保存
                if (SystemData.CreatTempSimFile)
                {
                   // The user may turn off temporary simulation files for later runs. Answering No
                   // saves this run's source through SaveSim.
                   if( MessageBox.Show("本次的临时仿真文件已生成, 是否需要停止后续文件生成?" , "是否停止后续仿真文件生成" ,MessageBoxButtons.YesNo ) == DialogResult.Yes  )
                   {
                       SystemData.CreatTempSimFile = false ;
                       SystemData.isChanged = true ;
                   }
                    else
                   {
                        G.ccode.SaveSim(n_Compiler.Compiler.SimTempSource) ;
                   }
                }

                //执行下载
                ISPTimer.Enabled = true;
                // ISPTimer is enabled just before this line, so TimerTick follows the worker's
                // result.
                CThread.runType = CThread.RunType.Compiling;
            }            
        }





        static public void StopSim()
        {
            n_Interface.AVM.Stop();

            n_ESP8266.ESP8266.CloseSim();

	    	// The module list and the simulate button are reset only for linkboy simulation,
	    	// mirroring what TimerTick sets up.
	    	if (linkboySim)
        	{
            	G.CGPanel.myModuleList.StopSim();
            	G.CGPanel.GHead.SimButton.tempValue = null;
        	}
	    
            G.SimulateMode = false;

            G.SimBox.SimEnd();
        }




        //如果实际参加了处理, 则返回true ;
        static private bool AbortForShowNumber()
        {
            //如果程序中存在遗留的显示语句, 则让用户选择是否要强制结束...
            if ((!GUIcoder.ExistShowNumberIns || GUIcoder.ExistClearNumberIns) ) return false ;
            // Reached only when the program has a show-number instruction but no clear
            // instruction. It returns true, which aborts the caller, when EMesBox.Run returns
            // false; in every other case it returns false.
            if (!A.EMesBox.Run() ) return true ;
            return false ;
        }





        /// <summary>
        /// Returns true when the program cannot be built: either a clash message exists, or the
        /// generator reported an error. In the second case the error is shown in the panel at level
        /// 3, and the simulation box is ended.
        /// </summary>
        static private bool GUIcoderExistError()
        {
            if (Warning.ClashMessage != null)
            {
                Warning.WarningMessage = "程序存在错误, 请先解决已有的问题";
                return true;
            }


            //如果程序中有语法错误, 则先解决语法错误
            if (GUIcoder.ExistError)
            {
                G.CGPanel.AddMesPanel(GUIcoder.ErrorMessage, 3, GUIcoder.ErrorObject);
                GUIcoder.AutoMove = true;
                G.SimBox.SimEnd();
                return true;
            }
            return false;
        }





        /// <summary>
        /// True while the worker has a Check or Compile job queued or running.
        /// </summary>
        static public bool isBusy() 
        {
            if (CThread.runType != CThread.RunType.Wait) return true;
            return false;
        }




        static private void TimerTick(object sender, EventArgs e)
        {
            // While the worker is busy, this tick does nothing. ISPTimer keeps firing every 100 ms
            // until the job ends.
            if (CThread.runType != CThread.RunType.Wait) return;

            //编译失败:
            ISPTimer.Enabled = false;
            // ET here is the main compiler's error table, which CThread.Compile fills.
            if (n_ET.ET.isErrors())
            {
                // A failure here, such as CGPanel being null, is ignored so that the error is
                // still reported below.
                try
                {
                    G.CGPanel.GHead.isCompile = false;
                    G.CGPanel.GHead.isDownLoad = false;
                    G.CGPanel.Invalidate();
                    if (DealEnd != null) DealEnd();
                }
                catch
                {
                }
                
                //arduino编译出错
                if (A.isGForm)
                {
                    // This tries to map each error line back to a graphical module. The first line
                    // that maps stops the loop; lines that fail fall to the catch.
                    String ss = n_ET.ET.Show();
                    String[] ll = ss.Split('\n');
                    for (int i = 0; i < ll.Length; i++)
                    {
                        String[] nn = ll[i].Split(' ');
                        try
                        {
                            int index=0 , x,y;
                            // For lines starting with 词 or 行, field 2 is a 1-based line number in
                            // SimTempSource. Any other line keeps index 0.
                            if (nn[0] == "词")
                            {
                                index = int.Parse(nn[2]) - 1 ;
                                x = int.Parse(nn[3]);
                                y = int.Parse(nn[4]);
                            }
                            if (nn[0] == "行")
                            {
                                index = int.Parse(nn[2]) - 1 ;
                            }
                            String[] mm = n_Compiler.Compiler.SimTempSource.Split('\n');
                            String cc = mm[index].Remove(0,mm[index].LastIndexOf("//#") + 3 );
                            String Temp = cc.TrimEnd(' ');
                            int n = int.Parse(Temp);

                            //显示错误信息
                            GUIcoder.SetErrorMes(G.CGPanel.myModuleList.ModuleList[n], ll[i]);

                            //如果程序中有语法错误, 则先解决语法错误
                            if(GUIcoderExistError()) return;
                        }
                        catch
                        {
                            //提示中已经有这些错误时 (语法错误已经显示, 或者前面一行已经加上) 不再重复
                            if (!(Warning.WarningMessage + "").Contains(ss)) Warning.AddErrMessage("编译错误, 请检查程序:\n" + n_ET.ET.Show());
                            // The full error text is added only once, and the loop moves on to the
                            // next error line.
                            continue;
                        }
                        break;
                    }
                }
                else
                {
                    // The plain error box is used when A.isGForm is false.
                    A.CodeErrBox.Run("出现了语法错误:\n" + n_ET.ET.Show() );
                }
                GUIcoder.SimulateMode = false;
                G.SimBox.SimEnd();

                return;
            }

            //编译成功
            if (SetSimMode)
            {
                // This is the simulation path. The VM receives the byte code that CThread.Compile
                // left in Decode.
                G.SimBox.SimStart();

               // The module list, wires and engine are reset before the run. StopSim clears the
               // button label set below.
               if (linkboySim)
	           {
	                n_Imm.Imm.SetEn(true);
	                
	                G.CGPanel.myModuleList.ResetSim();
	                G.CGPanel.myCLineList.ResetSim();
	                n_CCEngine.CCEngine.ResetSim();
	                
	                if (G.ccode.ExistPython())
	                {
	                    G.CodeViewBox.ResetSim();
	                    G.CodeViewBox.SetUserText(G.ccode.UserText);
	                    G.CodeViewBox.Run();
	  
	                }
	                G.CGPanel.GHead.SimButton.tempValue = "停止仿真" ;  
	           }


                n_ESP8266.ESP8266.OpenSim();
                // FirstPress and SimulateMode are set only after AVM.Run is called.
                n_Interface.AVM.Run(n_Decode.Decode.ByteCodeList, n_Decode.Decode.BCLength);
                SimPanel.FirstPress = 2;
                G.SimulateMode = true;


	    // The counter only ever increases, so the keyboard hint appears on the first simulation
	    // with bound keys in each run of the program.
	    if (n_GUIcoder.GUIcoder.UseBindKey)
        {
        	n_GUIcoder.GUIcoder.UseBindKeyIndex ++ ;
        	if (n_GUIcoder.GUIcoder.UseBindKeyIndex == 1)
        	{

Warning.WarningMessage = "如果仿真时键盘按下无效, 原因可能是处于中文模式. " + 
"请先停止仿真, 将输入法切换到英文模式下再仿真即可.\n" + "(注: 本提示每次启动软件只显示一次, 后续将不再显示)" ;

}
}

				
            }
            else
            {
                // A successful compile outside simulation goes straight to the download.
                DownLoad(0);
            }




            // The compile and download flags are cleared and DealEnd is called on both simulation
            // and download success.
            if (G.CGPanel != null)
            {
                G.CGPanel.GHead.isCompile = false;
                G.CGPanel.GHead.isDownLoad = false;
                G.CGPanel.Invalidate();
                if (DealEnd != null) DealEnd();
            }
        }




        /// <summary>
        /// CI selects which target file is sent when the ISP programmer is used, and any non-zero
        /// value shows a secondary-board notice. The AVRdude path always sends TargetFileList[0].
        /// </summary>
        static public void DownLoad(int CI)
        {
            // In Python mode, the Python loader is created on first use and gets the Python target
            // and its C source; the compiled targets are ignored.
            if (GUIcoder.isPyMode)
            {
                if (G.PyLoderBox == null) G.PyLoderBox = new PyLoaderForm();
                G.PyLoderBox.Run(TargetFile.TargetPyFile , n_Py_GUIcoder.Py_GUIcoder.CSource);
                return;
            }

            String FilePath = TargetFile.GetTargetFilePath();
            if (FilePath == null) return;




            // For MCS CPUs, the hex text was already saved by Compile, so there is nothing to
            // download.
            if (Config.GetCPU().StartsWith("MCS"))
            {
                return;
            }

            // A PC build is a native program; its path is shown and it is started directly.
            if (FilePath.EndsWith(".exe") || FilePath.EndsWith("." + "exe".ToLower()))
            {
                MessageBox.Show(FilePath);
                ProcessStartInfo ps = new ProcessStartInfo();
                ps.FileName = FilePath;
                Process proc = Process.Start(ps);
            }
            else
            {
                if (CI != 0) MessageBox.Show("下载副板程序");


                if ((G.CGPanel != null) && (G.CGPanel.ShowRamLimitWarning > 0))
                {
                    // One block is counted per 65 bytes of shortfall, and the message assumes 70
                    // bytes are freed per block. Example: a 130-byte shortfall gives 1 + 2 = 3, so
                    // it reports 210 bytes.
                    int VsumModule = 1 + G.CGPanel.ShowRamLimitWarning / 65 ;
                    Warning.WarningMessage = "RAM需求量已超出主板极限(" + G.CGPanel.ShowRamLimitWarning + "Bytes), " + 
                    "解决方案是删除一些模块的RAM占用(如减小数组长度), 或者更换为更大容量的主板, 如644/2560/ARM32位主板";
                    G.CGPanel.EventNumber --;
                    // EventNumber drops by one on each pass and never goes below 2. Example: 8
                    // becomes 7, the optimisation message is shown, DeleAuto(false, true) is
                    // called, and this build is not downloaded. Once the floor is hit, a warning
                    // is shown and the download continues.
                    if (G.CGPanel.EventNumber < 2)
                    {
                         G.CGPanel.EventNumber = 2;
                         MessageBox.Show("注意: 可能优化失败!");
                    }
                    else
                    {
                        Warning.WarningMessage = "优化完成, 已释放出 " + (70*VsumModule) +
                        " 字节的RAM空间. 稍后会自动重新下载.\n" +
                        "本次优化减小了系统事件池数量, 从默认的" + 8 + "个减小为" +
                        G.CGPanel.EventNumber + "个, 也就是系统上电后, 最多支持" + 
                        (G.CGPanel.EventNumber ) + "个事件同时执行(其中一个会被系统占用)" ;
                         G.CGPanel.  GHead.DeleAuto(false,true );
                        return;
                    }

                }

                //如果存在程序量严重超标的情况
                if ( (G.CGPanel != null) && G.CGPanel.ShowFlashLimitWarning)
                {
                    //先看看是否开启了遥控器组件
                    if (GUIcoder.DebugOpenSet)
                    {
                        // The first time the flash overflows with the remote-control component on,
                        // the byte count is reset, the component is turned off and DeleAuto is
                        // called instead of downloading.
                        n_CodeData.CodeData.TotalByteNumber = 0;
                        GUIcoder.DebugOpenSet = false;
                        MessageBox.Show("程序量已超出主板容量, 将关闭遥控器组件并重新编译...");
                        G.CGPanel.GHead.DeleAuto(false, true);
                        return;
                    }


                    MessageBox.Show("程序量已超出主板容量, 解决方案是删除一些模块和指令, 或者更换为更大容量的主板,如644/2560/ARM32位主板");


                    // The download continues only if the user answers No.
                    if( MessageBox.Show("由于程序量过大, 现通知您停止下载过程. 如果您要执意下载程序, 可能导致arduino主板报废. 点击'是'即可停止下载过程" , "下载中断提示" ,MessageBoxButtons.YesNo ) ==  DialogResult.Yes  )
                    {
                        return ;
                    }
                }


                //[1]操作arduino先暂时考虑支持两种情况: 独立的AVR板和挂接在主板上的AVR板
                if (AVRdude.BoardType == "ISP")
                {
                    // The ISP programmer takes the target text selected by CI.
                    n_ISP.ISP.DownLoad(TargetFile.GetTargetFile(CI));
                }
                else if ((AVRdude.BoardType == "Curie") || (AVRdude.BoardType == "Nucleo"))
                {
                    // Curie and Nucleo boards load through VexLoaderForm after the serial-port
                    // hook. Edison and ControlPad targets do nothing here.
                    if (deleUseSerialPort != null) deleUseSerialPort();
                    if (G.VexLoaderBox == null) G.VexLoaderBox = new VexLoaderForm();
                    G.VexLoaderBox.Run(null);
                }
                else if (AVRdude.BoardType == "Edison")
                {
                }
                else if (Config.GetCPU() == "ControlPad")
                {
                }
                else
                {
                    // A .vex target is not sent through AVRdude.
                    if (FilePath.EndsWith(".vex"))
                    {
                        return;
                    }
                    if (deleUseSerialPort != null) deleUseSerialPort();
                    // If the first AVRdude attempt, with the last flag true, reports failure, it
                    // retries once with that flag false.
                    if (!AVRdude.Download(TargetFile.TargetFileList[0],
                        SystemData.CreateHEXFile, true, true)) AVRdude.Download(TargetFile.TargetFileList[0],
                        SystemData.CreateHEXFile, true, false);
                }


                // The image panel message is enabled only when AVRdude reports success.
                if (AVRdude.OK) n_ImagePanel.ImagePanel.ShowMessage = true ;
            }

        }
    }
    
}
