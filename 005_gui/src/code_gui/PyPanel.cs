/*
 * Draws an interactive, zoomable view of the PyVar memory display, filling its parent. The panel
 * keeps a small camera: CamMidX/CamMidY is the centre, CamZ the distance and CamAngle a rotation.
 * The constructor sets up the camera and calls PyVar.Init. Each paint passes the camera to SG and
 * then hands the Graphics to PyVar.Draw. The wheel and drag handlers only change camera fields and
 * then call MyRefresh, so every input redraws at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using static G;
using n_SG;
using n_PyVar;

namespace n_PyPanel
{
    public class PyPanel : Panel 
    {
        /// <summary>
        /// Reference camera distance. When the camera is StdDis away from a depth, that depth is
        /// drawn at scale 1, so the default CamZ of -1000 shows z = 0 at 1:1.
        /// </summary>
        public const float StdDis = 1000f;

        public PyPanel()
        {
            this.BorderStyle = BorderStyle.None;
            this.BackColor = Color.Black;
            // With UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer, OnPaint does all the
            // drawing into a back buffer, and ResizeRedraw repaints after every resize.
            this.SetStyle(
                            ControlStyles.UserPaint |
                            ControlStyles.ResizeRedraw |
                            ControlStyles.SupportsTransparentBackColor |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.OptimizedDoubleBuffer, true);
            this.Dock = DockStyle.Fill;
            this.ImeMode = ImeMode.NoControl;

            this.MouseMove += new MouseEventHandler(this.UserMouseMove);
            this.MouseUp += new MouseEventHandler(this.UserMouseUp);
            this.MouseDown += new MouseEventHandler(this.UserMouseDown);
            this.MouseWheel += new MouseEventHandler(this.UserMouseWheel);

            this.LeftisPress = false;
            this.RightisPress = false;
            this.Font50 = new Font("微软雅黑", 50);
            this.Font13 = new Font("微软雅黑", 13);
            this.InitCam();
            // Fills the static stack and frame cell arrays that OnPaint reads through PyVar.Draw.
            PyVar.Init();

        }

        private  void InitCam()
        {
            this.CamMidX = 0f;
            this.CamMidY = 0f;
            this.CamAngle = 0f;
            this.CamFocusDis = 1f;
            // The camera sits 1000 units in front of z = 0, which gives GetFZTrans(0) = 1000 /
            // 1000 = 1.
            this.CamZ = -1000f;
        }
        public void ResetSim()
        {
            PyVar.ResetSim();
        }

        
        private bool LeftisPress;
        private bool RightisPress;
        private int Last_mX;
        private int Last_mY;
        public float CamFocusDis;
        public float CamZ;
        public float CamMidX;
        public float CamMidY;
        public float CamAngle;

        private Font Font50;
        private Font Font13;

        /// <summary>
        /// Converts a screen offset from the panel centre to world coordinates at depth mZ by
        /// multiplying by the inverse zoom factor. For example, with CamZ -1050 an offset of 100 at
        /// z 0 maps to CamMidX + 105.
        /// </summary>
        private void GetWorldTrans(float mX, float mY, float mZ,out float outx,out float outy)
        {
            mX = this.CamMidX + mX * this.GetZTrans(mZ);
            mY = this.CamMidY + mY * this.GetZTrans(mZ);


            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Zoom factor for depth z: StdDis divided by the camera distance. A distance under 1 in
        /// magnitude is replaced by 1, so the division never uses zero or a tiny value.
        /// </summary>
        private float GetFZTrans(float z)
        {
            float ZDis = z - this.CamZ;
            if (Math.Abs((double)ZDis) < 1)
            {
                ZDis = 1;
            }
            return PyPanel.StdDis / ZDis;
        }
        /// <summary>
        /// Reciprocal of GetFZTrans, without the clamp; it turns screen units into world units.
        /// </summary>
        private float GetZTrans(float z)
        {
            return (z - this.CamZ) / PyPanel.StdDis;
        }


        
        public void MyRefresh()
        {
            this.Refresh();
        }
        
        public  string DebugMes;


        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.InterpolationMode = InterpolationMode.Default;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            SG.SetObject(e.Graphics);

            Graphics g = e.Graphics;
            // Saved before the camera transform, so the overlay text below is drawn in plain
            // screen coordinates after Restore.
            GraphicsState gsave = g.Save();

            g.Clear(Color.WhiteSmoke);


            float MidX = this.Width / 2;
            float MidY = this.Height / 2;
            // The shift is the panel centre minus CamMid, and the scale factor is GetFZTrans(0).
            SG.Transfer(-(this.CamMidX - MidX),-(this.CamMidY - MidY));
            SG.Scale(this.CamMidX, this.CamMidY, this.GetFZTrans(0));


            // An exception from drawing appears as red text in the top-left corner instead of
            // escaping OnPaint. The state is restored first so the text is not transformed.
            try
            {
                if (ccode.b_ExistPython)
                {
                    PyVar.Draw(g);
                }
            }
            catch (Exception Err)
            {
                g.Restore(gsave);
                g.DrawString(""+Err, this.Font13, Brushes.Red, 20, 20);
            }
            g.Restore(gsave);
            g.DrawString("Z:" + this.CamZ, this.Font13, Brushes.DimGray, 20, 20);
            
            if (this.DebugMes != null)
            {
                g.DrawString(this.DebugMes, this.Font13, Brushes.OrangeRed, 20, 40);
            }
        }


        
        private void UserMouseWheel(object sender,MouseEventArgs e)
        {
            int MouseX = e.X;
            int MouseY = e.Y;

            float Last_SWX,Last_SWY;

            // Zooms about the cursor: the world point under the mouse is found before and after
            // CamZ changes, and CamMid moves by the difference so that point stays under the
            // cursor. Example: an offset of 100 at CamZ -1000 gives CamMidX + 100. After a
            // wheel-down step CamZ is -1050, which gives CamMidX + 105, so CamMidX moves by -5.
            this.GetWorldTrans(MouseX - (this.Width/2),MouseY - (this.Height/2), 0, out Last_SWX, out Last_SWY);
            

            // Wheel down makes CamZ more negative, so the picture gets smaller. Wheel up divides
            // by the same 1.05, so one step each way returns to the same value up to float
            // rounding.
            if (e.Delta < 0)
            {
                this.CamZ *= 1.05f;
            }
            else
            {
                this.CamZ /= 1.05f;
            }

            float New_SWX, New_SWY;

            this.GetWorldTrans(MouseX - (this.Width / 2), MouseY - (this.Height / 2), 0, out New_SWX, out New_SWY);

            this.CamMidX += Last_SWX - New_SWX;
            this.CamMidY += Last_SWY - New_SWY;

            this.MyRefresh();
        }

        private void UserMouseDown(object sender, MouseEventArgs e)
        {
            // Select makes the panel the active control so it keeps getting input such as wheel
            // events.
            this.Select();
            int MouseX = e.X;
            int MouseY = e.Y;

            // Drag origin; UserMouseMove measures each step from here.
            this.Last_mX = MouseX;
            this.Last_mY = MouseY;


            if (e.Button == MouseButtons.Left)
            {
                this.LeftisPress = true;
            }
            if (e.Button == MouseButtons.Right)
            {
                this.RightisPress = true;


                
            }
            if (e.Button == MouseButtons.Middle)
            {

            }
            this.MyRefresh();
        }
        private void UserMouseUp(object sender, MouseEventArgs e)
        {
            int MouseX = e.X;
            int MouseY = e.Y;

            if (e.Button == MouseButtons.Left)
            {
                this.LeftisPress = false;
            }
            if (e.Button == MouseButtons.Right)
            {
                this.RightisPress = false;
            }
            if (e.Button == MouseButtons.Middle)
            {
            }
            this.MyRefresh();
        }
        private void UserMouseMove(object sender, MouseEventArgs e)
        {
            int MouseX = e.X;
            int MouseY = e.Y;

            if (this.LeftisPress)
            {
                // The camera moves opposite to the mouse, so the content follows the cursor. The
                // delta is rotated by -CamAngle and scaled by CamZ / -1000, which is 1 at the
                // default CamZ, so a 10 pixel drag to the right changes CamMidX by -10.
                float OX = 0 - (MouseX - this.Last_mX);
                float OY = 0 - (MouseY - this.Last_mY);

                double AngleRateX = Math.Cos(-this.CamAngle * Math.PI / 180);
                double AngleRateY = Math.Sin(-this.CamAngle * Math.PI / 180);

                double NX = OX * AngleRateX - OY * AngleRateY;
                double NY = OX * AngleRateY + OY * AngleRateX;

                this.CamMidX += (float)NX * ((float)this.CamZ / -1000f);
                this.CamMidY += (float)NY * ((float)this.CamZ / -1000f);


                // The origin is updated only while the left button is down, so each move adds just
                // the step since the previous event.
                this.Last_mX = MouseX;
                this.Last_mY = MouseY;
            }
            if (this.RightisPress)
            {
            }
            this.MyRefresh();
        }
    }
}
