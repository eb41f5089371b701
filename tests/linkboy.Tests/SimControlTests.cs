using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using n_Linker;
using n_SG;
using n_SYS;
using Xunit;

namespace linkboy.Tests
{
	//芯片端的数据帧经过 Linker 到虚拟控件, 控件的应答和事件帧再经过 Linker 发回
	public class SimControlTests
	{
		static List<byte> sent = new List<byte>();

		static void Reset()
		{
			n_SG_MyControl.MyControl.Init();
			n_M.M.Init();
			Linker.Init();
			SYS.Init();
			sent.Clear();
			Linker.d_SendByte = b => sent.Add(b);
		}

		static T Add<T>(T c, int id) where T : n_SG_MyControl.MyControl
		{
			c.ID = id;
			Linker.AddControl(c);
			return c;
		}

		//芯片端发来一帧: 55 N 命令 ID 数据 00
		static void Send(int cmd, int id, params byte[] data)
		{
			Linker.AddByte(0x55);
			Linker.AddByte((byte)(2 + data.Length));
			Linker.AddByte((byte)cmd);
			Linker.AddByte((byte)id);
			foreach (byte b in data) Linker.AddByte(b);
			Linker.AddByte(0);
		}

		static byte[] Int(int v) { return BitConverter.GetBytes(v); }
		static byte[] Gbk(string s) { return Encoding.GetEncoding(936).GetBytes(s + "\0"); }

		//发回芯片端的字节, 取出后清空
		static string Sent()
		{
			string s = BitConverter.ToString(sent.ToArray());
			sent.Clear();
			return s;
		}

		[Fact]
		public void FramesReachLabelWaveBoxPanelAndBitmapBox()
		{
			Reset();
			var label = Add(new n_SG_MyLabel.MyLabel(Color.Black, "", 11, Color.White, 0, 0, 80, 20), 3);
			Linker.AddByte(0x13);	//帧头之前的杂字节被丢弃
			Send(16, 3, Gbk("你好"));
			Send(17, 3, Gbk("宋体, 20pt"));
			Send(1, 3, Int(123));
			Send(2, 3, Int(-5));
			Send(129, 3);
			Send(130, 3);
			Assert.Equal("你好", label.Text);
			Assert.Equal(20, label.FontSize);
			Assert.Equal("55-06-00-03-7B-00-00-00-00-55-06-00-03-FB-FF-FF-FF-00", Sent());

			var wave = Add(new n_SG_MyWaveBox.MyWaveBox(Color.White, 11, Color.Red, 0, 0, 100, 60), 4);
			Send(33, 4, Int(2));
			for (int i = 0; i < 30; i++) Send(32, 4, Int(20));
			Send(131, 4);
			Send(160, 4);
			Send(9, 99, Int(1));
			Assert.Equal("55-06-00-04-64-00-00-00-00-55-06-00-04-00-00-00-00-00", Sent());
			Assert.Equal("E_vR(ID4):32 E_ID(ID99) ", SYS.Message);
			var bmp = new Bitmap(100, 60);
			SG.SetObject(Graphics.FromImage(bmp));
			wave.Draw();
			bool blue = false;
			for (int y = 5; y < 15; y++)
			{
				Color c = bmp.GetPixel(50, y);
				blue |= c.B > 200 && c.R < 150 && c.G < 150;
			}
			Assert.True(blue);	//第2通道的数据线 (蓝色) 画在零线上方20处

			string dir = CompilerFrontTests.Dir;
			Directory.CreateDirectory(dir);
			var img = new Bitmap(8, 8);
			Graphics.FromImage(img).Clear(Color.Lime);
			img.Save(Path.Combine(dir, "bg.png"), System.Drawing.Imaging.ImageFormat.Png);
			var code = G.ccode;
			G.ccode = new n_CCode.CCode();
			G.ccode.FilePath = dir + Path.DirectorySeparatorChar;	//背景图片相对当前工程的目录
			var panel = Add(new n_SG_MyPanel.MyPanel(0, 0, 200, 100), 5);
			Send(16, 5, Gbk("标题"));
			Send(48, 5, Gbk("bg.png"));
			G.ccode = code;
			panel.TouchDown(30, 40);
			panel.SetMouseLocation(30, 40);
			Send(160, 5);
			Send(161, 5);
			Send(162, 5);
			Assert.Equal("标题", SYS.Title);
			Assert.Equal("55-06-00-05-01-00-00-00-00-55-06-00-05-1E-00-00-00-00-55-06-00-05-D8-FF-FF-FF-00", Sent());
			panel.Draw();
			Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(50, 50).ToArgb());

			Add(new n_SG_MyBitmapBox.MyBitmapBox(Color.Black, Color.White, 0, 0, 81, 81), 8);
			Send(18, 8, 2, 0, 0, 0xA5);
			Send(19, 8, 2, 0, 0);
			Send(144, 8);
			Assert.Equal("55-06-00-08-A5-00-00-00-00", Sent());
		}

		[Fact]
		public void OpenCvAndBle20AnswerEachReadOnce()
		{
			Reset();
			Add(new n_SG_MyOpenCV.MyOpenCV(Color.Black, 11, Color.White, 0, 0, 50, 20), 9);
			Add(new n_SG_MyBle20.MyBle20(Color.Black, 11, Color.White, 0, 0, 50, 20), 10);
			Send(16, 9, Gbk("cam"));
			Send(33, 9, Int(7));
			Send(161, 9);
			Send(19, 10);
			Send(161, 10);
			Assert.Equal("55-06-00-09-07-00-00-00-00-55-06-00-0A-00-00-00-00-00", Sent());
			Assert.Equal("", SYS.Message);
		}

		[Fact]
		public void MidiControlPlaysNotesIntoWinmmRecord()
		{
			Reset();
			string rec = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("WINMM_RECORD", rec);
			try
			{
				c_MIDI.Music.Open();
				Add(new n_SG_MyMIDI.MyMIDI(), 6);
				Send(1, 6, 1, 5);
				Send(2, 6, 1, 60, 100);
				Send(2, 6, 1, 62, 100);	//同一通道的前一个音先停止
				Send(3, 6, 1, 62);
			}
			finally
			{
				Environment.SetEnvironmentVariable("WINMM_RECORD", null);
			}
			Assert.Equal(new[] { "midiOutOpen -1", "midiOutShortMsg 000500B1", "midiOutShortMsg 000005C1",
				"midiOutShortMsg 00643C91", "midiOutShortMsg 00003C81", "midiOutShortMsg 00643E91",
				"midiOutShortMsg 00003E81" }, File.ReadAllLines(rec));
		}

		//仿真窗口上按下和松开按键 (和画布上一样交给 n_KeyBoard), 键盘控件报告事件
		[Fact]
		public void KeyboardControlReportsKeyEvents()
		{
			CanvasTests.Canvas();
			Reset();
			n_KeyBoard.KeyBoard.Init();
			Action<string> Key = On => typeof(Control).GetMethod(On, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(G.SimBox, new object[] { new KeyEventArgs(Keys.A) });
			Add(new n_SG_MyKeyBoard.MyKeyBoard(), 7);
			Send(16, 7, Gbk("0 A"));
			Send(34, 7);
			Send(32, 7, Int(3));
			Key("OnKeyDown");
			Key("OnKeyDown");	//按住时系统重复的按下不报告
			for (int i = 0; i < 3; i++) n_KeyBoard.KeyBoard.Tick();
			Key("OnKeyUp");
			Assert.Equal("55-06-01-07-01-00-00-00-00-55-06-01-07-04-00-00-00-00-55-06-01-07-02-00-00-00-00", Sent());
			Send(35, 7);
			Key("OnKeyDown");
			Assert.Equal("", Sent());
		}
	}
}
