/*
 * Holds a node's allocation flag, a called-function string and one address string per unit, with a
 * text dump of all three.
 */
namespace n_PyCallNode
{
	public class CallNode
	{
		public bool isMalloc;	//是否已经分配空间
		public string CallFuncList;
		public string[] UsedAddressList;
		public CallNode()
		{
			isMalloc = false;
			CallFuncList = "";
			// Sized from UnitList.length at construction, so units registered after the node is
			// built have no entry.
			UsedAddressList = new string[n_PyUnitList.UnitList.length];
			for(int ii = 0; ii < UsedAddressList.Length; ii++)
			{
				UsedAddressList[ii] = "";
			}
		}
		
		public override string ToString()
		{
			string re = null;
			re = "已分配:"+isMalloc + "  子函数:<" + CallFuncList + ">\n"
				+ "已用空间:\n";
			for(int ii = 0; ii < UsedAddressList.Length; ii++)
			{
				re += ii + ": " + UsedAddressList[ii] + "\n";
			}
			return re;
		}
	}
}
