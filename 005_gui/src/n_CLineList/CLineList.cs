/*
 * Keeps the schematic's free wires, each a pair of grid-snapped endpoints, and handles their
 * editing, drawing and conversion into a circuit netlist. Mouse handlers mark endpoints as
 * hovered, pressed or moving, drag them, split a selected wire at the release point, start new
 * wires from a clicked endpoint and delete wires on right click. Net analysis groups module ports
 * and wire endpoints that share a grid point into nodes, which GetNet merges along wires and turns
 * into generated source text. ResetSim then fixes each port's addresses in the simulator image
 * held in BASE, and Draw reads those values to propagate currents and voltages along the wires and
 * colour them while simulating.
 */
using n_GUIset;

namespace n_CLineList
{
    using System;
    using System.Drawing.Drawing2D;
    using n_Common;
    using n_HardModule;
    using n_ImagePanel;
    using n_MyObject;
    using n_CCEngine;
    using n_Data;
    using n_VarList;
    using System.Drawing;

    /// <summary>
    /// One instance belongs to an ImagePanel; the pens, brush, BASE and ShowMesTick are static and
    /// shared by all instances.
    /// </summary>
    public class CLineList
    {
        public ImagePanel Owner;        // 由哪一个 ImagePanel 产生

        private static Pen LinePenSim;   // 画 Sim 导线笔
        private static Pen LinePenSim0;  // 画 Sim 导线笔 0
        private static Pen LinePenSim1;  // 画 Sim 导线笔 1

        private static Pen LinePen0;     // 画硬件端口间导线笔
        private static Pen LinePen1;     // 画硬件端口端口和导线端点 Point 之间导线笔
        private static Pen LinePenOn;    // 选中的导线颜色
        private static Pen LinePenIndex; // 画导线索引图笔

        private static Brush PortMapBrush;   // 绘制提示的背景画刷

        private const int MaxNumber = 2; // 每个导线结点具有的端口数量
        private const int R = 6;         // 导线端点显示的半径
        private const int R2 = 12;       // 导线端点显示的诊断半径
        /// <summary>
        /// MouseMove treats a pointer within R + RN = 21 pixels of an endpoint, on both axes, as
        /// near.
        /// </summary>
        private const int RN = 15;       // 导线端点显示的诊断半径 2 不再补足之前的距离
        private const int MaxNetNumber = 2000; // 网络数量的总值

        /// <summary>
        /// Each slot is either null for a deleted wire or holds exactly two endpoints, end 0 and
        /// end 1; the constructor fixes the capacity at 1000 slots.
        /// </summary>
        public CPort[][] CL_List;       // 导线数据存储
        /// <summary>
        /// One past the highest slot ever used, not the count of live wires: Delete leaves it
        /// unchanged, so every loop up to Length must skip null slots.
        /// </summary>
        public int Length;              // 导线的总数

        private int LastX, LastY;       // 最后一次按下的坐标

        private bool ExistMouseNear;    // 鼠标在端点附近出现
        /// <summary>
        /// Set by MouseMove to the last endpoint found within R of the pointer, or null when there
        /// is none.
        /// </summary>
        public CPort MouseOnMidPort;    // 鼠标放在端点坐标时 误差超范围的端点位置

        /// <summary>
        /// Rebuilt from scratch by GetCrossOK and GetNet; each node gathers the hardware Ports and
        /// wire CPorts lying on one grid point, and the array holds MaxNetNumber nodes.
        /// </summary>
        private CNetNode[] NetList;     // 网络节点的链表集合
        private int NetListLength = 0;  // 网络节点的长度

        /// <summary>
        /// Result of the GetCrossOK call made inside GetNet; false means no circuit module exposes
        /// a C-Analog or C-Digital port.
        /// </summary>
        public bool Exist;

        /// <summary>
        /// Last pointer position from MouseMove; Draw anchors the simulation readout box to it.
        /// </summary>
        private int MouseX;
        private int MouseY;

        /// <summary>
        /// Simulator memory image; Draw reads each hardware port's current and voltage from it at
        /// the offsets ResetSim computed, so it must be assigned before drawing in simulate mode.
        /// </summary>
        public static byte[] BASE;

        /// <summary>
        /// Creates the shared pens and brush, so it has to run once before any instance draws. The
        /// two dashed simulation pens are almost solid (15 on, 1 off and 20 on, 1 off); Draw shifts
        /// their DashOffset so the tiny gaps crawl along the wire.
        /// </summary>
        public static void Init()
        {
            LinePenSim = new Pen(Color.SlateGray, 2);
            LinePenSim.StartCap = LineCap.Round;
            LinePenSim.EndCap = LineCap.Round;

            LinePenSim0 = new Pen(Color.White, 2);
            LinePenSim0.StartCap = LineCap.Round;
            LinePenSim0.EndCap = LineCap.Round;
            LinePenSim0.DashStyle = DashStyle.Dash;
            LinePenSim0.DashPattern = new float[] { 15, 1 };
            LinePenSim0.DashOffset = 0;


            LinePenSim1 = new Pen(Color.SlateGray, 2);
            LinePenSim1.StartCap = LineCap.Round;
            LinePenSim1.EndCap = LineCap.Round;
            LinePenSim1.DashStyle = DashStyle.Dash;
            LinePenSim1.DashPattern = new float[] { 20, 1 };
            LinePenSim1.DashOffset = 0;

            LinePen0 = new Pen(Color.SlateGray, 2);
            LinePen1 = new Pen(Color.Black, 1);
            LinePen0.StartCap = LineCap.Round;
            LinePen0.EndCap = LineCap.Round;
            LinePen1.StartCap = LineCap.Round;
            LinePen1.EndCap = LineCap.Round;

            LinePenOn = new Pen(Color.Yellow, 5);
            LinePenIndex = new Pen(Color.SlateGray, 10);

            PortMapBrush = new SolidBrush(Color.FromArgb(100, Color.CornflowerBlue));

            // Clearing the tick lets the right-click hint appear again over hovered endpoints.
            ShowMesTick = 0;
        }

        /// <summary>
        /// Starts with no wires and an empty net table; both arrays have fixed sizes, 1000 wires
        /// and MaxNetNumber nodes.
        /// </summary>
        public CLineList(ImagePanel m)
        {
            Owner = m;

            CL_List = new CPort[1000][];
            Length = 0;

            ExistMouseNear = false;
            MouseOnMidPort = null;

            NetList = new CNetNode[MaxNetNumber];
        }

        private void SetDebug()
        {
            string R = "";
            R += "L:" + NetListLength + "\n";
            for (int i = 0; i < NetListLength; i++)
            {
                R += i + ": " + NetList[i].Show() + "\n";
            }
            R += "\nF:\n";
            for (int i = 0; i < NetListLength; i++)
            {
                R += i + ": " + NetList[i].ShowF() + "\n";
            }
        }

        // 获得网表代码, 由 CC 支持使用
        // 结果是一系列的 Data 语句
        public string GetNet()
        {
            // Returned unchanged when there is no circuit panel or no C port, so callers always
            // get at least this minimal unit declaration.
            string R = "unit SYS_CTCOM { uint8 ElmList; void Run() {} }\n";
            if (G.CGPanel == null) return R;

            // Duplicate wires are removed first so each connection contributes its endpoints only
            // once to the nets.
            DeleteRepeatPort();
            // Besides the yes/no result, this numbers every circuit module through CC_ID, which
            // GetAnalogCode writes into the generated text.
            Exist = GetCrossOK();
            if (!Exist) return R;

            // The table is emptied and built again from G.CGPanel's modules.
            NetListLength = 0;
            foreach (MyObject o in G.CGPanel.myModuleList)
            {
                if (o is HardModule == false) continue;
                HardModule hm = (HardModule)o;
                if (!hm.isCircuit) continue;

                for (int i = 0; i < hm.PORTList.Length; i++)
                {
                    Port p = hm.PORTList[i];
                    if (p.FuncName != ",C-Analog," && p.FuncName != ",C-Digital,") continue;

                    // A port's absolute position is its module centre plus its offset, snapped to
                    // the grid so it lands on the same node as wire endpoints placed on that
                    // point.
                    int xx = Common.GetCrossValue(hm.MidX + p.X);
                    int yy = Common.GetCrossValue(hm.MidY + p.Y);
                    AddObject(p, xx, yy);
                }
            }

            // Both endpoints of each live wire join the node at their coordinates; their net
            // indices are set to -1 until the pass below assigns them.
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                for (int j = 0; j < MaxNumber; j++)
                {
                    CPort p = CL_List[i][j];
                    AddObject(p, p.X, p.Y);
                    p.NetIndex = -1;
                    p.TempNetIndex = -1;
                }
            }

            // CopyList is called on every node before any merging starts.
            for (int i = 0; i < NetListLength; i++) NetList[i].CopyList();
            // Records in each wire endpoint the number of the node it sits on.
            for (int i = 0; i < NetListLength; i++)
            {
                for (int j = 0; j < NetList[i].PinNumber; j++)
                {
                    object o = NetList[i].PinList[j];
                    if (o is CPort)
                    {
                        CPort p = (CPort)o;
                        p.NetIndex = i;
                        p.TempNetIndex = i;
                    }
                }
            }

            // Each wire connects the nodes at its two ends, so AddNet is called on endpoint 0's
            // node with endpoint 1's node. Wires whose ends share one node need no merge. Example:
            // a wire from a port on node 3 to a free point on node 7 calls AddNet on node 3 with
            // node 7.
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                CPort p1 = CL_List[i][0];
                CPort p2 = CL_List[i][1];

                if (p1.TempNetIndex == -1 || p2.TempNetIndex == -1) continue;
                if (p1.TempNetIndex == p2.TempNetIndex) continue;

                NetList[p1.TempNetIndex].AddNet(NetList[p2.TempNetIndex]);
            }

            return GetAnalogCode();
        }

        /// <summary>
        /// Count of circuit modules numbered by the last GetCrossOK; it becomes C_ELength in the
        /// generated code.
        /// </summary>
        int CC_ID = 0;

        /// <summary>
        /// Rebuilds the net table from Owner's modules and wires without merging nodes, giving
        /// every circuit module a consecutive CC_ID in list order, including modules that have no C
        /// port. Example: modules A (circuit), B (not circuit), C (circuit) get CC_ID 0 and 1, and
        /// CC_ID ends at 2.
        /// </summary>
        public bool GetCrossOK()
        {
            bool Exist = false;
            CC_ID = 0;

            NetListLength = 0;
            foreach (MyObject o in Owner.myModuleList)
            {
                if (o is HardModule == false) continue;
                HardModule hm = (HardModule)o;
                if (!hm.isCircuit) continue;

                hm.CC_ID = CC_ID++;

                for (int i = 0; i < hm.PORTList.Length; i++)
                {
                    Port p = hm.PORTList[i];
                    if (p.FuncName != ",C-Analog," && p.FuncName != ",C-Digital,") continue;

                    Exist = true;
                    int xx = Common.GetCrossValue(hm.MidX + p.X);
                    int yy = Common.GetCrossValue(hm.MidY + p.Y);
                    AddObject(p, xx, yy);
                }
            }


            // With no C port anywhere, wire endpoints are not added and false is returned.
            if (!Exist) return false;

            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                for (int j = 0; j < MaxNumber; j++)
                {
                    CPort p = CL_List[i][j];
                    AddObject(p, p.X, p.Y);
                    p.NetIndex = -1;
                    p.TempNetIndex = -1;
                }
            }

            return Exist;
        }

        /// <summary>
        /// Removes every wire that joins the same two points as another live wire, in either
        /// direction. For wires 0, 1 and 2 all spanning (0,0)-(40,0), the pass with i = 0 deletes 1
        /// and 2 and later passes skip the null slots, so the lowest index survives.
        /// </summary>
        public void DeleteRepeatPort()
        {
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;
                CPort p0 = CL_List[i][0];
                CPort p1 = CL_List[i][1];
                for (int j = 0; j < Length; j++)
                {
                    if (CL_List[j] == null) continue;
                    if (i == j) continue;
                    CPort p2 = CL_List[j][0];
                    CPort p3 = CL_List[j][1];
                    if ((p0.X == p2.X && p0.Y == p2.Y && p1.X == p3.X && p1.Y == p3.Y) ||
                        (p0.X == p3.X && p0.Y == p3.Y && p1.X == p2.X && p1.Y == p2.Y))
                    { Delete(j); }
                }
            }
        }

        #region 网表代码分析 ( 得到模拟代码 )

        /// <summary>
        /// Builds the text handed back by GetNet. Every analog module sets its own element row to
        /// its CC_Type, and each node that touches two or more analog ports becomes one row of
        /// CN_LIST: the port count, then a module id and port name pair per port. Nodes with a
        /// single analog port connect nothing and are dropped.
        /// </summary>
        private string GetAnalogCode()
        {
            string Code = "";
            string C_Code = "";    // 初始化时 放入的代码
            string Vdd_Code = "";  // 端口连接的 Vdd
            string Node_Code = ""; // 节点连接代码

            // 生成 C_Code
            foreach (MyObject o in G.CGPanel.myModuleList)
            {
                if (o is HardModule == false) continue;
                HardModule hm = (HardModule)o;
                if (!hm.isAnalog) continue;
                Vdd_Code += "\t" + hm.Name + ".driver.C_V();\n";
                // Example: a module with CC_ID 2 and CC_Type 5 yields the line ElmList[2][0] =
                // 5.0.
                C_Code += "\t#.SYS_CTCOM.ElmList[" + hm.CC_ID + "][0] = " + (int)hm.CC_Type + ".0;\n";
            }

            int xx = 0;
            for (int i = 0; i < NetListLength; i++)
            {
                // Nodes with no F_ pins are skipped; only ports of analog modules are counted,
                // wire endpoints never are.
                if (NetList[i].F_PinNumber == 0) continue;

                int k = 0;
                string T = "";

                for (int j = 0; j < NetList[i].F_PinNumber; j++)
                {
                    object o = NetList[i].F_PinList[j];
                    if (o is Port)
                    {
                        if (((Port)o).Owner.isAnalog == false) continue;
                        Port p = (Port)o;
                        T += p.Owner.CC_ID + "," + p.Name + ", ";
                        k++;
                    }
                }

                if (k <= 0) continue;
                if (k == 1) continue;

                // Example: a node joining pin 1 of module 0 and pin 3 of module 2 gives the row
                // "2, 0,1, 2,3, "; xx counts the emitted rows and becomes the first entry of
                // CN_LIST.
                Node_Code += "\t" + k + ", " + T + "\n";
                xx++;
            }

            // The element count is the number of circuit modules, not only analog ones, since
            // CC_ID comes from GetCrossOK.
            Code += "const uint16 C_ELength = " + CC_ID + ";\n";

            Code += "#.SYS_CTCOM.ELength = C_ELength;\n";
            Code += "void C_Init()\n{\n" + C_Code + "}\n";
            Code += "[]#.code uint8 CN_LIST =\n[\n\t" + xx + ",\n" + Node_Code + "];\n";
            Code += "SYS_CTCOM.NodeList = CN_LIST;\n";
            Code += "public SYS_CTCOM =\n#include <circuit\\COM.txt>\n";
            Code += CCEngine.GetROM_Code();

            return Code;
        }

        /// <summary>
        /// Generates a CD_Run body: one Deal call per digital module, then, for each MASTER port,
        /// an assignment copying its output bit to the input of every other digital port on the
        /// same node. The master's name loses its first character to form the output member name,
        /// as ResetSim also does for non-client ports.
        /// </summary>
        private string GetDigitalCode()
        {
            string D_Code = "void CD_Run()\n{\n";
            string I_Code = "";

            foreach (MyObject o in G.CGPanel.myModuleList)
            {
                if (o is HardModule == false) continue;
                HardModule hm = (HardModule)o;
                if (!hm.isDigital) continue;

                D_Code += "\t" + hm.Name + ".driver.Deal();\n";

                for (int i = 0; i < hm.PORTList.Length; i++)
                {
                    if (hm.PORTList[i].ClientType != "MASTER") continue;
                    // Net_Index must already refer to a valid entry of the current net table.
                    int index = hm.PORTList[i].Net_Index;
                    for (int j = 0; j < NetList[index].F_PinNumber; j++)
                    {
                        object o1 = NetList[index].F_PinList[j];
                        if (o1 == hm.PORTList[i]) { continue; }
                        else if (o1 is Port)
                        {
                            if (((Port)o1).Owner.isDigital == false) continue;
                            Port p = (Port)o1;
                            I_Code += "\t" + p.Owner.Name + ".driver.Input." + p.Name + "(bit) = " + hm.PORTList[i].Owner.Name + ".driver.Output." + hm.PORTList[i].Name.Remove(0, 1) + "(bit);\n";
                        }
                    }
                }
            }

            D_Code += I_Code;
            D_Code += "\n}\n";

            return D_Code;
        }

        #endregion

        #region 网络分析

        /// <summary>
        /// Looks up a node by exact coordinates and appends the object to it, or opens a new node
        /// at that point numbered by its position in the table. The search is linear, so building
        /// the table is quadratic in the number of points, and coordinates must be snapped by the
        /// caller for matches to occur.
        /// </summary>
        private void AddObject(object o, int x, int y)
        {
            bool isNew = true;
            for (int i = 0; i < NetListLength; i++)
            {
                if (NetList[i].X == x && NetList[i].Y == y)
                {
                    NetList[i].AddObject(o);
                    isNew = false;
                    break;
                }
            }
            if (isNew)
            {
                CNetNode NN = new CNetNode(NetListLength);
                NN.AddObject(o);
                NN.SetPoint(x, y);
                NetList[NetListLength] = NN;
                NetListLength++;
            }
        }

        /// <summary>
        /// Fills in simulator addresses for every hardware port in the current net table, so it
        /// must follow a net build and the compile that defines the named statics. Analog ports use
        /// the ElmList base; digital ports use their module's driver Input or Output block and an
        /// index parsed from the port name.
        /// </summary>
        public void ResetSim()
        {
            int ST = VarList.GetStaticIndex("#.SYS_CTCOM.ElmList");
            string ST_S = VarList.GetAddr(ST);
            int BB = int.Parse(ST_S);


            for (int i = 0; i < NetListLength; i++)
            {
                for (int j = 0; j < NetList[i].PinNumber; j++)
                {
                    object oo = NetList[i].PinList[j];
                    if (oo is Port)
                    {
                        Port p = (Port)oo;

                        if (p.Owner.isAnalog)
                        {
                            int k = int.Parse(p.Name);
                            // Each module's row spans 41 four-byte slots and pin k starts at slot
                            // 5 + 2(k-1), current first, voltage next. Example: CC_ID 2, pin 3
                            // gives (82 + 5 + 4) * 4 = 364, so I_Addr = base + 364 and V_Addr =
                            // base + 368.
                            p.I_Addr = BB + (p.Owner.CC_ID * 41 + 5 + (k - 1) * 2) * 4;
                            p.V_Addr = p.I_Addr + 4;
                        }

                        if (p.Owner.isDigital)
                        {
                            // CLIENT ports parse their index straight from the name.
                            if (p.ClientType == "CLIENT")
                            {
                                ST = VarList.GetStaticIndex("#." + p.Owner.Name + ".driver.Input");
                                ST_S = VarList.GetAddr(ST);
                                p.Input_Addr = int.Parse(ST_S);
                                p.C_Index = int.Parse(p.Name);
                            }
                            else
                            {
                                ST = VarList.GetStaticIndex("#." + p.Owner.Name + ".driver.Output");
                                ST_S = VarList.GetAddr(ST);
                                p.Output_Addr = int.Parse(ST_S);
                                // Non-client names carry a one-character prefix, which is stripped
                                // before parsing.
                                p.C_Index = int.Parse(p.Name.Remove(0, 1));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Move

        /// <summary>
        /// Marks, in each wire, the first endpoint lying on the snapped point as moving and
        /// remembers its start position for AutoMove; endpoints elsewhere are left as they are.
        /// </summary>
        public void SetMoveStatus(int x, int y)
        {
            x = Common.GetCrossValue(x);
            y = Common.GetCrossValue(y);

            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                for (int j = 0; j < MaxNumber; j++)
                {
                    if (CL_List[i][j].X == x && CL_List[i][j].Y == y)
                    {
                        CL_List[i][j].isMove = true;
                        CL_List[i][j].mov_x = CL_List[i][j].X;
                        CL_List[i][j].mov_y = CL_List[i][j].Y;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves every marked endpoint to its remembered start plus (x, y), so the arguments act as
        /// an offset from where SetMoveStatus found it; the result is not snapped.
        /// </summary>
        public void AutoMove(int x, int y) // x, y 鼠标位置
        {
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                for (int j = 0; j < MaxNumber; j++)
                {
                    if (CL_List[i][j].isMove)
                    {
                        CL_List[i][j].X = CL_List[i][j].mov_x + x;
                        CL_List[i][j].Y = CL_List[i][j].mov_y + y;
                    }
                }
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws in layers: wire bodies, endpoint markers and hints, junction dots, then the
        /// readout for the selected wire. In simulate mode it first estimates each wire's current
        /// and voltage from the port values in BASE.
        /// </summary>
        public void Draw(Graphics g)
        {
            if (G.SimulateMode) // 获取导线内的电压
            {
                bool OK = true;
                int loop = 0;
                // Repeats passes over the nets until one pass assigns nothing. Every assignment
                // turns an IOK or VOK flag from false to true and nothing inside the loop clears
                // them, so it ends after finitely many passes.
                do
                {
                    loop++;
                    OK = true;
                    // 处理 Net 进行导线上查询
                    for (int i = 0; i < NetListLength; i++)
                    {
                        CPort C_CPort = null;
                        CPort C_CPort_V = null;
                        bool OK_I = true;
                        int C_I = 0;
                        int C_V = 0;
                        int C_Tick = 0;
                        int C_Tick_I = 0;
                        bool C_Dig = false;
                        bool C_H = false;

                        // Hardware ports always contribute the current and voltage read from BASE;
                        // wire endpoints contribute only once solved. The last endpoint with
                        // unknown voltage and the single endpoint with unknown current are
                        // remembered as targets.
                        for (int j = 0; j < NetList[i].PinNumber; j++)
                        {
                            object o = NetList[i].PinList[j];
                            if (o is Port)
                            {
                                Port p = (Port)o;
                                int addr = p.I_Addr;
                                long qq = Data.GetInt32(n_CLineList.CLineList.BASE, addr); // 4 Byte
                                C_I += (int)qq;
                                addr = p.V_Addr;
                                qq = Data.GetInt32(n_CLineList.CLineList.BASE, addr);
                                C_V += (int)qq;
                                C_Tick++;
                                C_Tick_I++;
                            }
                            else // CPort
                            {
                                CPort p = (CPort)o;

                                if (p.VOK)
                                {
                                    C_V += p.V;
                                    C_Tick++;
                                }
                                else
                                {
                                    C_CPort_V = p;
                                }

                                if (p.IOK)
                                {
                                    C_I += p.I;
                                    C_Tick_I++;
                                    C_Dig |= p.isDigital;
                                    C_H |= p.isHigh;
                                }
                                else // 设置查询对象
                                {
                                    // A second unknown current on the same node leaves it
                                    // unsolvable in this pass.
                                    if (C_CPort != null) OK_I = false;
                                    else C_CPort = p;
                                }
                            }
                        }

                        // 设置 V
                        if (C_CPort_V != null && !C_CPort_V.VOK && C_Tick != 0)
                        {
                            // The target gets the average of the known voltages on its node, and
                            // the same value is copied to the opposite end of its wire (iidx 0
                            // picks end 1, otherwise end 0). Example: known values 1000 and 3000
                            // give 2000 on both ends.
                            int idx = 0;
                            if (C_CPort_V.iidx == 0)
                                idx = 1;

                            C_CPort_V.VOK = true;
                            C_CPort_V.V = C_V / C_Tick;
                            CL_List[C_CPort_V.Index][idx].VOK = true;
                            CL_List[C_CPort_V.Index][idx].V = C_V / C_Tick;
                            OK = false;
                        }

                        // 设置 I
                        if (C_CPort != null && OK_I) // 前面用于写入信息的拖点 I 为负
                        {
                            // By the node current balance the target takes the negated sum of the
                            // other currents, while the far end of its wire stores the sum itself,
                            // so the wire carries the current through. Digital and high flags are
                            // inherited from the solved endpoints. Example: a port reporting 300
                            // makes this end -300 and the far end 300.
                            int idx = 0;
                            if (C_CPort.iidx == 0)
                                idx = 1;

                            C_CPort.IOK = true;
                            C_CPort.isDigital = C_Dig;
                            C_CPort.I = 0 - C_I;
                            C_CPort.isHigh = C_H;
                            CL_List[C_CPort.Index][idx].IOK = true;
                            CL_List[C_CPort.Index][idx].isDigital = C_Dig;
                            CL_List[C_CPort.Index][idx].I = C_I;
                            CL_List[C_CPort.Index][idx].isHigh = C_H;

                            OK = false;
                        }
                    }
                } while (OK == false);
            }

            // 画导线
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;

                if (G.SimulateMode)
                {
                    // Current advances the dash offset each frame, so dashes crawl at a speed and
                    // direction set by I. Voltage is scaled by 1/20000 into a colour strength,
                    // forced to ±250 for digital wires and clamped to 255. Example: V = 3,000,000
                    // gives 150, drawn on an analog wire as (150,0,0); -3,000,000 gives (0,150,0).
                    float f1 = CL_List[i][0].I / 10F;
                    int V = CL_List[i][0].V / 20000;

                    if (CL_List[i][0].isDigital)
                    {
                        if (V < 0) V = 0 - 250;
                        else V = 250;
                    }

                    CL_List[i][0].Offset += f1;

                    bool PT = V < 0;
                    V = Math.Abs(V);

                    if (V > 255) V = 255;
                    int VV = 255 - V;

                    if (CL_List[i][0].isDigital)
                    {
                        if (CL_List[i][0].isHigh)
                        {
                            // High digital wires fade towards red and low ones towards blue, VV
                            // being the remaining brightness. Example: strength 250 gives
                            // (255,5,5).
                            LinePenSim1.Color = Color.FromArgb(255, VV, VV);
                        }
                        else
                        {
                            LinePenSim1.Color = Color.FromArgb(VV, VV, 255);
                        }

                        LinePenSim1.DashOffset = (int)(CL_List[i][0].Offset / 2000F);
                        g.DrawLine(LinePenSim1, CL_List[i][0].X, CL_List[i][0].Y, CL_List[i][1].X, CL_List[i][1].Y);
                    }
                    else
                    {
                        int GB = 0;
                        if (GB < 0) GB = 0;
                        if (PT) LinePenSim0.Color = Color.FromArgb(GB, V, GB);
                        else LinePenSim0.Color = Color.FromArgb(V, GB, GB);

                        LinePenSim0.DashOffset = (int)(CL_List[i][0].Offset / 300F);
                        g.DrawLine(LinePenSim0, CL_List[i][0].X, CL_List[i][0].Y, CL_List[i][1].X, CL_List[i][1].Y);
                    }
                }
                else
                {
                    g.DrawLine(LinePen0, CL_List[i][1].X, CL_List[i][1].Y, CL_List[i][0].X, CL_List[i][0].Y);
                }
            }

            {
                bool isMX = false;

                // 画导线端口
                for (int i = 0; i < Length; i++)
                {
                    if (CL_List[i] == null) continue;

                    // Outside simulation a thin black line is drawn over each body, or a wide
                    // yellow one for the wire selected in CGPanel.CLineIndex.
                    if (!G.SimulateMode)
                    {
                        if (i == G.CGPanel.CLineIndex) g.DrawLine(LinePenOn, CL_List[i][0].X, CL_List[i][0].Y, CL_List[i][1].X, CL_List[i][1].Y);
                        else g.DrawLine(LinePen1, CL_List[i][0].X, CL_List[i][0].Y, CL_List[i][1].X, CL_List[i][1].Y);
                    }

                    // A wire whose ends coincide gets a warning circle of radius R2 and text
                    // telling the user to drag the ends apart.
                    if (CL_List[i][0].X == CL_List[i][1].X && CL_List[i][0].Y == CL_List[i][1].Y)
                    {
                        float xx = CL_List[i][0].X;
                        float yy = CL_List[i][0].Y;
                        g.DrawEllipse(Pens.OrangeRed, xx - R2, yy - R2, R2 * 2, R2 * 2);
                        g.DrawString("注意: 导线长度为0, 请拖动分开 (起点和终点重合)", GUIset.Font11, Brushes.OrangeRed, CL_List[i][0].X + RN, CL_List[i][0].Y - R2);
                    }

                    for (int j = 0; j < MaxNumber; j++)
                    {
                        if (CL_List[i][j].MouseOn) // From MouseMove
                        {
                            float x1 = CL_List[i][j].X;
                            float y1 = CL_List[i][j].Y;

                            // Crosshair through a hovered (gray) or pressed (orange) endpoint,
                            // reaching 1000 pixels each way.
                            g.DrawLine(Pens.DarkGray, x1 - 1000, y1, x1 + 1000, y1);
                            g.DrawLine(Pens.DarkGray, x1, y1 - 1000, x1, y1 + 1000);
                        }

                        if (CL_List[i][j].MousePress) // From MouseMove
                        {
                            float x1 = CL_List[i][j].X;
                            float y1 = CL_List[i][j].Y;

                            g.DrawLine(Pens.Orange, x1 - 1000, y1, x1 + 1000, y1);
                            g.DrawLine(Pens.Orange, x1, y1 - 1000, x1, y1 + 1000);
                        }

                        CL_List[i][j].isDigital = false;
                        CL_List[i][j].IOK = false;
                        CL_List[i][j].VOK = false;
                        if (G.SimulateMode) continue;

                        if (CL_List[i][j].MouseOn)
                        {
                            float x = CL_List[i][j].X;
                            float y = CL_List[i][j].Y;
                            g.FillEllipse(Brushes.Orange, x - R, y - R, R * 2, R * 2);
                            g.DrawEllipse(Pens.Red, x - R, y - R, R * 2, R * 2);

                            // The hint box is drawn at most once per frame and only while
                            // ShowMesTick is still zero, which MouseMove advances on every drag
                            // step.
                            if (!isMX && ShowMesTick == 0 && !G.SimulateMode)
                            {
                                isMX = true;
                                g.FillRectangle(PortMapBrush, x - 110, y - 40, 220, 30);
                                g.DrawRectangle(Pens.DimGray, x - 110, y - 40, 220, 30);
                                g.DrawString("点击右键可删除此拖点及相连导线", GUIset.ModuleNameFont, Brushes.Black, x + 5 - 110 + 3, y + 5 - 40);
                            }
                        }
                        else if (CL_List[i][j].MouseNear)
                        {
                            float x = CL_List[i][j].X;
                            float y = CL_List[i][j].Y;
                            g.FillEllipse(Brushes.LightSlateGray, x - R, y - R, R * 2, R * 2);
                            g.DrawEllipse(Pens.DarkSlateGray, x - R, y - R, R * 2, R * 2);
                        }
                    }
                }
            }

            {
                // 显示中间结点
                for (int i = 0; i < NetListLength; i++)
                {
                    // Nodes with three or more pins are junctions and get a dot at their first
                    // pin, snapped to the grid when that pin is a hardware port.
                    if (NetList[i].PinNumber < 3) continue;
                    int x = 0, y = 0;

                    object o = NetList[i].PinList[0];

                    if (o is CPort)
                    {
                        CPort p = (CPort)o;
                        x = p.X; y = p.Y;
                    }
                    else
                    {
                        Port p = (Port)o;
                        x = Common.GetCrossValue(p.Owner.MidX + p.X);
                        y = Common.GetCrossValue(p.Owner.MidY + p.Y);
                    }

                    g.FillEllipse(Brushes.SlateGray, x - 4, y - 4, 8, 8);

                    if (G.SimulateMode)
                    {
                        g.FillEllipse(Brushes.Black, x - 3, y - 3, 6, 6);
                    }
                    else
                    {
                        g.FillEllipse(Brushes.Black, x - 3, y - 3, 6, 6);
                    }
                }
            }

            // 显示导线电压
            if (G.SimulateMode && G.CGPanel.CLineIndex != -1)
            {
                // Current and voltage of the selected wire's end 0 are divided by 1024 for display
                // as mA and mV, so 2048 shows as 2.00. The box sits 48 pixels up and left of the
                // pointer.
                int index = G.CGPanel.CLineIndex;
                float F1 = Math.Abs(CL_List[index][0].I);
                F1 = F1 / 1024F;

                float F2 = CL_List[index][0].V;
                F2 = F2 / 1024F;

                int M_X = (CL_List[index][0].X + CL_List[index][1].X) / 2 + 5;
                int M_Y = (CL_List[index][0].Y + CL_List[index][1].Y) / 2 + 5;

                M_X = MouseX - 48;
                M_Y = MouseY - 48;

                g.DrawLine(Pens.Yellow, CL_List[index][0].X, CL_List[index][0].Y, CL_List[index][1].X, CL_List[index][1].Y);
                g.FillRectangle(Brushes.Gainsboro, M_X, M_Y, 96, 38);
                g.DrawRectangle(Pens.SlateGray, M_X, M_Y, 96, 38);
                g.DrawString(F1.ToString("f2"), GUIset.Font11, Brushes.Blue, M_X, M_Y);
                g.DrawString("mA", GUIset.Font11, Brushes.SlateGray, M_X + 66, M_Y);
                g.DrawString(F2.ToString("f2"), GUIset.Font11, Brushes.Red, M_X, M_Y + 20);
                g.DrawString("mV", GUIset.Font11, Brushes.SlateGray, M_X + 66, M_Y + 20);
            }
        }

        /// <summary>
        /// Paints each wire in a colour that encodes its slot: red is i % 256, green is i / 256,
        /// blue stays 16. Example: wire 300 gets (44,1,16). The 10-pixel pen widens the area
        /// painted for each wire.
        /// </summary>
        public void DrawIndex(Graphics g)
        {
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;
                LinePenIndex.Color = Color.FromArgb(i % 256, i / 256, 16);
                g.DrawLine(LinePenIndex, CL_List[i][0].X, CL_List[i][0].Y, CL_List[i][1].X, CL_List[i][1].Y);
            }
        }

        #endregion

        #region 鼠标操作

        /// <summary>
        /// Counts drag steps since Init; a nonzero value hides the right-click hint.
        /// </summary>
        public static int ShowMesTick = 0;
        /// <summary>
        /// Updates hover and drag state for every endpoint from the pointer. Pressed endpoints not
        /// being moved through SetMoveStatus follow the pointer on the grid; all others are tested
        /// for hovering.
        /// </summary>
        public void MouseMove(int mX, int mY)
        {
            MouseX = mX;
            MouseY = mY;

            ExistMouseNear = false;
            MouseOnMidPort = null;
            ExistPress = false;

            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;
                for (int j = 0; j < MaxNumber; j++)
                {

                    ExistPress |= CL_List[i][j].MousePress;

                    // Pressing an end of the selected wire cancels that selection, so the wire is
                    // dragged rather than split on release.
                    if (CL_List[i][j].MousePress && G.CGPanel.CLineIndex != -1)
                    {
                        // 如果导线点被点击, 取消选择点的操作
                        if (CL_List[G.CGPanel.CLineIndex][0] == CL_List[i][j] || CL_List[G.CGPanel.CLineIndex][1] == CL_List[i][j]) G.CGPanel.CLineIndex = -1;
                    }

                    // 如果导线端点在被鼠标拖动时直接赋值为鼠标的位置
                    if (CL_List[i][j].MousePress && !CL_List[i][j].isMove)
                    {
                        ExistMouseNear = true;

                        CL_List[i][j].X = mX;
                        CL_List[i][j].Y = mY;

                        // Any grid movement away from the press position clears Click, so
                        // releasing will not start a new wire from this endpoint.
                        CL_List[i][j].X = Common.GetCrossValue(mX);
                        CL_List[i][j].Y = Common.GetCrossValue(mY);
                        if (CL_List[i][j].mov_x != CL_List[i][j].X || CL_List[i][j].mov_y != CL_List[i][j].Y)
                            CL_List[i][j].Click = false;
                        ShowMesTick++;
                    }
                    else
                    {
                        float gx = CL_List[i][j].X;
                        float gy = CL_List[i][j].Y;

                        // Hover uses square boxes: within R (6) on both axes is MouseOn, within R
                        // + RN (21) is MouseNear. Example: for an endpoint at (100,100), pointer
                        // (104,95) is on it, pointer (115,100) only near. Hovering an endpoint
                        // clears any wire selection.
                        if (mX >= gx - R && mX <= gx + R && mY >= gy - R && mY <= gy + R)
                        {
                            CL_List[i][j].MouseOn = true;
                            ExistMouseNear = true;
                            MouseOnMidPort = CL_List[i][j];
                            G.CGPanel.CLineIndex = -1;
                        }
                        else
                        {
                            CL_List[i][j].MouseOn = false;
                        }

                        if (mX >= gx - R - RN && mX <= gx + R + RN && mY >= gy - R - RN && mY <= gy + R + RN)
                        {
                            CL_List[i][j].MouseNear = true;
                            ExistMouseNear = true;
                        }
                        else
                        {
                            CL_List[i][j].MouseNear = false;
                        }
                    }
                }
            }
        }

        public bool ExistPress = false; // 存在被拖动的 Port [MousePress 并且 不是新的 (新增导线的前两个 Port 要单独处理)]

        /// <summary>
        /// Presses the hovered endpoint of each wire, scanning from the newest wire and from end 1
        /// to end 0. The break leaves only the inner loop, so every wire with a hovered end gets
        /// one pressed and endpoints stacked on one point are dragged together. With a wire
        /// selected nothing happens and false is returned; otherwise the result tells whether any
        /// endpoint was pressed.
        /// </summary>
        public bool LeftMouseDown(int mX, int mY)
        {
            LastX = mX;
            LastY = mY;

            if (G.CGPanel.CLineIndex != -1) return false;

            bool OK = false;
            for (int i = Length - 1; i >= 0; i--)
            {
                if (CL_List[i] == null) continue;
                for (int j = 1; j >= 0; j--)
                {
                    // isNew is cleared for each endpoint visited before a hit; while set, it keeps
                    // MousePress alive across LeftMouseUp.
                    CL_List[i][j].isNew = false;
                    if (CL_List[i][j].MouseOn == true)
                    {
                        CL_List[i][j].MousePress = true;
                        CL_List[i][j].Click = true; // 欲想认为点击成功并放入结果当中, 必须一开始点击后左键移动距离为 0
                        CL_List[i][j].mov_x = CL_List[i][j].X;
                        CL_List[i][j].mov_y = CL_List[i][j].Y;
                        OK = true;
                        break;
                    }
                }
            }

            return OK;
        }

        public bool NotAddList = false;             // 操作了模块, 所以不操作导线 (下一次操作时会自动设置 FALSE)

        /// <summary>
        /// Finishes a left click or drag: press and move marks are released, a click without
        /// movement on an endpoint picks it as anchor for a new wire, and then either the selected
        /// wire is split or a new wire is started. Outside simulation the net table is rebuilt at
        /// the end.
        /// </summary>
        public void LeftMouseUp(int mX, int mY)
        {
            // When NotAddList is set, IsAdd starts true and no anchor can be chosen.
            bool IsAdd = NotAddList;
            CPort L_Point = null;
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) continue;
                for (int j = 0; j < MaxNumber; j++)
                {
                    // A pressed endpoint met after the anchor was chosen cancels the anchor; IsAdd
                    // stays true, so no other endpoint replaces it.
                    if (ExistPress && CL_List[i][j].MousePress && CL_List[i][j] != L_Point && L_Point != null)
                        L_Point = null;
                    CL_List[i][j].isMove = false;
                    // Endpoints still flagged isNew stay pressed.
                    if (CL_List[i][j].isNew == false) CL_List[i][j].MousePress = false;
                    if (CL_List[i][j].Click) // 单击点该导线端口为一个是端口作为新的导线的基础 (前提条件: 鼠标左键按下移动距离为零, 点击成功!)
                    {
                        CL_List[i][j].Click = false;
                        if (!IsAdd)
                        {
                            IsAdd = true;
                            L_Point = CL_List[i][j];
                        }
                    }

                    // While a wire is selected no endpoint stays pressed.
                    if (G.CGPanel.CLineIndex != -1) CL_List[i][j].MousePress = false;
                }
            }

            if (!G.SimulateMode)
            {
                // A selected wire is split at the snapped release point: two wires from its old
                // ends to that point are added before the original is deleted, so AddList cannot
                // reuse the original slot while its ends are still being read.
                int i = G.CGPanel.CLineIndex;
                if (i != -1)
                {
                    AddList(false, CL_List[i][0].X, CL_List[i][0].Y,
                            Common.GetCrossValue(mX), Common.GetCrossValue(mY));
                    AddList(false, CL_List[i][1].X, CL_List[i][1].Y,
                            Common.GetCrossValue(mX), Common.GetCrossValue(mY));
                    Delete(i);
                }
                else // 新增导线
                {
                    // A new zero-length wire starts at the anchor with end 0 pressed, so the
                    // following MouseMove drags end 0 away from the anchor.
                    if (L_Point != null) AddList(true, L_Point.X, L_Point.Y, L_Point.X, L_Point.Y);
                }

                bool T = GetCrossOK();
            }

            NotAddList = false;
        }

        /// <summary>
        /// Deletes each wire that has a hovered endpoint, newest first, clears the selection,
        /// rebuilds the nets and asks the module list to redraw the line map. It does nothing in
        /// simulate mode and returns false in every case.
        /// </summary>
        public bool RightMouseDown(int mX, int mY)
        {
            if (G.SimulateMode) return false;

            for (int i = Length - 1; i >= 0; i--)
            {
                if (CL_List[i] == null) continue;
                for (int j = 1; j >= 0; j--)
                {
                    if (CL_List[i][j].MouseOn == true)
                    {
                        Delete(CL_List[i][j].Index);
                        G.CGPanel.CLineIndex = -1;
                        bool ABY = GetCrossOK();
                        G.CGPanel.myModuleList.NeedDrawLineMap = true;
                        break;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Add/Delete

        /// <summary>
        /// Adds a wire between the two snapped points in the lowest free slot, or after the last
        /// one when none is free, and returns its slot. Press marks end 0 as pressed, hovered and
        /// near so it is dragged at once. Example: with Length 5 and slot 2 free the wire goes to 2
        /// and Length stays 5; with no free slot it goes to 5 and Length becomes 6.
        /// </summary>
        public int AddList(bool Press, int xx, int yy, int xx1, int yy1)
        {
            int x = Common.GetCrossValue(xx);
            int y = Common.GetCrossValue(yy);
            int x1 = Common.GetCrossValue(xx1);
            int y1 = Common.GetCrossValue(yy1);

            int index = Length;
            for (int i = 0; i < Length; i++)
            {
                if (CL_List[i] == null) { index = i; break; }
            }

            CL_List[index] = new CPort[2];
            CL_List[index][0] = new CPort(index, 0, x, y);
            CL_List[index][1] = new CPort(index, 1, x1, y1);

            CL_List[index][0].MousePress = Press;
            CL_List[index][0].MouseOn = Press;
            CL_List[index][0].MouseNear = Press;

            if (Length <= index) Length = index + 1;
            return index;
        }

        /// <summary>
        /// Only empties the slot; Length is unchanged and the old endpoints stay in the net table
        /// until the next rebuild.
        /// </summary>
        public void Delete(int index)
        {
            CL_List[index] = null;
        }

        #endregion

    }
}
