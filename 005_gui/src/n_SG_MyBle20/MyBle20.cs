/*
 * A Bluetooth 2.0 device picker: it draws a filled box with a centred label and raises
 * TouchDownEvent when pressed inside. Decode also serves a circular receive buffer RBuffer of
 * MaxLength bytes. Length is the write index, advanced by DataReceived, and Start is the read
 * index. The v_Data, v_Number and v_CData read commands (address + 128) pop a byte, count the
 * pending bytes, or peek at offset N from a cursor set by CMD_SetStart. Each read command stores
 * its answer in DL, then calls V_Decode, which reads it back through ExRead and sends the reply.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_SG;
using n_Linker;

namespace n_SG_MyBle20
{
    /// <summary>
    /// MyBle20 : 虚拟学习机用于实现一个蓝牙2.0设备选择模块
    /// </summary>
    public class MyBle20 : n_SG_MyControl.MyControl
    {
        public delegate void d_TouchDown(Object sender);

        /// <summary>
        /// Invoked with this control as sender on each press that lands inside it.
        /// </summary>
        public d_TouchDown TouchDownEvent;

        /// <summary>
        /// Answer slots indexed by register address. Only v_Data, v_Number and v_CData are used.
        /// </summary>
        public int[] DL;

        public float FontSize;

        public MyBle20(Color bc, float fs, Color fc, int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            SendBuffer = new byte[100];
            DL = new int[256];
            RBuffer = new byte[MaxLength];
            Start = 0;
            Length = 0;
            BackColor = bc;
            ForeColor = fc;
            FontSize = fs;
        }

        public override void Draw()
        {
            int ax = (GetAbsoluteStaX());
            int ay = (GetAbsoluteStaY());
            SG.MRectangle.Fill(BackColor, ax, ay, DL_Width, DL_Height);
            SG.MString.DrawAtCenter("选择蓝牙2.0设备", ForeColor, FontSize, ax + DL_Width / 2, ay + DL_Height / 2);
        }

        /// <summary>
        /// 触摸按下是接收用户按下数据的子模块
        /// </summary>
        /// <param name="x">按压绝对坐标X</param>
        /// <param name="y">按压绝对坐标Y</param>
        public override bool TouchDown(int x, int y)
        {
            // 判断是否在模块范围内
            if (Contain(x, y))
            {
                // The event fires before isTouchDown is set, on every press inside the control.
                if (TouchDownEvent != null)
                {
                    TouchDownEvent(this);
                }
                isTouchDown = true;
            }
            else
            {
                isTouchDown = false;
            }
            return isTouchDown;
        }

        public override void TouchUp(int x, int y)
        {
        }

        public override bool TouchMove(int x, int y)
        {
            return false;
        }

        const int CMD_SetValue = 16;
        const int CMD_SendData = 17;
        const int CMD_SetStart = 19;
        const int CMD_SetN = 20;
        const int CMD_SetFont = 21;

        const int v_Data = 32;
        const int v_Number = 33;
        const int v_CData = 34;

        byte[] SendBuffer;
        byte[] RBuffer;
        private int Start;
        private int Length;
        private int cindex;
        private int N;
        const int MaxLength = 1000;
        public override void Decode(int Command, byte[] Buffer)
        {
            string s;
            switch (Command)
            {
                case CMD_SetValue:
                    s = DecodeGBK(Buffer);
                    break;
                case CMD_SendData:
                    {
                        // SwitchData assembles four bytes from Buffer[4]. The byte cast keeps only
                        // the lowest eight bits.
                        int d = SwitchData(Buffer, 4);
                        SendBuffer[0] = (byte)d;
                        break;
                    }
                case v_Data + 128:
                    // Start == Length means the buffer is empty. In that case DL[v_Data] keeps its
                    // previous value and that is what gets sent.
                    if (Start != Length)
                    {
                        DL[v_Data] = RBuffer[Start];
                        Start = (Start + 1); Start %= MaxLength;
                    }
                    V_Decode(Command, Buffer);
                    break;
                case v_Number + 128:
                    // The count wraps around the ring. With Start = 990 and Length = 5 it gives 5
                    // - 990 = -985, plus 1000 = 15 pending bytes.
                    DL[v_Number] = Length - Start;
                    if (DL[v_Number] < 0)
                        DL[v_Number] += MaxLength;
                    V_Decode(Command, Buffer);
                    break;
                case CMD_SetStart:
                    // Freezes the read position, so later v_CData peeks are measured from here
                    // even after further pops move Start.
                    cindex = Start;
                    break;
                case CMD_SetN:
                    {
                        int d = SwitchData(Buffer, 4);
                        N = d;
                        break;
                    }

                case v_CData + 128:
                    // N may be negative, and C# % keeps the sign of the dividend, so the result is
                    // folded back into range. With cindex = 3 and N = -5, -2 becomes 998.
                    int des = (cindex + N) % MaxLength;
                    if (des < 0)
                        des += MaxLength;
                    DL[v_CData] = RBuffer[des];
                    V_Decode(Command, Buffer);
                    break;
                case CMD_SetFont:
                    {
                        s = DecodeGBK(Buffer);
                        System.Drawing.Font f = n_Common.Common.GetFontFromString(s);
                        // The size read from the decoded font is truncated to whole points.
                        FontSize = (int)f.Size;
                        break;
                    }

                default:
                    V_Decode(Command, Buffer);
                    break;
            }
        }

        /// <summary>
        /// Any other address is logged as a read error and returns 0.
        /// </summary>
        protected override int ExRead(int Addr)
        {
            if (Addr == v_Data || Addr == v_Number || Addr == v_CData)
            {
                return DL[Addr];
            }
            VCodeReadError(Addr);
            return 0;
        }

        /// <summary>
        /// Appends one byte at the write index and wraps it at MaxLength.
        /// </summary>
        private void DataReceived(byte b)
        {
            RBuffer[Length] = b;
            Length = (Length + 1);
            Length %= MaxLength;
        }
    }
}
