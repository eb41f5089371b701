//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] WaveBox WaveBox 波形图,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,
//[语言列表] english chinese,
//[元素子项] function_void_int32 add add+# 添加数值+#,
//[元素子项] function_void_int32 channel channel+# 选择通道+#,
//[配置信息结束],
//波形图 (电脑端的界面控件, n_SG_MyWaveBox): 命令32 在当前通道的曲线上添加一个数值, 命令33 选择通道 (1-3)
{
	public void add( int32 v )
	{
		#.OS.REMO_Write( driver.ID, 32, v );
	}
	public void channel( int32 c )
	{
		#.OS.REMO_Write( driver.ID, 33, c );
	}
	public 添加数值_ = add;
	public 选择通道_ = channel;
}
