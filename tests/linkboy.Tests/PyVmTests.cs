/*
 * Compiles a Python program, then compiles that output with the PYVM library for the VM target,
 * runs it on AVM, and checks what it reported and what the object viewer reads from VM memory.
 * Start does the whole chain and binds host services: PyVM.Bind is tried first, and the show
 * service appends the int32 at AVM.FP to Shown. Run returns while the program may still be
 * running, so tests poll isRunning, PyVar.CLine or PyVM.isOk with sleeps. Shown and the AVM, VM
 * and PyVM state are static and shared by the tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using n_Interface;
using n_PyVar;
using n_PyVM;
using n_VarList;
using n_VM;
using Xunit;

namespace linkboy.Tests
{
	//Python 程序: Python 编译器生成字节码, 加上 PYVM 库 (Lib/system/pyvm/Pack.txt) 由 linkboy 编译器为 VM 编译, 在 AVM 上运行;
	//ui.show(x) 调用 linkboy 函数 show, 它经宿主服务 show 记录数值; 单步调试经宿主服务 PYVM.Step (n_PyVM.PyVM.Bind)
	public class PyVmTests
	{
		/// <summary>
		/// Guarded by a lock in Log and cleared by each Start.
		/// </summary>
		static List<int> Shown = new List<int>();

		static PyVmTests()
		{
			n_PyCompiler.Compiler.FileLoadInit();
		}

		static void Start(string Python)
		{
			n_PyCompiler.Compiler.SimTempSource = Python;
			string Code = n_PyCompiler.Compiler.Compile("test.py");
			Assert.False(n_PyET.ET.isErrors(), n_PyET.ET.Show());
			// The generated code follows a main0 that calls PYVM.Init and then PYVM.Run, and
			// _start_ points at main0; show forwards to the log interface.
			string[] r = n_Compiler.Compiler.Compile(CompilerFrontTests.Write("#setcpu VM\nPYVM =\n#include <system/pyvm/Pack.txt>\n" +
				"int32 t;\ninterface[\"show\"] void log(int32 v);\nvoid show(int32 v) { log(v); }\n" +
				"void main0()\n{\n\tPYVM.Init();\n\tPYVM.Run();\n}\n#._start_ = main0;\n" + Code, "py.txt"), false);
			Assert.False(n_ET.ET.isErrors(), n_ET.ET.Show() + i_Compiler.Compiler.Message);
			Shown.Clear();
			AVM.Init();
			VM.Init();
			// Must point at the fresh VM.BASE after VM.Init and before the program runs.
			n_UserModule.UserModule.BASE = VM.BASE;
			// || short-circuits, so names PyVM.Bind handles never reach show; for show, Log
			// returns true to mark the call handled.
			AVM.Bind = n => PyVM.Bind(n) || n == "show" && Log(BitConverter.ToInt32(VM.BASE, AVM.FP));
			AVM.Run(n_Decode.Decode.ByteCodeList, n_Decode.Decode.BCLength);
		}

		static bool Log(int v)
		{
			lock (Shown) Shown.Add(v);
			return true;
		}

		static void WaitEnd()
		{
			// Polls for up to 500 × 10 ms, about five seconds.
			for (int i = 0; i < 500 && AVM.isRunning; i++)
				Thread.Sleep(10);
			Assert.False(AVM.isRunning);
		}

		//PYVM 的静态变量 (uint16)
		static int Get(string Name)
		{
			// Reads the static as little-endian uint16 from VM.BASE; bytes 0x02,0x01 give 258.
			int a = int.Parse(VarList.Get(VarList.GetStaticIndex("#.PYVM." + Name)).Address);
			return VM.BASE[a] + VM.BASE[a + 1] * 256;
		}

		//Python 全局变量指向的对象, 按查看器的地址读出
		static PyRAM Global(string Name)
		{
			// The slot indexes 2-byte entries from PyVar.FrameAddr; the little-endian value stored
			// there is passed to Deal.
			int Slot = n_PyVarList.VarList.Get(n_PyVarList.VarList.GetStaticIndex(Name)).Addr;
			PyRAM o = new PyRAM();
			o.Deal(VM.BASE[PyVar.FrameAddr + Slot * 2] + VM.BASE[PyVar.FrameAddr + Slot * 2 + 1] * 256);
			return o;
		}

		[Fact]
		public void PythonProgramRunsAndTheViewerReadsItsObjects()
		{
			Start("a = 7\nb = -a + 2 * 3 ** 2\na += b\nui.show(a)\nui.show(a // 4 * 10 + -a % 4)\n" +
				"i = 0\ns = 0\nwhile i < 10:\n    i += 1\n    if i % 2 == 0:\n        continue\n    s = s + i\nelse:\n    s = s * 10\nui.show(s)\n" +
				"for x in [3, 4, 5]:\n    if x == 4:\n        break\n    ui.show(x)\nelse:\n    ui.show(-1)\nfor x in [6]:\n    pass\nelse:\n    ui.show(x)\n" +
				"def f(p, q):\n    r = p * q\n    return r + 1\nui.show(f(6, 7))\n" +
				"class Foo:\n    def __init__(self, v):\n        self.v = v\n    def twice(self):\n        return self.v * 2\no = Foo(21)\nui.show(o.twice())\n" +
				"l = [1, 2, 3]\nl[0] = l[2] + l[-2]\nl.append(9)\nui.show(l[0] * 10 + l.pop())\n" +
				"t = \"ab\" + \"cd\"\nui.show(t[2] == \"c\" and t > \"abc\")\nui.show(7 / 2)\nui.t = 5\nui.show(ui.t + 1)\n" +
				"keep = []\nn = 0\nwhile n < 100:\n    tmp = [n, \"x\" + \"y\"]\n    if n % 25 == 0:\n        keep.append(tmp)\n    n += 1\nui.show(keep[3][0])\nkeep.append(keep)\n");
			WaitEnd();
			// One value per show call: b = -7 + 18 = 11, so a = 18; then 18 // 4 * 10 + (-18 % 4)
			// = 40 + 2 = 42, so % follows Python's sign rule.
			Assert.Equal(new[] { 18, 42, 250, 3, 6, 43, 42, 59, 1, 3584, 6, 75 }, Shown.ToArray());
			// The low byte of PYVM.Error stays 0 after a clean run.
			Assert.Equal(0, Get("Error") & 0xFF);

			// The viewer state is reset before globals are read.
			PyVar.Init();
			PyVar.ResetSim();
			PyRAM a = Global("a");
			Assert.Equal(1, a.Type);
			Assert.Equal(18, a.Value);
			PyRAM t = Global("t");
			Assert.Equal(3, t.Type);
			Assert.Equal(4, t.Length);
			// Index 2 of "abcd" lies at HeapOffset + 2 + 2, so the characters follow 2 bytes after
			// the object's offset.
			Assert.Equal((byte)'c', VM.BASE[PyVar.HeapAddr + t.HeapOffset + 2 + 2]);
			// keep holds the lists from n = 0, 25, 50 and 75 plus itself, five entries.
			Assert.Equal(5, Global("keep").Length);
			Assert.Equal(7, Global("o").Type);
			if (n_GUIset.GUIset.Font12 == null)
				n_GUIset.GUIset.Font12 = SystemFonts.DefaultFont;
			using (Bitmap b = new Bitmap(400, 300))
			using (Graphics g = Graphics.FromImage(b)) {
				g.Clear(Color.White);
				PyVar.DrawType = 0;
				PyVar.Draw(g);
				PyVar.DrawType = 1;
				PyVar.Draw(g);
				Assert.NotEqual(Color.Orange.ToArgb(), b.GetPixel(399, 299).ToArgb());
			}
		}

		[Fact]
		public void StepHookStopsAtLinesAndRunErrorsStop()
		{
			// Debug stops at each line, PCStep false steps by line, and isOk false holds the VM
			// until the test sets it true.
			PyVM.Debug = true;
			PyVM.PCStep = false;
			PyVM.isOk = false;
			PyVar.CLine = 0;
			try {
				Start("l = [1]\nx = 2\ny = l[x]\n");
				// Waits up to three seconds for the VM to sit at the line with isOk cleared.
				Func<int, bool> Stopped = line => {
					for (int i = 0; i < 300 && !(PyVar.CLine == line && !PyVM.isOk); i++)
						Thread.Sleep(10);
					return PyVar.CLine == line && !PyVM.isOk;
				};
				Assert.True(Stopped(1));
				Assert.Equal(0, Get("PC"));
				PyVM.isOk = true;
				Assert.True(Stopped(2));
				int pc = Get("PC");
				// With PCStep on, one release must advance PC by exactly one instruction.
				PyVM.PCStep = true;
				PyVM.isOk = true;
				for (int i = 0; i < 300 && (PyVM.isOk || Get("PC") == pc); i++)
					Thread.Sleep(10);
				Assert.Equal(pc + 1, Get("PC"));
				Assert.True(AVM.isRunning);
				// With Debug off the program runs on to the failing l[x].
				PyVM.Debug = false;
				WaitEnd();
			}
			finally {
				PyVM.Debug = false;
				// Stops the VM even when an assert above fails.
				AVM.Close();
			}
			//下标超出范围: 停在出错的指令
			Assert.Equal(2, Get("Error") & 0xFF);
			Assert.Equal(1, Get("End") & 0xFF);
			Assert.Empty(Shown);
		}
	}
}
