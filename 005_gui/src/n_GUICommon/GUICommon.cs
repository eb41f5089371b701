/*
 * Finds the next free instruction name. With @3 and @7 on the canvas it returns @8; with none, @1.
 * Names that are not numbers are skipped.
 */
namespace n_GUICommon
{
	using System;
	using n_ImagePanel;
	using n_MyObject;

	public static class GUICommon
	{
		//指令的内部名称为 @序号, 返回比画布上已用的序号都大的序号
		public static string SearchName(ImagePanel p)
		{
			int n = 1;
			foreach (MyObject mo in p.myModuleList) {
				if (mo.Name != null && mo.Name.StartsWith("@")) {
					int v;
					if (int.TryParse(mo.Name.Substring(1), out v) && v >= n) {
						n = v + 1;
					}
				}
			}
			return "@" + n;
		}
	}
}
