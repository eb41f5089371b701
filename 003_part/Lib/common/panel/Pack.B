//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Panel Panel 面板,
//[仿真类型] 1,
//[控件属性] 背景颜色,边框颜色,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_run OS_run OS_run,
//[元素子项] event press_down press_down 按下时,
//[元素子项] event press_up press_up 松开时,
//[元素子项] var_bool pressed pressed 已按下,
//[元素子项] var_int32 mouse_x mouse_x 鼠标X,
//[元素子项] var_int32 mouse_y mouse_y 鼠标Y,
//[配置信息结束],
//面板 (电脑端的界面控件, n_SG_MyPanel): 读控件的寄存器 32 鼠标已按下, 33 34 鼠标在面板中的 X Y (Y 向上为正).
//每隔 OS_time 毫秒读一次按下的状态, 按下和松开时设置事件标志的第0位和第1位
{
	public uint8 OS_EventFlag;
	public const uint16 OS_time = 20;
	public bool pressed;

	public void OS_init()
	{
		pressed = false;
		OS_EventFlag = 0;
	}
	public void OS_run()
	{
		bool d;
		d = #.OS.REMO_Read( driver.ID, 32 ) != 0;
		if( d && !pressed ) {
			OS_EventFlag.0(bit) = 1;
		}
		if( !d && pressed ) {
			OS_EventFlag.1(bit) = 1;
		}
		pressed = d;
	}
	public int32 mouse_x()
	{
		return #.OS.REMO_Read( driver.ID, 33 );
	}
	public int32 mouse_y()
	{
		return #.OS.REMO_Read( driver.ID, 34 );
	}
	public 已按下 = pressed;
	public 鼠标X = mouse_x;
	public 鼠标Y = mouse_y;
}
