/*
 * Keeps the left-side module library at screen position (SX, SY). Draw renders the category tree
 * and the module list for the hovered category. The mouse handlers hit-test a column
 * ModuleTree.Width wide that starts at SX and lies below TopY. A press on a module in the list
 * builds a new module from its macro file with AddModule, names it with NewName, appends it to the
 * canvas list and then clears the list display. Init must run before drawing; scrolling changes
 * only SY, and ResetScroll keeps it in range.
 */
namespace n_ModuleLibPanel
{
	using System;
	using System.Drawing;
	using n_Head;
	using n_GUIcoder;
	using n_HardModule;
	using n_MyObject;
	using n_MainSystemData;

	//左边栏的模块库: 模块分类树 (ModuleTree) 和鼠标所在分类的模块列表 (ModuleDetail), 屏幕坐标
	public static class MyModuleLibPanel
	{
		const int TopY = 95;

		public static int SX, SY;
		//界面类型, '0'为全部模块
		public static char LabType = '0';
		public static bool FloatButton;
		public static bool Visible = true;

		public static void Init()
		{
			SX = Head.ShowX;
			SY = TopY;
			ModuleDetail.Init();
			ModuleTree.Init(LabType);
		}

		//取消模块列表的显示
		public static void CanelHilight()
		{
			if (ModuleTree.CurrentItemView != null) {
				ModuleTree.CurrentItemView.isMouseOn = false;
			}
			ModuleTree.CurrentItemView = null;
			ModuleDetail.ShowDetail = false;
			ModuleDetail.myModuleList = null;
		}

		//滚动位置限制在分类树的范围内
		public static void ResetScroll()
		{
			// Min is the lowest SY that still shows the last tree line. For example, TopY 95, 30
			// lines of 20 px and MaxHeight 500 give 95 - (600 - 405) = -100. When the tree fits on
			// screen, Min exceeds TopY and the second check pins SY to TopY.
			int Min = TopY - (ModuleTree.CurrentLine * ModuleTree.ItemView.PerHeight - (Head.MaxHeight - TopY));
			if (SY < Min) SY = Min;
			if (SY > TopY) SY = TopY;
		}

		public static void Draw(Graphics g)
		{
			if (!Visible) return;
			SX = Head.ShowX;
			ModuleTree.Draw(g, SX, SY);
			ModuleTree.Draw1(g, SX, SY);
			ModuleDetail.Draw(g, SX, SY);
		}

		//鼠标在模块列表上移动; 离开模块列表时隐藏它 (设置为点击模式时除外), 在分类树上时保持显示
		public static bool MouseMove(int mX, int mY)
		{
			if (!Visible) return false;
			// Coordinates go to the tree and the list relative to SX/SY. The tree column owns the
			// event even when the list does not claim it.
			bool inTree = mX - SX >= 0 && mX - SX < ModuleTree.Width && mY >= TopY;
			if (ModuleDetail.ShowDetail && !inTree) {
				ModuleDetail.UserMouseMove(mX - SX, mY - SY);
				if (ModuleDetail.isMouseOn) return true;
			}
			return inTree;
		}

		//在模块列表中按下模块: 复制一个新模块放到画布上, 跟随鼠标移动
		public static bool MouseDown(int mX, int mY)
		{
			if (!Visible) return false;
			bool inTree = mX - SX >= 0 && mX - SX < ModuleTree.Width && mY >= TopY;
			if (ModuleDetail.ShowDetail && ModuleDetail.myModuleList != null && !inTree) {
				MyObject mo = ModuleDetail.myModuleList.MouseOnObject;
				if (mo is HardModule) {
					AddModule(((HardModule)mo).MacroFilePath);
					CanelHilight();
					return true;
				}
				if (ModuleDetail.isMouseOn) return true;
			}
			//点击分类: 展开或者折叠, 点击子类: 显示它的模块列表
			if (inTree) {
				// Moving first updates the tree's hover item, so the press acts on the item under
				// the cursor.
				ModuleTree.UserMouseMove(0, mX - SX, mY - SY);
				ModuleTree.UserMouseDown(mX - SX, mY - SY);
				return true;
			}
			return false;
		}

		public static HardModule AddModule(string MacroFilePath)
		{
			HardModule m = GUIcoder.GetModuleFromMacroFile(MacroFilePath);
			if (m == null) {
				return null;
			}
			int li = 0;
			// li stays 0 when no entry matches the user's module language.
			string Name = NewName(m, G.CGPanel.myModuleList, ref li);
			m.SetUserValue(Name, null, m.LanguageList[li], m.Width / 2, m.Height / 2, 0, false);
			//电脑端的界面控件模块放到画布上的是 UIModule (和读取工程时一样)
			n_MyFileObject.MyFileObject mo = m.isClientModule ? (n_MyFileObject.MyFileObject)new n_UIModule.UIModule(m) : m;
			mo.isNewTick = 3;
			// ignoreHit keeps MyObjectList.UserMouseMove from highlighting the new object.
			mo.ignoreHit = true;
			G.CGPanel.myModuleList.Add(mo);
			if (G.ccode != null) G.ccode.isChanged = true;
			return m;
		}

		//新模块的名称为模块的用户名称, 重名时加序号 (粘贴时也不和一起粘贴进来的对象重名); li: 用户语言的序号
		public static string NewName(HardModule m, n_MyObjectList.MyObjectList ml, ref int li)
		{
			for (int j = 0; j < m.LanguageList.Length; j++) {
				if (m.LanguageList[j] == SystemData.ModuleLanguage) {
					li = j;
				}
			}
			string Base = m.NameList[2 + li];
			string Name = Base;
			// Numbers from 1 upward are appended until the name is free in both the canvas list
			// and ml; with LED and LED1 taken, the result is LED2.
			for (int i = 1; G.CGPanel.myModuleList.NameisUsed(Name) || ml.NameisUsed(Name); i++) {
				Name = Base + i;
			}
			return Name;
		}

		public static bool Scroll(int mX, int mY, int Delta)
		{
			if (!Visible || mX - SX < 0 || mX - SX >= ModuleTree.Width || mY < TopY) {
				return false;
			}
			// Scrolling shifts the tree under the cursor, so the hovered category and its list are
			// dropped.
			CanelHilight();
			SY += Delta;
			ResetScroll();
			return true;
		}
	}
}
