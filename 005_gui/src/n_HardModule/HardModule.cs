/*
 * Holds a module's simulation-scene values as loaded from the project and turns them into sprite
 * objects. CreateSObject builds the design-time object from these fields. CopySObject clones that
 * object into the one that runs during simulation, so CreateSObject must have run first.
 */
namespace n_HardModule
{
	using n_SOblect;
	using n_Sprite;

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
		//启动力度为-1: 没有 [仿真M] (不是电机)
		public int SimStartPower = -1, SimSpeedDown, SimInertia;

		//设计时和运行时的仿真对象
		public SObject InitTargetSObject;
		public SObject TargetSObject;

		//模块放到画布上时: 按仿真数据建立设计时的物体 (电机为 SimModule, 在场景中可以拖动, 改变大小和旋转), 工程保存的是它的数据
		public void CreateSObject()
		{
			// A start power of -1 marks a module that is not a motor, so it gets a plain Sprite.
			// Any other value creates a SimModule, and the motor fields further down are copied
			// only in that case.
			Sprite s = SimStartPower == -1 ? new Sprite(this, Index) : new n_SimModule.SimModule(this, Index);
			s.MidX = SimMidX;
			s.MidY = SimMidY;
			s.Angle = SimAngle;
			s.Visible = SimVisible;
			// A zero width means no size was saved, so Width and Height are not set here.
			if (SimWidth != 0) {
				s.Width = SimWidth;
				s.Height = SimHeight;
			}
			// The image list is loaded before SetImage so that ImgIndex refers to this sprite
			// file's images.
			s.SetImageList(SpriteFilePath);
			s.RolX = SimRolX;
			s.RolY = SimRolY;
			s.imgAngle = SimimgAngle;
			s.SetImage(ImgIndex);
			if (NotHitList != null) {
				s.NotHitList = NotHitList;
			}
			if (SimStartPower != -1) {
				s.SwapPin = SimSwapPin;
				s.StartPower = SimStartPower;
				s.SpeedDown = SimSpeedDown;
				s.Inertia = SimInertia;
			}
			s.EnableSize = true;
			s.EnableAngle = true;
			InitTargetSObject = s;
		}

		//仿真开始时: 场景中运行的是设计时物体的副本 (ByCopy, 参与碰撞检测)
		public SObject CopySObject()
		{
			// If CreateSObject has not run, InitTargetSObject is null and the Clone call throws.
			TargetSObject = (SObject)((Sprite)InitTargetSObject).Clone();
			TargetSObject.ByCopy = true;
			// Simulation variables are reset on the copy that is handed to the scene.
			TargetSObject.ResetSimVar();
			return TargetSObject;
		}
	}
}
