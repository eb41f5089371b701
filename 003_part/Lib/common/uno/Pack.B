//[配置信息开始],
//[组件名称] Arduino Controller 主控板,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[配置信息结束],
//主控板的驱动: 数字针脚 D2..D13, A0, A1 是它的元件 (set_output, set_input, write, read), 芯片相关的部分在 Pack/<芯片>.txt
{
	#include "Pack/$chip$.txt"
}
