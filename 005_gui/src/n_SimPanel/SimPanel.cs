/*
 * Keeps the simulation scene as static state: a doubly linked list of objects ordered by Z between
 * two sentinel nodes, a map bitmap and a camera. Add and Remove maintain the list, RunStep steps
 * every object once against the map, and DrawScene paints the map and then the objects from lowest
 * to highest Z. Mouse input is used only when the simulation is not running, and it reaches the
 * objects in scene coordinates. Init must run before the list is walked, because every walk starts
 * and ends at the sentinels; calling Init again drops all objects.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_SOblect;
using n_SG;

namespace n_SimPanel
{
	//仿真场景: 按深度Z排序的物体链表 (头尾两个哨兵节点), 相机, 地图
	public class SimPanel : Panel
	{
		//物体链表的头尾哨兵, 链表中的物体按Z从小到大排列
		public static SObject O_Start;
		public static SObject O_End;

		//正在绘制场景, 这时物体的坐标修改先暂存, 画完后由 NeedRefresh 生效
		public static bool Drawing;
		/// <summary>
		/// Lock object that DrawScene takes while it sets Drawing.
		/// </summary>
		public static object isDrawing;

		//地图: 非透明且较暗的像素是墙或者线; 地图左上角像素的中心在 (ImgX,ImgY), 每个像素是 MapDotNumber 个单位
		public static Bitmap Back;
		public static float ImgX, ImgY, MapDotNumber;
		public static string MapImgFile;

		//背景图和它的位置
		public static string BackIamgePath;
		public static int BackImgX, BackImgY, BackImgWidth, BackImgHeight;
		public static Color myBackColor;
		public static float BackCamMidX, BackCamMidY, BackCamAngle, BackCamZ;
		public static int UWidth, UHeight;

		//相机: 中心, 视野的宽高, 深度, 最近可见距离
		public static float CamMidX, CamMidY, CamWidth, CamHeight, CamZ, CamFocusDis;

		//仿真开始后的按键状态
		public static int FirstPress;

		public static string DebugMes;

		//仿真进行中
		public bool StartRun;

		//鼠标左键按下了场景中的物体
		bool ObjectPressed;

		static SimPanel()
		{
			Init();
		}

		public static void Init()
		{
			isDrawing = new object();
			Drawing = false;
			Back = new Bitmap(1, 1);
			ImgX = 0;
			ImgY = 0;
			MapDotNumber = 1;
			MapImgFile = null;
			BackIamgePath = null;
			myBackColor = Color.White;
			CamMidX = 0;
			CamMidY = 0;
			CamZ = -1000;
			CamFocusDis = 1;
			FirstPress = 0;
			DebugMes = "";

			// The sentinels are ownerless sprites and are never stepped or drawn, since every walk
			// starts after O_Start and stops at O_End.
			O_Start = new n_Sprite.Sprite(null, -1);
			O_End = new n_Sprite.Sprite(null, -1);
			O_Start.O_Next = O_End;
			O_End.O_Pre = O_Start;
		}

		//把物体按Z的顺序加入链表
		public static void Add(SObject o)
		{
			SObject tt = O_Start.O_Next;
			// The loop stops at the first object with a larger Z, so an object with an equal Z
			// goes after the ones already there: adding a 3 to 1,3,3,5 gives 1,3,3,3(new),5.
			while (tt != O_End && tt.Z <= o.Z)
			{
				tt = tt.O_Next;
			}
			o.O_Pre = tt.O_Pre;
			o.O_Next = tt;
			tt.O_Pre.O_Next = o;
			tt.O_Pre = o;
		}

		//从链表中去掉某个模块的所有物体
		public void Remove(n_HardModule.HardModule hm)
		{
			SObject tt = O_Start.O_Next;
			while (tt != O_End)
			{
				// The next node is saved before unlinking, because the links of a removed node are
				// set to null.
				SObject nn = tt.O_Next;
				if (tt.Owner == hm)
				{
					tt.O_Pre.O_Next = nn;
					nn.O_Pre = tt.O_Pre;
					tt.O_Pre = null;
					tt.O_Next = null;
				}
				tt = nn;
			}
		}

		//不在仿真时鼠标左键交给场景中的物体 (设计时的物体, 工程保存它们): 拖动, 四角改变大小, 旋转按钮; 按下从最上面的物体开始,
		//一个物体接受后不再往下传; 坐标换成场景的 (视野中心是相机中心)
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (StartRun || e.Button != MouseButtons.Left) return;
			for (SObject tt = O_End.O_Pre; tt != O_Start && !ObjectPressed; tt = tt.O_Pre)
			{
				// Screen to scene: with CamWidth 800 and CamMidX 100, a click at X 400 maps to
				// 100, the camera centre.
				ObjectPressed = tt.LeftMouseDown(e.X - CamWidth / 2 + CamMidX, e.Y - CamHeight / 2 + CamMidY);
			}
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (StartRun) return;
			for (SObject tt = O_Start.O_Next; tt != O_End; tt = tt.O_Next)
			{
				tt.LeftMouseMove(e.X - CamWidth / 2 + CamMidX, e.Y - CamHeight / 2 + CamMidY, false);
			}
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (StartRun || e.Button != MouseButtons.Left) return;
			for (SObject tt = O_Start.O_Next; tt != O_End; tt = tt.O_Next)
			{
				tt.LeftMouseUp(e.X - CamWidth / 2 + CamMidX, e.Y - CamHeight / 2 + CamMidY);
			}
			// Only a press that some object accepted marks the project as changed.
			if (ObjectPressed && G.ccode != null) G.ccode.isChanged = true;
			ObjectPressed = false;
			Invalidate();
		}

		//仿真的一个节拍, 每个物体运行一步
		public static void RunStep()
		{
			for (SObject tt = O_Start.O_Next; tt != O_End; tt = tt.O_Next)
			{
				tt.RunStep(Back, MapDotNumber, ImgX, ImgY);
			}
		}

		//绘制场景: 相机中心对准视野中心, 先画地图, 再按Z的顺序画物体
		public static void DrawScene(Graphics g)
		{
			SG.SetObject(g);
			System.Drawing.Drawing2D.GraphicsState gs = g.Save();
			SG.Transfer(CamWidth / 2 - CamMidX, CamHeight / 2 - CamMidY);

			lock (isDrawing)
			{
				Drawing = true;
			}
			// Distance from the camera, clamped to at least 1 in size so that 1000 / z never
			// divides by zero; the default CamZ of -1000 gives a scale of 1.
			float z = 0 - CamZ;
			if (Math.Abs(z) < 1) z = 1;
			System.Drawing.Drawing2D.GraphicsState gs1 = g.Save();
			SG.Scale(CamMidX, CamMidY, 1000 / z);
			lock (Back)
			{
				// The half-unit offset puts the centre of the top-left pixel at (ImgX, ImgY).
				g.DrawImage(Back, ImgX - MapDotNumber / 2, ImgY - MapDotNumber / 2, Back.Width * MapDotNumber, Back.Height * MapDotNumber);
			}
			g.Restore(gs1);
			for (SObject tt = O_Start.O_Next; tt != O_End; tt = tt.O_Next)
			{
				if (!tt.NotDraw)
				{
					tt.Draw(g);
				}
			}
			Drawing = false;

			g.Restore(gs);
			SG.SetPreObject();

			// This second walk runs after the graphics state is restored, so each object can apply
			// the changes it held while Drawing was true.
			for (SObject tt = O_Start.O_Next; tt != O_End; tt = tt.O_Next)
			{
				tt.NeedRefresh();
			}
		}
	}
}
