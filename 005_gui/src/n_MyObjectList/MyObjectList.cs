/*
 * Owns the canvas objects in a growable array of slots, where an object's Index equals its slot
 * and higher slots draw above lower ones; enumeration yields the non-null slots in order. Draw
 * runs layered passes over all slots. The mouse handlers send events first to an open info panel,
 * then to objects from the top slot down, with floating objects considered after all others.
 * UserMouseMove decides MouseOnObject and the highlight flags that drawing and later presses rely
 * on, and it also drives the move of freshly pasted objects.
 */
namespace n_MyObjectList
{
	using System;
	using System.Collections;
	using System.Drawing;
	using n_MyObject;
	using n_ImagePanel;
	using n_HardModule;
	using n_MyFileObject;
	using n_MyIns;
	using n_GVar;
	using n_GUIcoder;

	//画布上的对象列表: 对象按序号存放在槽中 (删除的对象槽为null), 序号越大越靠上
	public class MyObjectList : IEnumerable
	{
		public ImagePanel GPanel;
		/// <summary>
		/// The array starts at 500 slots and doubles when full. Removed objects can leave null
		/// slots, which loops here skip.
		/// </summary>
		public MyObject[] ModuleList;
		public int MLength;

		public bool isModuleLib;
		public string Language;
		public int RunNumber;
		public ResourceList myResourceList;

		//鼠标当前所在的对象
		public MyObject MouseOnObject;
		public int MouseOnBaseX, MouseOnBaseY;

		//正在连线的起点针脚/接口, 鼠标所在的针脚/接口
		public Port SelectPort;
		public Port MouseOnPort;
		public IPort SelectIPort;
		public IPort MouseOnIPort;

		//拖动指令时可以插入的位置
		public MyIns TipIns;

		//鼠标按下后移动的次数, 达到3次才开始拖动模块
		public int ShowPanelTime;

		//需要重新绘制导线索引图
		public bool NeedDrawLineMap;

		int LastX, LastY;

		public MyObjectList(ImagePanel p)
		{
			GPanel = p;
			ModuleList = new MyObject[500];
			MLength = 0;
			myResourceList = new ResourceList();
			Language = "chinese";
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < MLength; i++) {
				if (ModuleList[i] != null) {
					yield return ModuleList[i];
				}
			}
		}

		public void Clear()
		{
			for (int i = 0; i < MLength; i++) {
				ModuleList[i] = null;
			}
			MLength = 0;
			MouseOnObject = null;
			SelectPort = null;
			SelectIPort = null;
			TipIns = null;
		}

		public void Add(MyObject m)
		{
			if (MLength == ModuleList.Length) {
				// Doubling keeps the new slot at MLength inside the array.
				Array.Resize(ref ModuleList, MLength * 2);
			}
			ModuleList[MLength] = m;
			m.Index = MLength;
			m.myObjectList = this;
			MLength++;
			NeedDrawLineMap = true;
			//有仿真数据的模块 (角色, 电机) 得到它在仿真场景中的物体; 在画布上时物体放入场景, 场景窗口显示出来
			if (m is HardModule && ((HardModule)m).ExistSimValue) {
				((HardModule)m).CreateSObject();
				// The scene object is added to the scene, and the window shown, only when this
				// list is the main canvas list.
				if (GPanel != null && this == GPanel.myModuleList) {
					n_SimPanel.SimPanel.Add(((HardModule)m).InitTargetSObject);
					G.SimBox.Show();
					G.SimBox.SPanel.Invalidate();
				}
			}
		}

		//加到最底层 (主板, 描述框), 其他对象的序号依次加一
		public void Addmbb(MyObject m)
		{
			if (MLength == ModuleList.Length) {
				Array.Resize(ref ModuleList, MLength * 2);
			}
			// Each object moves up one slot with its Index updated, so drawing order is kept and
			// the new object becomes the lowest. The resize above guarantees that slot MLength
			// exists.
			for (int i = MLength; i > 0; i--) {
				ModuleList[i] = ModuleList[i - 1];
				if (ModuleList[i] != null) {
					ModuleList[i].Index = i;
				}
			}
			ModuleList[0] = m;
			m.Index = 0;
			m.myObjectList = this;
			MLength++;
			NeedDrawLineMap = true;
		}

		public MyObject GetModuleFromName(string Name)
		{
			foreach (MyObject mo in this) {
				// The first match in slot order wins; with GroupReplace set, the comparison uses
				// the group-prefixed name.
				if (mo.Name == Name) {
					return mo;
				}
			}
			return null;
		}

		public bool NameisUsed(string Name)
		{
			return GetModuleFromName(Name) != null;
		}

		public void ResetSim()
		{
			foreach (MyObject mo in this) {
				if (mo is HardModule) {
					((HardModule)mo).ResetSim();
				}
				if (mo is GVar) {
					((GVar)mo).ResetSim();
				}
				if (mo is MyIns) {
					((MyIns)mo).ResetSim();
				}
			}
		}

		public void StopSim()
		{
			foreach (MyObject mo in this) {
				if (mo is HardModule) {
					((HardModule)mo).StopSim();
				}
			}
		}

		//---------------------------------------------------------
		//绘制: 可浮动的对象(描述框,面包板)在最下层, 之后依次绘制本体,连线,导线,仿真,高亮
		public void Draw(Graphics g)
		{
			// Floating objects draw first so everything else covers them; the simulation pass runs
			// only in simulate mode, and highlights come last.
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo != null && mo.CanFloat && mo.isVisible()) mo.Draw1(g);
			}
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo != null && !mo.CanFloat && mo.isVisible()) mo.Draw1(g);
			}
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo != null && mo.isVisible()) mo.Draw2(g);
			}
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo != null && mo.isVisible()) mo.Draw3(g);
			}
			if (G.SimulateMode) {
				for (int i = 0; i < MLength; i++) {
					MyObject mo = ModuleList[i];
					if (mo != null && mo.isVisible()) mo.DrawSim(g);
				}
			}
			DrawHighLight(g);
		}

		void DrawHighLight(Graphics g)
		{
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo == null || !mo.isVisible()) continue;
				if (mo == MouseOnObject || mo.isHighLight || mo == TipIns) {
					// Drawing a hovered object also syncs its panel's visibility to isHighLight.
					if (mo.VPanel != null) mo.VPanel.Visible = mo.isHighLight;
					mo.DrawHighLight(g);
				}
			}
		}

		//模块库中的绘制 (没有导线和高亮面板)
		public void DrawImage(Graphics g)
		{
			foreach (MyObject mo in this) {
				mo.Draw1(g);
			}
			foreach (MyObject mo in this) {
				mo.Draw2(g);
			}
		}

		//---------------------------------------------------------
		//鼠标按下: 先给打开的信息面板, 再从最上层的对象开始
		public bool UserMouseDown(int mX, int mY)
		{
			ShowPanelTime = 0;
			// A press ends any paste-follow, dropping the pasted objects where they are.
			EndPasteMove();
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				// Open panels get the press before any object, in slot order.
				if (mo != null && mo.isHighLight && mo.VPanel != null && mo.VPanel.MouseDown(mX, mY)) {
					return true;
				}
			}
			for (int pass = 0; pass < 2; pass++) {
				for (int i = MLength - 1; i >= 0; i--) {
					MyObject mo = ModuleList[i];
					// Pass 0 takes non-floating objects and pass 1 floating ones, each from the
					// top slot down. The first object whose MouseDown1 returns true consumes the
					// press.
					if (mo == null || !mo.isVisible() || mo.CanFloat != (pass == 1)) continue;
					if (mo.MouseDown1(mX, mY)) {
						return true;
					}
				}
			}
			return false;
		}

		public void UserMouseUp(int mX, int mY)
		{
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo == null) continue;
				if (mo.isHighLight && mo.VPanel != null) {
					mo.VPanel.MouseUp(mX, mY);
				}
				// The slot is read again after the panel's MouseUp, so an object whose slot has
				// become null meanwhile gets no MouseUp1.
				if (ModuleList[i] != null) {
					mo.MouseUp1(mX, mY);
					mo.IgnoreHighLight = false;
				}
			}
			ShowPanelTime = 0;
		}

		//鼠标移动: 拖动中的对象优先, 否则最上层的对象成为MouseOnObject
		public void UserMouseMove(int mX, int mY)
		{
			PasteMove(mX, mY);
			MouseOnPort = null;
			MouseOnIPort = null;
			// ShowPanelTime counts moves since the last press or release.
			ShowPanelTime++;
			MyObject Pressed = null;
			MyObject On = null;
			for (int pass = 0; pass < 2; pass++) {
				for (int i = MLength - 1; i >= 0; i--) {
					MyObject mo = ModuleList[i];
					if (mo == null || !mo.isVisible() || mo.CanFloat != (pass == 1)) continue;
					int r = mo.MouseMove1(mX, mY);
					// MouseMove1 returns 0 when the cursor is off the object, non-zero when it is
					// on it, and 2 while the object is being pressed. The first pressed object
					// outranks the topmost hovered one.
					if (r == 2 && Pressed == null) Pressed = mo;
					if (r != 0 && On == null) On = mo;
				}
			}
			if (Pressed != null) On = Pressed;
			if (On != MouseOnObject) {
				// The base coordinates are reset only when the hovered object changes.
				MouseOnBaseX = mX;
				MouseOnBaseY = mY;
			}
			MouseOnObject = On;
			for (int i = 0; i < MLength; i++) {
				MyObject mo = ModuleList[i];
				if (mo == null) continue;
				// An object whose open panel contains the cursor does not count as hovered on its
				// base.
				bool inPanel = mo.isHighLight && mo.VPanel != null && mo.VPanel.MouseIsInside(mX, mY);
				mo.isMouseOnBase = (mo == On && !inPanel);
				// Only the hovered object that has a panel can become highlighted, and not while
				// it ignores hits or highlight, is pressed, or the list is a library list. In
				// those cases the hovered object keeps its current state, while every other object
				// loses its highlight.
				if (mo == On && mo.VPanel != null && !mo.ignoreHit && !mo.IgnoreHighLight && !mo.isMousePress && !isModuleLib) {
					mo.isHighLight = true;
				}
				else if (mo != On) {
					mo.isHighLight = false;
				}
				if (mo.isHighLight && mo.VPanel != null) {
					mo.VPanel.MouseMove(mX, mY);
				}
			}
		}

		//粘贴的对象跟随鼠标, 直到鼠标按下
		void PasteMove(int mX, int mY)
		{
			// With no paste in progress, the cursor is only recorded, so the first paste delta
			// starts from the right point.
			if (MyObject.PasteMoveTime == 0) {
				LastX = mX;
				LastY = mY;
				return;
			}
			int dx = mX - LastX;
			int dy = mY - LastY;
			// At a counter of exactly 100, the group is snapped so its top-left corner lands on
			// the cursor instead of moving by the cursor delta. For example, minimum SX 200, SY
			// 150 and a cursor at (500, 300) give dx 300, dy 150.
			if (MyObject.PasteMoveTime == 100) {
				int minX = int.MaxValue, minY = int.MaxValue;
				foreach (MyObject mo in this) {
					if (!mo.NeedPasteMove) continue;
					if (mo.SX < minX) minX = mo.SX;
					if (mo.SY < minY) minY = mo.SY;
				}
				dx = mX - minX;
				dy = mY - minY;
			}
			foreach (MyObject mo in this) {
				if (!mo.NeedPasteMove) continue;
				mo.SX += dx;
				mo.SY += dy;
				mo.RefreshPanelLocation();
			}
			LastX = mX;
			LastY = mY;
			// Each move uses one count; reaching zero clears NeedPasteMove on all objects.
			MyObject.PasteMoveTime--;
			if (MyObject.PasteMoveTime == 0) {
				EndPasteMove();
			}
		}

		void EndPasteMove()
		{
			MyObject.PasteMoveTime = 0;
			foreach (MyObject mo in this) {
				mo.NeedPasteMove = false;
			}
		}

		//仿真时的按键: 模块绑定的按键, 电脑键盘监听 (n_KeyBoard)
		public void MyKeyDown(System.Windows.Forms.Keys k)
		{
			// The key goes to the keyboard listener and then to every hardware module.
			n_KeyBoard.KeyBoard.KeyDown((int)k);
			foreach (MyObject mo in this) {
				if (mo is HardModule) ((HardModule)mo).MyKeyDown(k);
			}
		}

		public void MyKeyUp(System.Windows.Forms.Keys k)
		{
			n_KeyBoard.KeyBoard.KeyUp((int)k);
			foreach (MyObject mo in this) {
				if (mo is HardModule) ((HardModule)mo).MyKeyUp(k);
			}
		}
	}
}
