/*
 * Stores the bend points of wires as numbered lists, one list per wire, where one MidPort object
 * may appear in several lists and counts its users in MultPort. A list is created with NewList or
 * SetList before points are added, and removed with Delete. Search, drawing and save marking walk
 * every slot. The slot arrays and each point list grow by doubling when needed.
 */
namespace n_MidPortList
{
	using System;
	using System.Drawing;
	using n_HardModule;

	//导线的中间折点: 每条导线一个折点表, 折点可以被几条导线共用
	public class MidPortList
	{
		/// <summary>
		/// R is both the half-size of the hit square around a point and the diameter of its drawn
		/// circle.
		/// </summary>
		const int R = 6;

		MidPort[][] List;
		int[] Length;

		//正在拖动的折点
		public MidPort MouseOnPort;
		public MidPort PressPort;

		public MidPortList()
		{
			List = new MidPort[100][];
			Length = new int[100];
		}

		public void Clear()
		{
			for (int i = 0; i < List.Length; i++) {
				List[i] = null;
				Length[i] = 0;
			}
			MouseOnPort = null;
			PressPort = null;
		}

		void Check(int l)
		{
			if (l >= List.Length) {
				// The arrays grow to at least l + 1 and at least double their size: 100 slots with
				// l 150 gives 200, and l 250 gives 251.
				int n = Math.Max(l + 1, List.Length * 2);
				Array.Resize(ref List, n);
				Array.Resize(ref Length, n);
			}
		}

		//准备指定序号的空折点表
		public void SetList(int l)
		{
			Check(l);
			// Each list starts with room for 10 points; a list already in slot l is replaced as it
			// stands.
			List[l] = new MidPort[10];
			Length[l] = 0;
		}

		//新建一个折点表, 返回序号
		public int NewList()
		{
			int l = 0;
			// The first empty slot is reused, including slots freed by Delete; when every slot is
			// full, l equals List.Length and SetList grows the arrays.
			while (l < List.Length && List[l] != null) {
				l++;
			}
			SetList(l);
			return l;
		}

		public void AddPort(int l, float x, float y)
		{
			MidPort m = new MidPort(x, y);
			AddMidPort(l, m);
		}

		//共用另一条导线上已有的折点
		public void AddExistPort(int l, int ListIndex, int Index)
		{
			// The same object is added, so moving it moves the bend on every wire that holds it.
			MidPort m = List[ListIndex][Index];
			AddMidPort(l, m);
		}

		public void AddMidPort(int l, MidPort m)
		{
			if (Length[l] == List[l].Length) {
				// Capacity doubles when a list is full: 10, then 20, then 40.
				Array.Resize(ref List[l], Length[l] * 2);
			}
			List[l][Length[l]] = m;
			Length[l]++;
			// Each list holding the point adds one to MultPort, and Delete takes one off for every
			// point in the deleted list.
			m.MultPort++;
		}

		public void Delete(int l)
		{
			if (l < 0 || l >= List.Length || List[l] == null) {
				return;
			}
			for (int i = 0; i < Length[l]; i++) {
				List[l][i].MultPort--;
			}
			List[l] = null;
			Length[l] = 0;
		}

		//导线反向时折点的顺序也反向
		public void Swap(int l)
		{
			// The list is reversed in place: with 5 points, pairs 0-4 and 1-3 swap and the middle
			// point stays.
			for (int i = 0; i < Length[l] / 2; i++) {
				MidPort t = List[l][i];
				List[l][i] = List[l][Length[l] - 1 - i];
				List[l][Length[l] - 1 - i] = t;
			}
		}

		//绘制导线时告知折点表两端的针脚; 折点表只按序号使用, 没有读取针脚的地方, 所以不记录
		public void SetPort(int l, Port From, Port To)
		{
		}

		public int GetLength(int l)
		{
			if (l < 0 || l >= List.Length || List[l] == null) {
				return 0;
			}
			return Length[l];
		}

		public MidPort GetPoint(int l, int i)
		{
			return List[l][i];
		}

		//保存前标记共用的折点, 第一次遇到时保存坐标, 以后保存引用
		public void StartSwitch()
		{
			// Every point in every list is marked, shared or not.
			for (int l = 0; l < List.Length; l++) {
				for (int i = 0; List[l] != null && i < Length[l]; i++) {
					List[l][i].isFirstMult = true;
				}
			}
		}

		//鼠标附近的折点
		public MidPort GetMidPort(int mX, int mY)
		{
			// Returns the first point, in slot order, whose square of R pixels around it contains
			// the mouse; a shared point is found through the first list that holds it.
			for (int l = 0; l < List.Length; l++) {
				for (int i = 0; List[l] != null && i < Length[l]; i++) {
					MidPort m = List[l][i];
					if (mX >= m.X - R && mX <= m.X + R && mY >= m.Y - R && mY <= m.Y + R) {
						return m;
					}
				}
			}
			return null;
		}

		public void Draw(Graphics g)
		{
			for (int l = 0; l < List.Length; l++) {
				for (int i = 0; List[l] != null && i < Length[l]; i++) {
					MidPort m = List[l][i];
					if (m == MouseOnPort || m == PressPort || m.MultPort > 1) {
						// Only hovered, pressed or shared points are drawn, shared ones in
						// orange-red and the rest in white; R / 2 is 3, so the 6-pixel circle is
						// centered on (X, Y).
						g.FillEllipse(m.MultPort > 1 ? Brushes.OrangeRed : Brushes.White, m.X - R / 2, m.Y - R / 2, R, R);
						g.DrawEllipse(Pens.Black, m.X - R / 2, m.Y - R / 2, R, R);
					}
				}
			}
		}
	}

	//一个折点
	public class MidPort
	{
		public float X, Y;
		//被几条导线共用
		public int MultPort;
		//保存时使用: 是否第一次遇到, 第一次出现的折点表序号和位置
		public bool isFirstMult;
		public int ListIndex, Index;

		public MidPort(float x, float y)
		{
			X = x;
			Y = y;
			MultPort = 0;
		}
	}
}
