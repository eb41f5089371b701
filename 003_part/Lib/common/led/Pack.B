//[配置信息开始],
//[组件名称] LED LED LED灯,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void light light 点亮,
//[元素子项] function_void close close 熄灭,
//[元素子项] function_void_int32 set set+# 设置亮度为+#,
//[元素子项] linkconst_int32_100 time time 闪烁时间,
//[配置信息结束],
//LED灯的驱动: 连接到主控板的一个数字针脚 (driver.D), 高电平点亮; 亮度只区分亮灭 (大于0为亮).
//每次改变后把针脚的电平告诉仿真界面 (模块的仿真数据0, 画布上的指示灯)
{
	public void OS_init()
	{
		driver.D.set_output();
		close();
	}
	public void light()
	{
		driver.D.write( 1 );
		Show();
	}
	public void close()
	{
		driver.D.write( 0 );
		Show();
	}
	public void set( int32 v )
	{
		if( v > 0 ) {
			light();
		}
		else {
			close();
		}
	}
	void Show()
	{
		#.OS.REMO_ModuleWrite( driver.ID * 65536, driver.D.read() );
	}
	public 点亮 = light;
	public 熄灭 = close;
	public 设置亮度为_ = set;
}
