namespace n_PyVM
{
	using System;
	using System.Threading;
	using n_Interface;
	using n_PyVar;

	//Python程序的单步调试: 界面允许执行一步 (isOk=true), 虚拟机执行到下一个停止点后清除isOk并等待
	public static class PyVM
	{
		public static volatile bool isOk;
		//true: 每条字节码指令停止; false: 每个新的程序行 (NEW_INS) 停止
		public static bool PCStep;
		//单步调试开启时虚拟机才会停止
		public static volatile bool Debug;

		//虚拟机执行一条指令前调用, line为NEW_INS指令的程序行号 (从0开始), 其他指令为-1
		public static void Step(int line)
		{
			if (!Debug) {
				return;
			}
			if (line >= 0) {
				PyVar.CLine = line + 1;
			}
			if (!PCStep && line < 0) {
				return;
			}
			isOk = false;
			while (!isOk && Debug && AVM.isRunning) {
				Thread.Sleep(5);
			}
		}

		//仿真虚拟机的宿主服务 (AVM.Bind): PYVM (Lib/system/pyvm/Pack.txt) 每条指令执行前调用 "PYVM.Step",
		//参数 (int32, 在帧的开头) 为 NEW_INS 的行号或 -1; 其他名称返回 false
		public static bool Bind(string Name)
		{
			if (Name != "PYVM.Step") {
				return false;
			}
			Step(BitConverter.ToInt32(n_VM.VM.BASE, AVM.FP));
			return true;
		}
	}
}
