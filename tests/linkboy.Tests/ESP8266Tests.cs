using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using n_ESP8266;
using Xunit;

namespace linkboy.Tests
{
	public class ESP8266Tests
	{
		[Fact]
		public void SimulatedModuleTalksToATcpServer()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var got = new StringBuilder();
			ESP8266.d_SendByte = b => { lock (got) got.Append((char)b); };
			ESP8266.Init();
			try
			{
				ESP8266.OpenSim();
				ESP8266.CreatTCP("127.0.0.1", port);
				//连接和数据都等待有限的时间, 没有时测试失败而不是一直等待
				for (int i = 0; i < 100 && !listener.Pending(); i++)
					Thread.Sleep(50);
				Assert.True(listener.Pending());
				using (var client = listener.AcceptTcpClient())
				{
					ESP8266.SentString("hello");
					var buf = new byte[5];
					var stream = client.GetStream();
					client.ReceiveTimeout = 5000;
					int n = 0, k = 1;
					while (n < 5 && k > 0)
						n += k = stream.Read(buf, n, 5 - n);
					Assert.Equal("hello", Encoding.ASCII.GetString(buf));
					stream.Write(Encoding.ASCII.GetBytes("ok"), 0, 2);
					for (int i = 0; i < 100 && got.ToString() != "ok"; i++)
						Thread.Sleep(50);
					Assert.Equal("ok", got.ToString());
				}
			}
			finally
			{
				ESP8266.CloseSim();
				ESP8266.MyClose();
				listener.Stop();
			}
		}
	}
}
