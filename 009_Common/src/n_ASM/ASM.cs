/*
 * Assembles line-based instruction text into constant array declarations. GetASM makes two passes.
 * The first maps each label (a line ending in ':') to the index of the next instruction. The
 * second turns every instruction into an opcode/operand pair and resolves jump labels through
 * LabelList. It then writes the header and tables from VarList, FunctionList, UnitList and
 * PyInnerFunc, so those lists must already be filled, followed by one byte array per string.
 * FunctionAndFrame_Init must have set InsList first.
 */
using System.Text;
using n_PyET;
using n_PyLabelList;
using n_PyFunctionList;
using n_PyFunctionNode;
using n_PyVarList;
using n_PyUnitList;
using n_PyByteCode;
using n_PyFuncMap;
using n_PyUserString;

namespace n_ASM
{
	//Python汇编器: 把 Deploy.Result 转换成字节码 (linkboy程序里的常量数组)
	//PYVM_Code: 每条指令两个uint16 (操作码, 操作数), 第n行就是第n条指令(PC = n)
	//PYVM_Table: 全局变量数, 函数数, 类数, 类函数数; 函数表; 类的方法表
	//PYVM_STR_<n>: 字符串常量
	public static partial class ASM
	{
		//指令表, 下标就是操作码
		static string[] InsList;

		static void FunctionAndFrame_Init()
		{
			// Position in this array is the opcode that gets emitted, so inserting a name shifts
			// every later opcode.
			InsList = new string[] {
				"NEW_INS", "LOAD_NONE", "LOAD_CONST", "LOAD_CONST32", "LOAD_BOOL", "LOAD_STRING",
				"LOAD_FAST", "STORE_FAST", "LOAD_FAST_CMP", "LOAD_GLOBAL", "STORE_GLOBAL", "LOAD_GLOBAL_CMP",
				"LOAD_GLOBAL_C", "STORE_GLOBAL_C", "LOAD_DOT", "STORE_DOT", "BUILD_LIST",
				"GET_CLASS_FUNCTION", "GET_CLASS_FUNCTION_SAVE", "CALL_FUNCTION", "CALL_FUNCTION_C", "CALL_FUNCTION_PY",
				"RETURN_VALUE", "POP_TOP", "RAISE",
				"POP_JUMP_IF_FALSE", "JUMP_FORWARD", "JUMP_ABSOLUTE", "SETUP_LOOP", "JUMP_IF_ERROR" };
		}

		public static string GetASM(string Source)
		{
			string[] Lines = Source.Split('\n');

			//第一遍: 记录标号的PC
			LabelList.Clear();
			int Number = 0;
			for (int i = 0; i < Lines.Length; i++)
			{
				string t = Lines[i].Trim();
				if (t == "") continue;
				// A label takes the PC of the next instruction without using one itself. Example:
				// lines A, L:, B give L = 1.
				if (t.EndsWith(":"))
					LabelList.Add(t.Remove(t.Length - 1), Number);
				else
					Number++;
			}

			//第二遍: 每条指令一行
			StringBuilder Code = new StringBuilder();
			int PC = 0;
			int SrcLine = 0;
			for (int i = 0; i < Lines.Length; i++)
			{
				string t = Lines[i].Trim();
				if (t == "" || t.EndsWith(":")) continue;

				string Ins = t;
				string Oper = null;
				int Space = t.IndexOf(' ');
				if (Space != -1)
				{
					Ins = t.Remove(Space);
					Oper = t.Remove(0, Space + 1);
				}
				// An unknown instruction is logged and still emitted, with opcode -1.
				int Op = System.Array.IndexOf(InsList, Ins);
				if (Op == -1)
				{
					ET.WriteLineError(0, SrcLine, "<ASM> 未知的指令: " + t);
				}
				string Value = "0";
				if (Oper != null)
				{
					// For instructions accepted by ExistJump the operand is a label name and
					// becomes its PC; an undefined label is logged and encoded as 0.
					if (ExistJump(Ins))
					{
						int Target = LabelList.GetPC(Oper);
						if (Target == -1)
						{
							ET.WriteLineError(0, SrcLine, "<ASM> 未定义的标号: " + Oper);
							Target = 0;
						}
						Value = Target.ToString();
					}
					else if (Oper.StartsWith("#addr"))
					{
						//#addr+name -> #addr name , 由linkboy编译器换成地址
						Value = Oper.Replace('+', ' ');
					}
					else
					{
						Value = Oper;
					}
				}
				if (Ins == "NEW_INS")
				{
					// NEW_INS carries a source line number and updates SrcLine for errors on the
					// instructions after it; it is still emitted as an instruction.
					int.TryParse(Oper, out SrcLine);
				}
				// The array header is written before the first instruction only. Every entry
				// except the last one counted in the first pass gets a trailing comma.
				Code.Append(PC == 0 ? "[]#.code uint16 PYVM_Code = [" : "");
				// Example: LOAD_CONST 5 at PC 3 becomes 2,5, followed by the comment //3 and the
				// original text.
				Code.Append("\t" + Op + "," + Value + (PC < Number - 1 ? "," : "") + "\t//" + PC + "\t" + t + "\n");
				PC++;
			}
			Code.Append("];\n");

			//全局变量数, 函数数, 类数, 类函数数
			Code.Append("[]#.code uint16 PYVM_Table = [\n");
			Code.Append("\t" + VarList.StaticAddr + "," + FunctionList.length + "," + UnitList.length + "," + PyInnerFunc.length);
			// A comma follows the header row only when function or class rows come after it.
			Code.Append(FunctionList.length + UnitList.length != 0 ? ",\t//全局变量数,函数数,类数,类函数数\n" : "\t//全局变量数,函数数,类数,类函数数\n");

			//函数表: 函数对象的全局槽号, 入口PC, 局部变量数(含参数), 所属的类(65535表示不属于类)
			for (int i = 0; i < FunctionList.length; i++)
			{
				FunctionNode f = FunctionList.Get(i);
				// Names carry a two-character prefix, which is cut off before the label and the
				// global slot are looked up.
				string Label = f.FunctionName.Remove(0, 2);
				int Slot = VarList.GetStaticIndex(Label);
				int Unit = UnitList.GetIndex(f.UnitName);
				Code.Append("\t" + VarList.Get(Slot).Addr + "," + LabelList.GetPC(Label) + "," + f.LocalVarNumber + "," + (Unit == -1 ? 65535 : Unit));
				Code.Append((i < FunctionList.length - 1 || UnitList.length != 0 ? "," : "") + "\t//函数 " + Label + "\n");
			}
			//类的方法表: 每个类函数序号对应的方法所在的全局槽号, 0表示没有
			for (int i = 0; i < UnitList.length; i++)
			{
				Code.Append("\t");
				for (int j = 0; j < PyInnerFunc.length; j++)
				{
					// Every class row has PyInnerFunc.length values; the comma is dropped only
					// after the last value of the last class.
					Code.Append(PyFuncMap.GetAddr(i, j) + (j < PyInnerFunc.length - 1 || i < UnitList.length - 1 ? "," : ""));
				}
				Code.Append("\t//类 " + UnitList.Get(i).UnitName.Remove(0, 2) + "\n");
			}
			Code.Append("];\n");

			//字符串
			for (int i = 0; i < PyUserString.length; i++)
			{
				Code.Append("[]#.code uint8 " + PyUserString.GetName(i) + " = [" + PyUserString.GetCode(i) + "];\n");
			}
			return Code.ToString();
		}
	}
}
