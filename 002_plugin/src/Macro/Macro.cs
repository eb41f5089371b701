/*
 * Expands the compiler's intermediate instruction lines into CPU-specific assembly text, using
 * rule tables read from per-CPU asmoper.lst files. LoadFile must run first, since it reads and
 * normalizes each table into the static arrays. DeployMacro then walks one source per chip and
 * sets the chip index, so that DeployOnceMacro picks the matching table into the shared Lib field,
 * which GetRule searches. Each line is passed through, rewritten with sizes and addresses taken
 * from the function, variable and address lists, or replaced by its rule's body with operands and
 * labels substituted.
 */
using System.Text;
using n_ET;
using System;
using n_Config;
using n_OS;
using n_VarType;
using n_VarNode;
using n_VdataList;
using n_AddressList;
using n_FunctionList;
using n_VarList;
using n_ConstExpression;
using n_Interrupt;
using i_Compiler;
using n_CDebug;

namespace n_Macro
{
	//**************************************************************************
	//* 宏扩展
	//**************************************************************************
	public static class Macro
	{
		#region 变量
		static string[] MCS51_Lib;
		static string[] ATMEGA_Lib;
		static string[] SPCE061A_Lib;
		static string[] CORTEX_M0_Lib;
		static string[] PC80X86_Lib;
		static string[] VM_Lib;
		/// <summary>
		/// Table for the current CPU; DeployOnceMacro sets it and GetRule reads it, so it is null
		/// until a deploy starts.
		/// </summary>
		static string[] Lib;
		#endregion

		#region 装载文件
		public static void LoadFile()
		{
			//宏文件
			MCS51_Lib = LibStandard(Compiler.OpenCompileFile(Config.Path_compiler+"CPU"+OS.PATH_S+"MCS51"+OS.PATH_S+"asmoper.lst"));
			ATMEGA_Lib = LibStandard(Compiler.OpenCompileFile(Config.Path_compiler+"CPU"+OS.PATH_S+"ATMEGA"+OS.PATH_S+"asmoper.lst"));	
			SPCE061A_Lib = LibStandard(Compiler.OpenCompileFile(Config.Path_compiler+"CPU"+OS.PATH_S+"SPCE061A"+OS.PATH_S+"asmoper.lst"));
			CORTEX_M0_Lib = LibStandard(Compiler.OpenCompileFile(Config.Path_compiler+"CPU"+OS.PATH_S+"CORTEX M0"+OS.PATH_S+"asmoper.lst"));
			// No table is loaded for PC80X86, so SelectLib returns null for that CPU.
			PC80X86_Lib = null;
			VM_Lib = LibStandard(Compiler.OpenCompileFile(Config.Path_compiler+"CPU"+OS.PATH_S+"VM"+OS.PATH_S+"asmoper.lst"));
		}
		#endregion
		
		#region 宏展开
		public static string[] DeployMacro(string[] Source)
		{
		
			int Index;
			// -1 means no conflicting variable. Otherwise the error is raised only when
			// DealLockError is on, and expansion still goes ahead.
			Index = VarList.GetLockError();

			if (Config.DealLockError && Index != -1)
			{
				VarNode Var;
				Var = VarList.Get(Index);
				ET.WriteParseError(Var.Location, "变量 <" + Var.Name + "> 发生了多线程访问冲突, 请增加互锁块");
			}
		
			string[] Target;
			Target = new string[Config.ChipNumber];
			//
			for (int I = 0; I < Source.Length; I++)
			{
				// Must come before the call, so that SelectLib (through Config.GetCPU) sees this
				// chip's CPU.
				Config.SetChipIndex(I);
				Target[I] = DeployOnceMacro(Source[I]);
			}
			return Target;
		}
		
		public static string DeployOnceMacro(string Source)
		{
			int Count = 0;
			int I, J, K;

			StringBuilder Target;
			StringBuilder Code;
			Target = new StringBuilder("");
			Code = new StringBuilder("");

			#region 扩展宏
			string[] Lines;
			string[] Words;
			string Out;
			int FunctionIndex, Size, Length;
			string Tmp;

			Tmp = Source.TrimEnd('\n');               //去掉最后的\n
			Lines = Tmp.Split('\n');
			//
			Lib = SelectLib();
			//
			for (I = 0; I < Lines.Length; I++)
			{
				//转换函数库调用
				Words = Lines[I].Split(' ');

				if (Lines[I].StartsWith("函数调用 "))
				{
					FunctionIndex = Int32.Parse(Words[1]);
					// Interface functions emit a bind line with their RefValue instead of a call,
					// and the line gets no further expansion.
					if (FunctionList.Get(FunctionIndex).InterType == ("interface"))
					{
						string Param = FunctionList.Get(FunctionIndex).RefValue;
						Target.Append("bind " + Param);
						Target.Append("\n");
						continue;
					}
					else
					{
						Lines[I] = "函数调用 " + Config.PreLabel.Function + Words[1];
					}
				}
				
				//地址及空间
				if (Lines[I].StartsWith("内嵌汇编 "))
				{
					// Drops the prefix together with its trailing space and copies the rest
					// unchanged.
					Target.Append(Lines[I].Remove(0, 5));
					Target.Append("\n");
				}
				else if (Lines[I].StartsWith("系统标志 "))
				{
					Tmp = Lines[I].Split(' ')[1];
					Debug.Deal(Tmp);
				}
				else
				{

					if (Lines[I].StartsWith("设置堆栈 "))
					{
						int BaseIndex;
						int TopMem;
						
						BaseIndex = VdataList.GetIndex(VarType.VBase);
						// The stack sits above the static data plus the stack space already handed
						// out. AddStackNumber then reserves this one, so the next stack starts
						// past it. For example, a max address of 100 with 50 already used gives
						// TopMem 151, and the default Length 50 is emitted as 49.
						TopMem = AddressList.StaticMaxAddr[BaseIndex] + Interrupt.GetStackNumber() + 1;
						FunctionIndex = Int32.Parse(Words[1]);
						Length = 50;
						
						int t;
						t = FunctionList.Get(FunctionIndex).InterruptSpaceNumber;
						if (t != -1) Length = t;
						
						Interrupt.AddStackNumber(Length);
						
						Lines[I] = Words[0] + " " + TopMem + " " + (Length - 1);
					}
				
					if (Lines[I].StartsWith("转移形参 "))
					{
						FunctionIndex = Int32.Parse(Words[1]);
						
						Length = FunctionList.Get(FunctionIndex).VarSize;
						
						// A function without parameters drops the line entirely and emits nothing.
						if (Length == 0)
						{
							//没有形参,删除该操作
							continue;
						}
						
						Lines[I] = Words[0] + " " + Length;
					}
					
					if ((Lines[I].StartsWith("堆栈递增 ")) || (Lines[I].StartsWith("堆栈递减 ")) )
					{					
						FunctionIndex = Int32.Parse(Words[1]);
						
						int BaseIndex;
						
						BaseIndex = VdataList.GetIndex(VarType.VBase);
						// The frame size is the highest base address the function used, relative
						// to the segment start, plus one, rounded up to a multiple of 4. For
						// example, offset 9 gives 10 and then 12. A negative difference stays 0.
						Length = AddressList.MaxUsedAddressList[BaseIndex][FunctionIndex] - VdataList.Get(BaseIndex).StartAddress;
						if (Length < 0) Length = 0; //不可能发生；最低为0
						else Length++;
						int  tn;
						tn = Length % 4;
						if (tn != 0) Length = Length + (4 - tn);
						//
						Lines[I] = Words[0] + " " + Length;
					}
					
					//特殊函数段处理
					if ((Lines[I] == "保护接口实参") || (Lines[I] == "恢复接口实参"))
					{
						// Appends the base-code start address as the instruction's operand.
						Lines[I] = Lines[I]  + " " + Interrupt.StartAddrOfBaseCode;
					}
					
					//常量移动扩展宏
					if (Lines[I].StartsWith("函数尺寸_"))
					{
						int Top;
						string Suffix;
						
						Top = Int32.Parse(Words[1]);
						FunctionIndex = Int32.Parse(Words[2]);
						Suffix = Words[0].Split('_')[1];
						
						int BaseIndex;
						
						BaseIndex = VdataList.GetIndex(VarType.VBase);
						// The same size as the frame above, but without rounding to 4. It is
						// emitted as a constant assignment with operands Top, Size and temp.
						Size = AddressList.MaxUsedAddressList[BaseIndex][FunctionIndex] - VdataList.Get(BaseIndex).StartAddress + 1;
						
						Lines[I] = "常量赋值_"+Suffix+" " +Top + " " + Size  + " temp";
						
					}
					//
					//
					Words = Lines[I].Split(' ');
					Out = GetRule(Words[0]);
					string[] Rules;
					string[] Names;
					//
					Rules = Out.TrimEnd('\n').Split('\n');
					// A rule that has only its header line expands to nothing.
					if (Rules.Length == 1) continue;   //Nop的情况下

					Names = Rules[0].Split(' ');

					Code.Length = 0;
					string Label;
					// Count makes labels unique per expansion, so @label becomes l0_, l1_ and so
					// on.
					Label = "l" + Count + "_";

					for (J = 1; J < Rules.Length; J++)
					{
						for (K = 2; K < Names.Length; K++)
						{
							// In a header '# name p1 p2', the parameter names start at Names[2].
							// Each one is replaced by the operand at the same position,
							// Words[K-1].
							Rules[J] = Rules[J].Replace(Names[K], Words[K - 1]);
						}
						Rules[J] = Rules[J].Replace("@label", Label);
						Code.Append(Rules[J]);
						Code.Append("\n");
					}

					Count++;

					Target.Append(";------------------------- " + Lines[I] + "\n");
					// A comment line showing the rewritten instruction precedes each body, and the
					// body passes through ConstExpression.Expression.
					Target.Append(ConstExpression.Expression(Code.ToString()));
				}
			}
			#endregion

			return Target.ToString();
		}
		#endregion
		
		#region 子函数
		/// <summary>
		/// Cuts the text from the '\n&lt;end&gt;' line on, turns tabs into spaces, strips //
		/// comments and drops lines left blank.
		/// </summary>
		private static string[] LibStandard(string Lib)
		{
			//去掉多余的文件头
			Lib = Lib.Remove(Lib.IndexOf("\n<end>"));
			Lib = Lib.Replace('\t', ' ');
			string[] I;
			string[] J;

			int K;
			int N, X;

			string[] Target;

			I = Lib.Split('\n');
			J = new string[I.Length];
			N = 0;
			for (K = 0; K < I.Length; K++)
			{
				X = I[K].IndexOf("//");
				if (X != -1)
				{
					I[K] = I[K].Remove(X);
				}
				
				if ( (I[K].Trim(' ') == "")  ) continue;
				J[N] = I[K];
				N++;
			}

			Target = new string[N];
			
			for (K = 0; K < N; K++)
			{
				Target[K] = J[K];
			}
			return Target;
		}
		
		
		/// <summary>
		/// Returns the header line whose second word equals Name, plus the lines below it up to
		/// (but not including) the next '# ' header. If nothing matches, it reports the unknown
		/// operation and returns null.
		/// </summary>
		private static string GetRule(string Name)
		{
			//查找
			for (int I = 0; I < Lib.Length; I++)
			{
				if (!Lib[I].StartsWith("# ")) continue;
				if (Lib[I].Split(' ')[1] != Name) continue;
				for (int J = I + 1; J < Lib.Length; J++)
				{
					if (Lib[J].StartsWith("# "))
					{
						string Target;
						Target = "";
						string[] Source;

						Source = Lib;
						for (int K = I; K < J; K++)
						{
							Target = Target + Source[K] + "\n";
						}
						return Target;
					}
				}
			}
			ET.ShowError("未知的汇编运算定义:" + Name);
			return null;
		}

		/// <summary>
		/// MEGA and MCS are matched by prefix and the rest by exact name. Any other CPU is reported
		/// and null is returned.
		/// </summary>
		private static string[] SelectLib()
		{
			string Name;
			Name = Config.GetCPU();
			if (        Name.StartsWith("MEGA"))     { return ATMEGA_Lib;}
			else if (   Name.StartsWith("MCS")    )  { return MCS51_Lib;}
			else switch (Name)
			{
				case "SPCE061A": return SPCE061A_Lib;
				case "LPC1114": return CORTEX_M0_Lib;
				case "PC80X86": return PC80X86_Lib;
				case "VM": return VM_Lib;
			}
			ET.ShowError("未知的芯片类型: "+Config.GetCPU());
			return null;
        }
		#endregion
	}
}
