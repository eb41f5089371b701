/*
 * Connects a serial port to the control system. Commands open the port by name, set the baud rate
 * and send single bytes, while a 10 ms multimedia timer drains incoming bytes into a 1000-byte
 * ring buffer. Start is the read index and Length the write index. Commands 160, 161 and 162 store
 * the next byte, the unread count, or a byte at an offset from a saved position into DL slots
 * before passing to the base decoder, and ExRead returns those slots. TimerTick writes Length and
 * Decode reads it, and Open replaces the port that both use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using n_SG;
using static n_SG.SG;
using n_Common;

using n_SG_MyControl;

namespace n_SG_MySerialPort
{
    public class MySerialPort : MyControl
    {
        //====================================================================
        //
        //      常量
        //


        //command
        private const int CMD_SetValue = 0X10;
        private const int CMD_SendData = 0X11;
        private const int CMD_SetBaud = 0X12;
        private const int CMD_SetStart = 0X13;
        private const int CMD_SetN = 0X14;
        private const int CMD_SetFont = 0X15;

        //Address
        private const int v_Data = 32;
        private const int v_Number = 33;
        private const int v_CData = 34;

        /// <summary>
        /// Capacity of the receive ring buffer; both indices wrap modulo this value.
        /// </summary>
        private const int MaxLength = 1000;


        //====================================================================
        //
        //      构造函数和变量
        //

        /// <summary>
        /// 触屏时间
        /// </summary>
        public delegate void d_TouchDown(object sender);
        /// <summary>
        /// 定义了触屏响应的函数
        /// </summary>
        public d_TouchDown TouchDownEvent;

        //数据内容
        private int[] DL;

        /// <summary>
        /// 字体大小
        /// </summary>
        public float FontSize;


        /// <summary>
        /// Fires TimerTick every 10 ms; the constructor starts it only if SG.Running is already
        /// true.
        /// </summary>
        private Dongzr.MidiLite.MmTimer t;

        /// <summary>
        /// Null until Open succeeds, and set back to null when Open fails; every use checks for
        /// null first.
        /// </summary>
        System.IO.Ports.SerialPort p;

        /// <summary>
        /// Only the first byte is used, since each send writes exactly one byte.
        /// </summary>
        private byte[] SendBuffer;

        /// <summary>
        /// Kept separately from the port, so a baud rate set before Open is applied when the port
        /// is created.
        /// </summary>
        private int Baud;

        private byte[] RBuffer;
        /// <summary>
        /// Read index of the next unread byte in RBuffer; Start equal to Length means nothing is
        /// unread.
        /// </summary>
        private int Start;
        /// <summary>
        /// Write index where TimerTick stores the next received byte; it is a position that wraps,
        /// not a byte count.
        /// </summary>
        private int Length;
        /// <summary>
        /// Position copied from Start by CMD_SetStart; command 162 reads relative to it.
        /// </summary>
        private int cindex;
        /// <summary>
        /// Offset added to cindex by command 162.
        /// </summary>
        private int N;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bc">背景颜色</param>
        /// <param name="fs">字体大小</param>
        /// <param name="fc">字体颜色</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        public MySerialPort(Color bc, float fs, Color fc, int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            BackColor = bc;
            ForeColor = fc;
            FontSize = fs;

            SendBuffer = new byte[100];
            Baud = 9600;

            RBuffer = new byte[MaxLength];
            Start = 0;
            Length = 0;

            // 256 slots, indexed by the address constants; only 32 to 34 are written here.
            DL = new int[256];

            t = new Dongzr.MidiLite.MmTimer();
            t.Interval = 10;
            t.Tick += TimerTick;

            if (SG.Running == true)
            {
                t.Start();
            }
        }
        /// <summary>
        /// 绘图
        /// </summary>
        public override void Draw()
        {
            int X = this.GetAbsoluteStaX();
            int Y = this.GetAbsoluteStaY();

            MRectangle.Fill(BackColor, X, Y, DL_Width, DL_Height);
            MString.DrawAtCenter("设置串口", ForeColor, FontSize, X + DL_Width / 2, Y + DL_Height / 2);
        }
        /// <summary>
        /// 触屏下降沿
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>触屏是否有效</returns>
        public override bool TouchDown(int x, int y)
        {
            if (Contain(x, y) == true)
            {
                //检查是否包含了这个点
                if (this.TouchDownEvent != null)
                {
                    this.TouchDownEvent(this);
                }

                //如果包含了这个点就设置成有效
                this.isTouchDown = true;
            }
            else
            {
                //如果不包含这个点，就设置为无效
                this.isTouchDown = false;
            }

            //返回点击是否落在了范围内
            return this.isTouchDown;
        }
        /// <summary>
        /// 触屏上升沿
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        public override void TouchUp(int x, int y)
        {

        }
        /// <summary>
        /// 触屏移动
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>触屏是否有效，横坐标纵坐标是否在范围内</returns>
        public override bool TouchMove(int x, int y)
        {
            return false;
        }
        /// <summary>
        /// 通信处理，这个函数一般是识别指令码并做出相应的规定
        /// </summary>
        /// <param name="Command">指令</param>
        /// <param name="Buffer">收到的字节数组</param>
        public override void Decode(int Command, byte[] Buffer)
        {
            string Name;
            if (Command == CMD_SetValue)
            {

                Name = MyControl.DecodeGBK(Buffer);
                this.Open(Name, false);
            }
            else
                if (Command == CMD_SendData)
                {
                    // The value from SwitchData at offset 4 is cast to byte, so only its low 8
                    // bits are sent; e.g. 0x141 sends 0x41.
                    byte Data = (byte)SwitchData(Buffer, 0x4);

                    SendBuffer[0] = Data;
                    // Nothing is sent while no port is open.
                    if (p != null)
                    {
                        p.Write(SendBuffer, 0, 1);
                    }
                }
                else
                    if (Command == CMD_SetBaud)
                    {
                        // The new rate is applied at once to an open port and is also kept for the
                        // next Open.
                        Baud = SwitchData(Buffer, 0x4);
                        if (p != null)
                        {
                            p.BaudRate = Baud;
                        }
                    }
                    else
                        if (Command == 160)
                        {
                            // Takes one byte if any is unread; when the buffer is empty,
                            // DL[v_Data] keeps its previous value. Start wraps, e.g. 999 goes to
                            // 0.
                            if (Start != Length)
                            {
                                DL[v_Data] = RBuffer[Start];
                                Start += 1;
                                Start %= MaxLength;
                            }

                            this.V_Decode(160, Buffer);
                        }
                        else
                            if (Command == 161)
                            {
                                // Unread count with wraparound: Length 5 and Start 998 give -993,
                                // and adding 1000 gives 7.
                                DL[v_Number] = Length - Start;
                                if (DL[v_Number] < 0)
                                {
                                    DL[v_Number] += MaxLength;
                                }
                                this.V_Decode(161, Buffer);
                            }
                            else
                                if (Command == CMD_SetStart)
                                {
                                    // Marks the current read position so that later 162 commands
                                    // can peek ahead without consuming bytes.
                                    cindex = Start;
                                }
                                else
                                    if (Command == CMD_SetN)
                                    {
                                        N = SwitchData(Buffer, 0x4);
                                    }
                                    else
                                        if (Command == 162)
                                        {
                                            // Peeks without moving Start: cindex 995 and N 10 give
                                            // index 5.
                                            int index = (cindex + N) % MaxLength;
                                            DL[v_CData] = RBuffer[index];
                                            this.V_Decode(162, Buffer);
                                        }
                                        else
                                            if (Command == CMD_SetFont)
                                            {
                                                Name = MyControl.DecodeGBK(Buffer);
                                                System.Drawing.Font F = Common.GetFontFromString(Name);
                                                // Only the font size is kept, truncated to an int.
                                                this.FontSize = (int)F.Size;
                                            }
                                            else
                                            {
                                                V_Decode(Command, Buffer);
                                            }
        }

        /// <summary>
        /// 扩展读操作
        /// </summary>
        /// <param name="Addr">地址</param>
        /// <returns>返回的数</returns>
        protected override int ExRead(int Addr)
        {
            if (Addr == v_Data)
            {
                return DL[v_Data];
            }
            else
                if (Addr == v_Number)
                {
                    return DL[v_Number];
                }
                else
                    if (Addr == v_CData)
                    {
                        return DL[v_CData];
                    }
                    else
                    {
                        // Unknown addresses are reported and read as 0.
                        VCodeReadError(Addr);
                        return 0;
                    }
        }


        public void Open(string Name, bool DTR)
        {
            try
            {
                // A port that is already open is closed before the field is replaced.
                if (p != null)
                {
                    if (p.IsOpen == true)
                    {
                        p.Close();
                    }
                }

                // The port is created with the current Baud, 8 data bits, no parity and one stop
                // bit.
                p = new System.IO.Ports.SerialPort(Name);
                p.BaudRate = Baud;
                p.DataBits = 8;
                p.Parity = System.IO.Ports.Parity.None;
                p.StopBits = System.IO.Ports.StopBits.One;

                // ReadTimeout is 1 ms; TimerTick reads only while BytesToRead is positive.
                p.ReadTimeout = 1;

                // When DTR is true, both the RTS and DTR lines are enabled; Decode always passes
                // false.
                if (DTR == true)
                {
                    p.RtsEnable = true;
                    p.DtrEnable = true;
                }

                p.Open();
            }
            catch (Exception e)
            {
                // On any failure the port is dropped, so sends, baud changes and the timer skip it
                // until a later Open succeeds.
                p = null;
                n_SYS.SYS.AddMessage("SerialPort Open Error" + "\n");
            }
        }


        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                if (p != null)
                {
                    // Drains all pending bytes on each tick, writing at Length and wrapping at
                    // 1000; Start is not moved here. A read error is caught and ignored for that
                    // tick.
                    while (p.BytesToRead > 0)
                    {
                        RBuffer[Length] = (byte)p.ReadByte();
                        Length += 1;
                        Length %= MaxLength;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
