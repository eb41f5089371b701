//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Label Label 标签,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,文字,
//[语言列表] english chinese,
//[元素子项] function_void_int32 show show+# 显示数值+#,
//[配置信息结束],
//标签 (电脑端的界面控件): 仿真时是画布上模块位置的虚拟标签, 驱动通过系统的 REMO_SendByte 向它发送数据帧
//55 N 命令 ID 数据 00 (见 n_Linker), ID 为界面生成的 driver.ID; 命令16 设置显示的文字 (以0结尾的GBK字符串)
{
	[uint8*12] Digit;

	//显示一个整数 (十进制文字)
	public void show( int32 n )
	{
		int32 v;
		uint8 len;
		v = n;
		if( n < 0 ) {
			v = 0 - n;
		}
		len = 0;
		do {
			Digit[len] = (uint8)( v % 10 + 0x30 );
			v /= 10;
			len += 1;
		} while( v != 0 );
		if( n < 0 ) {
			Digit[len] = 0x2D;
			len += 1;
		}
		#.OS.REMO_SendByte( 0x55 );
		#.OS.REMO_SendByte( len + 3 );
		#.OS.REMO_SendByte( 16 );
		#.OS.REMO_SendByte( driver.ID );
		while( len != 0 ) {
			len -= 1;
			#.OS.REMO_SendByte( Digit[len] );
		}
		#.OS.REMO_SendByte( 0 );
		#.OS.REMO_SendByte( 0 );
	}
	public 显示数值_ = show;
}
