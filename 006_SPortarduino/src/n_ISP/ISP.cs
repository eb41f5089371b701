/*
 * Downloads a HEX text by writing it to a temporary file and running avrdude with the usbasp
 * programmer for the configured CPU. Steps are reported through the optional ISPStep and
 * ProgressStep callbacks. On failure, the avrdude error output is put into Warning.WarningMessage.
 */
namespace n_ISP
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using n_Config;
	using n_Debug;
	using n_OS;

	//ISP下载: 独立的AVR芯片板通过ISP下载器 (usbasp) 下载; 进度通知在标题栏显示
	public static class ISP
	{
		public delegate void deleISPStep(string Mes);
		public delegate void deleProgressStep(int Max, int Current);

		public static deleISPStep ISPStep;
		public static deleProgressStep ProgressStep;

		//下载HEX文本, 成功时返回true
		public static bool DownLoad(string HEX)
		{
			//结果由下面的 Warning 显示: 之前串口下载留下的 AVRdude.OK 会让 ControlCenter 显示 AVRdude 的结果
			n_AVRdude.AVRdude.OK = false;
			if (HEX == null) {
				return false;
			}
			// Any CPU other than MEGA644 or MEGA2560 is treated as m328p.
			string Chip = "m328p";
			if (Config.GetCPU() == "MEGA644") Chip = "m644p";
			if (Config.GetCPU() == "MEGA2560") Chip = "m2560";

			// The process id in the file name keeps two running instances from sharing one
			// temporary file.
			string Path = System.IO.Path.GetTempPath() + "linkboy-isp-" + Process.GetCurrentProcess().Id + ".hex";
			VIO.SaveTextFile(Path, HEX);

			Process p = new Process();
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "Resource" + OS.PATH_S + "tools" + OS.PATH_S + "AVRdude" + OS.PATH_S + "avrdude.exe";
			p.StartInfo.Arguments = "-p" + Chip + " -cusbasp -Uflash:w:\"" + Path + "\":i";
			if (ISPStep != null) ISPStep("ISP下载程序...");
			p.Start();
			// The error output is read to the end before waiting, since waiting first can block if
			// the pipe buffer fills.
			string Out = p.StandardError.ReadToEnd();
			p.WaitForExit();
			File.Delete(Path);
			// Progress is reported as complete whether or not the download succeeded.
			if (ProgressStep != null) ProgressStep(10, 10);
			if (p.ExitCode != 0) {
				Warning.WarningMessage = "ISP下载失败, 请检查下载器的连接:\n" + Out.Trim();
				return false;
			}
			return true;
		}
	}
}
