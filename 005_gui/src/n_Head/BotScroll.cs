/*
 * Turns a drag on a bottom strip into the hidden width of the left bar: while the press flag is
 * set, MouseMove copies the pointer X into Head.HidWidth, clamps it to 2..210, stores it in
 * SystemData.LeftBarValue and marks the settings as changed. SizeChanged must run after G.CGPanel
 * resizes so the strip's top edge SY sits Height pixels above the panel bottom.
 */
using System.Drawing;
using System.Windows.Forms;
using n_MainSystemData;
using n_Compiler;
using n_GUIset;
using n_ModuleLibPanel;

using n_ISP;
using n_AVRdude;
using n_VexLoaderForm;
using n_OS;
using n_ImagePanel;
using n_SG;
using Microsoft.Win32;
using n_Language;

namespace n_Head
{
    /// <summary>
    /// 底部滑动条
    /// </summary>
    public class BotScroll
    {
        /// <summary>
        /// Hit box in panel pixels; SX and Width are fixed by the constructor, and SY is set by
        /// SizeChanged.
        /// </summary>
        private int SX, SY, Width, Height;

        private bool isMousePress;
        private bool isMouseOn;

        public BotScroll()
        {
            SX=0;
            Width=210;
            Height = 0;

            isMousePress = false;
            isMouseOn = false;
        }


        public void Draw(Graphics g)
        {
        }

        public bool MouseDown(int mX, int mY)
        {
            return false;
        }


        public void MouseUp(int mX, int mY)
        {
            isMousePress = false;
        }

        public bool MouseMove(int mX, int mY)
        {
            isMouseOn = isMouseInSide(mX, mY);

            if (isMousePress==true)
            {
                // Example: mX 250 is clamped to 210 and mX 0 to 2, so the stored width stays
                // within 2..210.
                Head.HidWidth = mX;
                if (Head.HidWidth < 2)
                    Head.HidWidth = 2;
                if (Head.HidWidth > 210)
                    Head.HidWidth = 210;

                SystemData.LeftBarValue = Head.HidWidth;

                SystemData.isChanged = true;
            }
            return isMouseOn;
        }

        public bool isMouseInSide(int mX, int mY)
        {
            // Strict comparisons leave the border pixels of the box outside it.
            if (mX > SX && mX < SX + Width && mY > SY && mY < SY + Height)
                return true;
            else
                return false;
        }


        public void SizeChanged()
        {
            SY = G.CGPanel.Height - Height;
        }
    }
}
