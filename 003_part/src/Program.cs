/*
 * Chooses between two front ends: when the linkboy IDE executable exists under the application's
 * base directory, it is started as a separate process with this program's arguments passed on;
 * otherwise the built-in MainForm runs in this process.
 */
namespace n_App
{
	using System;
	using System.Windows.Forms;
	using System.Diagnostics;

	internal sealed class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			string strParam;
			int i;
			int cnt;
			System.Diagnostics.Process p;

			if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "linkboy\\linkboy IDE.exe") == false)
			{	
				var MainForm = new MainForm();
				Application.Run(MainForm);
			}
			else
			{	// 嘗試載入原本的linkboy IDE
				// Stays null when no arguments were given, so the IDE is started with no
				// arguments.
				strParam = null;
				
				if (args != null && args.Length > 0)
				{

						strParam = "";
						cnt = 0;
						for (i = cnt; i <= args.Length - 1; i++)
						{
							// Each argument is wrapped in quotes so that embedded spaces survive;
							// for example, args a and b c become "a" "b c" after the trim.
							strParam = strParam + " \"" + args[i] + "\"";
						}
						strParam = strParam.Trim(' ');
					
				}

				p = new System.Diagnostics.Process();
				p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
				p.StartInfo.FileName = "linkboy\\linkboy IDE.exe";
				p.StartInfo.Arguments = strParam;
				p.Start();
			}
		}
	}
}
