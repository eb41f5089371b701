/*
 * Holds the virtual control currently selected in the designer; Init clears it to null.
 */
namespace n_M
{
	//虚拟控件设计时的公共状态
	public static class M
	{
		//设计界面中当前选中的虚拟控件
		public static n_SG_MyControl.MyControl SelectedObj;

		public static void Init()
		{
			SelectedObj = null;
		}
	}
}
