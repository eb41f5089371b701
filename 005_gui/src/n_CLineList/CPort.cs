/*
 * Holds one end point of a circuit wire: its position and its net indexes, which start at -1;
 * isNew is set on creation.
 */
namespace n_CLineList
{
	//电路导线的一个端点
	public class CPort
	{
		public int Index;
		public int iidx;
		public int X, Y;
		public int NetIndex, TempNetIndex;
		public int mov_x, mov_y;
		public int V, I;
		public float Offset;
		public bool isMove, VOK, IOK, isDigital, isHigh;
		public bool MouseOn, MouseNear, MousePress, isNew, Click;

		public CPort(int vIndex, int viidx, int x, int y)
		{
			Index = vIndex;
			iidx = viidx;
			X = x;
			Y = y;
			NetIndex = -1;
			TempNetIndex = -1;
			isNew = true;
		}
	}
}
