/*
 * Describes one function: its access kind, dotted full name, variable list text, word index and
 * reference kind, all fixed at construction, plus flags and a local-variable count that are set
 * later. Three constructor arguments are accepted but not stored. GetBaseName and UnitName split
 * the full name at its last dot.
 */
using System;

namespace n_PyFunctionNode
{
	public class FunctionNode
	{
		
		public bool isUsed;
		
		/// <summary>
		/// 访问类型
		/// </summary>
		public readonly string VisitType;

		public readonly string FunctionName;
		public readonly int WordIndex;
		public readonly string RefValue;
		public readonly string VarIndexList;
		public bool Innercall;
		
		///在abc里的变量个数,代表着所用的中间变量数
		public int LocalVarNumber;

		
		
		
		public bool isFast;				//指会在字节码标记该函数是否全部用栈方式快速完成
		
		public FunctionNode(
			string vVisitType,				//访问性(公共，私有，内部，保护，静态)
			string vRealRefType,			//实际引用类型
			string vInterType,				//预定义类型(可能是过程,函数,初始化等)
			string vReturnType,				//返回值类似(可能是void,double,int,string,string[])
			string vFunctionName,			//函数名(包括前纵)
			string vVarIndexList,			//变量个数
			int vWordIndex,					//定义等级
			string vRefValue)				//引用类型(值引用ref/参考引用)
		{
			VisitType=vVisitType;
			FunctionName=vFunctionName;
			VarIndexList=vVarIndexList;
			WordIndex=vWordIndex;
			
			isFast=false;
			
			isUsed=false;

			RefValue=vRefValue;
			
			//初始化,防止形参列表从0开始读
			LocalVarNumber=0;
			Innercall=false;
		}
		
		public string GetBaseName()
		{
			// "m.f" gives "f"; a name without a dot is returned whole, because LastIndexOf gives
			// -1 and Remove(0,0) removes nothing.
			return FunctionName.Remove(0,FunctionName.LastIndexOf('.')+1);
		}
		
		public override string ToString()
		{
			string re;
			re = "访问类型:" + VisitType + "\t函数名:" + FunctionName + "\t局部变量数量:" +LocalVarNumber;
			return re;
		}
		
		public string UnitName
		{
			get{
				// "m.f" gives "m"; a name without a dot makes Remove(-1) throw
				// ArgumentOutOfRangeException.
				return this.FunctionName.Remove(this.FunctionName.LastIndexOf("."));
			}
		}
		
		
	}
}
