/*
 * Holds a module's description text and one description per member. GetMemberMessageFromName
 * searches linearly by inner name and returns null when nothing matches.
 */
namespace n_GUIcoder
{
	//模块的说明信息 (来自扩展文件 extend_语言.txt)
	public class ModuleMessage
	{
		public string Language;
		public string InnerName;
		public string UserName;
		public string ModuleMes = "";
		public MemberMes[] MemberMesList = new MemberMes[0];

		public MemberMes GetMemberMessageFromName(string InnerName)
		{
			for (int i = 0; i < MemberMesList.Length; i++) {
				if (MemberMesList[i].InnerName == InnerName) {
					return MemberMesList[i];
				}
			}
			return null;
		}
	}

	//模块一个成员的说明
	public class MemberMes
	{
		public string InnerName;
		public string UserName;
		public string Type = "";
		public string Mes;
	}
}
