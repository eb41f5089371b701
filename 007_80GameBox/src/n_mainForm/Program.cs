/*
 * Entry point: enables visual styles, makes the program folder the working directory, creates the
 * shared hidden ShopForm, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;
using n_ShopForm;

namespace n_mainForm
{
    public static class Program
    {
        //商店信息窗口, 点击 shop 类型的地图时显示
        public static ShopForm ShopBox;

        /// <summary>
        /// WinForms windows and dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //地图启动的程序(sdc.exe等)在程序目录下
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            ShopBox = new ShopForm();
            Application.Run(new MainForm());
        }
    }
}
