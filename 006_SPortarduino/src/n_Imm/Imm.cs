/*
 * Turns off the input method of G.CGPanel when En is true and otherwise leaves it uncontrolled;
 * does nothing if the panel is null.
 */
namespace n_Imm
{
	using System.Windows.Forms;

	//输入法: 仿真时画布切换到英文输入, 按键才能直接送到绑定了按键的模块
	public static class Imm
	{
		public static void SetEn(bool En)
		{
			if (G.CGPanel != null) {
				G.CGPanel.ImeMode = En ? ImeMode.Off : ImeMode.NoControl;
			}
		}
	}
}
