/*
 * Models one connection port of a user module: a coloured dot with a short direction stub and a
 * tooltip on hover, plus drag handling that snaps the port to a grid of Per pixels offset by the
 * shared origin ox, oy. The owner forwards mouse events. UserMouseDown starts a press only when
 * the point lies on the dot, UserMouseMove updates the hover state and moves a pressed port, and
 * UserMouseUp ends the press. A port flagged isNew is placed at the cursor on its first move and
 * picked up as if pressed.
 */
namespace n_UserModule
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class UserPort
    {
        /// <summary>
        /// Radius of the drawn dot and half-size of its square hit area.
        /// </summary>
        private const int PortR = 3;
        private const int Port2R = 6;

        public UserPortList owner;

        public const int Per254 = 10;
        public const int Per200 = 8;
        /// <summary>
        /// Current grid step for snapping, shared by all ports; Per254 and Per200 are alternative
        /// steps.
        /// </summary>
        public static int Per = 10;

        public string Name;
        public string FuncType;
        public string FuncName;
        public string Style;
        public string SubPortConfig;
        public E_DirType DirType;
        public string ExtValue;

        public float X = 0;
        public float Y = 0;
        public bool isNew = false;
        public bool isMouseIn = false;
        public bool isMousePress = false;

        private Pen DirForePen;
        private Pen DirBackPen;
        private Pen bHighLightPortPen;
        private Pen rHighLightPortPen;
        private Font f;

        /// <summary>
        /// Grid origin shared by every port; Init resets it to 0.
        /// </summary>
        public static float ox = 0;
        public static float oy = 0;

        public static void Init()
        {
            ox = 0;
            oy = 0;
        }

        public UserPort(string vName, string vFuncType, string vFuncName, string vStyle, string vSubPortConfig, E_DirType vDirType, string vExtValue)
        {
            Name = vName;
            FuncType = vFuncType;
            FuncName = vFuncName;
            DirType = vDirType;
            Style = vStyle;
            SubPortConfig = vSubPortConfig;
            ExtValue = vExtValue;
            isMousePress = false;
            isNew = false;

            // The stub is drawn twice, a 3-pixel orange line with round caps under a 1-pixel white
            // one, which gives an outlined line.
            DirForePen = new Pen(Color.White, 1);
            DirBackPen = new Pen(Color.FromArgb(255, 128, 0), 3);
            DirBackPen.StartCap = LineCap.Round;
            DirBackPen.EndCap = LineCap.Round;

            bHighLightPortPen = new Pen(Color.Blue, 2);
            rHighLightPortPen = new Pen(Color.Red, 2);
            f = new Font("Courier New", 12);
        }

        public void Draw(Graphics g, int Index, bool isWireNet)
        {
            float xx = X - PortR;
            float yy = Y - PortR;

            Brush b = null;

            // MASTER ports fill red and CLIENT ports blue; any other type is logged and drawn
            // gray.
            if (this.FuncType == "MASTER")
            {
                b = Brushes.Red;
            }
            else if (this.FuncType == "CLIENT")
            {
                b = Brushes.Blue;
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("<Module Draw> 未知的端口类型: " + this.FuncType);
                b = Brushes.Gray;
            }

            g.FillEllipse(b, xx, yy, 2 * PortR, 2 * PortR);

            // The stub is 20 pixels long in the port's direction; other direction values draw
            // none.
            switch (this.DirType)
            {
            case E_DirType.UP:
                g.DrawLine(DirBackPen, X, Y, X, Y - 20);
                g.DrawLine(DirForePen, X, Y, X, Y - 20);
                break;
            case E_DirType.DOWN:
                g.DrawLine(DirBackPen, X, Y, X, Y + 20);
                g.DrawLine(DirForePen, X, Y, X, Y + 20);
                break;
            case E_DirType.LEFT:
                g.DrawLine(DirBackPen, X, Y, X - 20, Y);
                g.DrawLine(DirForePen, X, Y, X - 20, Y);
                break;
            case E_DirType.RIGHT:
                g.DrawLine(DirBackPen, X, Y, X + 20, Y);
                g.DrawLine(DirForePen, X, Y, X + 20, Y);
                break;
            }

            if (n_UserModule.UserPortList.SelectedPort == this)
            {
                g.DrawRectangle(Pens.Yellow, xx - 1, yy - 1, 2 * PortR + 2, 2 * PortR + 2);
            }

            //--绘制端口线网特殊标记
            if (isWireNet == true)
            {
                // The wire-net marker is a red cross with 15-pixel arms centred on X, Y, since xx
                // plus PortR equals X.
                int dd = 15;
                g.DrawLine(Pens.Red, xx + PortR, yy + PortR, xx + PortR, yy + PortR + dd);
                g.DrawLine(Pens.Red, xx + PortR, yy + PortR, xx + PortR, yy + PortR - dd);
                g.DrawLine(Pens.Red, xx + PortR, yy + PortR, xx + PortR + dd, yy + PortR);
                g.DrawLine(Pens.Red, xx + PortR, yy + PortR, xx + PortR - dd, yy + PortR);
            }

            if (this.isMouseIn == true)
            {
                Pen p = null;
                // The hover ring uses the opposite colour to the fill: red around CLIENT ports,
                // blue around all others.
                if (this.FuncType == "CLIENT")
                {
                    p = rHighLightPortPen;
                }
                else
                {
                    p = bHighLightPortPen;
                }

                g.DrawEllipse(p, xx, yy, 2 * PortR, 2 * PortR);

                // The tooltip reads like "2 A<CLIENT-f> (s)[c]x" and is centred on xx, the dot's
                // left edge, with its bottom 10 pixels above yy.
                string text = Index + " " + this.Name + "<" + this.FuncType + "-" + this.FuncName + "> (" + this.Style
                    + ")[" + this.SubPortConfig + "]" + this.ExtValue;
                SizeF s = g.MeasureString(text, this.f);
                g.FillRectangle(Brushes.White, xx - s.Width / 2, yy - s.Height - 1 - 9, s.Width, s.Height);
                g.DrawRectangle(Pens.Red, xx - s.Width / 2, yy - s.Height - 1 - 9, s.Width, s.Height);
                g.DrawString(text, this.f, Brushes.Black, xx - s.Width / 2, yy - s.Height - 0 - 9);
            }

        }

        public bool UserMouseDown(MouseEventArgs e, int mX, int mY)
        {
            if (isMouseInPort(mX, mY) == false)
            {
                return false;
            }

            this.isMousePress = true;

            return true;
        }

        /// <summary>
        /// Ends the press wherever the mouse is.
        /// </summary>
        public void UserMouseUp(MouseEventArgs e, int mX, int mY)
        {
            this.isMousePress = false;
        }

        public void UserMouseMove(MouseEventArgs e, int mX, int mY)
        {
            // First move of a new port: snap the cursor down to the grid step, offset by ox, oy,
            // and start dragging the port.
            if (this.isNew == true)
            {
                this.isNew = false;
                isMousePress = true;
                this.X = ox + this.GetPerNumber(mX);
                this.Y = oy + this.GetPerNumber(mY);
            }
            else
            {
                this.isMouseIn = this.isMouseInPort(mX, mY);
                if (this.isMousePress == true)
                {
                    // Adding half a step rounds to the nearest grid line instead of down; e.g.
                    // with Per 10 and ox 0, mX 137 becomes 142 and then X 140, while mX 134 gives
                    // X 130.
                    this.X = ox + this.GetPerNumber(mX - (int)ox + UserPort.Per / 2);
                    this.Y = oy + this.GetPerNumber(mY - (int)oy + UserPort.Per / 2);
                }
            }
        }

        private bool isMouseInPort(int mX, int mY)
        {
            // Inclusive bounds give a 7 by 7 pixel square around an integer X, Y.
            if (mX >= X - PortR && mX <= X + PortR && mY >= Y - PortR && mY <= Y + PortR)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //得到应该第几个 10个像素
        public int GetPerNumber(int n)
        {
            // Integer division truncates toward zero, so with Per 10 the value 37 becomes 30 and
            // -7 becomes 0.
            return (n / Per) * Per;
        }
    }
}
