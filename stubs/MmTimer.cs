// Stand-in for Dongzr.MidiLite.MmTimer, a third-party multimedia-timer library (winmm timeSetEvent on Windows)
// that is not in the repo. Here a managed periodic timer: Tick fires every Interval ms on a worker thread,
// one call after another (the next period starts when the previous Tick has returned).
using System;
using System.Threading;

namespace Dongzr.MidiLite
{
	public class MmTimer : IDisposable
	{
		public int Interval = 1;
		public event EventHandler Tick;

		Timer t;
		bool Running;

		public void Start()
		{
			lock (this)
			{
				if (Running) return;
				Running = true;
				if (t == null) t = new Timer(OnTimer);
				t.Change(Interval, Timeout.Infinite);
			}
		}

		public void Stop()
		{
			lock (this)
			{
				Running = false;
				if (t != null) t.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		public void Dispose()
		{
			Stop();
			lock (this)
			{
				if (t != null) t.Dispose();
				t = null;
			}
		}

		void OnTimer(object state)
		{
			if (!Running) return;
			EventHandler h = Tick;
			if (h != null) h(this, EventArgs.Empty);
			lock (this)
			{
				if (Running && t != null) t.Change(Interval, Timeout.Infinite);
			}
		}
	}
}
