//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] SerialPort SerialPort 串口,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,文字,
//[语言列表] english chinese,
//[元素子项] function_void open open 打开串口,
//[元素子项] function_void_int32 set_baud set_baud+# 设置波特率为+#,
//[元素子项] function_void_int32 send send+# 发送+#,
//[元素子项] var_int32 number number 收到的字节数,
//[元素子项] function_int32 read read 读取一个字节,
//[配置信息结束],
//串口 (电脑端的界面控件, n_SG_MySerialPort): 电脑上的串口, 名称是模块的文字 (driver.Text, 如 /dev/ttyUSB0 或 COM3).
//命令16 打开 (以0结尾的名称), 命令18 设置波特率, 命令17 发送一个字节; 读控件的寄存器 33 收到的字节数, 32 取出收到的下一个字节
{
	public void open()
	{
		uint8 n;
		uint8 i;
		n = 0;
		while( driver.Text[n] != 0 ) {
			n += 1;
		}
		#.OS.REMO_SendByte( 0x55 );
		#.OS.REMO_SendByte( n + 3 );
		#.OS.REMO_SendByte( 16 );
		#.OS.REMO_SendByte( driver.ID );
		for( i = 0; i <= n; i += 1 ) {
			#.OS.REMO_SendByte( driver.Text[i] );
		}
		#.OS.REMO_SendByte( 0 );
	}
	public void set_baud( int32 b )
	{
		#.OS.REMO_Write( driver.ID, 18, b );
	}
	public void send( int32 b )
	{
		#.OS.REMO_Write( driver.ID, 17, b );
	}
	public int32 number()
	{
		return #.OS.REMO_Read( driver.ID, 33 );
	}
	public int32 read()
	{
		return #.OS.REMO_Read( driver.ID, 32 );
	}
	public 打开串口 = open;
	public 设置波特率为_ = set_baud;
	public 发送_ = send;
	public 收到的字节数 = number;
	public 读取一个字节 = read;
}
