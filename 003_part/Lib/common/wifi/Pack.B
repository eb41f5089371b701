//[配置信息开始],
//[组件名称] ESP8266 WiFi WiFi模块,
//[仿真类型] 1,
//[语言列表] english chinese,
//[元素子项] function_void OS_init OS_init OS_init,
//[元素子项] function_void connect connect 连接服务器,
//[元素子项] function_void_int32 send send+# 发送数值+#,
//[元素子项] function_void_Cstring send_text send_text+# 发送文字+#,
//[元素子项] event receive receive 收到数据时,
//[元素子项] var_int32 data data 收到的数值,
//[配置信息结束],
//WiFi模块 (ESP8266) 的驱动: 和模块之间是以回车换行结束的 AT 指令, 透传模式: AT+CIPSTART 连接服务器之后, 发送的每一行都转给服务器.
//启动时连接. 服务器发来一行 (十进制数) 时设置事件标志的第0位, 它的数值在 data 中.
//字节的收发在 Pack/wifi_<run或sim>.txt (仿真时是虚拟机的通道2, 界面的 n_ESP8266 连接用户设置中的服务器)
{
	public uint8 OS_EventFlag;
	public int32 data;
	public 收到的数值 = data;
	int32 Number;
	[uint8*12] Digit;

	public void OS_init()
	{
		OS_EventFlag = 0;
		data = 0;
		Number = 0;
		connect();
	}
	public void connect()
	{
		SendText( "AT+CIPMODE=1\r\n" );
		SendText( "AT+CIPSTART=\"TCP\",\"www.bigiot.net\",8181\r\n" );
		SendText( "AT+CIPSEND\r\n" );
	}
	//发送一个整数 (十进制文字)
	public void send( int32 n )
	{
		int32 v;
		uint8 len;
		v = n;
		if( n < 0 ) {
			v = 0 - n;
			Tx( 0x2D );
		}
		len = 0;
		do {
			Digit[len] = (uint8)( v % 10 + 0x30 );
			v /= 10;
			len += 1;
		} while( v != 0 );
		while( len != 0 ) {
			len -= 1;
			Tx( Digit[len] );
		}
		SendText( "\r\n" );
	}
	public void send_text( ->[#.code uint8*?] s )
	{
		SendText( s );
		SendText( "\r\n" );
	}
	void SendText( ->[#.code uint8*?] s )
	{
		uint16 i;
		for( i = 0; s[i] != 0; i += 1 ) {
			Tx( s[i] );
		}
	}
	//服务器发来的一个字节: 数字计入 Number, 换行时交给事件
	void Receive( uint8 b )
	{
		if( b >= 0x30 && b <= 0x39 ) {
			Number = Number * 10 + ( b - 0x30 );
		}
		if( b == 0x0A ) {
			data = Number;
			Number = 0;
			OS_EventFlag.0(bit) = 1;
		}
	}
	public 连接服务器 = connect;
	public 发送数值_ = send;
	public 发送文字_ = send_text;
	#include "Pack/wifi_$run$.txt"
}
