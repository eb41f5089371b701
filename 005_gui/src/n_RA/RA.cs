using System;

namespace n_RA
{
	//角度和坐标的换算, 角度单位为度; 屏幕坐标的Y轴向下, 角度逆时针为正 (90度朝上)
	public static class RA
	{
		//沿角度 angle 走 r 的距离, 得到的XY偏移
		public static void GetXY(out float x, out float y, float angle, float r)
		{
			double a = angle * Math.PI / 180;
			x = (float)(r * Math.Cos(a));
			y = (float)(-r * Math.Sin(a));
		}

		//XY偏移对应的距离, 同时得到角度 (GetXY 的反运算)
		public static float GetR(out float angle, float x, float y)
		{
			angle = (float)(Math.Atan2(-y, x) * 180 / Math.PI);
			return (float)Math.Sqrt(x * x + y * y);
		}

		//把向量 (x,y) 按角度 angle 旋转, 和 SObject 里的物体旋转方向相同
		public static void GetRolXY(out float ox, out float oy, float x, float y, float angle)
		{
			double a = angle * Math.PI / 180;
			double cos = Math.Cos(a);
			double sin = Math.Sin(a);
			ox = (float)(x * cos + y * sin);
			oy = (float)(-x * sin + y * cos);
		}
	}
}
