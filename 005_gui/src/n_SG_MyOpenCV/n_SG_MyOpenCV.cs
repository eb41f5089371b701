/*
 * Shows a fixed box labelled as video recognition and holds four values, an exist flag and three
 * coordinates, which are reached through extension addresses 32 to 35. ExWrite stores them into
 * the DL_ fields and ExRead returns them, with the flag read back as 1 or 0. Decode sends a name
 * command to Open, takes a font size from a font command, and passes commands 160 to 163 and all
 * others to the base decoder. A touch inside the box fires TouchDownEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using n_SG;
using static n_SG.SG;
using n_Common;

using n_SG_MyControl;

namespace n_SG_MyOpenCV
{
    public class MyOpenCV : MyControl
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
        public const int v_Exist = 32;
        /// <summary>
        /// Extension addresses used by ExRead and ExWrite: 32 for the exist flag, and 33 to 35 for
        /// DL_Tx, DL_Ty and DL_Tz.
        /// </summary>
        public const int v_TX = 33;
        public const int v_TY = 34;
        public const int v_TZ = 35;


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
        public bool DL_Exist;
        /// <summary>
        /// These are set only through ExWrite and returned by ExRead; this class does not compute
        /// them.
        /// </summary>
        public int DL_Tx, DL_Ty, DL_Tz;

        /// <summary>
        /// 字体大小
        /// </summary>
        public float FontSize;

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
        public MyOpenCV(Color bc, float fs, Color fc, int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            // The constructor stores only colors and font size; the data fields keep their
            // defaults, false and 0.
            this.BackColor = bc;
            this.ForeColor = fc;
            this.FontSize = fs;
        }
        /// <summary>
        /// 绘图
        /// </summary>
        public override void Draw()
        {
            int X = this.GetAbsoluteStaX();
            int Y = this.GetAbsoluteStaY();

            MRectangle.Fill(BackColor, X, Y, DL_Width, DL_Height);

            // The caption is centered in the filled rectangle using the control's own colors and
            // font size.
            MString.DrawAtCenter("视频识别", ForeColor, FontSize, X + DL_Width / 2, Y + DL_Height / 2);
        }
        /// <summary>
        /// 触屏下降沿
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>触屏是否有效</returns>
        public override bool TouchDown(int x, int y)
        {
            // Unlike MyLabel, the handler runs before isTouchDown is set, so a handler that reads
            // isTouchDown still sees the previous value.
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
                // Command 0x10 carries a GBK-encoded name, which is passed to Open with DTR false.
                Name = MyControl.DecodeGBK(Buffer);
                this.Open(Name, false);
            }
            else
                if (Command == 160)
                {
                    // Commands 160 to 163 are forwarded unchanged to the base decoder.
                    this.V_Decode(160, Buffer);
                }
                else
                    if (Command == 161)
                    {
                        this.V_Decode(161, Buffer);
                    }
                    else
                        if (Command == 162)
                        {
                            this.V_Decode(162, Buffer);
                        }
                        else
                            if (Command == 163)
                            {
                                this.V_Decode(163, Buffer);
                            }
            else if (Command == CMD_SetFont)
            {
                Name = MyControl.DecodeGBK(Buffer);
                System.Drawing.Font F = Common.GetFontFromString(Name);
                // Only the font size is kept, truncated to an int; e.g. a 9.75-point font gives 9.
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
            if (Addr == v_Exist)
            {
                // The exist flag reads back as 1 when set and 0 otherwise.
                return (this.DL_Exist == true) ? 1 : 0;
            }
            else if (Addr == v_TX)
            {
                return this.DL_Tx;
            }
            else if (Addr == v_TY)
            {
                return this.DL_Ty;
            }
            else if (Addr == v_TZ)
            {
                return this.DL_Tz;
            }
            else
            {
                // Unknown addresses are reported and read as 0.
                VCodeReadError(Addr);
                return 0;
            }
        }
        /// <summary>
        /// 扩展写操作
        /// </summary>
        /// <param name="Addr">地址</param>
        /// <param name="Data">写入的值</param>
        protected override void ExWrite(int Addr, int Data)
        {
            if (Addr == v_Exist)
            {
                // Any nonzero value sets the flag; e.g. writing 5 and then reading address 32
                // gives 1.
                this.DL_Exist = (Data == 0) ? false : true;
            }
            else if (Addr == v_TX)
            {
                this.DL_Tx = Data;
            }
            else if (Addr == v_TY)
            {
                this.DL_Ty = Data;
            }
            else if (Addr == v_TZ)
            {
                this.DL_Tz = Data;
            }
            else
            {
                // Writes to addresses other than 32 to 35 are reported through VCodeWriteError and
                // change nothing.
                VCodeWriteError(Addr);
            }
        }


        public void Open(string Name, bool DTR)
        {
            try
            {
            }
            catch (Exception e)
            {
                n_SYS.SYS.AddMessage("OpenCV Open Error" + "\n");
            }
        }
    }
}
