/*
 * Pin-binding form: a TextForm opened with that title and false as its second argument.
 */
namespace n_PinForm
{
	//引脚输入/输出模块绑定的主板引脚
	public class PinForm : n_TextForm.TextForm
	{
		public PinForm() : base("引脚绑定", false)
		{
		}
	}
}
