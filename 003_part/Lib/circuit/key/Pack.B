//[配置信息开始],
//[组件名称] C_Key Key 开关,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_run OS_run OS_run,
//[配置信息结束],
//电路中的按键开关 (电路元件 Key): 仿真时按下画布上的按键 (模块的仿真数据0) 接通两个端口, 元件参数1 大于0.5 为接通
{
	public const uint16 OS_time = 10;

	public void OS_run()
	{
		#.SYS_CTCOM.ElmList[driver.CC_ID][1] = (fix)#.OS.REMO_ModuleRead( driver.ID * 65536 );
	}
}
