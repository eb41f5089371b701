/*
 * Holds one automatic positioning rule: a NearType chosen from the Near_ constants, an offset, two
 * source UI modules, a target module and a used flag.
 */
using System.Windows.Forms;
using System.Collections; //提供对非泛型集合的接口和类，也可以参考泛型集合的System.Collections.Generic 命名空间。
using System.Resources;

namespace n_MyObjectList
{
	public class AutoLocation
	{
		public const int Near_None = 0;
		public const int Near_X = 2;
		public const int Near_Y = 3;
		public const int Near_XEnd = 4;
		public const int Near_YEnd = 5;
		public const int Near_XOffset = 6;
		public const int Near_YOffset = 7;
		public const int Near_Width = 8;
		public const int Near_Height = 9;
		public const int Near_MidX = 10;
		public const int Near_MidY = 11;
		
		public bool isUsed;
		public int Offset;
		public n_UIModule.UIModule UIModule0;
		public n_UIModule.UIModule UIModule1;
		public n_UIModule.UIModule TargetUIModule;
		public int NearType;

		/// <summary>
		/// Only NearType comes from the caller; the offset starts at zero, both source modules are
		/// null and the rule starts unused, while TargetUIModule is left unassigned.
		/// </summary>
		public AutoLocation(int vNearType)
		{
			NearType = vNearType;
			Offset = 0;
			UIModule0 = null;
			UIModule1 = null;
			isUsed = false;
		}
	}
}
