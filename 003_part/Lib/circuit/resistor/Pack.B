//[配置信息开始],
//[组件名称] C_Resister Resistor 电阻,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] linkconst_fix_1_千欧 R R 阻值,
//[配置信息结束],
//电路中的电阻 (电路元件 Resister): 阻值 (画布上的参数, 单位千欧) 为元件参数1
{
	public void OS_init()
	{
		#.SYS_CTCOM.ElmList[driver.CC_ID][1] = 阻值;
	}
}
