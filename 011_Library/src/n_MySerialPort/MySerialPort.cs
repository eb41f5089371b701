/*
 * Lists the machine's serial ports with their device names and parses such display names back into
 * a port name or number. GetFullNameList takes port names from the Visual Basic Computer.Ports
 * API, then asks WMI for Plug and Play device names containing "COM". It appends the device whose
 * name contains "(COMn)", giving strings such as "COM11 USB-SERIAL CH340 (COM11)". GetIndex and
 * GetComName read back the first space-separated token. If the WMI query throws, a message box
 * appears once per run and ports are listed by bare name.
 */
using System.Collections.Generic;
using Microsoft.VisualBasic.Devices;
using System.Management;
using System;
using System.Windows.Forms;

namespace n_MySerialPort
{
    public static class MySerialPort
    {
        public static string[] GetFullNameList()
        {
            // Null here means the WMI query failed, and an empty array means no device name
            // contained "COM".
            string[] NewNames = MulGetHardwareInfo(HardwareEnum.Win32_PnPEntity);
            Computer My_Computer = new Computer();
            List<string> NewList = new List<string>();
            foreach (string Old in My_Computer.Ports.SerialPortNames)
            {
                string NewOld = Old;
                if (NewNames != null)
                {
                    foreach (string NewName in NewNames)
                    {
                        // Including the parentheses stops COM1 from matching a device named
                        // "(COM11)". If several devices match, the last one wins.
                        if (NewName.Contains("(" + Old + ")"))
                        {
                            NewOld = Old + " " + NewName;
                        }
                    }
                }
                NewList.Add(NewOld);
            }

            return NewList.ToArray();
        }
        public static int GetIndex(string Name)
        {
            string NewName = Name;
            int index;
            //COM11 USB-SERIAL CH340
            NewName = NewName.Split(' ')[0];
            // Removes the three-letter "COM" prefix, so "COM11 USB-SERIAL CH340" gives "11" and
            // then 11. A name shorter than three characters or without digits after them throws.
            index = int.Parse(NewName.Remove(0, 3));
            return index;
        }
        public static string GetComName(string Name)
        {
            string NewName = Name;
            //COM11 USB-SERIAL CH340
            return NewName.Split(' ')[0];

        }
        /// <summary>
        /// Static, so the error dialog appears at most once per process, whichever call fails.
        /// </summary>
        static bool HasShow = false;
        /// <summary>
        /// Member names double as WMI class names, because the enum value is turned into text in
        /// the query. Only Win32_PnPEntity is queried in this file.
        /// </summary>
        enum HardwareEnum
        {
            // 硬件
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

            // 操作系统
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
            Win32_UserAccount, // 用户
            Win32_Process, // 系统进程
            Win32_Thread, // 系统线程
            Win32_Share, // 共享
            Win32_NetworkClient, // 已安装的网络客户端
            Win32_NetworkProtocol, // 已安装的网络协议
            Win32_PnPEntity,//all device
        }

        /// <summary>
        /// 获取指定硬件信息
        /// </summary>
        private static string[] MulGetHardwareInfo(HardwareEnum hardType)
        {
            List<string> NewList = new List<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        // Devices with no Name are skipped. The "COM" test is case-sensitive and
                        // also lets through names that merely contain those letters, which the
                        // "(COMn)" match later filters out.
                        if (mo.Properties["Name"].Value != null)
                        {
                            if (mo.Properties["Name"].Value.ToString().Contains("COM"))
                            {
                                NewList.Add(mo.Properties["Name"].Value.ToString());
                            }
                        }
                    }
                }
                return NewList.ToArray();
            }
            catch (Exception e)
            {
                // Returning null instead of an empty array lets the caller tell a failed query
                // from one with no matches.
                if (!HasShow)
                {
                    MessageBox.Show("calneno用户您好, 读取串口号的驱动文件名称时出错, 串口号列表中将不显示驱动名称(如CH340等), " +
                    "只显示串口号(需要重新点击一次串口列表框). " + "您可以把下边的出错信息发给calneno团队, 以便得到进一步帮助.\n" + e.ToString());
                    HasShow = true;
                }
                return null;
            }

        }
    }
}
