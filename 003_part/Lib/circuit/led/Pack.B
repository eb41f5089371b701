//[配置信息开始],
//[组件名称] C_LED LED 发光二极管,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_run OS_run OS_run,
//[配置信息结束],
//电路中的发光二极管 (电路元件 LED): 端口1为正极. 电流 (元件的端口2电流, 毫安) 大于0.05时点亮 (模块的仿真数据0),
//电流越大越亮: 灯的颜色 (仿真数据3) 为红色, 亮度 55 + 电流*40, 最大255
{
	public const uint16 OS_time = 10;

	public void OS_run()
	{
		fix c;
		int32 r;
		c = #.SYS_CTCOM.ElmList[driver.CC_ID][7];
		if( c > 0.05 ) {
			r = 55 + (int32)(c * 40);
			if( r > 255 ) {
				r = 255;
			}
			#.OS.REMO_ModuleWrite( driver.ID * 65536 + 3, r * 65536 );
			#.OS.REMO_ModuleWrite( driver.ID * 65536, 1 );
		}
		else {
			#.OS.REMO_ModuleWrite( driver.ID * 65536, 0 );
		}
	}
}
