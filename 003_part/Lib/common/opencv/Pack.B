//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] OpenCV OpenCV 视频识别,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,
//[语言列表] english chinese,
//[元素子项] var_bool exist exist 发现目标,
//[元素子项] var_int32 tx tx 目标X,
//[元素子项] var_int32 ty ty 目标Y,
//[元素子项] var_int32 tz tz 目标Z,
//[配置信息结束],
//视频识别 (电脑端的界面控件, n_SG_MyOpenCV): 读控件的寄存器 32 发现目标, 33 34 35 目标的 X Y Z
{
	public bool exist()
	{
		return #.OS.REMO_Read( driver.ID, 32 ) != 0;
	}
	public int32 tx()
	{
		return #.OS.REMO_Read( driver.ID, 33 );
	}
	public int32 ty()
	{
		return #.OS.REMO_Read( driver.ID, 34 );
	}
	public int32 tz()
	{
		return #.OS.REMO_Read( driver.ID, 35 );
	}
	public 发现目标 = exist;
	public 目标X = tx;
	public 目标Y = ty;
	public 目标Z = tz;
}
