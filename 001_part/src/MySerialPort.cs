/*
 * Builds a list of serial port display names by pairing each port name the system reports with any
 * Plug and Play device name that carries that port in parentheses, and parses such display names
 * back into a port name or number. GetFullNameList asks MulGetHardwareInfo for the device names
 * through a WMI query and merges them with the port names from the VisualBasic Computer object.
 * GetIndex and GetComName both depend on the port name being the first space-separated token of
 * each entry. On Unix, or when the query fails, entries are bare port names, and the failure
 * dialog is shown at most once per process through HasShow.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic.Devices;
using System.IO.Ports;
using System.Windows.Forms;
using System.Management;
namespace n_MySerialPort
{
    /// <summary>
    /// 串口辅助支持
    /// </summary>
    public static class MySerialPort
    {
        /// <summary>
        /// 获取带描述的串口列表，格式为COM1 USB驱动WIN10（COM1）
        /// </summary>
        /// <returns></returns>
        public static string[] GetFullNameList()
        {
            // Holds every device name containing "COM", or null on Unix or after a query failure,
            // in which case each port name is used as it stands.
            string[] temp = MulGetHardwareInfo(HardwareEnum.Win32_PnPEntity);
            Computer Comp = new Computer();
            List<string> CPList = new List<string>();
            string temp3;
            // Each port name yields exactly one entry, whether or not a description was found for
            // it.
            foreach (string s in Comp.Ports.SerialPortNames)
            {
                temp3 = s;
                if (temp != null)
                {
                    foreach(string ST in temp)
                    {
                        // Matching "(COM1)" with its parentheses keeps COM1 from matching a device
                        // named "(COM10)"; if several device names match, the last one is kept.
                        if(ST.Contains("("+s+")"))
                        {
                            // For example "COM3" and "USB-SERIAL CH340 (COM3)" give "COM3
                            // USB-SERIAL CH340 (COM3)", so splitting on the first space still
                            // yields the port name.
                            temp3 = s + " " +ST;
                        }
                    }
                }
                CPList.Add(temp3);
            }
            return CPList.ToArray();
        }
        /// <summary>
        /// 获取该字符串的ID,错误则返回0
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static int GetIndex(string Name)
        {
            string tempString = Name;
            int ReturnValue;
            Name = tempString.Split(' ')[0];

            // Remove(0, 3) drops the first three characters, so "COM12" gives 12 and "COMX" gives
            // 0; the length check comes first so that Remove is never called on a string shorter
            // than three.
            if (Name.Length < 3 || !Int32.TryParse(Name.Remove(0, 3), out ReturnValue))
            {
                ReturnValue = 0;
            }
            return ReturnValue;
        }
        /// <summary>
        /// 返回该字符串的串口名称
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static string GetComName(string Name)
        {
            string tempString = Name;
            // A name without a space comes back whole, and "COM3 USB-SERIAL CH340 (COM3)" gives
            // "COM3".
            return Name.Split(' ')[0];

        }
        //硬件的种类
        private enum HardwareEnum
        {
            Win32_Processor, // CPU 处理器
            Win32_PhysicalMemory, // 物理内存条
            Win32_Keyboard, // 键盘
            Win32_PointingDevice, // 点输入设备，包括鼠标。
            Win32_FloppyDrive, // 软盘驱动器
            Win32_DiskDrive, // 硬盘驱动器
            Win32_CDROMDrive, // 光盘驱动器
            Win32_BaseBoard, // 主板
            Win32_BIOS, // BIOS 芯片
            Win32_ParallelPort, // 并口
            Win32_SerialPort, // 串口
            Win32_SerialPortConfiguration, // 串口配置
            Win32_SoundDevice, // 多媒体设置，一般指声卡。
            Win32_SystemSlot, // 主板插槽 (ISA & PCI & AGP)
            Win32_USBController, // USB 控制器
            Win32_NetworkAdapter, // 网络适配器
            Win32_NetworkAdapterConfiguration, // 网络适配器设置
            Win32_Printer, // 打印机
            Win32_PrinterConfiguration, // 打印机设置
            Win32_PrintJob, // 打印机任务
            Win32_TCPIPPrinterPort, // 打印机端口
            Win32_POTSModem, // MODEM
            Win32_POTSModemToSerialPort, // MODEM 端口
            Win32_DesktopMonitor, // 显示器
            Win32_DisplayConfiguration, // 显卡
            Win32_DisplayControllerConfiguration, // 显卡设置
            Win32_VideoController, // 显卡细节。
            Win32_VideoSettings, // 显卡支持的显示模式。

            Win32_TimeZone, // 时区
            Win32_SystemDriver, // 驱动程序
            Win32_DiskPartition, // 磁盘分区
            Win32_LogicalDisk, // 逻辑磁盘
            Win32_LogicalDiskToPartition, // 逻辑磁盘所在分区及始末位置。
            Win32_LogicalMemoryConfiguration, // 逻辑内存配置
            Win32_PageFile, // 系统页文件信息
            Win32_PageFileSetting, // 页文件设置
            Win32_BootConfiguration, // 系统启动配置
            Win32_ComputerSystem, // 计算机信息简要
            Win32_OperatingSystem, // 操作系统信息
            Win32_StartupCommand, // 系统自动启动程序
            Win32_Service, // 系统安装的服务
            Win32_Group, // 系统管理组
            Win32_GroupUser, // 系统组帐号
            Win32_UserAccount, // 用户帐号
            Win32_Process, // 系统进程
            Win32_Thread, // 系统线程
            Win32_Share, // 共享
            Win32_NetworkClient, // 已安装的网络客户端
            Win32_NetworkProtocol, // 已安装的网络协议
            Win32_PnPEntity//即插即用硬件驱动
        }
        /// <summary>
        /// Set after the first failure dialog and never reset, so later failures return null
        /// silently.
        /// </summary>
        private static bool HasShow=false;
        /// <summary>
        /// 获取工作管理器中端口列表, Win32_PnPEntity (即插即用设备)
        /// </summary>
        /// <param name="hardType"></param>
        /// <returns></returns>
        private static string[] MulGetHardwareInfo(HardwareEnum hardType)
        {
            // Returning null here makes GetFullNameList fall back to bare port names.
            if (Environment.OSVersion.Platform == PlatformID.Unix) return null; //Mono 没有实现 WMI, 只显示串口号

            List<string> ReturnValue = new List<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var hardInfos = searcher.Get();
                    string myname = "Name";

                    foreach (var hardInfo in hardInfos)
                    {
                        // Devices without a Name are skipped; the "COM" test is a plain substring
                        // check, and the exact port match is left to GetFullNameList.
                        if (hardInfo.Properties[myname].Value != null)
                        {
                            if (hardInfo.Properties[myname].Value.ToString().Contains("COM"))
                            {
                                ReturnValue.Add(hardInfo.Properties[myname].Value.ToString());
                            }

                        }
                    }
                    searcher.Dispose();
                }
                return ReturnValue.ToArray();
            }
            catch (Exception Ex)
            {
                    // The dialog includes the full exception text; null is returned whether or not
                    // the dialog was shown.
                    if (!HasShow)
                    {
                        MessageBox.Show("calneno用户您好, 读取串口号的驱动文件名称时出错, 串口号列表中将不显示驱动名称(如CH340等), 只显示串口号(需要重新点击一次串口列表框). 您可以把下边的出错信息发给calneno团队, 以便得到进一步帮助.\n" + Ex.ToString());
                        HasShow = true;
                    }
                return null;
            }
        }
    }
}
