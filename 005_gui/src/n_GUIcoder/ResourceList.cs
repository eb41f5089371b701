/*
 * Tracks which module holds each named chip resource. The name table is static and shared, and
 * each instance keeps one user slot per name, in the same order.
 */
namespace n_GUIcoder
{
	//主控芯片的公共资源 (定时器, 串口, 中断等) 和占用它们的模块
	public class ResourceList
	{
		static string[] NameList;

		string[] UserList;
		public string ExistResUser, ExistRes, ExistEAUser;

		//模块文件 [资源占用] 中可以出现的资源名称
		public static void Init()
		{
			NameList = new string[] {
				"EA", "TIMER0", "TIMER1", "TIMER2", "TIMER3", "TIMER4", "TIMER5",
				"USART", "USART1", "USART2", "USART3", "INT0", "INT1", "SPI", "I2C", "AD", "PWM", "AVR"
			};
		}

		public ResourceList()
		{
			// The first instance fills the table if Init has not been called yet.
			if (NameList == null) {
				Init();
			}
			UserList = new string[NameList.Length];
		}

		public void Clear()
		{
			for (int i = 0; i < UserList.Length; i++) {
				UserList[i] = null;
			}
			ExistResUser = null;
			ExistRes = null;
			ExistEAUser = null;
		}

		//资源的序号, 未知的资源返回-1
		public int GetIndex(string Res)
		{
			for (int i = 0; i < NameList.Length; i++) {
				if (NameList[i] == Res) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The index must come from GetIndex; the -1 it gives for an unknown name is not a valid
		/// slot.
		/// </summary>
		public string GetUser(int Index)
		{
			return UserList[Index];
		}

		public void SetUser(int Index, string ModuleName, string ImageName)
		{
			UserList[Index] = ModuleName;
			// EA is tracked apart from the other resources; ExistResUser and ExistRes hold only
			// the most recent non-EA assignment.
			if (NameList[Index] == "EA") {
				ExistEAUser = ModuleName;
			}
			else {
				ExistResUser = ModuleName;
				ExistRes = NameList[Index];
			}
		}
	}
}
