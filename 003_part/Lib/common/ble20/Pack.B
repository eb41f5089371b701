//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Ble20 Ble20 蓝牙,
//[仿真类型] 1,
//[控件属性] 背景颜色,文字颜色,
//[语言列表] english chinese,
//[元素子项] function_void_int32 send send+# 发送+#,
//[元素子项] var_int32 number number 收到的字节数,
//[元素子项] function_int32 read read 读取一个字节,
//[配置信息结束],
//蓝牙2.0 (电脑端的界面控件, n_SG_MyBle20): 命令17 发送一个字节; 读控件的寄存器 33 收到的字节数, 32 取出收到的下一个字节
{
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
	public 发送_ = send;
	public 收到的字节数 = number;
	public 读取一个字节 = read;
}
