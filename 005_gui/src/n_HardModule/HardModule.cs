namespace n_HardModule
{
	using n_SOblect;

	//模块的仿真场景数据 (工程文件的 [仿真] [S_Image] [S_Value] [S_NotHit] [仿真M])
	public partial class HardModule
	{
		public bool ExistSimValue;
		public float SimMidX, SimMidY, SimAngle, SimWidth, SimHeight;
		public bool SimVisible = true;
		public string SpriteFilePath;
		public float SimRolX, SimRolY, SimimgAngle;
		public int ImgIndex;
		public string NotHitList;
		public bool SimSwapPin;
		public int SimStartPower, SimSpeedDown, SimInertia;

		//设计时和运行时的仿真对象
		public SObject InitTargetSObject;
		public SObject TargetSObject;
	}
}
