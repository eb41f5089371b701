//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] BitmapBox BitmapBox 点阵屏,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,
//[语言列表] english chinese,
//[元素子项] function_void clear clear 清空,
//[元素子项] function_void_int32_int32 light light+#+# 点亮第+#+列第+#+行,
//[元素子项] function_void_int32_int32 dark dark+#+# 熄灭第+#+列第+#+行,
//[配置信息结束],
//点阵屏 (电脑端的界面控件, n_SG_MyBitmapBox): 每列每8行 (一页) 是一个字节, 最低位在上.
//命令17 清空; 命令19 [列低,列高,页] 选择字节, 之后读寄存器16 得到它; 命令18 [列低,列高,页,字节] 写入
{
	public void clear()
	{
		#.OS.REMO_Write( driver.ID, 17, 0 );
	}
	public void light( int32 x, int32 y )
	{
		int32 a;
		a = x + ( y / 8 ) * 65536;
		#.OS.REMO_Write( driver.ID, 19, a );
		#.OS.REMO_Write( driver.ID, 18, a + ( ( #.OS.REMO_Read( driver.ID, 16 ) | ( 1 << ( y % 8 ) ) ) << 24 ) );
	}
	public void dark( int32 x, int32 y )
	{
		int32 a;
		a = x + ( y / 8 ) * 65536;
		#.OS.REMO_Write( driver.ID, 19, a );
		#.OS.REMO_Write( driver.ID, 18, a + ( ( #.OS.REMO_Read( driver.ID, 16 ) & ~( 1 << ( y % 8 ) ) ) << 24 ) );
	}
	public 清空 = clear;
	public 点亮第_列第_行 = light;
	public 熄灭第_列第_行 = dark;
}
