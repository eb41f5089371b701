/*
 * Converts between world coordinates and screen coordinates measured from the panel centre, using
 * the camera position and StdDis from GPanel. GetFZTrans gives the world-to-screen scale at depth
 * z. GetWorldTrans applies the reciprocal of that scale around the camera centre.
 */
using System;
using n_GPanel;

namespace n_Trans
{
    //摄像机坐标变换: 屏幕坐标(相对于面板中心) 和 世界坐标 之间的换算
    public static class Trans
    {
        //世界坐标到屏幕坐标的缩放系数, z为物体所在的深度
        public static double GetFZTrans(double z)
        {
            double ZDis = z - GPanel.CamZ;
            // Clamps near-zero distances to 1, so a z equal to CamZ gives a scale of StdDis.
            if (Math.Abs(ZDis) < 1)
            {
                ZDis = 1;
            }
            return GPanel.StdDis / ZDis;
        }

        //屏幕坐标(sx,sy 相对于面板中心)转换为深度z处的世界坐标
        public static void GetWorldTrans(double sx, double sy, double z, out double x, out double y)
        {
            double k = (z - GPanel.CamZ) / GPanel.StdDis;
            x = GPanel.CamMidX + sx * k;
            y = GPanel.CamMidY + sy * k;
        }
    }
}
