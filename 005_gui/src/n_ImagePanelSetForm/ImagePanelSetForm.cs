namespace n_ImagePanelSetForm
{
	//图片面板控件的扩展参数设置窗口 (图片路径等)
	public class ImagePanelSetForm : n_TextForm.TextForm
	{
		/// <summary>
		/// The dialog comes entirely from the TextForm base, with this title and the flag true.
		/// </summary>
		public ImagePanelSetForm() : base("图片面板设置", true)
		{
		}
	}
}
