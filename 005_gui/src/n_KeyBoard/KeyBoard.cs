/*
 * Tracks up to 256 key codes in parallel static arrays and reports press, release and hold events
 * to a callback for each key. A key is reported only after both SetKeyEvent and Open have been
 * called for it. KeyDown and KeyUp ignore repeated events, and Tick counts hold time for each key
 * that has a hold interval set.
 */
namespace n_KeyBoard
{
	//电脑键盘监听: 仿真窗口把按键的按下/松开 (Windows 键码) 和定时节拍送到这里,
	//已打开的按键通过登记的函数报告状态: 1 按下, 2 松开, 0 按住达到设定的节拍数
	public static class KeyBoard
	{
		public delegate void temp(int status);

		const int MaxKey = 256;

		static temp[] EventList;
		static int[] ModeList;
		static bool[] OpenList;
		static int[] MaxTickList;
		static bool[] DownList;
		static int[] TickList;

		static KeyBoard()
		{
			// The static constructor fills the arrays so any method can be called before Init.
			Init();
		}

		public static void Init()
		{
			EventList = new temp[MaxKey];
			ModeList = new int[MaxKey];
			OpenList = new bool[MaxKey];
			MaxTickList = new int[MaxKey];
			DownList = new bool[MaxKey];
			TickList = new int[MaxKey];
		}

		//登记按键的响应函数
		public static void SetKeyEvent(int key, temp e, int mode)
		{
			if (key < 0 || key >= MaxKey) return;
			EventList[key] = e;
			ModeList[key] = mode;
		}

		//开始报告按键
		public static void Open(int key)
		{
			if (key < 0 || key >= MaxKey) return;
			OpenList[key] = true;
		}

		//停止报告按键
		public static void Close(int key)
		{
			if (key < 0 || key >= MaxKey) return;
			OpenList[key] = false;
		}

		//设置按住多少个节拍后报告一次按住事件, 0 表示不报告
		public static void SetKeyMaxTick(int key, int t)
		{
			if (key < 0 || key >= MaxKey) return;
			MaxTickList[key] = t;
		}

		//仿真窗口的按键按下, 按住时系统重复发来的按下不再报告
		public static void KeyDown(int key)
		{
			if (key < 0 || key >= MaxKey) return;
			// Repeated downs while the key is held are dropped, and each fresh press restarts the
			// hold counter from zero.
			if (DownList[key]) return;
			DownList[key] = true;
			TickList[key] = 0;
			Report(key, 1);
		}

		//仿真窗口的按键松开
		public static void KeyUp(int key)
		{
			if (key < 0 || key >= MaxKey) return;
			if (!DownList[key]) return;
			DownList[key] = false;
			Report(key, 2);
		}

		//定时节拍, 按住的按键每达到设定的节拍数报告一次
		public static void Tick()
		{
			for (int i = 0; i < MaxKey; i++)
			{
				// With a MaxTickList value of 3, a held key reports status 0 on the 3rd, 6th, 9th
				// and later ticks after it was pressed.
				if (!DownList[i] || MaxTickList[i] <= 0) continue;
				TickList[i]++;
				if (TickList[i] >= MaxTickList[i])
				{
					TickList[i] = 0;
					Report(i, 0);
				}
			}
		}

		static void Report(int key, int status)
		{
			// Down and tick state is still updated for keys that are closed or have no callback;
			// only the call is suppressed.
			if (OpenList[key] && EventList[key] != null)
			{
				EventList[key](status);
			}
		}
	}
}
