/*
 * Abstract base for the simulator's virtual controls. It stores position, size, colours and a
 * value, and declares Draw, the touch handlers and Decode for subclasses to implement. When a
 * control is n_M.M.SelectedObj, Draw1 shows eight size handles, and EditTouchDown/Move/Up move or
 * resize it. V_Decode is the shared register protocol: a command below 128 writes the 32-bit value
 * at Buffer[4..7] through VWrite. A command of 128 or more reads register (command − 128) through
 * VRead and sends a 9-byte reply via Linker.SendData. Subclasses add registers by overriding
 * ExRead and ExWrite.
 */
using System;
using System.Drawing;
using System.Text;

namespace n_SG_MyControl
{
    /// <summary>
    /// MyControl ：用于实现一个虚拟控件
    /// </summary>
    public abstract class MyControl
    {

        /// <summary>
        /// Resets the static flags shared by every control.
        /// </summary>
        public static void Init()
        {
            Y_Default = false;
            EditEnable = false;
            DebugMode = false;
        }
        /// <summary>
        /// Addresses 1–10 are handled by VRead and VWrite. Colours 5–7 are only handled on write,
        /// so reading them falls through to ExRead. Any address not listed goes to ExRead or
        /// ExWrite.
        /// </summary>
        public const int c_RolX = 1;			//读写
        public const int c_RolY = 2;			//读写
        private const int c_Width = 3;			//
        private const int c_Height = 4;			//
        public const int c_BackColor = 5;		//
        public const int c_ForeColor = 6;		//写
        public const int c_FrameColor = 7;      //写
        private const int c_Value = 8;			//读写
        private const int c_RolOffsetX = 9;		//
        private const int c_RolOffsetY = 10;	//

        /// <summary>
        /// 指令
        /// </summary>
        public const int SetText = 16;
        public const int SetFont = 17;

        /// <summary>
        /// Side length of each size handle, and also the extra hit margin around a selected
        /// control.
        /// </summary>
        private const int SizePadding = 9;

        public MyControl owner = null;
        public static bool EditEnable, DebugMode, Y_Default;

        /// <summary>
        /// Drag state. EditTouchDown records it, and EditTouchMove consumes it.
        /// </summary>
        private bool isMousePress = false;
        private float LastX = 0;
        private float LastY = 0;
        private int MouseOnSizePort = -1;
        private int MouseSelectSizePort = -1;
        private float BSX = 0;
        private float BSY = 0;
        private float BaseWidth = 0;
        private float BaseHeight = 0;

        public int ID;
        public string Name = "";

        /// <summary>
        /// Position is kept as a float. The V_ properties truncate it to int when read.
        /// </summary>
        protected float t_DL_StaX, t_DL_StaY;
        /// <summary>
        /// 虚拟寄存器定义
        /// </summary>
        public int V_StaX//左上角X坐标
        {
            get { return (int)t_DL_StaX; }
            set { t_DL_StaX = value; }
        }
        /// <summary>
        /// Setting the centre shifts the origin. With DL_Width = 40, setting V_MidX = 100 makes
        /// V_StaX 80.
        /// </summary>
        public int V_MidX
        {
            get { return ((int)t_DL_StaX + DL_Width / 2); }
            set { t_DL_StaX = value - DL_Width / 2; }
        }
        /// <summary>
        /// Point offset DL_RolOffsetX from the left edge. Setting it moves the control so that this
        /// point lands on the value.
        /// </summary>
        public int V_RolX
        {
            get { return ((int)t_DL_StaX + DL_RolOffsetX); }
            set { t_DL_StaX = value - DL_RolOffsetX; }
        }
        public int V_StaY//左上角Y坐标
        {
            get { return (int)t_DL_StaY; }
            set { t_DL_StaY = value; }
        }
        public int V_MidY
        {
            get { return ((int)t_DL_StaY + DL_Height / 2); }
            set { t_DL_StaY = value - DL_Height / 2; }
        }
        public int V_RolY
        {
            get { return ((int)t_DL_StaY + DL_RolOffsetY); }
            set { t_DL_StaY = value - DL_RolOffsetY; }
        }
        public int DL_Width;//宽
        public int DL_Height;//高
        public Color BackColor;//背景颜色
        public Color ForeColor;//前景颜色
        public Color FrameColor;//边框颜色
        public int DL_Value;//数值
        public int DL_RolOffsetX;//原点偏移X
        public int DL_RolOffsetY;//原点偏移Y
        /// <summary>
        /// 状态变量定义
        /// </summary>
        public bool isTouchDown;//是否按下
        public bool Visible;//是否显示
        public string Message;//消息记录
        public bool isHidenModule;//是否隐性模块
        public bool isControlPad;//是否是控制面板
        /// <summary>
        /// 抽象方法定义
        /// </summary>
        public abstract void Draw();

        public abstract bool TouchDown(int x, int y);
        public abstract void TouchUp(int x, int y);
        public abstract bool TouchMove(int x, int y);
        public abstract void Decode(int Command, byte[] Buffer);

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        protected MyControl(int x, int y, int w, int h)
        {
            DL_Width = w; DL_Height = h;
            isTouchDown = false;
            isControlPad = false;
            Visible = true;
            DL_RolOffsetX = 0; DL_RolOffsetY = 0;
            isHidenModule = false;
            Message = null;
            ID = 0;
            V_StaX = x;
            V_StaY = y;
            sb = new System.Text.StringBuilder(50);
            SendBuffer = new byte[9];
        }

        /// <summary>
        /// 判定一个坐标是否落在虚拟模块范围内
        /// </summary>
        protected virtual bool Contain(int x, int y)
        {
            if (n_M.M.SelectedObj == this)
            {
                if (((x >= V_StaX - SizePadding) && (x < V_StaX + DL_Width + SizePadding) && (y >= V_StaY - SizePadding) &&
                    (y < V_StaY + DL_Height + SizePadding)))
                {
                    return true;
                }
                else return false;
            }
            else
            {
                if (((x >= V_StaX) && (x < V_StaX + DL_Width) && (y >= V_StaY) && (y < V_StaY + DL_Height)))
                {
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// 绘制虚拟模块
        /// </summary>
        public void Draw1()
        {
            if (this == n_M.M.SelectedObj)
            {
                for (int i = 0; i < 8; i++)
                {
                    System.Drawing.Rectangle rect = GetRectangleOfSizePort(i);
                    if (MouseOnSizePort == i)
                    {
                        n_SG.SG.MRectangle.Fill(Color.OrangeRed, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                        n_SG.SG.MRectangle.Draw(Color.Red, 1, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                    }
                    else
                    {
                        n_SG.SG.MRectangle.Fill(Color.LightGreen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                        n_SG.SG.MRectangle.Draw(Color.Green, 1, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                    }
                }
            }
        }

        /// <summary>
        /// MouseOnSizePort comes from the last EditTouchMove, so hover tracking must have run
        /// first. It decides between a move (-1) and a resize of that handle. The current position
        /// and size are snapshotted as the base for the drag.
        /// </summary>
        public bool EditTouchDown(int x, int y)
        {
            if (Contain(x, y))
            {
                isMousePress = true;
                LastX = x;
                LastY = y;
                MouseSelectSizePort = MouseOnSizePort;
                BSX = V_StaX;
                BSY = V_StaY;
                BaseWidth = DL_Width;
                BaseHeight = DL_Height;
                return true;
            }
            else return false;
        }

        public void EditTouchUp(int x, int y)
        {
            isMousePress = false;
        }

        /// <summary>
        /// Hover is updated on every call, pressed or not. The method always returns false.
        /// </summary>
        public bool EditTouchMove(int x, int y)
        {
            MouseOnSizePort = GetNumberOfSizePort(x, y);
            if (!isMousePress)
            {
                return false;
            }
            else
            {
                //前面点中的是控件本体，此时拖动时移动控件
                if (MouseSelectSizePort == -1)
                {
                    // Moves by the delta since the last event, then advances LastX/LastY so deltas
                    // do not add up twice.
                    V_StaX += (int)(x - LastX);
                    V_StaY += (int)(y - LastY);
                    LastX = x;
                    LastY = y;
                }
                else//前面选中的是边线，此时拖动时变动尺寸
                {
                    // Works on copies so that an axis rejected by the minimum-size check below
                    // leaves the base values unchanged.
                    float _BaseWidth, _BaseHeight, _BSX, _BSY;
                    _BaseWidth = BaseWidth;
                    _BaseHeight = BaseHeight;
                    _BSX = BSX;
                    _BSY = BSY;

                    // Handles are numbered clockwise from the top-left: 0 top-left, 1 top, 2
                    // top-right, 3 right, 4 bottom-right, 5 bottom, 6 bottom-left, 7 left. Top and
                    // left handles move the origin and shrink the size by the same delta, so the
                    // opposite edge stays put.
                    switch (MouseSelectSizePort)
                    {
                        case 0:
                            _BSY += y - LastY;
                            _BaseHeight -= y - LastY;
                            _BSX += x - LastX;
                            _BaseWidth -= x - LastX;
                            break;
                        case 1:
                            _BSY += y - LastY;
                            _BaseHeight -= y - LastY;
                            break;
                        case 2:
                            _BSY += y - LastY;
                            _BaseHeight -= y - LastY;
                            _BaseWidth += x - LastX;
                            break;
                        case 3:
                            _BaseWidth += x - LastX;
                            break;
                        case 4:
                            _BaseWidth += x - LastX;
                            _BaseHeight += y - LastY;
                            break;
                        case 5:
                            _BaseHeight += y - LastY;
                            break;
                        case 6:
                            _BaseHeight += y - LastY;
                            _BSX += x - LastX;
                            _BaseWidth -= x - LastX;
                            break;
                        case 7:
                            _BSX += x - LastX;
                            _BaseWidth -= x - LastX;
                            break;
                    }

                    // Each axis has a minimum of 11 pixels. If the new size would fall below it,
                    // LastX is not advanced, so the next delta is measured from the old point.
                    // Dragging the right handle of a 15-wide control by -6 gives 9, which is
                    // rejected and leaves the width at 15.
                    if (_BaseWidth >= 11)
                    {
                        BaseWidth = _BaseWidth;
                        LastX = x;
                        BSX = _BSX;
                    }

                    if (_BaseHeight >= 11)
                    {
                        BaseHeight = _BaseHeight;
                        LastY = y;
                        BSY = _BSY;
                    }

                    // Sizes are truncated to whole pixels.
                    DL_Width = (int)BaseWidth;
                    DL_Height = (int)BaseHeight;

                    // DL_Width - BaseWidth is the fraction lost in truncation, between -1 and 0.
                    // For the top and left handles, that fraction is added back to the origin
                    // before it is truncated.
                    switch (MouseSelectSizePort)
                    {
                        case 0:
                            V_StaX = (int)(BSX - (DL_Width - BaseWidth));
                            V_StaY = (int)(BSY - (DL_Height - BaseHeight));
                            break;
                        case 1:
                            V_StaX = (int)BSX;
                            V_StaY = (int)(BSY - (DL_Height - BaseHeight));
                            break;
                        case 2:
                            V_StaX = (int)BSX;
                            V_StaY = (int)(BSY - (DL_Height - BaseHeight));
                            break;
                        case 3:
                            V_StaX = (int)BSX;
                            V_StaY = (int)BSY;
                            break;
                        case 4:
                            V_StaX = (int)BSX;
                            V_StaY = (int)BSY;
                            break;
                        case 5:
                            V_StaX = (int)BSX;
                            V_StaY = (int)BSY;
                            break;
                        case 6:
                            V_StaX = (int)(BSX - (DL_Width - BaseWidth));
                            V_StaY = (int)BSY;
                            break;
                        case 7:
                            V_StaX = (int)(BSX - (DL_Width - BaseWidth));
                            V_StaY = (int)BSY;
                            break;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 用于调整大小时判定鼠标是否在调整拉手上
        /// </summary>
        private int GetNumberOfSizePort(int mX, int mY)
        {
            for (int i = 0; i < 8; i++)
            {
                if (GetRectangleOfSizePort(i).Contains(mX, mY)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Handles sit just outside the edges. Corners are placed diagonally, and side handles are
        /// centred on the midpoint. At absolute x = 100 with DL_Width = 50, handle 2 starts at x =
        /// 150.
        /// </summary>
        private System.Drawing.Rectangle GetRectangleOfSizePort(int Index)
        {
            int x = GetAbsoluteStaX();
            int y = GetAbsoluteStaY();
            int mx = GetAbsoluteMidX();
            int my = GetAbsoluteMidY();

            switch (Index)
            {
                case 0:
                    return new System.Drawing.Rectangle(x - SizePadding, y - SizePadding, SizePadding, SizePadding);
                case 1:
                    return new System.Drawing.Rectangle(mx - SizePadding / 2, y - SizePadding, SizePadding, SizePadding);
                case 2:
                    return new System.Drawing.Rectangle(x + DL_Width, y - SizePadding, SizePadding, SizePadding);
                case 3:
                    return new System.Drawing.Rectangle(x + DL_Width, my - SizePadding / 2, SizePadding, SizePadding);
                case 4:
                    return new System.Drawing.Rectangle(x + DL_Width, y + DL_Height, SizePadding, SizePadding);
                case 5:
                    return new System.Drawing.Rectangle(mx - SizePadding / 2, y + DL_Height, SizePadding, SizePadding);
                case 6:
                    return new System.Drawing.Rectangle(x - SizePadding, y + DL_Height, SizePadding, SizePadding);
                case 7:
                    return new System.Drawing.Rectangle(x - SizePadding, my - SizePadding / 2, SizePadding, SizePadding);
                default:
                    return System.Drawing.Rectangle.Empty;
            }
        }

        /// <summary>
        /// 获取绝对坐标，需要层层向上寻根
        /// </summary>
        protected int GetAbsoluteStaX()
        {
            return ((owner == null) ? V_StaX : V_StaX + owner.GetAbsoluteStaX());
        }

        protected int GetAbsoluteStaY()
        {
            return ((owner == null) ? V_StaY : V_StaY + owner.GetAbsoluteStaY());
        }

        protected int GetAbsoluteMidX()
        {
            return ((owner == null) ? V_MidX : V_MidX + owner.GetAbsoluteStaX());
        }

        protected int GetAbsoluteMidY()
        {
            return ((owner == null) ? V_MidY : V_MidY + owner.GetAbsoluteStaY());
        }

        protected int GetAbsoluteRolX()
        {
            return ((owner == null) ? V_RolX : V_RolX + owner.GetAbsoluteStaX());
        }

        protected int GetAbsoluteRolY()
        {
            return ((owner == null) ? V_RolY : V_RolY + owner.GetAbsoluteStaY());
        }

        /// <summary>
        /// 一些常用方法，解析指令
        /// </summary>
        protected void V_Decode(int Command, byte[] Buffer)
        {
            int d;
            if (Command >= 128)
            {
                Command -= 128;
                d = VRead(Command);
                byte b, c, e, f;
                IntToByte(d, out b, out c, out e, out f);
                SendBuffer[0] = 0x55;
                SendBuffer[1] = 6;
                SendBuffer[2] = 0;
                SendBuffer[3] = (byte)ID;
                SendBuffer[4] = b;
                SendBuffer[5] = c;
                SendBuffer[6] = e;
                SendBuffer[7] = f;
                SendBuffer[8] = 0;
                n_Linker.Linker.SendData(9, SendBuffer);
            }
            else
            {
                d = SwitchData(Buffer, 4);
                VWrite(Command, d);
            }
        }

        /// <summary>
        /// When Y_Default is false, Y is negated on both read and write, so a read after a write
        /// returns the same number. Writing 30 stores V_RolY = -30, and reading gives 30.
        /// </summary>
        private int VRead(int addr)
        {
            switch (addr)
            {
                case c_RolX: return V_RolX;
                case c_RolY: return Y_Default ? V_RolY : (0 - V_RolY);
                case c_Width: return DL_Width;
                case c_Height: return DL_Height;
                case c_Value: return DL_Value;
                case c_RolOffsetX: return DL_RolOffsetX;
                case c_RolOffsetY: return DL_RolOffsetY;
                default: return ExRead(addr);
            }
        }

        private void VWrite(int addr, int Data)
        {
            switch (addr)
            {
                case c_RolX: V_RolX = Data; break;
                case c_RolY: V_RolY = Y_Default ? Data : (0 - Data); break;
                case c_Width: DL_Width = Data; break;
                case c_Height: DL_Height = Data; break;
                case c_Value: DL_Value = Data; break;
                case c_RolOffsetX: DL_RolOffsetX = Data; break;
                case c_RolOffsetY: DL_RolOffsetY = Data; break;
                // Color.FromArgb(int) takes alpha from the top byte, so a value such as 0x00RRGGBB
                // gives a fully transparent colour.
                case c_BackColor: BackColor = Color.FromArgb(Data); break;
                case c_ForeColor: ForeColor = Color.FromArgb(Data); break;
                case c_FrameColor: FrameColor = Color.FromArgb(Data); break;
                default: ExWrite(addr, Data); break;
            }
        }

        protected virtual int ExRead(int Addr)
        {
            VCodeReadError(Addr);
            return 0;
        }

        protected virtual void ExWrite(int Addr, int Data)
        {
            VCodeWriteError(Addr);
        }

        /// <summary>
        /// Logs "E_vR(ID&lt;id&gt;):&lt;address&gt;" through SYS.AddMessage. VCodeWriteError uses
        /// the "E_vW" prefix.
        /// </summary>
        protected void VCodeReadError(int c)
        {
            n_SYS.SYS.AddMessage("E_vR(ID" + ID + "):" + c + " ");
        }

        protected void VCodeWriteError(int c)
        {
            n_SYS.SYS.AddMessage("E_vW(ID" + ID + "):" + c + " ");
        }

        /// <summary>
        /// 一些常用方法，类型转换，解析数据
        /// </summary>
        /// 

        protected bool GetBool(int d)
        {
            // Only the low byte counts, so 256 reads as false and 1 as true.
            return ((d & 0xFF) == 0) ? false : true;
        }

        protected int GetInt(bool b)
        {
            return b ? 1 : 0;
        }

        /// <summary>
        /// The text starts at Buffer[4] and ends at the first zero byte or at the end of the
        /// buffer, and is decoded with code page 936. It relies on the static sb, which is created
        /// in the constructor, so at least one control must have been built first.
        /// </summary>
        public static string DecodeGBK(byte[] Buffer)
        {
            int length = 0;
            for (int i = 4; i < Buffer.Length; i++)
            {
                int d = Buffer[i];
                if (d == 0) break;
                length++;
            }
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(936);
            char[] charData = encoding.GetChars(Buffer, 4, length);
            sb.Length = 0;

            for (int i = 0; i < charData.Length; i++)
            {
                sb.Append(charData[i].ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads little-endian 16-bit code units from Buffer[4] and stops at the first zero unit.
        /// Bytes 0x41, 0x00 give 'A'. It shares sb with DecodeGBK.
        /// </summary>
        public static string DecodeUnicode(byte[] Buffer)
        {
            sb.Length = 0;
            for (int i = 4; i < Buffer.Length; i += 2)
            {
                int k1 = Buffer[i];
                int k2 = Buffer[i + 1];
                char c = (char)(k1 + k2 * 256);
                if (c == 0) break;
                sb.Append((char)c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A negative value is moved into the unsigned range by adding 2^32 (MaxValue twice plus
        /// 2). Its bytes then come out low byte first, so -1 becomes 255, 255, 255, 255.
        /// </summary>
        private static void IntToByte(int D, out byte d0, out byte d1, out byte d2, out byte d3)
        {
            long d = D;
            if (d < 0)
            {
                d += Int32.MaxValue;
                d += Int32.MaxValue;
                d += 2;
            }

            d0 = (byte)(d % 256);
            d /= 256;

            d1 = (byte)(d % 256);
            d /= 256;

            d2 = (byte)(d % 256);
            d /= 256;

            d3 = (byte)(d % 256);
            d /= 256;
        }

        /// <summary>
        /// One builder shared by all controls, and replaced each time a control is constructed.
        /// </summary>
        private static System.Text.StringBuilder sb;
        /// <summary>
        /// Nine-byte reply buffer for each instance, reused by every read in V_Decode.
        /// </summary>
        private byte[] SendBuffer;

        /// <summary>
        /// Assembles four bytes low byte first, and turns values of 2^31 or more into negatives. FF
        /// FF FF FF gives -1, and 10 00 00 00 gives 16.
        /// </summary>
        protected static int SwitchData(byte[] buffer, int StartIndex)
        {
            Int64 d0 = buffer[StartIndex];
            Int64 d1 = buffer[StartIndex + 1];
            Int64 d2 = buffer[StartIndex + 2];
            Int64 d3 = buffer[StartIndex + 3];
            Int64 D = d0 + d1 * 256 + d2 * 256 * 256 + d3 * 256 * 256 * 256;
            Int64 u = (Int64)UInt32.MaxValue + 1;

            if (D >= u / 2) D -= u;
            return (int)D;
        }
    }
}
