using System;
using System.Collections.Generic;
using System.Threading;
using n_AddressList;
using n_Config;
using n_Decode;
using n_ET;
using n_FunctionList;
using n_FunctionNode;
using n_Interface;
using n_VdataList;
using n_VdataNode;
using n_VM;
using Xunit;

namespace linkboy.Tests
{
	//手写的VM程序(f_0 为起始函数)经 Box 加上启动代码, 中断向量和常量数据, 由 Decode 汇编, 在 AVM 上运行
	public class VmTests
	{
		static void Start(string program, string[] codeData, params int[] vectorAndFunction)
		{
			Config.Init();
			ET.Clear();
			i_Compiler.Compiler.Message = "";
			Config.SetCPU("VM");
			FunctionList.Init();
			for (int i = 0; i < 4; i++)
				FunctionList.Add(new FunctionNode("public", "real", "", "void", "#.f" + i, null, 0, null));
			Config.SetStartFunction(0);
			n_VarList.VarList.Init();
			VdataList.Init();
			VdataList.Add(new VdataNode("public", "real", "#.base", "uint8", "uint16", null, true, 0, 0xFFFF, null));
			VdataList.Add(new VdataNode("public", "real", "#.code", "uint8", "uint16", null, true, 160, 0xFFFF, null));
			AddressList.Reset();
			AddressList.StaticMaxAddr[0] = 999;	//静态变量在 1000 以下, 堆栈从 1000 开始
			n_Interrupt.Interrupt.Reset();
			for (int i = 0; i < vectorAndFunction.Length; i += 2)
				n_Interrupt.Interrupt.Add(vectorAndFunction[i], vectorAndFunction[i + 1]);
			n_CodeData.CodeData.Reset(1);
			foreach (string d in codeData)
				n_CodeData.CodeData.Add(d);
			n_Box.Box.LoadFile();
			Decode.Assemble(n_Box.Box.OncePack(program, 0));
			Assert.False(ET.isErrors(), i_Compiler.Compiler.Message);
			AVM.Init();
			VM.Init();
			AVM.Run(Decode.ByteCodeList, Decode.BCLength);
		}

		static byte[] Wait()
		{
			for (int i = 0; i < 500 && AVM.isRunning; i++)
				Thread.Sleep(10);
			Assert.False(AVM.isRunning);
			return VM.BASE;
		}

		static int I32(byte[] m, int a) { return BitConverter.ToInt32(m, a); }

		[Fact]
		public void ArithmeticInEveryWidthAndALoop()
		{
			Start(@"标号 f_0
读 A uint8 #200
读 B uint8 #100
加 uint8
写 A uint8 100
读 A int16 #-300
读 B int16 #3
乘 int16
写 A int16 102
读 A int16 102
读 B uint16 102
写 A int32 104
写 B int32 108
读 A int32 #-7
读 B int32 #2
除 int32
写 A int32 112
读 A uint32 #0xFFFFFFF9
除 uint32
写 A int32 116
读 A fix #1536
读 B fix #2560
乘 fix
写 A fix 120
读 A uint32 #0xFFFFFFFF
读 B uint32 #1
大于 uint32
写 A bool 124
读 A int32 #-1
大于 int32
写 A bool 125
读 A int8 #-128
读 B int8 #2
右移 int8
写 A int8 126
读 A uint24 #0xFFFFFF
读 B uint24 #1
加 uint24
写 A uint24 127
读 A int24 #0x800000
写 A int32 130
读 A bool #0
非 bool
写 A bool 134
读 A int32 #0
写 A int32 200
读 A int32 #1
写 A int32 FP+0
标号 h_1
读 A int32 FP+0
读 B int32 #10
小于等于 int32
为假跳转 e_1
读 A int32 200
读 B int32 FP+0
加 int32
写 A int32 200
读 A int32 FP+0
读 B int32 #1
加 int32
写 A int32 FP+0
跳转 h_1
标号 e_1
返回
", new string[0]);
			byte[] m = Wait();
			Assert.Equal(44, m[100]);
			Assert.Equal(-900, BitConverter.ToInt16(m, 102));
			Assert.Equal(-900, I32(m, 104));
			Assert.Equal(64636, I32(m, 108));
			Assert.Equal(-3, I32(m, 112));
			Assert.Equal(0x7FFFFFFC, I32(m, 116));
			Assert.Equal(3840, I32(m, 120));
			Assert.Equal(1, m[124]);
			Assert.Equal(0, m[125]);
			Assert.Equal(0xE0, m[126]);
			Assert.Equal(new byte[] { 0, 0, 0 }, new[] { m[127], m[128], m[129] });
			Assert.Equal(-0x800000, I32(m, 130));
			Assert.Equal(1, m[134]);
			Assert.Equal(55, I32(m, 200));
			Assert.Equal(11, I32(m, 1000));
		}

		[Fact]
		public void CallsWithFramesAndCodeData()
		{
			Start(@"标号 f_0
读 A int32 #5
写 A int32 FP+8
堆栈递增 8
调用 f_1
堆栈递减 8
写 A int32 300
读 A uint8 65698
写 A uint8 304
读 A int32 #65697
读 A uint8 *A
写 A uint8 305
读 A uint16 65696
写 A uint16 306
读 A uint32 65700
间接调用
写 A int32 308
返回
标号 f_1
读 A int32 FP+0
读 B int32 #1
小于等于 int32
为假跳转 l1_
读 A int32 #1
返回
标号 l1_
读 A int32 FP+0
读 B int32 #1
减 int32
写 A int32 FP+8
堆栈递增 8
调用 f_1
堆栈递减 8
读 B int32 FP+0
乘 int32
返回
标号 f_2
读 A int32 #77
返回
", new[] { "uint8 10,20,30,40", "uint32 ##.f2" });
			byte[] m = Wait();
			Assert.Equal(120, I32(m, 300));
			Assert.Equal(30, m[304]);
			Assert.Equal(20, m[305]);
			Assert.Equal(10 + 20 * 256, BitConverter.ToUInt16(m, 306));
			Assert.Equal(77, I32(m, 308));
		}

		[Fact]
		public void TickAndReceiveInterruptsSendAndBind()
		{
			var sent = new List<int>();
			AVM.SendByte = (ch, b) => { lock (sent) sent.Add(ch * 256 + b); };
			AVM.Bind = name => {
				if (name != "读取 温度") return false;
				AVM.A = BitConverter.ToInt16(VM.BASE, AVM.FP) * 2;
				return true;
			};
			//向量1: 定时器 -> f_3; 向量3: 通道1收到字节 -> f_2
			Start(@"标号 f_0
读 A int32 #1234
写 A int32 FP+0
标号 w_1
读 A int32 500
读 B int32 #3
小于 int32
为真跳转 w_1
标号 w_2
读 A bool 505
为假跳转 w_2
读 A uint8 504
读 B uint8 #1
加 uint8
发送 1
读 A int16 #21
写 A int16 FP+4
堆栈递增 4
bind 读取 温度
堆栈递减 4
写 A int32 508
读 A int32 FP+0
写 A int32 512
返回
标号 f_3
保护现场
设置堆栈 2000
读 A int32 500
读 B int32 #1
加 int32
写 A int32 500
读 A int32 #7
写 A int32 FP+0
恢复现场
中断返回
标号 f_2
接收 1
写 A uint8 504
接收 1
写 A int32 520
读 A bool #1
写 A bool 505
中断返回
", new string[0], 1, 3, 3, 2);
			AVM.Receive(1, 0x41);
			byte[] m = Wait();
			Assert.True(I32(m, 500) >= 3);
			Assert.Equal(7, I32(m, 2000));
			Assert.Equal(0x41, m[504]);
			Assert.Equal(-1, I32(m, 520));
			Assert.Equal(new[] { 256 + 0x42 }, sent.ToArray());
			Assert.Equal(42, I32(m, 508));
			Assert.Equal(1234, I32(m, 512));

			//不停的程序由 Close 停止
			Start("标号 f_0\n读 A int32 600\n读 B int32 #1\n加 int32\n写 A int32 600\n跳转 f_0\n", new string[0]);
			Thread.Sleep(20);
			AVM.Close();
			Assert.False(AVM.isRunning);
			int n = I32(VM.BASE, 600);
			Thread.Sleep(20);
			Assert.True(n > 0);
			Assert.Equal(n, I32(VM.BASE, 600));
		}

		[Fact]
		public void AssemblerAndRunErrors()
		{
			ET.Clear();
			i_Compiler.Compiler.Message = "";
			Decode.Assemble("跳转 nowhere\n乘法 int32\n读 C int32 100\n写 A int32 #5\n标号 x\n标号 x\nCODE 1,300\n加 int64\n");
			Assert.True(ET.isErrors());
			string mes = i_Compiler.Compiler.Message;
			Assert.Contains("第1行: 未定义的标号: nowhere", mes);
			Assert.Contains("第2行: 未知的指令: 乘法", mes);
			Assert.Contains("第3行: 寄存器应为 A 或 B", mes);
			Assert.Contains("第4行: 不能写入立即数", mes);
			Assert.Contains("第6行: 标号重复定义: x", mes);
			Assert.Contains("第7行: 字节数据超出范围: 300", mes);
			Assert.Contains("第8行: 未知的数据类型", mes);

			string error = null;
			AVM.ShowError = s => error = s;
			AVM.Bind = null;
			Start("标号 f_0\n读 A int32 #1\n读 B int32 #0\n除 int32\n返回\n", new string[0]);
			Wait();
			Assert.Contains("除数为0", error);
			Start("标号 f_0\nbind 没有\n返回\n", new string[0]);
			Wait();
			Assert.Contains("未定义的接口函数: 没有", error);
			AVM.ShowError = null;
		}
	}
}
