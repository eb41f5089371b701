/*
 * Runs small hand-written VM assembly programs end to end. Reset reinitializes the global compiler
 * tables it touches and declares four functions and two memory regions. Start registers interrupt
 * pairs, packs and assembles the program, and launches AVM. Wait polls until the machine halts,
 * after which the test reads VM.BASE. AVM's hooks are static, so each test assigns the Bind and
 * ShowError hooks it relies on.
 */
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
	//手写的VM程序(f_0 为起始函数)经 Box 加上启动代码和中断向量, 由 Decode 汇编, 在 AVM 上运行
	public class VmTests
	{
		static void Reset(string CPU)
		{
			Config.Init();
			ET.Clear();
			i_Compiler.Compiler.Message = "";
			Config.SetCPU(CPU);
			FunctionList.Init();
			// Declares #.f0 to #.f3, whose bodies the programs supply as labels f_0 to f_3.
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
			n_CodeData.CodeData.Reset(1);
			n_Box.Box.LoadFile();
		}

		static void Start(string program, params int[] vectorAndFunction)
		{
			Reset("VM");
			// Arguments come in vector and function-index pairs. For example, 1, 3, 3, 2 maps
			// vector 1 to f_3 and vector 3 to f_2.
			for (int i = 0; i < vectorAndFunction.Length; i += 2)
				n_Interrupt.Interrupt.Add(vectorAndFunction[i], vectorAndFunction[i + 1]);
			Decode.Assemble(n_Box.Box.OncePack(program, 0));
			// The compiler message becomes the failure text.
			Assert.False(ET.isErrors(), i_Compiler.Compiler.Message);
			AVM.Init();
			VM.Init();
			AVM.Run(Decode.ByteCodeList, Decode.BCLength);
		}

		static byte[] Wait()
		{
			// Waits at most 500 sleeps of 10 ms, about five seconds, before asserting the halt.
			for (int i = 0; i < 500 && AVM.isRunning; i++)
				Thread.Sleep(10);
			Assert.False(AVM.isRunning);
			return VM.BASE;
		}

		static int I32(byte[] m, int a) { return BitConverter.ToInt32(m, a); }

		[Fact]
		public void TickAndReceiveInterruptsSendAndBind()
		{
			var sent = new List<int>();
			// Each sent byte is recorded as channel*256+byte, so 0x42 on channel 1 appears as 322.
			AVM.SendByte = (ch, b) => { lock (sent) sent.Add(ch * 256 + b); };
			AVM.Bind = name => {
				if (name != "读取 温度") return false;
				// Puts double the int16 at FP into A. The program stores 21 there, so 508 ends as
				// 42.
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
", 1, 3, 3, 2);
			// The byte arrives while main waits. f_2 stores it at 504 and sets the flag at 505,
			// then main adds 1 and sends 0x42. f_2's second receive finds nothing queued, and the
			// test expects -1 at 520.
			AVM.Receive(1, 0x41);
			byte[] m = Wait();
			Assert.True(I32(m, 500) >= 3);
			// f_3 writes 7 at FP+0 after moving its stack to 2000. Main's own FP+0 keeps 1234,
			// which is checked at 512.
			Assert.Equal(7, I32(m, 2000));
			Assert.Equal(0x41, m[504]);
			Assert.Equal(-1, I32(m, 520));
			Assert.Equal(new[] { 256 + 0x42 }, sent.ToArray());
			Assert.Equal(42, I32(m, 508));
			Assert.Equal(1234, I32(m, 512));
		}

		//8051 的 uint16 常量数据: 函数地址写成标号的低/高字节, 数值按小尾端
		[Fact]
		public void Mcs51CodeDataTakesFunctionAddresses()
		{
			Reset("MCS51");
			n_CodeData.CodeData.Add("uint16 ##.f1,300");
			// 300 is 0x012C, so the little-endian bytes are 44 and then 1.
			Assert.Contains("db &Lf_1,&Hf_1,44,1\n_main:", n_Box.Box.OncePack("", 0));
		}

		[Fact]
		public void AssemblerAndRunErrors()
		{
			ET.Clear();
			i_Compiler.Compiler.Message = "";
			Decode.Assemble("跳转 nowhere\n乘法 int32\n读 C int32 100\n写 A int32 #5\n标号 x\n标号 x\nCODE 1,300\n加 int64\nCODE &Lnone,&Hnone\n");
			Assert.True(ET.isErrors());
			string mes = i_Compiler.Compiler.Message;
			Assert.Contains("第1行: 未定义的标号: nowhere", mes);
			Assert.Contains("第2行: 未知的指令: 乘法", mes);
			Assert.Contains("第3行: 寄存器应为 A 或 B", mes);
			Assert.Contains("第4行: 不能写入立即数", mes);
			Assert.Contains("第6行: 标号重复定义: x", mes);
			Assert.Contains("第7行: 字节数据超出范围: 300", mes);
			Assert.Contains("第8行: 未知的数据类型", mes);
			//一行只报告一次 (同一个标号的 &L 和 &H)
			Assert.Equal(2, mes.Split(new[] { "第9行: 未定义的标号: none" }, StringSplitOptions.None).Length);

			string error = null;
			AVM.ShowError = s => error = s;
			AVM.Bind = null;
			Start("标号 f_0\n读 A int32 #1\n读 B int32 #0\n除 int32\n返回\n");
			Wait();
			Assert.Contains("除数为0", error);
			Start("标号 f_0\nbind 没有\n返回\n");
			Wait();
			Assert.Contains("未定义的接口函数: 没有", error);
			// Cleared so later runs do not write into this test's variable.
			AVM.ShowError = null;
		}
	}
}
