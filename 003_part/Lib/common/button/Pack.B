//[配置信息开始],
//[组件名称] Button Button 按键,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_run OS_run OS_run,
//[元素子项] event press_down press_down 按下时,
//[元素子项] event press_up press_up 松开时,
//[元素子项] var_bool pressed pressed 已按下,
//[配置信息结束],
//按键的驱动: 连接到主控板的一个数字针脚 (driver.K), 按下时为低电平 (仿真时从界面读取按键的状态, 模块的仿真数据0).
//每隔 OS_time 毫秒检查一次, 按下和松开时设置事件标志的第0位和第1位
{
	public uint8 OS_EventFlag;
	public const uint16 OS_time = 10;
	public bool pressed;
	public 已按下 = pressed;

	public void OS_init()
	{
		driver.K.set_input();
		pressed = false;
		OS_EventFlag = 0;
	}
	public void OS_run()
	{
		bool d;
		d = Down();
		if( d && !pressed ) {
			OS_EventFlag.0(bit) = 1;
		}
		if( !d && pressed ) {
			OS_EventFlag.1(bit) = 1;
		}
		pressed = d;
	}
	#include "Pack/key_$run$.txt"
}
