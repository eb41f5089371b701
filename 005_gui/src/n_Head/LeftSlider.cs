/*
 * Paints and drives the vertical drag strip just right of the left bar. MouseDown starts a drag
 * only while ModuleDetail.ShowDetail is off and the previous MouseMove found the pointer over the
 * strip. MouseMove then maps the pointer X to Head.HidWidth and Head.ShowX and saves the width to
 * SystemData.LeftBarValue, and MouseUp ends the drag. Draw recomputes SX from Head.ShowX on every
 * paint and SizeChanged sets Height, so hit tests are right only after both have run.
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
    /// 左边滑动条
    /// </summary>
    public class LeftSlider
    {
        private int SX, SY, Width, Height;

        const int SlideWidth = 8;

        private bool isMousePress;
        private bool isMouseOn;

        public LeftSlider()
        {
            SX =0;
            SY = 52;
            Width =SlideWidth;

            isMousePress = false;
            isMouseOn = false;
        }


        public void Draw(Graphics g)
        {
            if (ModuleDetail.ShowDetail)
                return;

            // With ShowX 0 the strip starts at x 211; a negative ShowX moves it left together with
            // the bar.
            SX = 210 + Head.ShowX + 1;
            if(isMousePress==true)
            {
                g.FillRectangle(Brushes.Chocolate, SX, SY, Width, Height);
                g.DrawRectangle(Pens.Black, SX, SY, Width, Height);
            }
            else if (isMouseOn==true)
            {
                g.FillRectangle(Brushes.SandyBrown, SX, SY, Width, Height);
                g.DrawRectangle(Pens.OrangeRed, SX, SY, Width, Height);


                int mX;
                mX = 210 + Head.ShowX + 10;
                g.DrawString("<- 鼠标拖动左侧的橙色竖条, 可调节左边栏的默认位置", GUIset.Font12, Brushes.SlateGray, mX,Height + SY-30);
            }
            else
            {
                g.FillRectangle(GUIset.BackBrush, SX, SY, Width, Height);

                g.DrawRectangle(Pens.Silver, SX, SY, Width, Height);

            }
        }

        public bool MouseDown(int mX, int mY)
        {
            if (ModuleDetail.ShowDetail)
                return false;

            // Hover state comes from the last MouseMove, so a press with no earlier move over the
            // strip is ignored.
            if (isMouseOn == false)
                return false;

            isMousePress = true;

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
                // Subtracting 4 keeps the 8 pixel strip roughly centred on the pointer, because
                // Draw then puts SX at mX - 3.
                Head.HidWidth = mX - 4;
                if (Head.HidWidth < 2)
                    Head.HidWidth = 2;
                if (Head.HidWidth > 210)
                    Head.HidWidth = 210;

                // Example: HidWidth 150 gives ShowX -60, so Draw places the strip at 210 - 60 + 1
                // = 151.
                Head.ShowX = 0 - (210 - Head.HidWidth);
                SystemData.LeftBarValue = Head.HidWidth;

                SystemData.isChanged = true;
            }
            return isMouseOn;
        }

        public bool isMouseInSide(int mX, int mY)
        {
            if (mX > SX && mX < SX + Width && mY > SY && mY < SY + Height)
                return true;
            else
                return false;
        }


        public void SizeChanged()
        { 
            // The strip runs from SY 52 down to the panel bottom.
            Height =G.CGPanel.Height - 53 + 1;

        }

    }
}
