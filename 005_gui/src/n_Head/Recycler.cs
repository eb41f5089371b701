/*
 * Shows a 100 by 100 bin icon on the panel that switches images as the pointer enters or leaves
 * it. The constructor loads both images from the resource folder under OS.SystemRoot.
 * ResetLocation, which the header labels call from SizeChanged, pins the icon to the panel bottom.
 * MouseMove updates isHighLight through isInside, and Draw picks the image from that flag. While
 * ShowMessage is set and Showed is below 4, Draw also adds a rounded hint box to the left of the
 * icon.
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
    /// 回收站
    /// </summary>
    public class Recycler
    {
        public int SX;
        private int SY;

        public int Width;
        int Height;

        public bool Visible;
        public bool isHighLight;

        private Bitmap RImage;
        private Bitmap HRImage;

        public Recycler()
        {
            // The Bitmap constructor throws if either file cannot be loaded, so both images must
            // exist at these paths.
            RImage = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S  + "Recycler"+OS.PATH_S + "Recycler.png");
            HRImage = new Bitmap(OS.SystemRoot + "Resource" + OS.PATH_S + "gui" + OS.PATH_S + "GFormControls" + OS.PATH_S + "Recycler" + OS.PATH_S + "HRecycler.png");

            SX = 10;
            SY = 50;
            Width = 100;
            Height = 100;

            Visible = true;
            isHighLight = false;

            ShowMessage = false;
            Showed = 0;
        }


        public void ResetLocation()
        {
            // Keeps the icon's bottom edge on the panel bottom; SX stays at 10 unless set from
            // outside.
            SY = G.CGPanel.Height - Height;
        }

        public bool MouseMove(int mX, int mY)
        {
            if (isInside(mX, mY))
            {
                isHighLight = true;
            }
            else
            {
                isHighLight = false;
            }

            return isHighLight;
        }

        public bool isInside(float x, float y)
        {
            // Left and top edges count as inside, while right and bottom edges do not.
            if (x >= SX && x < SX + Width && y >= SY && y < SY + Height)
            {
                return true;
            }

            return false;
        }

        public bool ShowMessage;
        public int Showed;

        public void Draw(Graphics g)
        {
            if (Visible == true)
            {
                // The hint needs both a Showed count below 4 and ShowMessage set; the icon itself
                // is drawn either way.
                if (Showed < 4)
                {
                    if (ShowMessage == true)
                    {
                        // The 200 by 50 box starts at SX - 220, ending 20 pixels left of the icon
                        // and 25 below its top. The text is centred at SX - 120, SY + 50, which is
                        // the box centre.
                        SG.MRectangle.FillRound(Color.SandyBrown, 10, 10,SX - 220, SY + 25, 200, 50);

                        SG.MRectangle.DrawRound(Color.SaddleBrown, 1, 10, 10, SX - 220, SY + 25, 200, 50);

                        SG.MString.DrawAtCenter(Language.Head_DeleteIns, Color.WhiteSmoke, 12, SX - 210 + 100 - 10, SY + 25 + 25);

                    }
                }
                
                if (isHighLight == false)
                    g.DrawImage(HRImage, SX, SY, Width, Height);
                else
                    g.DrawImage(RImage, SX, SY, Width, Height);
            }
        }
    }
}
