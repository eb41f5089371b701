//[配置信息开始],
//[组件名称] C_Power Power 电源,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[配置信息结束],
//电路中的电源 (电路元件 Power): 端口1为正极, 端口2为负极; 电压5伏 (元件参数1, 单位毫伏)
{
	public void OS_init()
	{
		#.SYS_CTCOM.ElmList[driver.CC_ID][1] = 5000.0;
	}
}
