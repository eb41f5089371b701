/*
 * A label that shows either a bitmap or centered text on a filled background, with an optional
 * 1-pixel outline. The constructor used sets ElementType, and Draw dispatches on it to the
 * matching drawing method. A touch inside the bounds sets isTouchDown and fires TouchDownEvent,
 * and touch-up clears the pressed state. Commands 16 and 17 carry GBK text that replaces the label
 * text or its font size; other commands go to the base decoder.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using n_SG;
using static n_SG.SG;
using n_Common;

using n_SG_MyControl;

namespace n_SG_MyLabel
{
    /// <summary>
    /// 标签,只能表现出文字和图片的形式,不能点击
    /// </summary>
    public class MyLabel : MyControl
    {
        /// <summary>
        /// 设计的时候会用得到
        /// </summary>
        public delegate void D_TouchDownEvent(object sender);
        /// <summary>
        /// 事件响应函数
        /// </summary>
        public D_TouchDownEvent TouchDownEvent;

        /// <summary>
        /// 是否是临时控件,设计的时候临时控件是不能点击的
        /// </summary>
        public bool isTemp=false;


        /// <summary>
        /// 标签显示的文字
        /// </summary>
        public string Text;
        /// <summary>
        /// 文字的大小
        /// </summary>
        public int FontSize;

        /// <summary>
        /// 表现写在图片上的时候用的图片
        /// </summary>
        public Bitmap BackBitmap;

        /// <summary>
        /// 表明绘制类型
        /// 根据这个值的不同,有不同的 Draw()绘制方法
        /// </summary>
        private enum E_ElementType
        {
            /// <summary>
            /// 只表现图形
            /// </summary>
            OnlyBitmap = 0,//只有图片
            /// <summary>
            /// 只表现文字
            /// </summary>
            OnlyString = 1,//只有文字
        }

        /// <summary>
        /// Set only by the constructors: the bitmap constructor picks OnlyBitmap and the
        /// color-and-text constructor picks OnlyString.
        /// </summary>
        private E_ElementType ElementType;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bm">图形</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        public MyLabel(Bitmap bm, int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            //背景是图片,没有文字,图片的宽高
            this.BackBitmap = bm;
            // Text stays null in bitmap mode; Draw_OnlyString, which reads it, is not called in
            // this mode.
            this.Text = null;
            this.ElementType = E_ElementType.OnlyBitmap;
            this.BackColor = System.Drawing.Color.Black;
            this.ForeColor = System.Drawing.Color.White;
            this.DrawEdge = false;
            this.EdgeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bc">背景颜色</param>
        /// <param name="t">文字</param>
        /// <param name="fs">文字大小</param>
        /// <param name="fc">文字颜色</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <param name="w">宽度</param>
        /// <param name="h">高度</param>
        public MyLabel(Color bc, string t, int fs, Color fc,
            int x, int y, int w, int h)
            : base(x, y, w, h)
        {
            // In text mode the bitmap is null and FontSize comes from the caller; DrawEdge starts
            // off in both constructors.
            this.BackBitmap = null;
            this.BackColor = bc;
            this.Text = t;
            this.ForeColor = fc;
            this.FontSize = fs;
            this.ElementType = E_ElementType.OnlyString;
            this.DrawEdge = false;
            this.EdgeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// 是否绘制边线
        /// </summary>
        public bool DrawEdge;
        /// <summary>
        /// 边线的颜色
        /// </summary>
        public Color EdgeColor;
        /// <summary>
        /// 从上层框架调用(画图,背景画图部分由框架自动调用)
        /// </summary>
        public override void Draw()
        {
            // When enabled, the outline is drawn first, over the same absolute rectangle as the
            // content.
            if (this.DrawEdge)
            {
                int X = this.GetAbsoluteStaX();
                int Y = this.GetAbsoluteStaY();

                MRectangle.Draw(this.EdgeColor, 1, X, Y, this.DL_Width, this.DL_Height);
            }


            //判断是什么类型的按钮然后按照不同的情况来调用不同的函数绘图
            switch (this.ElementType)
            {
                case E_ElementType.OnlyBitmap:
                    this.Draw_OnlyBitmap();
                    break;
                case E_ElementType.OnlyString:
                    this.Draw_OnlyString();
                    break;
                default:
                    this.Draw_Default();
                    break;
            }
        }

        /// <summary>
        /// 绘制方法,只绘制位图
        /// </summary>
        private void Draw_OnlyBitmap()
        {
            // A bitmap label whose bitmap is null draws nothing except an outline, if one is
            // enabled.
            if (this.BackBitmap != null)
            {
                int X = this.GetAbsoluteStaX();
                int Y = this.GetAbsoluteStaY();
                //画图
                MBitmap.Draw(this.BackBitmap, X, Y, this.DL_Width, this.DL_Height);
            }
        }

        /// <summary>
        /// 绘制方法,只绘制文字
        /// </summary>
        private void Draw_OnlyString()
        {
            int X = GetAbsoluteStaX();
            int Y = GetAbsoluteStaY();

            // The background is filled first and the text is centered on the rectangle's midpoint;
            // e.g. X=10 and DL_Width=100 put the text center at x=60.
            MRectangle.Fill(this.BackColor, X, Y, this.DL_Width, this.DL_Height);
            MString.DrawAtCenter(this.Text, this.ForeColor, FontSize, X + DL_Width / 2, Y + DL_Height / 2);
        }

        /// <summary>
        /// 默认的绘制方法
        /// </summary>
        private void Draw_Default()
        {
            // Unlike the other modes, this one draws at V_StaX/V_StaY rather than at the absolute
            // coordinates.
            MRectangle.Fill(System.Drawing.Color.Red, V_StaX, V_StaY, DL_Width, DL_Height);
        }

        /// <summary>
        /// 检测是否被激活,同时给出执行操作
        /// </summary>
        /// <param name="x">绝对转标，x</param>
        /// <param name="y">绝对转标，y</param>
        /// <returns>返回真如果被激活了，否则返回假</returns>
        public override bool TouchDown(int x, int y)
        {
            // Hit test in absolute coordinates. The handler runs on every hit, after isTouchDown
            // is set, and the returned value tells the caller whether the point was inside.
            if (this.Contain(x, y))
            {
                //检查是否包含了这个点
                this.isTouchDown = true;
                //如果包含了这个点就设置成有效，并且执行以前牵绊的事件
                if (this.TouchDownEvent != null)
                {
                    this.TouchDownEvent(this);
                }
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
        ///  上升沿
        /// </summary>
        /// <param name="x">绝对转标，x</param>
        /// <param name="y">绝对转标，y</param>
        public override void TouchUp(int x, int y)
        {
            // Releasing anywhere clears the pressed state, whether or not the touch started on
            // this label.
            this.isTouchDown = false;
        }

        /// <summary>
        /// 触笔移动按键
        /// </summary>
        /// <param name="x">绝对转标，x</param>
        /// <param name="y">绝对转标，y</param>
        /// <returns>为真时候表示允许继续检查，否则表示已经响应并终止触笔继续检查其他控件</returns>
        public override bool TouchMove(int x, int y)
        {
            // Movement is never handled by the label and always returns false.
            return false;
        }

        /// <summary>
        /// 通信解码
        /// </summary>
        /// <param name="Command">命令码</param>
        /// <param name="Buffer">字节缓冲区</param>
        public override void Decode(int Command, byte[] Buffer)
        {
            // Both commands carry GBK-encoded text, which is decoded once before the two are told
            // apart.
            if (Command == 16 || Command == 17)
            {
                string S = MyControl.DecodeGBK(Buffer);
                if (Command == 16)//16命令是Text
                {
                    // The new text is shown on the next Draw in text mode; in bitmap mode it is
                    // stored but not drawn.
                    this.Text = S;
                }
                else
                    if (Command == 17)//17命令是Font
                    {
                        // Only the font size is kept, truncated to an int, so a 10.5-point font
                        // gives FontSize 10; the font face is discarded.
                        System.Drawing.Font F = Common.GetFontFromString(S);
                        this.FontSize = (int)F.Size;
                    }
                    else
                    {

                    }
            }
            else
            {
                // Any command other than 16 and 17 goes to the base decoder.
                V_Decode(Command, Buffer);
            }
        }

    }
}
