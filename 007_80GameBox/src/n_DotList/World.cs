using System;
using System.Drawing;
using n_Trans;
using n_mainForm;

namespace n_DotList
{
    //点阵列表: 根地图的图片上每个像素是一个点, 在根地图上按下鼠标时点亮(或熄灭)该点
    public static class World
    {
        //绘制的次数
        public static int Tick;

        static int ImgWidth;
        static int ImgHeight;

        //点亮的点, 图片像素坐标
        static int[] DotX;
        static int[] DotY;
        static int DotLength;

        //最近一次绘制时根地图的世界坐标范围
        static bool isDrawn;
        static double Left;
        static double Top;
        static double Right;
        static double Bottom;

        static SolidBrush DotBrush;

        public static void Init(Bitmap RootImg)
        {
            ImgWidth = RootImg.Width;
            ImgHeight = RootImg.Height;

            DotX = new int[100];
            DotY = new int[100];
            DotLength = 0;

            isDrawn = false;
            Tick = 0;
            DotBrush = new SolidBrush(Color.FromArgb(200, 255, 69, 0));
        }

        //x,y 为世界坐标
        public static void MouseDown(long x, long y)
        {
            if (!isDrawn || x < Left || x >= Right || y < Top || y >= Bottom)
            {
                return;
            }
            int dx = (int)((x - Left) * ImgWidth / (Right - Left));
            int dy = (int)((y - Top) * ImgHeight / (Bottom - Top));

            //已点亮的点熄灭
            for (int i = 0; i < DotLength; i++)
            {
                if (DotX[i] == dx && DotY[i] == dy)
                {
                    DotLength--;
                    DotX[i] = DotX[DotLength];
                    DotY[i] = DotY[DotLength];
                    return;
                }
            }
            if (DotLength == DotX.Length)
            {
                Array.Resize(ref DotX, DotLength * 2);
                Array.Resize(ref DotY, DotLength * 2);
            }
            DotX[DotLength] = dx;
            DotY[DotLength] = dy;
            DotLength++;
        }

        //x,y,w,h 为根地图在屏幕上的区域
        public static void Draw(Graphics g, float x, float y, float w, float h)
        {
            Tick++;

            int pw = MainForm.myGPanel.Width;
            int ph = MainForm.myGPanel.Height;
            Trans.GetWorldTrans(x - pw / 2, y - ph / 2, 0, out Left, out Top);
            Trans.GetWorldTrans(x + w - pw / 2, y + h - ph / 2, 0, out Right, out Bottom);
            isDrawn = true;

            float dw = w / ImgWidth;
            float dh = h / ImgHeight;
            for (int i = 0; i < DotLength; i++)
            {
                g.FillRectangle(DotBrush, x + DotX[i] * dw, y + DotY[i] * dh, Math.Max(dw, 2), Math.Max(dh, 2));
            }
        }
    }
}
