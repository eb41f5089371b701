/*
 * First recording pass over the syntax tree. It clears the class, variable and method tables, then
 * walks member lists from the root, adding each class under its dotted full name. A def is passed
 * to PyInnerFunc only inside a class, because at the top level UnitName is still "#".
 */
using n_PyET;
using n_PyParse;
using n_PyParseNet;
using n_PyUnitList;
using n_PyUnitNode;
using n_PyVarList;
using n_PyWordList;
using n_PyByteCode;

namespace n_PyUnit
{
	//第一个记录阶段: 记录所有的类和类里定义的方法名
	public static class Unit
	{
		static string UnitName;

		public static void Record()
		{
			UnitList.Clear();
			//每次编译重新开始记录变量
			VarList.Clear();
			PyInnerFunc.Clear();
			Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
		}
		static void 成员列表(int Index)
		{
			for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
			{
				int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
				if (ParseNet.NodeSet[Pos][0] == "@元件")
					元件(Pos);
				else if (ParseNet.NodeSet[Pos][0] == "@函数" && UnitName != "#")
					PyInnerFunc.AddMethod(WordList.GetWord(int.Parse(ParseNet.NodeSet[Pos][2])));
			}
		}
		static void 元件(int Index)
		{
			int NameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
			string Name = UnitName + "." + WordList.GetWord(NameIndex);
			if (UnitList.isExist(Name))
			{
				// A duplicate class is reported and its body is not visited, so its nested classes
				// and methods are not recorded.
				ET.WriteParseError(NameIndex, "已经定义了同名的类: " + Name);
				return;
			}
			UnitList.Add(new UnitNode(Name, NameIndex));
			Parse.Unit(ref UnitName, Index, new Parse.MemberListHandle(成员列表));
		}
	}
}
