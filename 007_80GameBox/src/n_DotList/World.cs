using System.Drawing;

namespace n_DotList
{
    //点阵列表: Map.cs 在根地图上绘制它并把根地图上的鼠标按下交给它, GPanel 显示绘制的次数.
    //程序中没有说明点阵的内容, 这里只记录绘制的次数
    public static class World
    {
        //绘制的次数
        public static int Tick;

        public static void Init(Bitmap RootImg)
        {
            Tick = 0;
        }

        //x,y 为世界坐标
        public static void MouseDown(long x, long y)
        {
        }

        //x,y,w,h 为根地图在屏幕上的区域
        public static void Draw(Graphics g, float x, float y, float w, float h)
        {
            Tick++;
        }
    }
}
