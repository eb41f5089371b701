//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Keyboard Keyboard 键盘,
//[仿真类型] 1,
//[控件属性] button+设置按键,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_run OS_run OS_run,
//[元素子项] event key_down key_down 按下时,
//[元素子项] event key_up key_up 松开时,
//[元素子项] event key_hold key_hold 按住时,
//[配置信息结束],
//键盘 (电脑端的界面控件, n_SG_MyKeyBoard): 监听设置按键窗口给出的按键 (driver.Extend: "按键 触发间隔毫秒").
//开始时: 命令16 "0 按键" 登记按键, 寄存器32 为按住时每隔几个节拍 (40毫秒) 报告一次, 命令34 开始监听.
//仿真时这个键的按下, 松开, 按住 由控件发来事件帧 (标志 1, 2, 4), 每隔 OS_time 毫秒取出, 就是事件标志的第0, 1, 2位
{
	public uint8 OS_EventFlag;
	public const uint16 OS_time = 10;

	public void OS_init()
	{
		uint8 n;
		uint8 i;
		int32 t;
		OS_EventFlag = 0;
		if( driver.Extend[0] == 0 ) {
			return;
		}
		n = 0;
		while( driver.Extend[n] != 0x20 ) {
			n += 1;
		}
		#.OS.REMO_SendByte( 0x55 );
		#.OS.REMO_SendByte( n + 5 );
		#.OS.REMO_SendByte( 16 );
		#.OS.REMO_SendByte( driver.ID );
		#.OS.REMO_SendByte( 0x30 );
		#.OS.REMO_SendByte( 0x20 );
		for( i = 0; i < n; i += 1 ) {
			#.OS.REMO_SendByte( driver.Extend[i] );
		}
		#.OS.REMO_SendByte( 0 );
		#.OS.REMO_SendByte( 0 );
		t = 0;
		for( i = n + 1; driver.Extend[i] != 0; i += 1 ) {
			t = t * 10 + driver.Extend[i] - 0x30;
		}
		#.OS.REMO_Write( driver.ID, 32, t / 40 );
		#.OS.REMO_Write( driver.ID, 34, 0 );
	}
	public void OS_run()
	{
		OS_EventFlag |= #.OS.REMO_Event( driver.ID );
	}
}
