/*
 * Reads compiler data files and shows compiler messages. OpenCompileFile reports a missing file
 * through ET and returns a bare end marker instead of content. Show appends each message to
 * Message and passes it to deleShow when the interface has set one.
 */
namespace i_Compiler
{
	using System.IO;
	using n_ET;
	using n_OS;

	//编译器的宿主服务: 读取编译器数据文件, 显示编译器内部的错误信息
	public static class Compiler
	{
		//编译器内部显示过的信息
		public static string Message = "";

		//IDE 显示信息的方法, 由界面设置
		public delegate void D_Show(string Mes);
		public static D_Show deleShow;

		//读取编译器的数据文件, 文件不存在时报错并返回空的内容
		public static string OpenCompileFile(string FilePath)
		{
			if (!File.Exists(FilePath)) {
				ET.ShowError("找不到编译器文件: " + FilePath);
				return "\n<end>";
			}
			return VIO.OpenTextFile(FilePath);
		}

		//在IDE的状态栏显示错误信息
		public static void Show(string Mes)
		{
			Message += Mes + "\n";
			if (deleShow != null) {
				deleShow(Mes);
			}
		}
	}
}
