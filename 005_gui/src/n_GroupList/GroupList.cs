/*
 * Keeps the canvas groups, where each group is the set of objects that share a GroupMes, and draws
 * them. GroupList stores the groups in an array that grows as needed. Draw first calls Refresh on
 * each group to recompute its bounds from the panel's members. It then draws a titled frame when
 * the group is expanded, or a square icon when collapsed. Clicking a title toggles Expand and
 * passes it on to the members' GroupVisible.
 */
namespace n_GroupList
{
	using System;
	using System.Collections;
	using System.Drawing;
	using n_MyObject;
	using n_ImagePanel;
	using n_GUIcoder;
	using n_GNote;

	//画布上的分组列表
	public class GroupList : IEnumerable
	{
		Group[] List;
		int Length;

		public GroupList()
		{
			List = new Group[50];
			Length = 0;
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Length; i++) {
				yield return List[i];
			}
		}

		public void Clear()
		{
			// Only the count is reset; old entries stay in the array until they are overwritten.
			Length = 0;
		}

		public Group FindGroup(string GMes)
		{
			for (int i = 0; i < Length; i++) {
				if (List[i].GMes == GMes) {
					return List[i];
				}
			}
			return null;
		}

		public Group AddGroup(string GMes)
		{
			if (Length == List.Length) {
				// Capacity doubles from the initial 50 when the array is full.
				Array.Resize(ref List, Length * 2);
			}
			List[Length] = new Group(GMes);
			Length++;
			return List[Length - 1];
		}

		//折叠的分组名称列表, 以逗号结尾; 没有折叠的分组时返回null
		public string GetConfig()
		{
			string s = null;
			for (int i = 0; i < Length; i++) {
				if (!List[i].Expand) {
					// s starts as null, which concatenates as empty. Collapsed groups A and B give
					// "A,B,"; if every group is expanded, the result is null.
					s += List[i].GMes + ",";
				}
			}
			return s;
		}

		//刷新所有分组的区域, 并绘制分组框 (展开时) 或者分组图标 (折叠时)
		public void Draw(Graphics g, ImagePanel p)
		{
			for (int i = 0; i < Length; i++) {
				List[i].Refresh(p);
				List[i].Draw(g);
			}
		}

		//点击分组的标题栏切换展开和折叠
		public bool MouseDown(ImagePanel p, int mX, int mY)
		{
			for (int i = 0; i < Length; i++) {
				if (List[i].isInHead(mX, mY)) {
					List[i].Expand = !List[i].Expand;
					List[i].RefreshExpandStatus(p);
					return true;
				}
			}
			return false;
		}
	}

	//一个分组: 名称, 成员的范围, 是否展开, 分组描述 (来自分组内以<name>开头的描述框)
	public class Group
	{
		const int HeadHeight = 22;
		const int IconSize = 60;

		public string GMes;
		public bool Expand;
		public int SX, SY, Width, Height;
		public ModuleMessage MM;

		static Pen FramePen = new Pen(Color.FromArgb(150, 100, 120, 140), 2);
		static Brush HeadBrush = new SolidBrush(Color.FromArgb(150, 100, 120, 140));

		public Group(string vGMes)
		{
			GMes = vGMes;
			Expand = true;
			MM = null;
		}

		//组内的局部名称以$开头, 换成带分组前缀的全称
		public static string GetFullName(string GMes, string Text)
		{
			if (GMes == null || Text == null) {
				return Text;
			}
			// Every $ is replaced; for example, group "g1" and "$led" give "g1_led".
			return Text.Replace("$", GMes + "_");
		}

		public float GetMidX()
		{
			return SX + Width / 2f;
		}

		public float GetMidY()
		{
			return SY + Height / 2f;
		}

		//成员的可见性跟随分组的展开状态
		public void RefreshExpandStatus(ImagePanel p)
		{
			foreach (MyObject mo in p.myModuleList) {
				if (mo.GroupMes == GMes) {
					mo.GroupVisible = Expand;
				}
			}
		}

		//计算成员的范围, 读取分组描述
		public void Refresh(ImagePanel p)
		{
			bool First = true;
			int x0 = 0, y0 = 0, x1 = 0, y1 = 0;
			MM = null;
			foreach (MyObject mo in p.myModuleList) {
				if (mo.GroupMes != GMes) continue;
				// The first member sets all four edges, and later members widen them. MM ends as
				// the description from the last <name> note found, or null if there is none.
				if (First || mo.SX < x0) x0 = mo.SX;
				if (First || mo.SY < y0) y0 = mo.SY;
				if (First || mo.SX + mo.Width > x1) x1 = mo.SX + mo.Width;
				if (First || mo.SY + mo.Height > y1) y1 = mo.SY + mo.Height;
				First = false;
				if (mo is GNote && ((GNote)mo).Value.StartsWith("<name>")) {
					MM = new ModuleMessage();
					GUIcoder.ParseExtendMes(((GNote)mo).Value, MM);
				}
			}
			if (Expand) {
				// An expanded box gets a 10-pixel margin plus the header above it. For example,
				// members spanning x 100 to 200 give SX 90 and Width 120.
				SX = x0 - 10;
				SY = y0 - 10 - HeadHeight;
				Width = x1 - x0 + 20;
				Height = y1 - y0 + 20 + HeadHeight;
			}
			else {
				// A collapsed group becomes a 60-pixel square centred on its members' box.
				SX = (x0 + x1) / 2 - IconSize / 2;
				SY = (y0 + y1) / 2 - IconSize / 2;
				Width = IconSize;
				Height = IconSize;
			}
		}

		public void Draw(Graphics g)
		{
			if (Expand) {
				g.DrawRectangle(FramePen, SX, SY, Width, Height);
				g.FillRectangle(HeadBrush, SX, SY, Width, HeadHeight);
			}
			else {
				// The collapsed icon is filled before its frame is drawn, so the border stays
				// visible.
				g.FillRectangle(HeadBrush, SX, SY, Width, Height);
				g.DrawRectangle(FramePen, SX, SY, Width, Height);
			}
			g.DrawString((Expand ? "[-] " : "[+] ") + GMes, n_GUIset.GUIset.Font11, Brushes.White, SX + 3, SY + 2);
		}

		public bool isInHead(int mX, int mY)
		{
			// A collapsed group can be clicked anywhere on its icon; an expanded group only on its
			// header strip.
			int h = Expand ? HeadHeight : Height;
			return mX >= SX && mX < SX + Width && mY >= SY && mY < SY + h;
		}
	}
}
