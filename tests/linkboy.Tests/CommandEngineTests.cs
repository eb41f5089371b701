/*
 * Checks what the WiFi robot command engine's socket sender writes. A hex string must arrive as
 * its raw bytes and a frame built by CreateData must arrive unchanged, which the test sees by
 * capturing whatever a loopback listener receives.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CommandEngine;
using Xunit;

namespace linkboy.Tests
{
	public class CommandEngineTests
	{
		/// <summary>
		/// Listens on a loopback port chosen by the OS and passes that port to the sender. It
		/// returns every byte read until the sender closes its connection, and the test fails if
		/// that takes more than 5 seconds.
		/// </summary>
		static byte[] Receive(System.Action<string, string> send)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
			var accept = Task.Run(() =>
			{
				using (var client = listener.AcceptTcpClient())
				using (var ms = new System.IO.MemoryStream())
				{
					client.GetStream().CopyTo(ms);
					return ms.ToArray();
				}
			});
			send("127.0.0.1", port);
			Assert.True(accept.Wait(5000));
			listener.Stop();
			return accept.Result;
		}

		[Fact]
		public void SendDataInSocketDeliversHexStringAndBytes()
		{
			var e = new WifiRobotCMDEngine();
			Assert.Equal(new byte[] { 0xff, 0x01, 0xa0 }, Receive((ip, port) => e.SendDataInSocket("FF 01 a0", ip, port)));
			byte[] frame = e.CreateData(2, 7, 9);
			Assert.Equal(new byte[] { 0xff, 2, 7, 9, 0x00, 0xff }, Receive((ip, port) => e.SendDataInSocket(frame, ip, port)));
		}
	}
}
