namespace n_SimModule
{
	using n_Sprite;
	using n_HardModule;

	//电机类模块的仿真对象: 角色加上电机参数 (引脚交换, 启动力度, 减速, 惯性)
	public class SimModule : Sprite
	{
		public SimModule(HardModule o, int idx) : base(o, idx)
		{
			isMotor = true;
		}
	}
}
