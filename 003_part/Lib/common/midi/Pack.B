//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] MIDI MIDI 音乐,
//[仿真类型] 1,
//[控件属性] button+选择音色,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void_int32 set_timbre set_timbre+# 设置音色为+#,
//[元素子项] function_void_int32 play play+# 演奏音符+#,
//[元素子项] function_void stop stop 停止演奏,
//[配置信息结束],
//音乐 (电脑端的界面控件, n_SG_MyMIDI): 在电脑的 MIDI 设备的通道1 上演奏.
//命令1 [通道,音色] 设置音色, 命令2 [通道,音符,力度] 演奏 (先停止这个通道上的前一个音), 命令3 [通道] 停止;
//开始时设置选择音色窗口给出的音色 (driver.Extend, 十进制数)
{
	public void OS_init()
	{
		uint8 i;
		int32 t;
		if( driver.Extend[0] == 0 ) {
			return;
		}
		t = 0;
		for( i = 0; driver.Extend[i] != 0; i += 1 ) {
			t = t * 10 + driver.Extend[i] - 0x30;
		}
		set_timbre( t );
	}
	public void set_timbre( int32 t )
	{
		#.OS.REMO_Write( driver.ID, 1, 1 + t * 256 );
	}
	public void play( int32 n )
	{
		#.OS.REMO_Write( driver.ID, 2, 1 + n * 256 + 100 * 65536 );
	}
	public void stop()
	{
		#.OS.REMO_Write( driver.ID, 3, 1 );
	}
	public 设置音色为_ = set_timbre;
	public 演奏音符_ = play;
	public 停止演奏 = stop;
}
