/*
 * Turns a root map image into a grid of dots and draws them scaled onto any screen rectangle. Init
 * must run before Draw. It samples the centre pixel of each 10×10 cell and records the cell when
 * that pixel differs from the top-left one. Draw counts its calls in Tick and paints a gray
 * ellipse for each recorded cell. MouseDown has an empty body.
 */
using System.Drawing;

namespace n_DotList
{
    //点阵列表: 根地图的图片按格子分成点, 不是背景色的格子是一个点; Map.cs 在根地图上绘制它并把根地图上的鼠标按下交给它,
    //GPanel 显示绘制的次数. 程序中没有说明点击点阵时做什么
    public static class World
    {
        //绘制的次数
        public static int Tick;

        //格子的大小 (根地图图片的像素)
        const int Cell = 10;

        //每个点所在的格子, 点的个数, 根地图图片的大小
        static int[] DotX, DotY;
        public static int DotNumber;
        static int ImgWidth, ImgHeight;

        //格子中间的像素和图片左上角 (背景色) 不同时, 这个格子是一个点
        public static void Init(Bitmap RootImg)
        {
            Tick = 0;
            DotNumber = 0;
            ImgWidth = RootImg.Width;
            ImgHeight = RootImg.Height;
            // One slot per full cell, so even an image with no background pixels fits. Partial
            // cells at the right and bottom edges are ignored. Example: a 105×48 image gives 10×4
            // = 40 slots.
            DotX = new int[(ImgWidth / Cell) * (ImgHeight / Cell)];
            DotY = new int[DotX.Length];
            int Back = RootImg.GetPixel(0, 0).ToArgb();
            for (int i = 0; i < ImgWidth / Cell; i++)
            {
                for (int j = 0; j < ImgHeight / Cell; j++)
                {
                    if (RootImg.GetPixel(i * Cell + Cell / 2, j * Cell + Cell / 2).ToArgb() != Back)
                    {
                        DotX[DotNumber] = i;
                        DotY[DotNumber] = j;
                        DotNumber++;
                    }
                }
            }
        }

        //x,y 为世界坐标
        public static void MouseDown(long x, long y)
        {
        }

        //x,y,w,h 为根地图在屏幕上的区域
        public static void Draw(Graphics g, float x, float y, float w, float h)
        {
            Tick++;
            // Screen size of one cell. Example: w = 400 over a 200-pixel-wide image gives cw = 20.
            float cw = w * Cell / ImgWidth;
            float ch = h * Cell / ImgHeight;
            for (int i = 0; i < DotNumber; i++)
            {
                // Each ellipse is half a cell in size and starts a quarter cell in, so it is
                // centred in its cell.
                g.FillEllipse(Brushes.Gray, x + DotX[i] * cw + cw / 4, y + DotY[i] * ch + ch / 4, cw / 2, ch / 2);
            }
        }
    }
}
