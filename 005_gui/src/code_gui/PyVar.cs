/*
 * Mirrors memory held in the shared byte array BASE and draws it as boxes and pointer lines. PyVar
 * owns 20 stack cells and 128 frame cells, which Init creates and places once. ResetSim clears the
 * cells, finds the addresses of the #.PYVM stack, frame, RAM, heap, PC and SP variables by name,
 * and lays out the static variables. Draw reads BASE at those stored addresses. On each paint it
 * marks the function records in the frame, copies 16-bit little-endian words from BASE into the
 * cells, then draws either a debug view of every cell plus the heap or a user view of the visible
 * static variables. DRef draws the object a cell refers to, recursing into lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace n_PyVar
{
    public static class PyVar
    {
        /// <summary>
        /// The array lengths fix how many words DrawStatus reads from BASE at StackAddr and
        /// FrameAddr.
        /// </summary>
        public static PyStack[] PyStackList;
        public static PyFrame[] PyFrameList;
        /// <summary>
        /// Holds the same array object as UserModule.BASE, so writes made there are seen here
        /// without copying again.
        /// </summary>
        public static byte[] BASE;
        public static int CLine;
        /// <summary>
        /// First frame slot of the function records; ResetSim sets it to the slot after the last
        /// static variable.
        /// </summary>
        public static int Loc_Start;
        public static int PCAddr;
        public static int PC;
        public static int SPAddr;
        public static int SP;
        public static int StackAddr;
        public static int RAMAddr;
        public static int FrameAddr;

        public static int HIndexAddr;
        public static int HIDAddr;
        public static int HeapAddr;

        /// <summary>
        /// 0 selects the debug layout (all cells and the heap); any other value selects the user
        /// layout. Init sets 1.
        /// </summary>
        public static int DrawType;

        public static void Init()
        {
            PyVar.DrawType = 1;
            PyVar.BASE = n_UserModule.UserModule.BASE;

            // Stack cells form a column at x 0, with rows 25 apart; each cell's target is placed
            // 120 units to its left.
            PyVar.PyStackList = new PyStack[20];
            for (int i = 0; i < PyVar.PyStackList.Length; i++)
            {
                PyStack ST = new PyStack(i);

                ST.SX = 0;
                ST.SY = i * 25;
                PyVar.PyStackList[i] = ST;
                ST.Target.SX = ST.SX - 120;
                ST.Target.SY = ST.SY;
            }
            // Frame cells sit at x 200 in rows 50 apart, with targets 200 units to the right.
            // ResetSim and PyFrame.DrawDebug later move these.
            PyVar.PyFrameList = new PyFrame[128];
            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                PyFrame RF = new PyFrame(i);

                RF.SX = 200;
                RF.SY = i * 50;

                PyVar.PyFrameList[i] = RF;

                RF.Target.SX = RF.SX + 200;
                RF.Target.SY = RF.SY;
            }
        }
        public static void ResetSim()
        {
            for (int i = 0; i < PyVar.PyStackList.Length; i++)
            {
                PyVar.PyStackList[i].ResetSim();
            }
            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                PyVar.PyFrameList[i].ResetSim();
            }
            // Function records start right after the static slots; DealFramFlag walks forward from
            // here.
            PyVar.Loc_Start = n_PyVarList.VarList.StaticAddr + 1;

            // Each address is looked up by variable name and stored as a parsed int. int.Parse
            // throws if GetAddr returns text that is not a number.
            int VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.stack");
            string str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.StackAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.RAM");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.RAMAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.Frame");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.FrameAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.Heap.HID");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.HIDAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.Heap.buffer");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.HeapAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.Heap.CIndex");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.HIndexAddr = int.Parse(str);


            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.PC");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.PCAddr = int.Parse(str);

            VarIndex = n_VarList.VarList.GetStaticIndex("#.PYVM.SP");
            str = n_VarList.VarList.GetAddr(VarIndex);
            PyVar.SPAddr = int.Parse(str);


            
            float StartY = 10;

            float RStartX = 20;

            float OX = 0;
            float OY = 0;
            // Static variables are laid out along the direction for level 0. With Angle and
            // STAngle at 0 that step is (0, 100), so the cells run straight down from (20, 10) at
            // y 10, 110, 210 and so on.
            DRef.GetDir(0, out OX, out OY);


            for (int i = 0; i < n_PyVarList.VarList.length; i++)
            {
                n_PyVarNode.VarNode Node = n_PyVarList.VarList.Get(i);

                // Node.Addr is used directly as the frame slot, so it has to be below 128.
                if (Node.Static)
                {
                    PyVar.PyFrameList[Node.Addr].StaticVarName = Node.Name;

                    if (PyVar.DrawType == 0)
                    {
                        PyVar.PyFrameList[Node.Addr].Visible = true;
                    }
                    else
                    {
                        // In the user layout, function names and the variable at slot 1 are
                        // skipped. They stay hidden and take no place in the column.
                        if (Node.isFunctionName || Node.Addr == 1)
                        {
                            continue;
                        }
                        PyVar.PyFrameList[Node.Addr].Visible = true;
                        PyVar.PyFrameList[Node.Addr].SX = RStartX;
                        PyVar.PyFrameList[Node.Addr].SY = StartY;
                        PyVar.PyFrameList[Node.Addr].RefLevel = 0;


                        RStartX += OX;
                        StartY += OY;
                    }
                }
            }
            if (PyVar.DrawType == 0)
            {

                // Debug layout: every frame cell returns to x 200 in rows 30 apart, replacing the
                // positions set in the loop above.
                for (int i = 0; i < PyVar.PyFrameList.Length; i++)
                {

                    PyVar.PyFrameList[i].SX = 200;
                    PyVar.PyFrameList[i].SY = i * 30;
                    PyVar.PyFrameList[i].Target.SX = PyVar.PyFrameList[i].SX + 140;
                    PyVar.PyFrameList[i].Target.SY = PyVar.PyFrameList[i].SY;
                }
            }
        }

        public static void MyRefresh()
        {
            // PC and SP are stored low byte first; for example, bytes 0x34 then 0x12 give 0x1234.
            byte Value1 = PyVar.BASE[PyVar.PCAddr];
            byte Value2 = PyVar.BASE[PyVar.PCAddr + 1];
            PyVar.PC = Value1 + 256 * Value2;

            byte Value3 = PyVar.BASE[PyVar.SPAddr];
            byte Value4 = PyVar.BASE[PyVar.SPAddr + 1];
            PyVar.SP = Value3 + 256 * Value4;

            G.CGPanel.MyRefresh();
        }

        /// <summary>
        /// Marks the frame slots that belong to function records and numbers the records. From
        /// Loc_Start, each record has three header slots (Flag 1, 2, 3; the third holds the
        /// parameter count), then that many parameter slots (Flag 4), and FuncLevel counts records
        /// from 1. Example: Loc_Start 5 with slot 7 holding 2 marks slots 5-7 as header and 8-9 as
        /// parameters, and the next record starts at 10. The walk stops at the first later record
        /// whose first slot is 0. The first record is always read.
        /// </summary>
        private static void DealFramFlag()
        {
            // Cleared first, so slots outside the current chain drop marks left by an earlier
            // paint.
            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                PyVar.PyFrameList[i].Flag = 0;
                PyVar.PyFrameList[i].FuncLevel = 0;
            }
            int Now = PyVar.Loc_Start;
            int FLevel = 1;

            while (true)
            {
                if (Now != PyVar.Loc_Start)
                {
                    if (PyVar.PyFrameList[Now].Data == 0)
                    {
                        return;
                    }
                }

                int RefValue = PyVar.PyFrameList[Now].Data;
                PyVar.PyFrameList[Now].Flag = 1;
                PyVar.PyFrameList[Now].FuncLevel = FLevel;

                int OValue = PyVar.PyFrameList[Now + 1].Data;
                PyVar.PyFrameList[Now + 1].Flag = 2;
                PyVar.PyFrameList[Now + 1].FuncLevel = FLevel;

                int ParamNum = PyVar.PyFrameList[Now + 2].Data;
                PyVar.PyFrameList[Now + 2].Flag = 3;
                PyVar.PyFrameList[Now + 2].FuncLevel = FLevel;

                for (int i = 0; i < ParamNum; i++)
                {
                    PyVar.PyFrameList[Now + 3 + i].Flag = 4;
                    PyVar.PyFrameList[Now + 3 + i].FuncLevel = FLevel;
                }

                FLevel++;
                Now += 3 + ParamNum;

            }

        }


        /// <summary>
        /// Called from PyPanel.OnPaint. DealFramFlag runs before DrawStatus reloads Data, so the
        /// flags follow the Data read on the previous paint. Any exception, such as an index past
        /// the cell arrays or BASE, fills the view orange instead of propagating.
        /// </summary>
        public static void Draw(Graphics g)
        {
            
            try
            {
                PyVar.DealFramFlag();
                PyVar.DrawStatus(g);
                if (PyVar.DrawType == 0)
                {
                    PyVar.DrawDebug(g);
                }
                else
                {
                    PyVar.DrawUser(g);
                }
            }
            catch
            {
                g.Clear(Color.Orange);
            }
            
        }

        /// <summary>
        /// Copies the stack and frame words from BASE into the cells before either view draws them.
        /// Word n is read from base + n * 2 and base + n * 2 + 1; for example, frame slot 3 comes
        /// from FrameAddr + 6 and + 7.
        /// </summary>
        private static void DrawStatus(Graphics g)
        {
            string Message = "";
            Message += "SP:" + PyVar.SP+"\t\t";
            Message += "PC:" + PyVar.PC+"\t\t";

            for (int i = 0; i < PyVar.PyStackList.Length; i++)
            {
                byte Value1 = PyVar.BASE[PyVar.StackAddr + i * 2];
                byte Value2 = PyVar.BASE[PyVar.StackAddr + i * 2 + 1];

                PyVar.PyStackList[i].Data = Value1 + 256 * Value2;
            }

            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                byte Value1 = PyVar.BASE[PyVar.FrameAddr + i * 2];
                byte Value2 = PyVar.BASE[PyVar.FrameAddr + i * 2 + 1];
                PyVar.PyFrameList[i].Data = Value1 + 256 * Value2;
            }
            // Drawn at y -30 in world units, above the first stack cell.
            g.DrawString(Message, n_GUIset.GUIset.Font12, Brushes.SlateBlue, 0, -30);
        }
        private static void DrawDebug(Graphics g)
        {
            for (int i = 0; i < PyVar.PyStackList.Length; i++)
            {
                PyVar.PyStackList[i].Target.Deal(PyVar.PyStackList[i].Data);

                // Only slots below SP count as in use and get the green fill and pointer line.
                PyVar.PyStackList[i].DrawDebug(g, i < PyVar.SP);
            }
            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                PyVar.PyFrameList[i].Target.Deal(PyVar.PyFrameList[i].Data);

                PyVar.PyFrameList[i].DrawDebug(g);
            }
            PyVar.DrawHeap(g);
        }

        /// <summary>
        /// Shows the first 2048 heap bytes as 1024 two-byte words in eight columns of 128 rows. A
        /// word at byte i goes in column i / 256, at x 500 + 250 per column, and at y (i % 256) *
        /// 10, so rows are 20 apart.
        /// </summary>
        private static void DrawHeap(Graphics g)
        {
            int Sta = 500;

            byte Value3 = PyVar.BASE[PyVar.HIndexAddr];
            byte Value4 = PyVar.BASE[PyVar.HIndexAddr + 1];
            int HIndex = Value3 + 256 * Value4;




            for (int i = 0; i < 2048; i += 2)
            {
                int NewX = Sta + (i / 256) * 250;
                int NewY = ((i) % 256) * 10;

                // The bitmap at HIDAddr has one bit per word: word i / 2 uses byte (i / 2) / 8 and
                // bit (i / 2) % 8. For example, i 18 is word 9, which is byte 1, bit 1.
                int i2 = i / 2;
                int j = i2 % 8;
                i2 /= 8;

                byte V = PyVar.BASE[PyVar.HIDAddr + i2];
                bool isUsed = false;
                if ((V & (1 << j)) != 0)
                {
                    isUsed = true;
                }




                byte Value1 = PyVar.BASE[PyVar.HeapAddr + i];
                byte Value2 = PyVar.BASE[PyVar.HeapAddr + i + 1];
                // Bytes below 32 are control characters and are shown as ? so each row stays
                // readable.
                string Str1 = Value1 < 32 ? "?" : ((char)Value1).ToString();
                string Str2 = Value2 < 32 ? "?" : ((char)Value2).ToString();

                string Str3 = Value1.ToString().PadLeft(3, '0');
                string Str4 = Value2.ToString().PadLeft(3, '0');

                // Each row shows the two bytes as characters, as three-digit decimals and as their
                // little-endian 16-bit value.
                string Tag = ": (" + Str1 + Str2 + ") " + Str3 + "," + Str4 + " =" + (Value1 + 256 * Value2);

                if (isUsed)
                {
                    g.FillEllipse(Brushes.Orange, NewX, NewY + 2, 16, 16);
                    g.DrawString(i.ToString().PadLeft(3, '0') + Tag, n_GUIset.GUIset.Font12, Brushes.Black, NewX + 30, NewY);
                }
                else
                {
                    g.FillEllipse(Brushes.Silver, NewX, NewY + 2, 16, 16);
                    g.DrawString(i.ToString().PadLeft(3, '0') + Tag, n_GUIset.GUIset.Font12, Brushes.DarkGray, NewX + 30, NewY);
                }
            }



        }

        /// <summary>
        /// User view: only cells marked Visible in ResetSim draw anything; the check is in
        /// PyFrame.DrawUser.
        /// </summary>
        private static void DrawUser(Graphics g)
        {
            for (int i = 0; i < PyVar.PyFrameList.Length; i++)
            {
                PyVar.PyFrameList[i].Target.Deal(PyVar.PyFrameList[i].Data);

                PyVar.PyFrameList[i].DrawUser(g);
            }
        }

    }

    /// <summary>
    /// Draws the object a cell refers to, and the elements of lists recursively. Angle and STAngle
    /// set the direction in which the elements of each nesting level fan out.
    /// </summary>
    public static class DRef
    {
        public static int Angle = 0;
        public static int STAngle = 0;

        /// <summary>
        /// Addresses of the lists on the current recursion path. A list already on the path is not
        /// expanded again, which keeps reference cycles from recursing without end.
        /// </summary>
        private static HashSet<int> DrawPath = new HashSet<int>();

        private const float RWidth = 80;
        private const float RHeight = 30;
        private const float RX = 200;
        private const float RY = 0;

        /// <summary>
        /// Draws the reference box centred at (MidX, MidY). When Addr is non-zero it also draws the
        /// object 200 units to the right and a line joining them. Addr is an offset into the RAM
        /// area, so 0 gives only a grey empty box. OLevel is raised on entry, so the elements of a
        /// list drawn at level n step in the direction for level n + 1.
        /// </summary>
        public static void Draw(int Addr, float MidX, float MidY, Graphics g, int OLevel)
        {
            OLevel++;
            // The box is 80 by 30; subtracting half of each size centres it.
            float RLX = MidX - 40;
            float RLY = MidY - 15;

            if (Addr != 0)
            {
                g.FillRectangle(Brushes.LightSteelBlue, RLX, RLY, RWidth, RHeight);
                g.DrawRectangle(Pens.DarkSlateGray,RLX,RLY, RWidth, RHeight);
            }
            else
            {
                g.FillRectangle(Brushes.WhiteSmoke, RLX, RLY, RWidth, RHeight);
                g.DrawRectangle(Pens.Silver,RLX,RLY,RWidth,RHeight);
            }

            if (Addr == 0)
            {
                return;
            }
            float SX = MidX;
            float SY = MidY;


            MidX += RX;
            MidY += RY;
            RLX += RX;
            RLY += RY;

            Addr += PyVar.RAMAddr;

            // Object header: 16-bit words at +0, +2 and +4, then the payload from +6. Only the low
            // byte of the word at +2 selects the type.
            int Mark = (int)n_Data.Data.GetUint16(PyVar.BASE, Addr);
            int Type = (int)n_Data.Data.GetUint16(PyVar.BASE, Addr + 2);
            Type &= 0xff;
            int Level = (int)n_Data.Data.GetUint16(PyVar.BASE, Addr + 4);

            Brush CB = Brushes.Black;


            // Types 0, 1 and 2, and any unknown type, show the signed 32-bit value at +6.
            if (Type == 0)
            {
                long Data = n_Data.Data.GetInt32(PyVar.BASE, Addr + 6);

                g.FillEllipse(Brushes.Red, RLX, RLY, RWidth, RHeight);

                g.DrawString(Data.ToString(),n_GUIset.GUIset.Font12, Brushes.Silver,RLX + 40,RLY + 4);
            }
            else if (Type == 1)
            {
                long Data = n_Data.Data.GetInt32(PyVar.BASE, Addr + 6);


                g.FillRectangle(Brushes.CornflowerBlue, RLX, RLY, RWidth, RHeight);
                g.DrawRectangle(Pens.MidnightBlue, RLX, RLY, RWidth, RHeight);

                g.DrawString(Data.ToString(), n_GUIset.GUIset.Font12, CB, RLX + 15, RLY + 4);
            }
            else if (Type == 2)
            {
                long Data = n_Data.Data.GetInt32(PyVar.BASE, Addr + 6);

                g.FillEllipse(Brushes.SandyBrown, RLX, RLY, RWidth, RHeight);
                g.DrawEllipse(Pens.SaddleBrown, RLX, RLY, RWidth, RHeight);

                // Non-zero shows True, and values above 1 also show the raw number; for example, 5
                // shows True (5).
                g.DrawString((Data != 0 ? "True" : "False") + (Data > 1 ? " (" + Data + ")" : ""), n_GUIset.GUIset.Font12, CB, RLX + 15, RLY + 4);
            }
            else if (Type == 3)
            {

                // A string keeps its length at +6 and a heap offset at +8. Its characters start 2
                // bytes into that heap block, one byte per char.
                long Length = n_Data.Data.GetUint16(PyVar.BASE, Addr + 6);
                long HAddr = n_Data.Data.GetUint16(PyVar.BASE, Addr + 8);

                string str1 = "长度:" + Length;
                string str2 = "";

                for (int i = 0; i < Length; i++)
                {
                    byte VV = PyVar.BASE[PyVar.HeapAddr + HAddr + 2 + i];
                    str2 += ((char)VV).ToString();
                }

                g.FillRectangle(Brushes.YellowGreen, RLX, RLY, RWidth, RHeight);
                g.DrawRectangle(Pens.DarkGreen, RLX, RLY, RWidth, RHeight);

                g.DrawString(str1, n_GUIset.GUIset.Font12, CB, RLX + 10, RLY + 4);
                // The characters start at RLX + 100, past the right edge of the 80-wide box.
                g.DrawString(str2, n_GUIset.GUIset.Font12, CB, RLX + 100, RLY + 4);
            }
            else if (Type == 4)
            {
                MidY += RY;
                RLY += RY;


                long Length = n_Data.Data.GetUint16(PyVar.BASE, Addr + 6);
                long HAddr = n_Data.Data.GetUint16(PyVar.BASE, Addr + 8);

                string str1 = "长度:" + Length;




                g.DrawString(str1, n_GUIset.GUIset.Font12, CB, RLX + 15, RLY + 4);


                float OX = 0;
                float OY = 0;
                // Elements are spaced one GetDir step apart in this level's direction. The axis
                // line is Length steps long, and an empty list still gets one grey step.
                DRef.GetDir(OLevel, out OX, out OY);

                int Co = (int)Length;


                if (Co == 0)
                {
                    Co = 1;
                    g.DrawLine(Pens.Gray, MidX, MidY, MidX + OX * Co , MidY + OY * Co);
                }
                else
                {
                    g.DrawLine(Pens.Black, MidX, MidY, MidX + OX * Co , MidY + OY * Co);
                }



                // Add returns false when Addr is already on the path, so a list that contains
                // itself draws its label and axis but not its elements again. The finally block
                // removes Addr even if a nested draw throws, so lists elsewhere can still expand
                // it.
                if (DRef.DrawPath.Add(Addr))
                {
                    try
                    {
                        for (int i = 0; i < Length; i++)
                        {
                            // Elements are 16-bit RAM offsets stored 2 bytes apart after the
                            // 2-byte block header; each one is drawn as its own reference box.
                            int Val = (int)n_Data.Data.GetUint16(PyVar.BASE, PyVar.HeapAddr + (int)HAddr + 2 + i * 2);

                            DRef.Draw(Val, MidX + OX * i, MidY + OY * i, g, OLevel);

                            g.DrawString("序号:" + i, n_GUIset.GUIset.Font12, Brushes.Black, RLX + (OX * i), RLY + 4 + (OY * i));
                        }
                    }
                    finally
                    {
                        DRef.DrawPath.Remove(Addr);
                    }
                }
            }
            else
            {
                long Data = n_Data.Data.GetInt32(PyVar.BASE, Addr + 6);

                g.DrawString(Data.ToString(), n_GUIset.GUIset.Font12, CB, RLX + 40, RLY);
            }


            // Drawn last, so the link lies on top of both boxes.
            g.DrawLine(Pens.SlateBlue, SX, SY, MidX, MidY);
        }

        /// <summary>
        /// Returns a step vector of length about 100 for a nesting level. The angle in degrees is
        /// STAngle + OLevel * Angle; x uses sin and y uses cos, and both are truncated toward zero.
        /// Example: Angle 90 with OLevel 1 gives (100, 0), while all defaults give (0, 100),
        /// straight down.
        /// </summary>
        public static void GetDir(int OLevel, out float ox, out float oy)
        {
            int v = 100;
            float Rad = (float)(Math.PI * (DRef.STAngle + OLevel * DRef.Angle) / 180.0);

            ox = (int)(v * Math.Sin(Rad));
            oy = (int)(v * Math.Cos(Rad));
        }
    }

    /// <summary>
    /// One stack slot: its screen box, the word last read from BASE, and a target drawn beside it.
    /// </summary>
    public class PyStack
    {
        public float Index;
        public float SX;
        public float SY;
        public float Width;
        public float Height;
        public int Data;

        public PyRAM Target;

        public PyStack(int i)
        {
            this.Index = i;
            this.Width = 60;
            this.Height = 20;

            this.Target = new PyRAM();


            this.ResetSim();
        }


        public void ResetSim()
        {
            this.Data = 0;
        }

        /// <summary>
        /// A used slot is filled green and linked to the right edge of its target. The target is
        /// drawn whenever Data is non-zero, even when the slot is not in use.
        /// </summary>
        public void DrawDebug(Graphics g, bool uesd)
        {
            if (uesd)
            {
                g.FillRectangle(Brushes.ForestGreen, this.SX, this.SY, this.Width, this.Height);

                g.DrawLine(Pens.ForestGreen, this.SX + this.Width, this.SY + this.Height / 2, this.Target.SX + this.Target.Width, this.Target.SY + this.Target.Height / 2);
            }
            else
            {
                g.FillRectangle(Brushes.Silver, this.SX, this.SY, this.Width, this.Height);

            }
            if ((this.Data) != 0)
            {
                this.Target.Draw(g);
            }


            g.DrawRectangle(Pens.Green, this.SX, this.SY, this.Width, this.Height);

            g.DrawString(this.Data.ToString(), n_GUIset.GUIset.Font12, Brushes.Black, this.SX + 5, this.SY);
        }
    }

    /// <summary>
    /// One frame slot. SX/SY is the top-left corner, and EX, EY, MidX and MidY are derived from it;
    /// their setters move the corner and keep Width and Height.
    /// </summary>
    public class PyFrame
    {
        public float Index;


        private float v_sx;
        public float SX
        {
            get
            {
                return this.v_sx;
            }
            set
            {
                this.v_sx = value;
            }
        }
        private float v_sy;
        public float SY
        {
            get
            {
                return this.v_sy;
            }
            set
            {
                this.v_sy = value;
            }
        }
        /// <summary>
        /// Example: with Width 60, setting MidX to 100 puts SX at 70.
        /// </summary>
        public float EX { get { return this.v_sx + Width; } set { this.v_sx = value - this.Width; } }
        public float EY { get { return this.v_sy + Height; } set { this.v_sy = value - Height; } }
        public float MidX { get { return this.v_sx + this.Width / 2; } set { this.v_sx = value - this.Width / 2; } }
        public float MidY { get { return this.v_sy + this.Height / 2; } set { this.v_sy = value - this.Height / 2; } }
        public float Width;
        public float Height;
        public int Data;
        /// <summary>
        /// Flag is 0 for a plain slot, 1-3 for a header slot and 4 for a parameter, as set by
        /// PyVar.DealFramFlag. FuncLevel is the record number, or 0 outside records.
        /// </summary>
        public int Flag;
        public int FuncLevel;
        public string StaticVarName;
        public bool Visible;


        public int RefLevel;

        public PyRAM Target;

        public PyFrame(int i)
        {
            this.Index = i;
            this.Width = 60;
            this.Height = 20;

            this.Target = new PyRAM();


            this.ResetSim();
        }

        /// <summary>
        /// Clears the value, the static name and visibility; position and Flag are kept.
        /// </summary>
        public void ResetSim()
        {
            this.Data = 0;
            this.StaticVarName = null;
            this.Visible = false;
            this.RefLevel = 0;
        }

        public void DrawDebug(Graphics g)
        {
            // SX is reset to 200 on every call and then indented 10 per FuncLevel, so the debug
            // column ignores earlier layout.
            this.SX = 200;

            this.SX += this.FuncLevel * 10;

            bool b = false;
            if (this.StaticVarName != null)
            {
                b = true;

                g.DrawString(this.StaticVarName, n_GUIset.GUIset.Font12, Brushes.Black, this.SX - 120, this.SY);

                g.DrawRectangle(Pens.Blue, this.SX, this.SY, this.Width, this.Height);
            }
            else
            {
                // Only static variables and parameters get a pointer line; header slots are
                // outlined in purple without one.
                if (this.Flag == 1 || this.Flag == 2 || this.Flag == 3)
                {
                    g.DrawRectangle(Pens.Purple, this.SX, this.SY, this.Width, this.Height);
                }
                else if (this.Flag == 4)
                {
                    g.DrawRectangle(Pens.Green, this.SX, this.SY, this.Width, this.Height);
                    b = true;
                }
                else
                {
                    g.DrawRectangle(Pens.Silver, this.SX, this.SY, this.Width, this.Height);
                }
            }

            if (b)
            {
                if (this.Data != 0)
                {
                    Pen p = Pens.Black;
                    // The pen colour cycles every three slots so that neighbouring pointer lines
                    // can be told apart.
                    if ((this.Index % 3) == 0)
                    {
                        p = Pens.SlateBlue;
                    }
                    if ((this.Index % 3) == 1)
                    {
                        p = Pens.Orange;
                    }
                    if ((this.Index % 3) == 2)
                    {
                        p = Pens.Green;
                    }
                    g.DrawLine(p, this.SX + this.Width, this.SY + this.Height / 2, this.Target.SX, this.Target.SY + this.Target.Height / 2);

                    this.Target.Draw(g);
                }
            }
            g.DrawString(this.Data.ToString(), n_GUIset.GUIset.Font12, Brushes.Black, this.SX + 5, this.SY);

            // The indent is removed before the index label, so indices line up in one column.
            this.SX -= this.FuncLevel * 10;

            g.DrawString(this.Index.ToString(), n_GUIset.GUIset.Font12, Brushes.Silver, this.SX - 25, this.SY);



        }

        /// <summary>
        /// Indents by FuncLevel for the drawing, draws the referenced object through DRef with the
        /// cell centre as the box centre, then removes the indent so the stored position stays the
        /// same.
        /// </summary>
        public void DrawUser(Graphics g)
        {
            if (!this.Visible)
            {
                return;
            }

            this.SX += this.FuncLevel * 10;

            DRef.Draw(this.Data, this.MidX, this.MidY, g, this.RefLevel);

            if (this.StaticVarName != null)
            {
                g.DrawString(this.StaticVarName, n_GUIset.GUIset.Font12, Brushes.Black, this.SX + 5, this.SY);
            }



            this.SX -= this.FuncLevel * 10;
        }
    }
}
