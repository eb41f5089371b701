//[配置信息开始],
//[组件名称] Sprite Sprite 精灵,
//[仿真类型] 1,
//[S_Image] ModuleLib sim/sprite/sprite.png,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void OS_run OS_run OS_run,
//[元素子项] function_void_int32 setx setx+# X坐标设为+#,
//[元素子项] function_void_int32 sety sety+# Y坐标设为+#,
//[元素子项] function_void_int32 setangle setangle+# 角度设为+#,
//[元素子项] function_void_int32 forward forward+# 前进+#,
//[元素子项] function_void_int32 setimage setimage+# 图片设为+#,
//[元素子项] event hit hit 碰到时,
//[元素子项] event out out 离开画面时,
//[元素子项] var_int32 x x X坐标,
//[元素子项] var_int32 y y Y坐标,
//[配置信息结束],
//精灵 (仿真场景中的角色, SYS_Sprite): 仿真时在场景窗口中显示为一张图片 (模块的 [S_Image]), 可以移动和旋转.
//驱动通过系统的 REMO_ModuleWrite/REMO_ModuleRead 读写场景中它的寄存器 (见 n_Sprite.Sprite, 坐标和角度为实际值*1024):
//1 X坐标, 2 Y坐标 (向上为正), 16 角度, 19 图片序号, 21 沿角度方向前进, 14 事件 (0x01 碰到地图, 0x20 碰到其他角色, 0x400 离开画面);
//每隔 OS_time 毫秒读回坐标和事件, 出现新的碰撞或者离开画面时设置事件标志的第0位或第1位
{
	public uint8 OS_EventFlag;
	public const uint16 OS_time = 20;
	public int32 x;
	public int32 y;
	public X坐标 = x;
	public Y坐标 = y;
	int32 last;
	//事件任务的序号 (界面生成的事件代码告诉角色)
	public uint8 EventID;

	public void OS_init()
	{
		OS_EventFlag = 0;
		last = 0;
	}
	public void OS_run()
	{
		int32 e;
		e = Read( 14 );
		x = Read( 1 ) / 1024;
		y = Read( 2 ) / 1024;
		if( ( e & 0x21 ) != 0 && ( last & 0x21 ) == 0 ) {
			OS_EventFlag.0(bit) = 1;
		}
		if( ( e & 0x0400 ) != 0 && ( last & 0x0400 ) == 0 ) {
			OS_EventFlag.1(bit) = 1;
		}
		last = e;
	}
	public void setx( int32 v )
	{
		Write( 1, v * 1024 );
	}
	public void sety( int32 v )
	{
		Write( 2, v * 1024 );
	}
	public void setangle( int32 v )
	{
		Write( 16, v * 1024 );
	}
	public void forward( int32 v )
	{
		Write( 21, v * 1024 );
	}
	public void setimage( int32 v )
	{
		Write( 19, v );
	}
	public void setid( uint8 id )
	{
		EventID = id;
	}
	int32 Read( int32 a )
	{
		return #.OS.REMO_ModuleRead( driver.ID * 65536 + a );
	}
	void Write( int32 a, int32 v )
	{
		#.OS.REMO_ModuleWrite( driver.ID * 65536 + a, v );
	}
	public X坐标设为_ = setx;
	public Y坐标设为_ = sety;
	public 角度设为_ = setangle;
	public 前进_ = forward;
	public 图片设为_ = setimage;
	public 设置事件ID_ = setid;
}
