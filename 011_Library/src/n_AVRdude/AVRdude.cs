/*
 * Uploads an Intel HEX file to an Arduino-class board by running the bundled avrdude.exe as a
 * hidden child process and reading its text output. Init must run before Download, because it
 * creates the settings form and resets the board and port fields. Download maps BoardType to a
 * part name and baud rate, can let the user override port, part and baud, then starts the process.
 * While the process runs it pumps UI messages and reports estimated progress. Afterwards it scans
 * the collected output for known phrases to fill ErrorMes and ErrorMes1. The two data handlers
 * build OutputResult from the process's asynchronous reads.
 */
using Microsoft.VisualBasic.Devices;
using System.Management;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using n_AVRdudeSetForm;
using n_ATMEGA_Assembler;
namespace n_AVRdude
{
    public static class AVRdude
    {
        public static bool tempShowError = false;
        public static bool tempISP = false;
        public static bool NanoisIDEType = false;
        public static bool isIDE = false;
        public static AVRdudeSetForm myAVRdudeSetForm;
        public static string BoardType;
        public static string PortName;
        /// <summary>
        /// Estimated progress units per polling iteration. It starts at 20 and is recalibrated
        /// after each download.
        /// </summary>
        static int PerTime;
        public delegate void deleISPStep(string Mes);
        public delegate void deleProgressStep(int Max, int Current);

        public static deleProgressStep ProgressStep;
        public static deleISPStep ISPStep;
        /// <summary>
        /// Set to true once the process has exited, whatever its output says; the return value and
        /// ErrorMes carry success.
        /// </summary>
        public static bool OK;
        public static string OutputResult;
        public static string ErrorMes;
        public static string ErrorMes1;
        public static bool NanoNew;
        public static bool isNano;
        public static void Init()
        {
            myAVRdudeSetForm = new AVRdudeSetForm();
            BoardType = null;
            PortName = null;
            PerTime = 20;
        }
        /// <summary>
        /// When HexFile is false, Path is treated as a temporary file and deleted on cancel or
        /// after a normal finish. Returns true when no known error phrase is found, and also when
        /// the port could not be opened, in which case ErrorMes is set, so callers need to check
        /// ErrorMes.
        /// </summary>
        public static bool Download(string Path,bool HexFile,bool ShowSetForm,bool first)
        {
            OK = false;
            
            // Quoting keeps a path that contains spaces as a single avrdude argument.
            string FullName = "\""+Path+"\"";
            string AvrType = null;
            string BoardSpeed = null;
            string BoardName=null;
            isNano = false;
            // Any BoardType other than "2560" or "644" maps to m328p here; the baud-rate check
            // below then rejects unsupported types.
            if(BoardType == "2560")
            {
                AvrType = "atmega2560";
                BoardName = "AVRdude";
            }
            else if(BoardType == "644")
            {
                AvrType = "m644p";
                BoardName = "AVRdude";
            }
            else
            {
                AvrType = "m328p";
                BoardName = "AVRdude";
            }

            if (BoardType == "UNO" || BoardType == "2560" || BoardType == "644")
            {
                BoardSpeed = "115200";
            }
            else if (BoardType =="NANO" || BoardType=="MINI8M" || BoardType=="DRPI")
            {
                if (NanoisIDEType)
                {
                    BoardSpeed = "115200";
                }
                else
                {
                    if (first == true)
                        BoardSpeed = "57600";
                    else
                        BoardSpeed = "115200";
                }
                // This check runs last, so NanoNew alone decides the NANO/MINI8M/DRPI baud: 115200
                // when it is set, 57600 otherwise.
                if(NanoNew)
                {
                    BoardSpeed = "115200";
                }
                else
                {
                    BoardSpeed = "57600";
                }
                    isNano = true;
            }
            else
            {
                // Unsupported boards stop here, before any file deletion or process start.
                MessageBox.Show("暂不支持下载程序到此型号的 Arduino 电路板: " + BoardType);
                return false;
            }

            if (ShowSetForm)
            {
                // A null result is treated as cancel.
                string ss = myAVRdudeSetForm.Run(AvrType, BoardSpeed);

                if(ss == null)
                {
                    if(HexFile==false)
                    {
                        System.IO.File.Delete(Path);
                    }
                    return false;
                }
                // The result is read as space-separated port, part and baud, for example "COM3
                // m328p 115200", which replaces the defaults chosen above.
                string[] sa = ss.Split(' ');
                PortName = sa[0];
                AvrType = sa[1];
                BoardSpeed = sa[2];
            }

            Process myProcess = new Process();
            myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            myProcess.StartInfo.UseShellExecute = false; //是否使用操作系统shell启动
            myProcess.StartInfo.CreateNoWindow = true; //不显示程序窗口
            myProcess.StartInfo.RedirectStandardOutput = true;
            myProcess.StartInfo.RedirectStandardError = true;
            myProcess.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"Resource\tools\"+BoardName+@"\avrdude.exe";

            // m328p and m644p use the arduino programmer protocol and every other part uses
            // wiring. -D skips the chip erase and flash:w:…:i writes the file as Intel HEX, giving
            // for example "-v -pm328p -carduino -PCOM3 -b115200 -D -Uflash:w:"x.hex":i".
            if(AvrType == "m328p")
            {
                myProcess.StartInfo.Arguments = "-v -p" + AvrType + " -carduino" + " -P" + PortName
                + " -b" + BoardSpeed + " -D" + " -Uflash:w:" + FullName + ":i";
            }
            else if(AvrType == "m644p")
            {
                myProcess.StartInfo.Arguments = "-v -p" + AvrType + " -carduino" + " -P" + PortName
                + " -b" + BoardSpeed + " -D" + " -Uflash:w:" + FullName + ":i";
            }
            else
            {
                myProcess.StartInfo.Arguments = "-v -p" + AvrType + " -cwiring" + " -P" + PortName
                + " -b" + BoardSpeed + " -D" + " -Uflash:w:" + FullName + ":i";
            }

            OutputResult = "";
            myProcess.Start();
            // The handlers are attached before BeginOutputReadLine, which is what starts the
            // reads, so no lines are missed even though Start came first.
            myProcess.OutputDataReceived += new DataReceivedEventHandler(DataHandler);//注册异步事件
            myProcess.ErrorDataReceived += new DataReceivedEventHandler(EDataHandler);//注册异步事件
            myProcess.BeginOutputReadLine();
            myProcess.BeginErrorReadLine(); //开始异步读取
            int TimeCount = 0;
            if(ISPStep != null)
                ISPStep("下载程序...");
            // A busy poll with DoEvents keeps the UI responsive. Progress is iterations × PerTime,
            // capped at Address: with PerTime 20 and Address 3000, 100 iterations report 2000 and
            // 150 or more report 3000.
            while (!myProcess.HasExited)
            {
                Application.DoEvents();
                if (ProgressStep != null)
                {
                    int Same = TimeCount * PerTime;
                    if (Same > ATMEGA_Assembler.Address)
                        Same = ATMEGA_Assembler.Address;
                    ProgressStep(ATMEGA_Assembler.Address, Same);
                }
                TimeCount++;
            }
            myProcess.WaitForExit(); //等待异步读取的输出全部到达
            // Recalibrates the rate for the next download. For example, Address 3000 over 300
            // iterations gives PerTime 10. Zero iterations or a zero quotient keep the old rate.
            int Per1 = TimeCount != 0 ? ATMEGA_Assembler.Address / TimeCount : 0;
            if(Per1 != 0)PerTime = Per1;
            ErrorMes = null;
            OK = true;
            // The phrase checks are case-sensitive and run in order, so a later match overwrites
            // an earlier message, for example "not in sync" replaces the "error" text.
            if (OutputResult.IndexOf("error") != -1)
            {
                ErrorMes = "串口无回应数据, 请确保:\n";
                ErrorMes1 = "1: 软件界面主板型号和实物主板型号相同\n2: 主板连接到电脑USB并选择了正确的串口号";
                myAVRdudeSetForm.comboBoxPort.SelectedIndex = -1;
            }
            if (OutputResult.IndexOf("failed") != -1)
            {
                ErrorMes = "可能是路径异常:\n";
                ErrorMes1 = "1: 如果是国外的电脑建议lab文件名和路径不要含有中文\n2: 如还无法解决请联系我";
                myAVRdudeSetForm.comboBoxPort.SelectedIndex = -1;
            }

            if (OutputResult.IndexOf("not in sync") != -1)
            {
                ErrorMes = "串口返回协议错误, 请确保:\n";
                ErrorMes1 = "1: 软件界面主板型号和实物主板型号相同\n2: 主板连接到电脑USB并选择了正确的串口号";
            }
            // The baud hint is added only for BoardType "NANO" and only when one of the three
            // checks above matched.
            if (ErrorMes != null)
            {
                if(BoardType == "NANO" && BoardSpeed == "57600")
                {
                    ErrorMes1 += "\n可以尝试用115200波特率下载（旧版为57600）";
                }
                if (BoardType == "NANO" && BoardSpeed == "115200")
                {
                    ErrorMes1 += "\n可以尝试用57600波特率下载（新版为115200）";
                }
            }

            // A port-open failure returns early, so the file deletion and the NanoisIDEType update
            // below are skipped.
            if (OutputResult.IndexOf("can't open device") != -1 || OutputResult.IndexOf("cannot open port") != -1)
            {
                ErrorMes = "指定的串口号打不开, 请选择正确的串口号或关闭其他占用此串口的程序";
                ErrorMes1 = "(每次插拔数据线到不同的电脑USB口, 串口号会改变)";
                myAVRdudeSetForm.comboBoxPort.SelectedIndex = -1;
                return true;
            }
            else
            {
                // These matches may replace an earlier message and its baud hint.
                if (OutputResult.IndexOf("out of range") != -1)
                {
                    ErrorMes = "程序已超出芯片最大空间!";
                    ErrorMes1 = "请尝试删除一些模块和指令再进行下载, 或者采用多个arduino主板联合实现功能";
                }

                if (OutputResult.IndexOf("programmer is not responding") != -1)
                {
                    ErrorMes = "*下载器没有回应!";
                    ErrorMes1 = "程序可能下载失败, 建议重新点击一次下载按钮";
                }

                if (OutputResult.IndexOf("programmer is out of sync") != -1)
                {
                    ErrorMes = "*下载器协议未同步!";
                    ErrorMes1 = "程序可能下载失败, 建议重新点击一次下载按钮";
                }
                System.Threading.Thread.Sleep(500);
                if(HexFile==false)
                {
                    System.IO.File.Delete(Path);
                }
                // Once set, NanoisIDEType stays true for later calls in this process.
                if(ErrorMes == null && BoardType == "NANO" && BoardSpeed == "115200")
                {
                    NanoisIDEType = true;
                }
                if(tempShowError)
                {
                }
                return ErrorMes == null;
            }
        }

        /// <summary>
        /// Standard-output lines are prefixed "O:" and error lines "E:". The phrase searches in
        /// Download look at both streams together.
        /// </summary>
        static void DataHandler(object sendingProcess,
        DataReceivedEventArgs e)
        {
            // Single line will be in e.Data.
            if (!String.IsNullOrEmpty(e.Data))
            {
                OutputResult += "O:" + e.Data + "\n";
            }

        }

        static void EDataHandler(object sendingProcess,
        DataReceivedEventArgs e)
        {
            // Single line will be in e.Data.
            if (!String.IsNullOrEmpty(e.Data))
            {
                OutputResult += "E:" + e.Data + "\n";
            }
        }

    }
}
