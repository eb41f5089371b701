/*
 * Emulates a serial Wi-Fi module over a TCP socket. AddByte gathers bytes into CR-LF terminated
 * lines. An AT+CIPSTART= line requests a connection to the host and port in SystemData, and other
 * lines are sent once connected. Init starts a thread that runs only while OpenSim has powered the
 * module. That thread performs the requested connect, writes queued bytes, and hands each received
 * byte to d_SendByte and the Result log. The caller and the thread share the static fields without
 * locking.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

namespace n_ESP8266
	{
	public static class ESP8266
		{
		public delegate void D_SendByte(byte b);
		const int CMD_NONE = 0;
		const int CMD_CreatTCP = 1;
		
		public static D_SendByte d_SendByte;
		public static bool        Enable     = false;
		static TcpClient          tcpClient  = null;
		static NetworkStream      networkStream;
		static byte[]             ReadBuffer  = new byte[500];
		/// <summary>
		/// NetBuffer assembles lines in AddByte and is also what the thread writes from; SendLen
		/// counts how many of its leading bytes to send.
		/// </summary>
		static byte[]             NetBuffer   = new byte[500];
		static int                SendLen    = 0;
		static int                NetBufferLen = 0;
		static bool               NeedSend   = false;
		public static bool          Connected = false;
		static Thread t             = null;
		public static string        Result     = null;
		
		static string             Web;
		static int                Port;
		
		/// <summary>
		/// Set by CreatTCP and cleared by the thread before it connects, so each request gets one
		/// attempt.
		/// </summary>
		static int                CMD        = CMD_NONE;
		static bool               SimStatue  = false;
		/// <summary>
		/// True after a successful connect; it gates forwarding of lines in AddByte.
		/// </summary>
		static bool               TCPOK      = false;
		
		public static void Init()
			{
			ReadBuffer = new byte[500];
			NetBuffer  = new byte[500];
			NetBufferLen = 0;
			Connected = false;
			SimStatue = false;
			Enable = true;
			
			t = new Thread(ThreadProc);
			t.Start();
			}
		public static void MyClose()
			{
			try
				{
				if(t != null && t.IsAlive)
					{
					t.Abort();
					t.Join();
					}
				}
			catch(Exception e)
				{
				MessageBox.Show(e.ToString());
				}
			if(tcpClient != null && tcpClient.Connected)
				{
				tcpClient.Close();
				}
			}
		public static void DisableSim()
			{
			Enable = false;
			}
			
		public static void OpenSim()//打开模拟器的电源
			{
			if(Enable == false)
				{
				return;
				}
			SimStatue = true;
			// Until a new connection succeeds, no line is forwarded.
			TCPOK     = false;
			}
		public static void CloseSim()//关闭模拟器的电源
			{
			if(Enable == false)
				{
				return;
				}
			SimStatue = false;
			CloseTCP();
			TCPOK     = false;
			}
		public static void CreatTCP(string web, int port)//从屏端 连线
			{
			Web = web;
			Port = port;
			// Only records the request; the thread connects on a later pass while SimStatue is
			// true.
			CMD = CMD_CreatTCP;
			}
			
		public static void CloseTCP()//从屏端 断线
			{
			if(tcpClient != null)
				{
				try
					{
					tcpClient.Close();
					}
				catch
					{
					}
				tcpClient = null;
				}
			Connected = false;
			}
		public static void SentString(string ss)
			{
			// Encoded with the system default code page and copied to the start of NetBuffer.
			byte[] bt = System.Text.Encoding.Default.GetBytes(ss);
			for(int i=0; i<bt.Length; i++)
				{
				NetBuffer[i] = bt[i];
				}
			SendLen = bt.Length;
			NeedSend = true;
			}
		public static void AddByte(byte b)
			{
			NetBuffer[NetBufferLen] = b;
			NetBufferLen ++;
			// When the buffer is full, assembly restarts at 0 and the partial line is lost.
			if(NetBufferLen >= NetBuffer.Length)
				{
				NetBufferLen = 0;
				}
			if(NetBufferLen >= 2)
				{
				if(NetBuffer[NetBufferLen - 2] == 13 && NetBuffer[NetBufferLen - 1] == 10)
					{
					string s="";
					for(int i=0; i<NetBufferLen; i++)
						{
						s = s + ((char)NetBuffer[i]).ToString();
						}
					// Other lines starting with A, and lines starting with +++, are consumed
					// without being sent.
					if(NetBuffer[0] == 'A')
						{
						if(s.StartsWith("AT+CIPSTART="))
							{
							// Host and port come from SystemData, not from the text of the line.
							CreatTCP(n_MainSystemData.SystemData.ESP8266Web, n_MainSystemData.SystemData.ESP8266Port);
							}
						}
					else if(NetBuffer[0]== '+' && NetBuffer[1] == '+' && NetBuffer[2] == '+')
						{
						}
					else
						{
						if(TCPOK)
							{
							// The whole line, CR-LF included, is sent in place from NetBuffer;
							// without TCPOK it is dropped.
							SendLen = NetBufferLen;
							NeedSend = true;
							}
						}
					NetBufferLen = 0;
					}
				}
			}
			
		static void ThreadProc()
			{
			while(true)
				{
				try
					{
					if(SimStatue == false)
						{
						// While powered off the thread only sleeps; while powered on it loops
						// without pausing.
						Thread.Sleep(1000);
						continue;
						}
					if(CMD == CMD_CreatTCP)
						{
						CMD = CMD_NONE;
					
						if(tcpClient != null)
							{
							try
								{
								tcpClient.Close();
								}
							catch
								{
								}
							}
						
						// The constructor connects and throws on failure; the outer catch then
						// clears Connected and TCPOK.
						tcpClient = new TcpClient(Web, Port);
						if(tcpClient != null)
							{
							networkStream = tcpClient.GetStream();
							Connected = true;
							TCPOK = true;
							}
						else
							{
							Connected = false;
							MessageBox.Show("连接失败!");
							}
						}
					if(Connected && NeedSend)
						{
						try
							{
							networkStream.Write(NetBuffer, 0, SendLen);
							Result += " >>> send: ";
							for(int i=0; i<SendLen; i++)
								{
								Result += ((char)NetBuffer[i]).ToString();
								}
							}
						catch(Exception e)
							{
							MessageBox.Show("ESP8266 网络数据发送失败!\n" + e);
							}
						NeedSend = false;
						}
					if(Connected && networkStream.DataAvailable)
						{
						byte b;
						// Only one byte is read per pass of the loop.
						b = (byte)networkStream.ReadByte();
						if(d_SendByte != null)
							{
							d_SendByte(b);
							}
							
						string s = ((char)b).ToString();
						if(s != null)
							{
							Result += s;
							}
						}
					}
				catch(ThreadAbortException)
					{
					}
				catch(Exception e)
					{
					Connected = false;
					TCPOK = false;
					if(SimStatue)
						{
						MessageBox.Show("ESP8266 网络连接失败!\n" + e);
						}
					}
				}
			}
		}
	}
