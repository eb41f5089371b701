/*
 * Checks that AVRdude.Download turns each avrdude output into the expected return value and
 * ErrorMes text. It does this by putting a shell script named avrdude first on PATH; the script
 * records its arguments and prints a chosen message on stderr. The script is rewritten for each
 * row of Messages. Then the avrdude on the normal PATH runs once against a port that does not
 * exist. PATH, the temp folder and the canvas download flag are restored in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using n_AVRdude;
using Xunit;

namespace linkboy.Tests
{
	public class DownloadTests
	{
		/// <summary>
		/// Starts the command without the shell and blocks until it exits; used to chmod the script
		/// before each download runs it.
		/// </summary>
		static void Run(string cmd, string args)
		{
			using (var p = Process.Start(new ProcessStartInfo(cmd, args) { UseShellExecute = false }))
				p.WaitForExit();
		}

		//avrdude's last lines for each case AVRdude.cs knows, and the error text the download reports
		static readonly string[][] Messages = {
			new[] { "avrdude: 32768 bytes of flash verified", null, "True" },
			new[] { "avrdude main() error: unable to open programmer", "串口无回应数据, 请确保:\n", "False" },
			new[] { "avrdude: write to file 'x.hex' failed", "可能是路径异常:\n", "False" },
			new[] { "avrdude: stk500_getsync() attempt 1 of 10: not in sync: resp=0x00", "串口返回协议错误, 请确保:\n", "False" },
			new[] { "avrdude: can't open device \"COM9\"", "指定的串口号打不开, 请选择正确的串口号或关闭其他占用此串口的程序", "True" },
			new[] { "avrdude: address 0x8000 out of range", "程序已超出芯片最大空间!", "False" },
			new[] { "avrdude: stk500_recv(): programmer is not responding", "*下载器没有回应!", "False" },
			new[] { "avrdude: stk500_getparm(): programmer is out of sync", "*下载器协议未同步!", "False" },
		};

		//vstest on Mono gives the test domain a base directory without the trailing '/' that linkboy.exe has
		internal static void BaseDirectoryEndsWithSlash()
		{
			// The non-public SetupInformationNoCopy property is read by reflection, so appending
			// to ApplicationBase changes the setup the domain itself holds.
			var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy",
				BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
			// The slash is added only when absent, so repeated calls leave a single slash.
			if (!setup.ApplicationBase.EndsWith("/"))
				setup.ApplicationBase += "/";
		}

		/// <summary>
		/// Each row of Messages holds avrdude's output, the expected ErrorMes (null for success)
		/// and the expected Download result as "True" or "False".
		/// </summary>
		[Fact]
		public void DownloadMapsEachAvrdudeMessageToItsErrorText()
		{
			//a fake avrdude first in PATH: the shipped Resource/tools/AVRdude/avrdude.exe runs it
			BaseDirectoryEndsWithSlash();
			// The process id keeps the folder apart from other runs; finally deletes it with
			// everything inside.
			string dir = Path.Combine(Path.GetTempPath(), "linkboy-fake-avrdude-" + Process.GetCurrentProcess().Id);
			Directory.CreateDirectory(dir);
			string fake = Path.Combine(dir, "avrdude");
			string args = Path.Combine(dir, "args");
			// The hex name contains a space, and the expected -U argument below carries it whole.
			string hex = Path.Combine(dir, "a b.hex");
			File.WriteAllText(hex, ":00000001FF\n");
			string path = Environment.GetEnvironmentVariable("PATH");
			// Puts dir before the saved PATH with the Unix ':' separator, so a lookup of avrdude
			// finds the script first.
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try
			{
				// Board UNO and the port chosen here are what give -pm328p -carduino
				// -P/dev/ttyUSB9 -b115200 in the expected arguments.
				AVRdude.Init();
				AVRdude.BoardType = "UNO";
				AVRdude.myAVRdudeSetForm.comboBoxPort.Items.Add("/dev/ttyUSB9");
				AVRdude.myAVRdudeSetForm.comboBoxPort.SelectedIndex = 0;
				foreach (string[] m in Messages)
				{
					// The quoted heredoc delimiter 'E' keeps the message literal, so quotes, $ or
					// backslashes in it are printed unexpanded.
					File.WriteAllText(fake, "#!/bin/sh\necho \"$@\" > '" + args + "'\nsleep 0.1\ncat >&2 <<'E'\n" + m[0] + "\nE\n");
					Run("chmod", "+x " + fake);
					// The third argument is true only for the success row.
					Assert.Equal(m[2], AVRdude.Download(hex, true, m[1] == null, true).ToString());
					Assert.Equal(m[1], AVRdude.ErrorMes);
					// Arguments are checked only on success; echo joins them with spaces and ends
					// with a newline.
					if (m[1] == null)
						Assert.Equal("-v -pm328p -carduino -P/dev/ttyUSB9 -b115200 -D -Uflash:w:" + hex + ":i\n", File.ReadAllText(args));
				}

				//Debian's avrdude itself, on a port that is not there
				Environment.SetEnvironmentVariable("PATH", path);
				// PATH is normal again, so the real avrdude runs; PortName is set directly, not
				// through the combo box.
				AVRdude.PortName = "/dev/ttyUSB77";
				Assert.True(AVRdude.Download(hex, true, false, true));
				Assert.Contains("cannot open port", AVRdude.OutputResult);
				// That failure must map to the same text as the can't open device row, which also
				// expects true.
				Assert.Equal(Messages[4][1], AVRdude.ErrorMes);
				Assert.True(File.Exists(hex));
			}
			finally
			{
				// Restored again here so a failed assert still leaves PATH as it was.
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(dir, true);
				//下载结束后画布头部不再显示下载进度 (ControlCenter.DownLoad 在下载后也这样做)
				if (G.CGPanel != null)
					G.CGPanel.GHead.isDownLoad = false;
			}
		}
	}
}
