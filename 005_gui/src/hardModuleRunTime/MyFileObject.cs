/*
 * Base class for modules loaded from description files, holding their interface, event, property
 * and language tables and the drawing colours, plus the IPort connection points built from those
 * tables. CreateIPortList needs InterfaceList, LinkInterfaceList, Width and Height to be set; it
 * puts provider ports in a row across the top and link ports in a row across the bottom, with
 * offsets measured from the module's centre. A mouse click selects a link port, and a second click
 * on a provider port of the matching type stores "Module.interface" in that link row. CommonRemove
 * erases links, events and the module-list slot that refer to this module.
 */
#define MyDebug
using System;
using System.Drawing;

//=================Common=====================//
//立即标准生成

using n_HardModule;
using n_MyObject;
using n_GUIcoder;
using n_Keyboard;
using n_Debug;
using n_MainSystemData;

namespace n_MyFileObject
{
	public abstract class MyFileObject : MyObject
	{
		//============加载文件变量===================//
		//文件基本信息
		public const int IPort2R = 20;
		
		public string Version;
		public string ImageName;
		public string[] NameList;
		public bool isClientChannel;
		public bool isControlModule; //是否为控制模组
		public bool isUserPathMod;  //用户自定义接口位置
		public bool CanSwap; //可被替换
		//模块资源
        public string[] ResourceList;
		public string[] UIModuleEXList;

		//模块资源管理
		public string IncPackFilePath;
		public string PyFilePath;
		public string PyFile;
		public string MacroFilePath;
		public string MacroFilePathPart; //用于上传IMG文件到组合, 路径将指向组合所在的目录
        public string IncBasePath;
		public string BasePath;

        public int SimulateType;
        public string PyValue;
        public string CommonRefFile;
        public string ModuleImageList; //模块带的资源, SYS_UI_通用_2020.12.22修正2

        public string ChipType;

        public string MesFilePath;
		public string EXMes;
		public string[] LanguageList;
		public string Language;//中文_FT
		/// <summary>
		/// Rows of provider interfaces: field [1] is a type written as "prefix_type" (the part
		/// after the first '_' is compared when linking) and field [2] is the interface name used
		/// in link targets.
		/// </summary>
		public string[][] InterfaceList; 	//接口信息
		/// <summary>
		/// Rows of link interfaces: field [0] holds the connected target as
		/// "ModuleName.interfaceName", or "" when unconnected, and field [1] uses the same
		/// "prefix_type" form as InterfaceList.
		/// </summary>
		public string[][] LinkInterfaceList;//链接接口
		public string[][] EventList; 		//事件消息
		public string[][] VarList; 			//属性信息
		public string[][] ElementList; 		//模块语义信息

		public ModuleMessage[] mm;

		//定制属性
		protected Brush BackBrush;
        private Color vvBackColor=new Color ();
		/// <summary>
		/// Each set builds a new brush from the colour, so the brush always matches the last colour
		/// set. The constructor sets it, so it is never null afterwards.
		/// </summary>
		public Color BackColor
		{
			set 
			{
				vvBackColor = value;
				BackBrush = new SolidBrush (vvBackColor);
			}
			get
			{
				return vvBackColor;
			}
		}
		//
		protected Pen FramePen;
        private Color vvFrameColor = new Color();
		public  Color FrameColor
		{
			set 
			{
				vvFrameColor = value;

				FramePen = new Pen (vvFrameColor);
			}
			get
			{
				return vvFrameColor;
			}
		}
		//
		protected Brush ForeBrush;
        private Color vvForeColor = new Color();
		public  Color ForeColor
		{
			set 
			{
				vvForeColor = value;
				ForeBrush = new SolidBrush (vvForeColor);
			}
			get
			{
				return vvForeColor;
			}
		}
		//
		public string Text = "";
		//额外文本 - 与定制无关
		public string v_ExtendValue = "";
		/// <summary>
		/// For the keyboard image, a non-empty value must be "keys count", with a space between.
		/// For example "abc 5" gives KeyMes "abc" and TickMesN 5. A value without a space throws
		/// IndexOutOfRangeException, and a non-numeric second part throws FormatException.
		/// </summary>
		public string ExtendValue
		{
			set
			{
				v_ExtendValue = value;
				//键盘
				if (ImageName == "SYS_Keyboard" && v_ExtendValue != "")
				{
					//将原先的所有按键矩阵都关闭, 否则可能发生不可预知的按键历史
					if (myKeyNote != null)
						myKeyNote.ResetKey ();
					
					string ev = v_ExtendValue;
					string[] temps = ev.Split(' ');
					KeyMes = temps[0];
					string tempTickMesN = temps[1];
					TickMesN = int.Parse (tempTickMesN);
				}
            }
			get
			{
				return v_ExtendValue;
			}
		}
		
		//和界面相关系统变量
		protected string KeyMes = "";
		protected int TickMesN = 0;
		
		public KeyNote myKeyNote;

        public string ExtendValue1;

		public Font TextFont;

        /*接口调整*/
        public IPort[] IPortList;

        /// <summary>
        /// 修改所有接口的owner
        /// </summary>
        public void SetIPortListOwner(MyFileObject m)
        {
            // IPortList must already exist: a null list throws here.
            for (int i = 0; i < IPortList.Length; ++i)
                IPortList[i].Owner = m;
        }

        /*类初始化*/
        public MyFileObject()
		{
            ignoreHit = false;
			isUserPathMod = false;
			ExYLPadding = 0;
			ExYHPadding = 0;

			CommonRefFile = null;

            //不会被自动初始化的
			this.ResourceList = null;
			this.LanguageList = null;
			this.Language = null;
			
            SimulateType = 0;

            IPortList = null;
			
            BackColor = Color.White;
			FrameColor = Color.Black;
			ForeColor = Color.Black;
			TextFont = new Font ("宋体", 12);
			
			Text = "";
			// This goes through the ExtendValue setter, but the empty value skips the keyboard
			// parsing.
			ExtendValue = "";
			ExtendValue1 = "";

			ModuleImageList = ""; //默认无的
            ChipType = ""; //默认无关
        }

        /// <summary>
        /// Fills one array with the provider ports first (indices 0 to n-1) and then the link ports
        /// (n + j). CommonRemove relies on that order when it finds a link port. Each row splits
        /// Width into equal slots and puts a port at each slot's centre. For example, Width 100
        /// with 4 ports gives a start of 100/4/2 - 50 = -38 and a step of 25, so the ports sit at x
        /// = -38, -13, 12, 37. The Length checks keep empty rows from dividing by zero.
        /// </summary>
        public void CreateIPortList()
		{
			IPortList = new IPort[InterfaceList.Length + LinkInterfaceList.Length];
			int p = 0;
			if (InterfaceList.Length != 0)
			{
				int i = Width / InterfaceList.Length / 2 - Width / 2;
				int Theta = Width / InterfaceList.Length;
				for (int j = 0; j < InterfaceList.Length; ++j)
				{
					IPortList[p] = new IPort (this, false, j, i, -Height / 2 + 10);
					p ++;
					i += Theta;
				}
			}
			if (LinkInterfaceList.Length != 0)
			{
				ExYLPadding = IPort2R;
				int i = Width / LinkInterfaceList.Length / 2 - Width / 2;
				int Theta = Width / LinkInterfaceList.Length;
				for (int j = 0; j < LinkInterfaceList.Length; ++j)
				{
					IPortList[p] = new IPort (this, true, j, i, Height / 2 + ExYLPadding / 2);
					p ++;
					i += Theta;
				}
			}
		}

        /// <summary>
        /// Moves the existing ports to the current Width and Height using the same slot layout, but
        /// changes only MidX and MidY, not SourceX and SourceY. The top row here uses ExYHPadding,
        /// where CreateIPortList used a fixed +10.
        /// </summary>
        public void RefreshIPortList()
        {
            if (InterfaceList.Length + LinkInterfaceList.Length == 0)
                return;
            int p = 0;
            if (InterfaceList.Length != 0)
            {
                int i = Width / InterfaceList.Length / 2 - Width / 2;
                int Theta = Width / InterfaceList.Length;
                for (int j = 0; j < InterfaceList.Length; ++j)
                {
                    IPortList[p].MidX = i;
                    IPortList[p].MidY = -Height / 2 - ExYHPadding / 2;
                    p++;
                    i += Theta;
                }
            }
            if (LinkInterfaceList.Length != 0)
            {
                int i = Width / LinkInterfaceList.Length / 2 - Width / 2;
                int Theta = Width / LinkInterfaceList.Length;
                for (int j = 0; j < LinkInterfaceList.Length; ++j)
                {
                    IPortList[p].MidX = i;
                    IPortList[p].MidY = Height / 2 + ExYLPadding / 2;
                    p++;
                    i += Theta;
                }
            }
        }

        //提取出一些公共的Remove代码
        protected void CommonRemove()
        {
            // Every MyFileObject in the list is scanned, including this one. Any link whose
            // target's module part (before the first space, then before the first '.') equals this
            // Name is cleared, together with its port's TargetIPort. For example, the target
            // "Motor1.SetSpeed" matches a module named Motor1.
            foreach (MyObject mo in myObjectList)
            {
                if (!(mo is MyFileObject))
                    continue;

                MyFileObject m = (MyFileObject)mo;

                for (int i = 0; i < m.LinkInterfaceList.Length; ++i)
                {
                    if (m.LinkInterfaceList[i][0] != "")
                    {
                        string[] temps = m.LinkInterfaceList[i][0].Split(' ');
                        string tempname = temps[0];
                        string[] temps1 = tempname.Split('.');
                        string modulename = temps1[0];
                        if (modulename == Name)
                        {
                            m.LinkInterfaceList[i][0] = "";
                            m.IPortList[m.InterfaceList.Length + i].TargetIPort = null;
                        }
                    }
                }
            }

            for (int i = 0; i < EventList.Length; ++i)
            {
                string tempe = EventList[i][0];
                if (tempe == "")
                    continue;

                // Only event rows with a non-empty field [0] are deleted, keyed by field [2].
                myObjectList.GPanel.EL.Delete(this, EventList[i][2]);
            }

            // Only the first slot holding this module is set to null.
            for (int i = 0; i < myObjectList.MLength; ++i)
            {
                if (myObjectList.ModuleList[i] == this)
                {
                    myObjectList.ModuleList[i] = null;
                    break;
                }
            }
        }

		/// <summary>
		/// Language columns are offset by 3 from the language index.
		/// </summary>
		public int GetLC()
		{
			return GetLIndex() + 3;
		}
		
		//替代方法
		public int GetLIndex()
		{
			// If Language is not in LanguageList, or is null, index 0 is used.
			for (int i = 0;i < LanguageList.Length;i ++)
				if (LanguageList[i] == Language)
					return i;
			
			//not find use zh_cn
			return 0;
		}

        /// <summary>
        /// Looks in column GetLC()+1 (language index + 4) of each ElementList row. It splits that
        /// cell on '+', turns each "#" piece into "_" and joins the pieces, so "Set+#+speed"
        /// becomes "Set_speed". It returns field [2] of the first row that matches Name, or null if
        /// none does.
        /// </summary>
        public string GetInnerName(string Name)
        {
            int L = GetLC() + 1;
            for (int d = 0; d < ElementList.Length; d++)
            {  //ElementList[d][0]  [1] [2]
                string[] tnn = (ElementList[d][L]).Split('+');
                string innerName = "";
                for (int i = 0; i < tnn.Length; i++)
                {
                    if (tnn[i] == "#")
                        innerName += "_";
                    else
                        innerName += tnn[i];
                }
                if (innerName == Name)
                {
                    return (ElementList[d][2]);
                }
            }
            return null;
        }

		protected void DrawInterface (Graphics g)
		{
			for (int j = 0;j < IPortList.Length;j ++)
			{
				IPortList[j].Draw(g);
			}
		}
		
		protected void ResetInterfaceLocation ()
		{
			for (int j = 0;j < IPortList.Length;j ++)
			{
				IPortList[j].ResetLocation ();
			}
		}

        /// <summary>
        /// Returns true when the click lands on a port, whether or not a link was made. Checks that
        /// fail show a warning, break out and return false, and the current selection stays in
        /// place.
        /// </summary>
        protected bool IPortListMouseDown(int mX, int mY)
        {
            for (int i = 0; i < IPortList.Length; ++i)
            {
                // While nothing is selected, only link ports respond. Provider ports can be
                // clicked only once a link port is selected, which matches Draw hiding them.
                if (!IPortList[i].isLink && myObjectList.SelectIPort == null)
                    continue; /*需求端口默认不接受接口设置, 只有已经存在*/
                if (IPortList[i].isMouseInPort(mX, mY))
                {
                    if (myObjectList.SelectIPort != null)
                    {
                        IPort lp = null;
                        IPort pp = null;
                        // Sorts the selected and clicked ports into link and provider. If both are
                        // the same kind, one of the two stays null.
                        if (myObjectList.SelectIPort.isLink)
                            lp = myObjectList.SelectIPort;
                        else
                            pp = myObjectList.SelectIPort;

                        if (IPortList[i].isLink)
                            lp = IPortList[i];
                        else
                            pp = IPortList[i];
                        if (lp == null || pp == null)
                        {
                            Warning.WarningMessage = "只能把需求端口和提供端口连接起来, 而不能连接同类端口";
                            break;
                        }

                        if (lp.Owner == pp.Owner)
                        {
                            Warning.WarningMessage = "接口不能连接到自身上";
                            break;
                        }

                        // Field [1] of both rows must contain a '_', otherwise Split(...)[1]
                        // throws.
                        string lconntype = lp.Owner.LinkInterfaceList[lp.Index][1].Split('_')[1];
                        string pconntype = pp.Owner.InterfaceList[pp.Index][1].Split('_')[1];

                        if (lconntype != pconntype)
                        {
                            Warning.WarningMessage = "接口类型不相同, 无法连接: " + lconntype + " - " + pconntype;
                            break;
                        }


                        string ptarg = pp.Owner.Name + "." + pp.Owner.InterfaceList[pp.Index][2];

                        lp.Owner.LinkInterfaceList[lp.Index][0] = ptarg;
                        lp.TargetIPort = pp;
                        myObjectList.SelectIPort = null;
                    }
                    else
                    {
                        // Clicking a link port with nothing selected drops its existing connection
                        // before selecting it, so it can be reconnected.
                        if (IPortList[i].isLink)
                        {
                            IPortList[i].TargetIPort = null;
                            LinkInterfaceList[IPortList[i].Index][0] = "";
                        }
                        myObjectList.SelectIPort = IPortList[i];
                    }
                    return true;
                }
            }
            return false;
        }
	}

	/// <summary>
	/// A connection point on a MyFileObject. MidX and MidY are offsets from the owner's MidX and
	/// MidY, and SourceX and SourceY keep the unscaled offsets.
	/// </summary>
	public class IPort
	{
		/// <summary>
		/// Half-size of the pentagon drawn for the port.
		/// </summary>
		private const int PortR = 9;
		public MyFileObject Owner;
		public bool isLink;
		public int Index;
		public int SourceX;
		public int SourceY;
		public int MidX;
		public int MidY;
		public int Width = 20;
		public int Height = 20;

		/// <summary>
		/// Set only on link ports; it points to the connected provider port.
		/// </summary>
		public IPort TargetIPort = null;
        Font f;

		public IPort (MyFileObject v_owner, bool v_isLink, int v_index, int x, int y)
		{
			Owner = v_owner;
			isLink = v_isLink;
			Index = v_index;
			SourceX = x;
			SourceY = y;
			MidX = x;
			MidY = y;
            f = new Font("微软雅黑",12);
		}
		
		/// <summary>
		/// The owner must be a HardModule: otherwise the cast gives null and this throws.
		/// </summary>
		public void ResetLocation ()
		{
			MidX = (int)(SourceX * (Owner as HardModule).CScale);
			MidY = (int)(SourceY * (Owner as HardModule).CScale);
        }

        /// <summary>
        /// Returns the port's table row, with the same fields used for the highlight label.
        /// </summary>
        public string[] GetMessage()
        {
            if(isLink)
            return Owner.LinkInterfaceList[Index];
            else
            return Owner.InterfaceList[Index];
        }
        /// <summary>
        /// 刷新LInterface的指向
        /// </summary>
        public void Refresh()
        {
            if (TargetIPort != null)
            {
                string s=Owner.LinkInterfaceList[Index][0];
                string ss = TargetIPort.Owner.Name + "." + TargetIPort.Owner.InterfaceList[TargetIPort.Index][2];
                if(s!=ss)
                    Owner.LinkInterfaceList[Index][0]=ss ;
            }
        }
		
		public void Draw (Graphics g)
		{
            if (!isLink && Owner.myObjectList.SelectIPort == null)
                return; /*未点下链接, 且需求端口, 不绘制*/
            // The points go top-left, top-right, right-middle, bottom tip and left-middle, so the
            // shape points downward. With tension 0 the curve is drawn with straight edges.
            Point[] points = 
			{new Point (Owner.MidX + MidX - PortR, Owner.MidY + MidY - PortR),
			new Point (Owner.MidX + MidX + PortR, Owner.MidY + MidY - PortR),
			new Point (Owner.MidX + MidX + PortR, Owner.MidY + MidY),
			new Point (Owner.MidX + MidX, Owner.MidY + MidY + PortR),
			new Point (Owner.MidX + MidX - PortR, Owner.MidY + MidY)
			};

            g.FillClosedCurve (Brushes.ForestGreen, points, System.Drawing.Drawing2D.FillMode.Winding, 0);
		}

        public void DrawHighLight(Graphics g)
        {
            if (!isLink && Owner.myObjectList.SelectIPort == null)
                return; /*未点下链接, 且需求端口, 不绘制*/

            Point[] points = 
			{new Point (Owner.MidX + MidX - PortR, Owner.MidY + MidY - PortR),
			new Point (Owner.MidX + MidX + PortR, Owner.MidY + MidY - PortR),
			new Point (Owner.MidX + MidX + PortR, Owner.MidY + MidY),
			new Point (Owner.MidX + MidX, Owner.MidY + MidY + PortR),
			new Point (Owner.MidX + MidX - PortR, Owner.MidY + MidY)
			};

            g.FillClosedCurve(Brushes.OrangeRed, points, System.Drawing.Drawing2D.FillMode.Winding, 0);

            // The label is "name(type)" from fields [2] and [1]. It is drawn 30 px above a
            // provider port or 10 px below a link port's centre line, with the text colour chosen
            // by the dark-theme flag.
            string[] message = GetMessage();
            int offset=-20;
            if (isLink)
                offset = 20;

            if (SystemData.isBlack)
                g.DrawString(message[2] + "(" + message[1] + ")", f, Brushes.WhiteSmoke, Owner.MidX + MidX, Owner.MidY + MidY - 10 + offset);
            else
                g.DrawString(message[2] + "(" + message[1] + ")", f, Brushes.DarkSlateGray, Owner.MidX + MidX, Owner.MidY + MidY - 10+offset);

        }

		/// <summary>
		/// Uses an inclusive ±10 square around the port centre. For example, with the owner centre
		/// at (200,100) and the port offset at (-38,-40), clicks with x from 152 to 172 and y from
		/// 50 to 70 hit the port.
		/// </summary>
		public bool isMouseInPort (int mX, int mY)
		{
			int oxi = mX - Owner.MidX;
			int oyi = mY - Owner.MidY;
            int HitRange = 10;

			if (oxi >= MidX - HitRange && oxi <= MidX + HitRange && oyi >= MidY - HitRange && oyi <= MidY + HitRange) {
				return true;
			} else return false;
		}
	}
}
