/*
 * Maps a drag near the right edge to the hidden width of the right bar. While the press flag is
 * set, MouseMove measures the width from the pointer to the panel's right edge and clamps it
 * between MinWidth and ImagePanel.MaxRShowX. It mirrors the value into RShowX, asks GHead to
 * RecycleChange, and saves it to SystemData.RightBarValue. SizeChanged sets the strip height to
 * run from y 52 to the panel bottom.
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
    /// 右边滑动条
    /// </summary>
    public class RightSlider
    {
        int SX, SY, Width, Height;

        const int SlideWidth = 8;

        const int MinWidth = 0;

        private bool isMousePress;
        private bool isMouseOn;

        public RightSlider()
        {
            SX =0;
            SY = 52;
            Width =SlideWidth;

            isMousePress = false;
            isMouseOn = false;
        }


        public void Draw(Graphics g)
        {
        }

        public bool MouseDown(int mX, int mY)
        {
            if (isMouseOn == false)
                return false;

            return true;
        }

        public void MouseUp(int mX, int mY)
        {
            isMousePress = false;
        }

        public bool MouseMove(int mX, int mY)
        {
            isMouseOn = isMouseInSide(mX, mY);

            
            if (isMousePress == true)
            {
                // Example: a panel 1000 wide with mX 796 gives 1000 - 800 = 200 hidden pixels; the
                // 4 matches the left slider's offset.
                ImagePanel.RHidWidth = G.CGPanel.Width - (mX + 4);
                if (ImagePanel.RHidWidth < MinWidth)
                    ImagePanel.RHidWidth = MinWidth;
                // The clamp keeps the width within 0..MaxRShowX, so it is never negative.
                if (ImagePanel.RHidWidth > ImagePanel.MaxRShowX)
                    ImagePanel.RHidWidth = ImagePanel.MaxRShowX;

                ImagePanel.RShowX = ImagePanel.RHidWidth;

                // Runs after RHidWidth and RShowX hold the new width.
                G.CGPanel.GHead.RecycleChange();

                SystemData.RightBarValue = ImagePanel.RHidWidth;
                SystemData.isChanged = true;
            }
            return false;
        }

        public bool isMouseInSide(int mX, int mY)
        {
            if (mX > SX && mX < SX + Width && mY > SY && mY < SY + Height)
                return false;
            else
                return false;
        }


        public void SizeChanged()
        {
            // 53 - 1 matches the strip's top at 52.
            Height = G.CGPanel.Height - 53 + 1;
        }

    }
}
