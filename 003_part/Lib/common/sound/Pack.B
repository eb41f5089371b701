//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Sound Sound 声音,
//[仿真类型] 1,
//[控件属性] button+添加声音文件,
//[语言列表] english chinese,
//[元素子项] function_void_int32 play play+# 播放第+#+个声音,
//[元素子项] function_void stop stop 停止播放,
//[配置信息结束],
//声音 (电脑端的模块): 仿真时播放 添加声音文件 选择的第几个声音文件 (模块的扩展参数, 以*分隔), 由仿真界面的宿主服务 REMO_SoundPlay, REMO_SoundStop 播放
{
	public void play( int32 n )
	{
		#.OS.REMO_SoundPlay( driver.ID, n );
	}
	public void stop()
	{
		#.OS.REMO_SoundStop( driver.ID );
	}
	public 播放第_个声音 = play;
	public 停止播放 = stop;
}
