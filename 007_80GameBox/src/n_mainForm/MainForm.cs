/*
 * Main window that hosts a single GPanel, kept in a static field for other code to reach. A
 * WinForms timer repaints the panel through MyRefresh every 40 ms.
 */
using System;
using System.Windows.Forms;
using n_GPanel;

namespace n_mainForm
{
    public class MainForm : Form
    {
        public static GPanel myGPanel;

        Timer RefreshTimer;

        public MainForm()
        {
            this.Text = "80.GameBox";
            this.Width = 1200;
            this.Height = 800;

            myGPanel = new GPanel();
            this.Controls.Add(myGPanel);

            //鼠标移动时面板不刷新, 由定时器刷新
            RefreshTimer = new Timer();
            // 40 ms gives about 25 refreshes per second.
            RefreshTimer.Interval = 40;
            RefreshTimer.Tick += new EventHandler(RefreshTimerTick);
            RefreshTimer.Enabled = true;
        }

        void RefreshTimerTick(object sender, EventArgs e)
        {
            myGPanel.MyRefresh();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer is stopped before closing so no tick reaches the panel during teardown.
            RefreshTimer.Enabled = false;
            base.OnFormClosed(e);
        }
    }
}
