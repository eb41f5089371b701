/*
 * Connects the board's serial port to Linker. DebugInit must run first: it creates the port and
 * hooks a receive handler that passes every incoming byte to Linker.AddByte. Debug_Open opens the
 * port named by AVRdude.PortName, sends Linker's outgoing bytes to it and starts Linker. StopDebug
 * closes the port and clears that delegate. OpenDebugOk is the check made before opening.
 */
namespace n_RemoPad
{
	using System;
	using System.IO.Ports;
	using n_AVRdude;
	using n_Debug;
	using n_GUIcoder;
	using n_Linker;

	//遥控器 (示波器): 程序下载到主板后, 通过下载用的串口连接主板,
	//主板发来的数据帧交给虚拟控件 (n_Linker, 帧格式相同), 控件的应答和事件发回主板
	public static class RemoPad
	{
		static SerialPort Port;

		public static void DebugInit()
		{
			Port = new SerialPort();
			Port.BaudRate = 115200;
			Port.DataReceived += delegate {
				try {
					// Drains every buffered byte, because one DataReceived event can cover several
					// bytes.
					while (Port.IsOpen && Port.BytesToRead > 0) {
						Linker.AddByte((byte)Port.ReadByte());
					}
				}
				catch {
				}
			};
		}

		//已经下载了带遥控器组件的程序, 并且选择过串口
		public static bool OpenDebugOk()
		{
			if (!GUIcoder.DebugOpenSet) {
				Warning.WarningMessage = "请先开启遥控器组件并下载程序, 然后再打开示波器";
				return false;
			}
			if (AVRdude.PortName == null) {
				Warning.WarningMessage = "请先下载程序到主板 (需要选择串口)";
				return false;
			}
			return true;
		}

		public static void Debug_Open(int Mode)
		{
			try {
				Port.PortName = AVRdude.PortName;
				Port.Open();
			}
			catch (Exception e) {
				Warning.WarningMessage = "串口打不开: " + AVRdude.PortName + "\n" + e.Message;
				return;
			}
			Linker.d_SendByte = delegate(byte b) {
				if (Port.IsOpen) Port.Write(new byte[] { b }, 0, 1);
			};
			Linker.Run();
		}

		public static void StopDebug()
		{
			if (Port != null && Port.IsOpen) {
				Port.Close();
				Linker.d_SendByte = null;
			}
		}
	}
}
