/*
 * Plays, stops, pauses and resumes audio files through MCI command strings, but sends each command
 * later from a WinForms timer tick. Init must run first to create the 100 ms timer. Play, Stop,
 * pause and resume only record a request in the shared fields ID, FileName and Type. TimerTick
 * then sends the matching command and clears Type. Only one pending request is held, so a second
 * call made before the next tick replaces the first. Each id gets its own alias, so several files
 * can stay open at once.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;

namespace c_PlaySound
{
    public static class PlaySound
    {
        [DllImport("winmm.dll")]
        static extern uint mciSendString(string lpstrCommand, string lpstrReturnString, uint uReturnLength, uint hWndCallback);
        /// <summary>
        /// A System.Windows.Forms timer, so its ticks and the MCI calls run on the UI thread.
        /// </summary>
        static Timer t;
        static string FileName;
        static int ID;
        static int Type;
        /// <summary>
        /// Type acts as the pending command: 0 means none, and 1–4 mean play, stop, pause and
        /// resume.
        /// </summary>
        public static void Init()
        {
            FileName = null;
            t = new Timer();
            t.Interval = 100;
            t.Tick += new EventHandler(TimerTick);
            t.Enabled = true;

            Type = 0;
            ID = 0;
        }
        public static void Play(int id, string fname)
        {
            ID = id;
            FileName = fname;
            Type = 1;
        }
        public static void Stop(int id)
        {
            ID = id;
            Type = 2;
        }
        public static void pause(int id)
        {
            ID = id;
            Type = 3;
        }
        public static void resume(int id)
        {
            ID = id;
            Type = 4;
        }
        private static void TimerTick(object sender, EventArgs e)
        {
            uint Result1,Result2,Result3;
            if (Type == 0)
            {
                return;
            }
            if (Type == 1)
            {
                // Closing the alias first lets Play on an id that is already open reopen the new
                // file from the start. If nothing is open, the close simply fails and its result
                // is ignored.
                Result1 = mciSendString("close calneno" + ID, null, 0, 0);
                Result2 = mciSendString("open \"" + FileName + "\" alias calneno" + ID, null, 0, 0);
                Result3 = mciSendString("play calneno" + ID, null, 0, 0);
            }
            if (Type == 2)
            {
                Result2 = mciSendString("close calneno" + ID, null, 0, 0);
            }
            if(Type == 3)
            {
                Result2 = mciSendString("pause calneno" + ID, null, 0, 0);
            }
            if(Type == 4)
            {
                Result2 = mciSendString("resume calneno" + ID, null, 0, 0);
            }
            // Clearing Type makes later ticks return at once until another request arrives.
            Type = 0;
        }
    }
}
