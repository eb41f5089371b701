using System.Diagnostics;
using System.IO;
using n_MySerialPort;
using Xunit;

namespace linkboy.Tests
{
	public class DownloadTests
	{
		static void Run(string cmd, string args)
		{
			using (var p = Process.Start(new ProcessStartInfo(cmd, args) { UseShellExecute = false }))
				p.WaitForExit();
		}

		[Fact]
		public void SerialPortListOnMonoHasTheLinuxPortNames()
		{
			//a port that Mono lists, as a USB serial adapter would be (CI runs as root)
			const string dev = "/dev/ttyUSB9";
			bool made = !File.Exists(dev);
			if (made)
				Run("ln", "-s /dev/null " + dev);
			try
			{
				string[] list = MySerialPort.GetFullNameList();
				Assert.Contains(dev, list);
				Assert.Equal(dev, MySerialPort.GetComName(dev));
				Assert.Equal(0, MySerialPort.GetIndex(dev));
				Assert.Equal(11, MySerialPort.GetIndex("COM11 USB-SERIAL CH340 (COM11)"));
			}
			finally
			{
				if (made)
					File.Delete(dev);
			}
		}
	}
}
