/*
 * A TextForm titled for control settings; all behaviour comes from the base class.
 */
namespace n_ControlSetForm
{
	//界面控件的扩展参数设置窗口
	public class ControlSetForm : n_TextForm.TextForm
	{
		public ControlSetForm() : base("控件设置", true)
		{
		}
	}
}
