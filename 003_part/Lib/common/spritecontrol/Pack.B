//[配置信息开始],
//[组件文件] Module.M,
//[组件名称] Sprite Sprite 角色控件,
//[仿真类型] 1,
//[控件属性] 边框颜色,button+设置图片,
//[语言列表] english chinese,
//[元素子项] function_void_int32 set_x set_x+# 设置X坐标为+#,
//[元素子项] function_void_int32 set_y set_y+# 设置Y坐标为+#,
//[元素子项] var_int32 x x X坐标,
//[元素子项] var_int32 y y Y坐标,
//[配置信息结束],
//角色控件 (电脑端的界面控件, n_SG_MySprite): 读写控件的寄存器 1 2 (X 坐标和向上为正的 Y 坐标)
{
	public void set_x( int32 v )
	{
		#.OS.REMO_Write( driver.ID, 1, v );
	}
	public void set_y( int32 v )
	{
		#.OS.REMO_Write( driver.ID, 2, v );
	}
	public int32 x()
	{
		return #.OS.REMO_Read( driver.ID, 1 );
	}
	public int32 y()
	{
		return #.OS.REMO_Read( driver.ID, 2 );
	}
	public 设置X坐标为_ = set_x;
	public 设置Y坐标为_ = set_y;
	public X坐标 = x;
	public Y坐标 = y;
}
