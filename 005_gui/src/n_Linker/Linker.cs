using System;
using n_SG_MyControl;

namespace n_Linker
{
	//芯片端 (仿真虚拟机或实际的板子) 和虚拟控件之间的连接
	//
	//数据帧格式 (两个方向相同):
	//  [0] 0x55  帧头
	//  [1] N     后面数据的长度, 不含最后的结束字节
	//  [2] 命令  小于128为写寄存器, 大于等于128为读寄存器(命令-128)
	//  [3] 控件ID
	//  [4..N+1]  数据: 32位有符号数(低字节在前), 或者以0结尾的GBK字符串
	//  [N+2] 结束字节, 为0
	//发往芯片端的帧: 读寄存器的应答  55 06 00 ID d0 d1 d2 d3 00
	//                控件事件        55 06 01 ID flag 00 00 00 00
	public static class Linker
	{
		//仿真开始时触发, 控件在这里重建绘图缓冲
		public delegate void D_StartRun();
		public static D_StartRun StartRun;

		//向芯片端发送一个字节
		public delegate void D_SendByte(byte b);
		public static D_SendByte d_SendByte;

		const int MaxID = 256;
		const int MaxLength = 3 + 255;

		//按ID登记的虚拟控件
		public static MyControl[] ControlList;

		//接收缓冲
		static byte[] Buffer;
		static int Length;

		static byte[] EventBuffer;

		static Linker()
		{
			Init();
		}

		//仿真开始时重新登记控件 (之前的控件不再通知)
		public static void Init()
		{
			StartRun = null;
			ControlList = new MyControl[MaxID];
			Buffer = new byte[MaxLength];
			Length = 0;
			EventBuffer = new byte[9];
		}

		//登记一个虚拟控件, 芯片端按控件的ID访问它
		public static void AddControl(MyControl c)
		{
			ControlList[c.ID] = c;
		}

		//仿真开始, 清空接收缓冲并通知各个控件
		public static void Run()
		{
			Length = 0;
			if (StartRun != null)
			{
				StartRun();
			}
		}

		//向芯片端发送数据
		public static void SendData(int len, byte[] buf)
		{
			if (d_SendByte == null)
			{
				return;
			}
			for (int i = 0; i < len; i++)
			{
				d_SendByte(buf[i]);
			}
		}

		//通知芯片端: 控件 id 发生了事件 flag
		public static void SendEventFlag(int id, byte flag)
		{
			EventBuffer[0] = 0x55;
			EventBuffer[1] = 6;
			EventBuffer[2] = 1;
			EventBuffer[3] = (byte)id;
			EventBuffer[4] = flag;
			EventBuffer[5] = 0;
			EventBuffer[6] = 0;
			EventBuffer[7] = 0;
			EventBuffer[8] = 0;
			SendData(9, EventBuffer);
		}

		//收到芯片端发来的一个字节, 收满一帧后交给对应ID的控件解码
		public static void AddByte(byte b)
		{
			if (Length == 0)
			{
				if (b != 0x55)
				{
					return;
				}
				Array.Clear(Buffer, 0, Buffer.Length);
			}
			Buffer[Length] = b;
			Length++;
			if (Length < 2 || Length < Buffer[1] + 3)
			{
				return;
			}
			Length = 0;

			int ID = Buffer[3];
			MyControl c = ControlList[ID];
			if (c == null)
			{
				n_SYS.SYS.AddMessage("E_ID(ID" + ID + ") ");
				return;
			}
			c.Decode(Buffer[2], Buffer);
		}
	}
}
