/*
 * Single table of global and local variables. Add assigns the address: globals get the next global
 * slot and locals the next frame position. Lookups scan linearly, matching globals by name alone
 * and locals by name plus owning function index.
 */
using n_PyVarNode;

namespace n_PyVarList
{
	//变量列表
	public static class VarList
	{
		static VarNode[] NodeSet;
		public static int length;
		//最后一个全局槽号
		public static int StaticAddr;
		//当前函数的下一个局部变量序号
		public static int LocalAddr;

		public static void Init()
		{
			NodeSet = new VarNode[1000];
			Clear();
		}
		public static void Clear()
		{
			length = 0;
			StaticAddr = 0;
			LocalAddr = 0;
		}
		//加入变量并分配地址, 返回变量在列表中的序号
		public static int Add(VarNode v)
		{
			if (v.Static)
			{
				// StaticAddr is raised before use, so after Clear two globals get 1 and 2 while
				// two locals get 0 and 1.
				StaticAddr++;
				v.Addr = StaticAddr;
			}
			else
			{
				// Only Clear resets LocalAddr in this class, so locals keep counting upward across
				// functions unless a caller sets it.
				v.Addr = LocalAddr;
				LocalAddr++;
			}
			if (length == NodeSet.Length)
			{
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = v;
			length++;
			return length - 1;
		}
		public static VarNode Get(int Index)
		{
			return NodeSet[Index];
		}
		//这个函数里没有同名的局部变量
		public static bool CanDefineLocal(int FunctionIndex, string Name)
		{
			return GetLocalIndex(FunctionIndex, Name) == -1;
		}
		//没有同名的全局变量
		public static bool CanDefineStatic(string Name)
		{
			return GetStaticIndex(Name) == -1;
		}
		public static int GetStaticIndex(string Name)
		{
			for (int i = 0; i < length; i++)
			{
				if (NodeSet[i].Static && NodeSet[i].Name == Name) return i;
			}
			return -1;
		}
		public static int GetLocalIndex(int FunctionIndex, string Name)
		{
			for (int i = 0; i < length; i++)
			{
				if (!NodeSet[i].Static && NodeSet[i].FunctionIndex == FunctionIndex && NodeSet[i].Name == Name) return i;
			}
			return -1;
		}
		public static string Show()
		{
			string re = "";
			for (int i = 0; i < length; i++)
			{
				re += i + " " + NodeSet[i] + "\n";
			}
			return re;
		}
	}
}
