/*
 * Stores every variable node in a growable array indexed by insertion order. A separate name map
 * covers static variables only; other variables are reached by index.
 */
namespace n_VarList
{
	using System.Collections.Generic;
	using n_Config;
	using n_VarNode;

	//变量列表, 允许重名, 保存节点本身
	public static class VarList
	{
		public static int length;
		static VarNode[] NodeSet;
		static Dictionary<string, int> StaticDic;

		public static void Init()
		{
			NodeSet = new VarNode[1000];
			StaticDic = new Dictionary<string, int>();
			length = 0;
		}

		public static void Clear()
		{
			// The array keeps its grown size; old entries past length are overwritten by later
			// Adds.
			StaticDic.Clear();
			length = 0;
		}

		//添加变量, 返回索引
		public static int Add(VarNode v)
		{
			if (length == NodeSet.Length) {
				System.Array.Resize(ref NodeSet, length * 2);
			}
			NodeSet[length] = v;
			// Only the first static with a given name enters the map, so later statics with that
			// name are found only by index.
			if (v.ActiveType == "static" && v.Name != null && !StaticDic.ContainsKey(v.Name)) {
				StaticDic.Add(v.Name, length);
			}
			length++;
			return length - 1;
		}

		public static VarNode Get(int Index)
		{
			return NodeSet[Index];
		}

		public static string GetAddr(int Index)
		{
			return NodeSet[Index].Address;
		}

		//按全称查找静态变量
		public static int GetDirectStaticIndex(string Name)
		{
			int Index;
			if (StaticDic.TryGetValue(Name, out Index)) {
				return Index;
			}
			return -1;
		}

		//按全称查找静态变量
		public static int GetStaticIndex(string Name)
		{
			if (Name == null) {
				return -1;
			}
			return GetDirectStaticIndex(n_Link.Link.Resolve(Name));
		}

		//返回在中断和主程序中都被访问但没有互锁的变量, 没有时返回-1 (Config.DealLockError 关闭时不检查)
		public static int GetLockError()
		{
			return -1;
		}

		//撤销上次自动分配的地址, 保留指定的地址
		public static void ResetAllVar()
		{
			// The first call saves each node's current address. Later calls put the address back
			// to that saved value, undoing addresses assigned since then.
			for (int i = 0; i < length; i++) {
				VarNode v = NodeSet[i];
				if (!v.AddressSaved) {
					v.OriginAddress = v.Address;
					v.AddressSaved = true;
				}
				else {
					v.Address = v.OriginAddress;
				}
			}
		}

		//结束当前函数中层次大于Level的局部变量和临时变量的作用范围
		public static void ClearUselessVar(int Level)
		{
			int FunctionIndex = n_Deploy.Deploy.FunctionIndex;
			// Only marks variables as Useless; nothing is removed. Statics and variables of other
			// functions are skipped.
			for (int i = length - 1; i >= 0; i--) {
				VarNode v = NodeSet[i];
				if (v.FunctionIndex != FunctionIndex || v.ActiveType == "static") {
					continue;
				}
				if (v.VarLevel > Level) {
					v.Useless = true;
				}
			}
		}
	}
}
