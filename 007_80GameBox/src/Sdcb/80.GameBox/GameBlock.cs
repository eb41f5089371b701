/*
 * A 90x90 clickable box with a name and a delete corner, hit-tested in world coordinates passed in
 * by the panel. MouseMove sets the hover flag, MouseDown uses it to start a press and to detect
 * the delete corner, and MouseUp ends the press and raises d_Click. A press therefore registers
 * only after a move has marked the box as hovered.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace n_GameBlock
{
    public class GameBlock
    {
        /// <summary>
        /// Side of the delete square in the top-right corner.
        /// </summary>
        private const int DelWidth = 20;
        public D_Click d_Click = null;

        public string Name;
        public int Index;
        public string Path;
        public string LabFile;
        public string KeyFile;

        /// <summary>
        /// Chooses the name colour: blue when true, gray otherwise.
        /// </summary>
        public bool HaseBuy;
        /// <summary>
        /// Set by MouseDown when the press lands in the delete square, and reset at the start of
        /// every press.
        /// </summary>
        public bool MDelete;
        public float SX;
        public float SY;
        public float Z;
        float Width;
        float Height;

        bool isMouseDown;
        bool isMouseOn;

        static Font f;
        static Bitmap DeleteImage;

        /// <summary>
        /// Creates the shared label font; call it before Draw.
        /// </summary>
        public static void Init()
        {
            f = new Font("微软雅黑", 12);
        }

        public GameBlock(int i,string name, bool b, float x, float y, float z)
        {
            Index = i;
            Name = name;
            SX = x;
            SY = y;
            Width = 90;
            Height = 90;

            Z = z;
            isMouseDown = false;
            isMouseOn = false;

            MDelete = false;

            HaseBuy = b;
        }

        public void Draw(Graphics g)
        {
            System.Drawing.Drawing2D.GraphicsState gs;
            // Saved and restored so drawing leaves the Graphics state as it was.
            gs = g.Save();

            if (isMouseDown)
            {
                g.FillRectangle(Brushes.Gray, SX,SY, Width, Height);
            }

            if (isMouseOn)
            {
                g.DrawRectangle(Pens.Red,SX, SY, Width, Height);
            }
            else
            {
                g.DrawRectangle(Pens.Black, SX, SY, Width, Height);
            }
            if (HaseBuy)
            {
                g.DrawString(Name, f, Brushes.Blue, SX, SY);
            }
            else
            {
                g.DrawString(Name, f, Brushes.Gray, SX, SY);
            }
            if (isMouseOn)
            {
                g.DrawImage(DeleteImage, SX + Width - DelWidth, SY, DelWidth, DelWidth);
            }
            g.Restore(gs);
        }

        public bool MouseDown(double x, double y)
        {
            MDelete = false;
            if (isMouseOn)
            {
                isMouseDown = true;

                // With the default size the delete square spans SX+70 to SX+90 and SY to SY+20,
                // edges excluded.
                if (x > SX + Width - DelWidth && x < SX + Width && y > SY && y < SY + DelWidth)
                {
                    MDelete = true;
                }
            }
            return isMouseOn;
        }

        public void MouseUp(double x, double y)
        {
            // Fires d_Click on release wherever the cursor is, as long as the press began on this
            // box.
            if (isMouseDown)
            {
                isMouseDown = false;
                if (d_Click != null)
                {
                    d_Click(this);
                }
            }
        }

        public void MouseMove(double x, double y)
        {
            // Strict bounds, so a point on the border counts as outside.
            if (x > SX && x < SX + Width && y > SY && y < SY + Height)
            {
                isMouseOn = true;
            }
            else
            {
                isMouseOn = false;
            }
        }

        public delegate void D_Click(GameBlock gb);
    }
}
