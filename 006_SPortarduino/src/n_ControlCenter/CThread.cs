/*
 * Runs compilation and syntax checking on a worker thread and reports the outcome back to the user
 * interface. Callers request a job by setting runType to Compiling or Check. RecordThread polls
 * runType every 100 ms, runs the job and sets runType back to Wait. A job reports its result by
 * writing a code into Command. The Forms timer Th reads that code on the message-loop thread,
 * resets it to WAIT and calls D_ShowError or D_HiddError. Compile also names, writes and registers
 * the output files in TargetFile.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using n_AVRdude;
using n_OS;
using n_ET;
using n_Compiler;
using n_Config;
using n_Language;
using n_TargetFile;
using n_MainSystemData;
using n_GUIcoder;
using n_VM;
using n_Decode;
using n_SimPanel;
using n_Debug;
using System.Windows.Forms;

namespace n_ControlCenter.n_CThread
{
    static public class CThread
    {
        /// <summary>
        /// Job state shared with ControlCenter. Callers set Compiling or Check, and only
        /// RecordThread sets it back to Wait once the job has finished.
        /// </summary>
        public enum RunType { Wait, Compiling, Check };

        /// <summary>
        /// Result codes held in Command. Compile and Check write them, and Th_Tick consumes them.
        /// SHOW_PY_ERROR is public because ControlCenter writes its value 3 into Command directly.
        /// </summary>
        const int WAIT = 0;
        const int SHOW_ERROR = 1;
        const int CLOSE_ERROR = 2;
        public const int SHOW_PY_ERROR = 3;

        public delegate void deleShowError(bool d);
        /// <summary>
        /// The argument is true for errors from the main compiler and false for Python compiler
        /// errors.
        /// </summary>
        static public deleShowError D_ShowError;
        public delegate void deleHiddError();
        static public deleHiddError D_HiddError;

        static public RunType runType;
        /// <summary>
        /// When false, Compile hands the file to the Python compiler and skips all output-file
        /// handling.
        /// </summary>
        static public bool DefaultL = true ;
        static private System.Windows.Forms.Timer Th;
        static private Thread RecordT;
        static ProcessStartInfo Info;
        static Process Proc;
        static public int Command;

        //2006.11.17-----------------------------------------------------
        static public void Init()
        {

            // Launcher for remo-base.exe in the system folder; Compile uses it to open a generated
            // .vex file for client programs.
            Info = new ProcessStartInfo();
            Info.WindowStyle = ProcessWindowStyle.Normal;
            Info.WorkingDirectory = OS.SystemRoot;
            Info.FileName = "remo-base.exe";
            Command = WAIT;


            
            // Because this is a Forms timer, Th_Tick runs on the message-loop thread rather than
            // on RecordT.
            Th = new System.Windows.Forms.Timer();
            Th.Interval = 100;
            Th.Tick += new EventHandler(Th_Tick);
            Th.Enabled = true;



            runType = RunType.Wait;

            // RecordThread loops forever, so Close is the only place where this thread is stopped.
            RecordT = new Thread(new ThreadStart(RecordThread));
            RecordT.Priority = ThreadPriority.Normal;
            RecordT.Start();
        }
        //2006.11.17-----------------------------------------------------







        // 结束仿真器线程
        static public void Close()
        {
            if (RecordT != null)
            {
                if (RecordT.IsAlive) RecordT.Abort();
            }
        }






        static void Th_Tick(object sender, EventArgs e)
        {
            // Each request is handled once, because Command is reset to WAIT before any delegate
            // is called. A code written during a tick waits for the next tick, up to 100 ms later.
            if (Command == WAIT) return;
            if (Command == SHOW_ERROR)
            {
                Command = WAIT;
                if (D_ShowError != null)  D_ShowError(true);
                return;
            }
            if (Command == SHOW_PY_ERROR)
            {
                Command = WAIT;
                if (D_ShowError != null)  D_ShowError(false);
                return;
            }
            if (Command == CLOSE_ERROR)
            {
                Command = WAIT;
                if (D_HiddError != null)  D_HiddError();
                return;
            }
            else
            {
                // Any unknown code is discarded without calling a delegate.
                Command = WAIT;
                return;
            }
        }





        /// <完成线程之间的数据交换,其实可以自行设置>
        static void RecordThread()
        {
            while (true)
            {
                while (runType == RunType.Wait)
                {
                    System.Threading.Thread.Sleep(100);
                }
                if (runType == RunType.Compiling)
                {
                    try
                    {
                        Compile(SystemData.CreateHEXFile);
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.ToString());
                    }
                }
                else if (runType == RunType.Check)
                {
                    try
                    {
                        Check();
                    }
                    catch (Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.ToString());
                    }
                }
                // This runs after every job, including one that threw. ControlCenter.TimerTick and
                // isBusy treat the return to Wait as the sign that the job is done.
                runType = RunType.Wait;
            }
        }




        //编译
        static public void Compile(bool HEXFile )
        {
            String dir = G.ccode.FilePath ;
            String fileName = G.ccode.FileName ;
            String filePathName = G.ccode.PathAndName;

            // In the Python path, TempPyPath is not used further, and no target files are
            // registered.
            if (!DefaultL)
            {
                string TempPyPath = n_PyCompiler.Compiler.Compile(filePathName);
                if (n_PyET.ET.isErrors())
                {
                    Command = n_ControlCenter.n_CThread.CThread.SHOW_PY_ERROR;
                    return;
                }
                else
                {
                    Command = n_ControlCenter.n_CThread.CThread.CLOSE_ERROR;
                }
				return ; 
            } 





            //定义编译后所保存的HEX或VEX文件
            String[] Str = n_Compiler.Compiler.Compile(filePathName, SystemData.OptimizeFlag);
            // Str holds one entry per chip. An entry may be null, and the chip index k is also
            // used by Config.
            if (!ET.isErrors())
            {
                String[] FileList = new string[Str.Length];
                for (int k = 0; k < Str.Length; k++)
                {
                    // This must run before GetChipName and GetCPU, which report on the selected
                    // chip. Example: with dir "C:\p\", file "a", a single output and CPU MEGA328,
                    // the result is "C:\p\a.hex"; no separator is inserted between the parts.
                    Config.SetChipIndex(k);
                    String saveName = dir + fileName + (Str.Length == 1 ? "" : Config.GetChipName());
                    
                    if (Config.GetCPU() == "VM")
                    {
                        saveName += ".vex";
                    }
                    else if (Config.GetCPU() == "PC80X86")
                    {
                        saveName += ".exe";
                    }
                    else
                    {
                        saveName += ".hex";
                    }

                    FileList[k] = saveName;

                    //然后将所编译的成果输出----在AV或SPort中有独立的下载窗体
                    if ((Config.GetCPU() == "VM") && (!ControlCenter.SetSimMode) )
                    {
                        if (HEXFile)
                        {
                            //vex文件反而最简单...
                            FileStream Vex = File.Open(saveName, FileMode.OpenOrCreate);
                            Vex.Close();
                            System.Threading.Thread.Sleep(100);
                            // FileMode.Truncate needs the file to exist already, which is why the
                            // OpenOrCreate/Close pair comes first. The write then stores the first
                            // BCLength bytes of the decoded byte code.
                            Vex = File.Open(saveName, FileMode.Truncate);
                            Vex.Write(n_Decode.Decode.ByteCodeList, 0, n_Decode.Decode.BCLength);
                            Vex.Close();
                        }
                        //如果是客户端编程, 则直接启动虚拟机
                        String Ask =
                        "是否调用虚拟机运行这个程序?\n" +
                        "如果现在不启动的话, 您也可以稍后双击 vex 文件直接运行.";
                        // The path is quoted so that a path containing spaces reaches
                        // remo-base.exe as a single argument.
                        if (n_GUIcoder.GUIcoder.isClientProgram && (MessageBox.Show(Ask, "启动虚拟机",
                             MessageBoxButtons.YesNo) == DialogResult.Yes))
                        {
                            Info.Arguments = "\"" + saveName + "\"";
                            Proc = System.Diagnostics.Process.Start(Info);

                            if (Proc == null) MessageBox.Show("启动失败");
                        }
                        //---------------------------------------------------------
                    }
                    // A null entry skips the text save, but its name stays in FileList.
                    if (Str[k] == null) continue;
                    bool Simulate = false;
                    // Simulate is always false here. The text is saved only for non-ISP boards
                    // with a MEGA328, MEGA644, MEGA2560 or MCS* CPU, or whenever HEXFile is set.
                    if ( ((AVRdude.BoardType != "ISP") && ((Config.GetCPU() == "MEGA328") ||
                        (Config.GetCPU() == "MEGA644") || (Config.GetCPU() == "MEGA2560") ||
                        Config.GetCPU().StartsWith("MCS"))) || Simulate || HEXFile )
                    {
                        VIO.SaveTextFile(saveName, Str[k]);
                        
                        //手动编译时, 会生成HEX文件
                        if (HEXFile) MessageBox.Show("目标文件已经生成并保存");
                    }


                }
                // DownLoad later reads these lists through TargetFile.
                TargetFile.TargetFileList = FileList;
                TargetFile.TargetHEXFileList = Str;
                Command = CLOSE_ERROR;
            }
            else
            {
                Command = SHOW_ERROR;   
            }
        }










        //2009.12.8
        //编译
        static public void Check()
        {
            String filePathName = G.ccode.PathAndName;
            n_Compiler.Compiler.Check(filePathName);
            if (!ET.isErrors())
            {
                Command = CLOSE_ERROR;
            }
            else
            {
                Command = SHOW_ERROR;
            }
        }
    }
}
