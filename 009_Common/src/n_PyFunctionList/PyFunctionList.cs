/*
 * Registers function nodes in a fixed array of 1000 slots, filled in order, with a dictionary from
 * name to slot. Init allocates both and must run before Clear or Add. Clear resets the count and
 * the dictionary, but the old nodes stay in the array. Lookups return -1 when a name is not found,
 * and GetSurfaceIndex retries through the unit's registered name.
 */
using System;
using System.Collections.Generic;

namespace n_PyFunctionList
{
	/// <summary>
	/// 函数列表类
	/// <name> FUNCTION_LIST </name>
	/// <type> PUBLIC </type>
	/// <svg> N/A </svg>
	/// <describe>
	/// 负责管理函数列表
	/// </describe>
	/// </summary>
	public static class FunctionList
	{
		private static Dictionary<string,int> NodeDic;
		
		private static n_PyFunctionNode.FunctionNode[] NodeSet;
		
		public static int length;

		/// <summary>
		/// 重置
		/// </summary>
		public static void Init()
		{
			NodeSet = new n_PyFunctionNode.FunctionNode[1000];
			NodeDic = new Dictionary<string, int>();
		}

		/// <summary>
		/// 清空函数列表
		/// </summary>
		public static void Clear()
		{
			length = 0;
			NodeDic.Clear();
		}

		/// <summary>
		/// 显示
		/// </summary>
		public static string Show()
		{
			string re = "";
			for(int ii=0;ii<length;ii++)
			{
				re += ii+" "+NodeSet[ii] +"\n";
			}
			return re;
		}

		/// <summary>
		/// 添加函数
		/// </summary>
		public static void Add(n_PyFunctionNode.FunctionNode f)
		{
			// Dictionary.Add throws on a duplicate name before the array or length changes; a
			// 1001st Add throws on the array after its dictionary entry is already stored.
			NodeDic.Add(f.FunctionName, length);
			NodeSet[length]=f;
			length++;
		}

		/// <summary>
		/// 获取直接索引
		/// </summary>
		public static int GetDirectIndex(string Name)
		{
			if(NodeDic.ContainsKey(Name))
			{
				return NodeDic[Name];
			}
			else
			{
				return -1;
			}
		}
		
		/// <summary>
		/// The name is split at its last dot, so "a.b.f" gives unit "a.b" and ".f", dot kept; the
		/// unit is looked up in UnitList, and its UnitName plus ".f" is looked up again.
		/// </summary>
		public static int GetSurfaceIndex(string Name)
		{
			int re=GetDirectIndex(Name);
			if(re==-1)
			{
				int fileindex=Name.LastIndexOf(".");
				if(fileindex==-1){
					return -1;
				}
				string unitname=Name.Remove(fileindex);
				string funcname=Name.Remove(0,fileindex);
				int  nodeindex=n_PyUnitList.UnitList.GetIndex(unitname);
				if(nodeindex==-1){
					return nodeindex;
				}
				string name;
				name=n_PyUnitList.UnitList.Get(nodeindex).UnitName+funcname;
				re=GetDirectIndex(name);
			}
			return re;
		}

		/// <summary>
		/// 获取索引
		/// </summary>
		public static int GetIndex(string Name)
		{
			
			// A null name gives -1 instead of failing in the dictionary lookup.
			if(Name==null) return -1;
			return GetSurfaceIndex(Name);
		}

		/// <summary>
		/// 获取函数节点
		/// </summary>
		/// <param name="Index">变量节点序号</param>
		/// <returns>函数节点</returns>
		public static n_PyFunctionNode.FunctionNode Get(int Index)
		{
			// Index is not checked against length; slots past it hold nodes left over from before
			// Clear, or null.
			return NodeSet[Index];
		}
	}
}
