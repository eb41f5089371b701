/*
 * Walks the parse tree held in ParseNet.NodeSet and appends indented assembly text to two static
 * buffers, chosen by AddMain in AddCode: top-level statements go to MainResult and function bodies
 * to Result. TurnToSupperASM resets the shared state, clears the label, call and string lists,
 * then lets Parse.DealWith drive 成员列表 over the members. Afterwards it closes the main code with a
 * None return and prepends it, under a __main__ label, to the function code. Statements dispatch
 * by node head either to flow handlers here or to ControlSence for conditionals and loops, which
 * read and change VarLevel and SenceNumber. Each node is an array whose element 0 is its head and
 * whose other entries are child node or word indexes stored as strings.
 */
using System;
using System.Collections.Generic;
using n_PyParseNet;
using n_PyWordList;
using n_PyControlSence;
using n_PyExpression;
using n_PyFunctionList;
using n_PyVarList;
using n_PyVarNode;
using n_PySysFlag;
using n_PyET;
using n_PyParse;
using n_PyParam;
using n_PyLabelList;
using n_PyCallList;
using n_PyUserString;

namespace n_PyDeploy
{
    public static class Deploy
    {
        /// <summary>
        /// Result collects function code and MainResult collects top-level code; the two are joined
        /// only at the end of TurnToSupperASM.
        /// </summary>
        public static string Result, MainResult;
        /// <summary>
        /// AddMain routes AddCode output to MainResult. SetValue is cleared before each expression
        /// statement; if Expression.表达式 sets it, the trailing POP_TOP is skipped.
        /// </summary>
        public static bool AddMain, SetValue;
        public static int CurrentLine;
        /// <summary>
        /// VarLevel sets indentation at VarLevel - 1 tabs. SenceNumber is the running label counter
        /// used by ControlSence. FunctionIndex is the position in FunctionList of the function
        /// being compiled.
        /// </summary>
        public static int VarLevel, SenceNumber, FunctionIndex;
        public static string UnitName;
        public static int ChipIndex;
        /// <summary>
        /// Set to 1 at the start of each function and to 0 before each expression statement.
        /// </summary>
        public static int ExpLevel;

        /// <summary>
        /// Entry point for one compile. The resets here are needed because every field is static
        /// and would otherwise carry over from the previous call.
        /// </summary>
        public static void TurnToSupperASM()
        {
            FunctionIndex = 0;
            SenceNumber = 0;
            Result = "";
            MainResult = "";
            AddMain = false;

            LabelList.Clear();
            CallList.Clear();
            PyUserString.Clear();

            // Parse.DealWith receives 成员列表 as the callback that compiles the member list.
            Parse.DealWith(ref UnitName, 成员列表);

            string SS = "";
            for (int i = 0; i < VarList.length; i++)
                if (VarList.Get(i).Static == true)
                    SS += "int32 " + VarList.Get(i).Name + ";\n";

            // Switching to AddMain before these lines sends the closing None return to MainResult,
            // so top-level code ends after all of its statements even though functions were
            // compiled in between.
            AddMain = true;
            AddCode("LOAD_NONE\n", VarLevel);
            AddCode("RETURN_VALUE\n", VarLevel);
            // Main code comes first under __main__, followed by all function code. For example,
            // one top-level statement and one function give __main__:, the statement, LOAD_NONE,
            // RETURN_VALUE, then the function label and body.
            Result = "__main__:\n" + MainResult + Result;
        }

        #region 解析
        /// <summary>
        /// VarLevel 1 means members get no indentation. Children start at 1 because element 0 is
        /// the node head. Anything that is not a unit, function or system flag is compiled as a
        /// top-level statement with ControlIndex -1, with AddMain held true only for that
        /// statement.
        /// </summary>
        static void 成员列表(int Index)     //开始分析成员列表
        {
            VarLevel = 1;
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Node = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Node][0] == "@元件")
                    元件(Node);
                else if (ParseNet.NodeSet[Node][0] == "@函数")
                {
                    函数(Node);
                    // FunctionIndex advances only after each function, so it counts functions in
                    // tree order and indexes FunctionList with that count.
                    FunctionIndex++;
                }
                else if (ParseNet.NodeSet[Node][0] == "@系统标志")
                    系统标志(Node);
                else
                {
                    AddMain = true;
                    语句(Node,-1);
                    AddMain = false;
                }
            }
        }

        static void 元件(int Index)
        {
            // Parse.Unit is handed 成员列表 again, so a unit's members are compiled by the same
            // dispatcher.
            Parse.Unit(ref UnitName, Index, 成员列表);
        }

        static void 系统标志(int Index)
        {
            // Reads the flag word at child 4. Only addline and noline change PySysFlag.AddLine;
            // any other word is ignored.
            int FlagIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            string Flag = WordList.GetWord(FlagIndex);
            if (Flag == "addline")
                PySysFlag.AddLine = true;
            else if (Flag == "noline")
                PySysFlag.AddLine = false;
        }

        /// <summary>
        /// Registers the parameters as locals, emits the function's label and body, then a return,
        /// and records the local address count reached in LocalVarNumber.
        /// </summary>
        static void 函数(int Index)    //把函数编译完成
        {
            // A pending Param.function_used flag is consumed here and moved onto the current
            // function's entry.
            if (Param.function_used)
            {
                Param.function_used = false;
                FunctionList.Get(FunctionIndex).isUsed = true;
            }

            VarList.LocalAddr = 0;     //重置局部变量地址
            ExpLevel = 1;

            int PIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            if (PIndex != -1)
            {
                // Entries 1, 3, 5 and so on are parameter words; the entries between them are
                // skipped.
                for (int i = 1; i < ParseNet.NodeSet[PIndex].Length; i += 2)     //加入参数到局部变量
                {
                    int WordIndex = int.Parse(ParseNet.NodeSet[PIndex][i]);
                    string Word = WordList.GetWord(WordIndex);
                    VarNode vn = new VarNode(Word, FunctionIndex, Index, false);
                    int VarAddr = VarList.Add(vn);
                }
            }

            // The label is FunctionName with its first two characters removed.
            AddCode(FunctionList.Get(FunctionIndex).FunctionName.Remove(0, 2) + ":\n", VarLevel); //记录函数开始
            // isInnerCall stays set until after the RETURN_VALUE below. While it is set,
            // expression statements keep their value on the stack and no implicit return value is
            // pushed.
            if (FunctionList.Get(FunctionIndex).Innercall)
                isInnerCall = true;

            string name = FunctionList.Get(FunctionIndex).GetBaseName();
            if (name == "__init__")
            {
                // An __init__ body is preceded by a call to PYVM.New_Class whose result is
                // discarded, and it ends by returning local 0 instead of None.
                AddCode("LOAD_CONST #addr+PYVM.New_Class\n", VarLevel);  //配置类
                AddCode("CALL_FUNCTION_C 0\n", VarLevel);
                AddCode("POP_TOP\n", VarLevel);
            }

            // Body statements get ControlIndex -1, so break, continue or start outside any loop in
            // a function reports a parse error.
            int StatementList = int.Parse(ParseNet.NodeSet[Index][8]);
            语句列表(StatementList, -1);

            if (!FunctionList.Get(FunctionIndex).Innercall)
            {
                if (name == "__init__")
                    AddCode("LOAD_FAST 0\n", VarLevel);                    //this
                else
                    AddCode("LOAD_NONE\n", VarLevel);                    //函数最后会自动返回一个none值
            }

            AddCode("RETURN_VALUE\n", VarLevel);                    //记录函数结束
            isInnerCall = false;
            // Saves the LocalAddr value reached after the parameters and the body were compiled.
            FunctionList.Get(FunctionIndex).LocalVarNumber = VarList.LocalAddr;

        }

        public static void 语句列表(int Index,int ControlIndex)
        {
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int SubIndex = int.Parse(ParseNet.NodeSet[Index][i]);
                语句(SubIndex,ControlIndex);
            }
        }

        public static void 复合语句(int Index, int ControlIndex)
        {
            // Child 2 is the statement list, or -1 for an empty block, which emits nothing.
            int SubIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            if (SubIndex != -1)
                语句列表(SubIndex, ControlIndex);
        }

        public static void 语句(int Index, int ControlIndex)
        {
            // Heads not matched here fall through to ControlSence, which reports unknown heads
            // itself.
            string Head = ParseNet.NodeSet[Index][0];
            if (Head == "@标号语句")
                标号语句(Index);
            else if (Head == "@表达式语句")
                表达式语句(Index);
            else if (Head == "@复合语句")
                复合语句(Index, ControlIndex);
            else if (Head == "@流程语句")
                流程语句(Index, ControlIndex);
            else
                控制语句(Index,ControlIndex);
        }
        #region 流程语句
        public static void 流程语句(int Index,int ControlIndex)
        {
            // Child 1 indexes the typed flow node, and that node's head selects the handler.
            int TypeIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            string Type = ParseNet.NodeSet[TypeIndex][0];

            switch (Type)
            {
                case "@跳至控制":
                    goto语句(TypeIndex);
                    break;
                case "@跳至开始控制":
                    start语句(TypeIndex,ControlIndex);
                    break;
                case "@跳至结尾控制":
                    continue语句(TypeIndex,ControlIndex);
                    break;
                case "@中断控制":
                    break语句(TypeIndex,ControlIndex);
                    break;
                case "@空语句控制":
                    空语句控制(TypeIndex,ControlIndex);
                    break;
                case "@返回控制":
                    return语句(TypeIndex);
                    break;
                case "@异常控制":
                    raise语句(TypeIndex);
                    break;
                default:
                    ET.WriteParseError(TypeIndex, "未知的语句: " + Type);
                    break;
            }
        }

        /// <summary>
        /// ControlIndex is the loop number N from ControlSence, so continue jumps to while_end_N,
        /// just before the jump back to the loop start; -1 means there is no enclosing loop.
        /// </summary>
        static void continue语句(int Index,int ControlIndex)
        {
            if (ControlIndex == -1)
                ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][1]), "continue语句不能独立出现");
            跳转("while_end_" + ControlIndex);
        }

        static void start语句(int Index, int ControlIndex)
        {
            if (ControlIndex == -1)
                ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][1]), "start语句不能独立出现");
            跳转("head_" + ControlIndex);
        }

        /// <summary>
        /// break jumps to while_break_N; for example, N = 3 gives JUMP_ABSOLUTE while_break_3.
        /// </summary>
        static void break语句(int Index, int ControlIndex)
        {
            if (ControlIndex == -1)
                ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][1]), "break语句不能独立出现");
            跳转("while_break_" + ControlIndex);
        }

        static void 空语句控制(int Index, int ControlIndex)
        {}

        static void goto语句(int Index)
        {
            // The label name is label_ followed by the raw text of child 2.
            跳转("label_" + ParseNet.NodeSet[Index][2]);
        }

        static void return语句(int Index)
        {
            SetCLine(ParseNet.NodeSet[Index][1]);
            AddNewIns();
            int ExpNode = int.Parse(ParseNet.NodeSet[Index][2]);
            // The expression leaves its value on the stack, and RETURN_VALUE pops it.
            string Code = Expression.表达式(ExpNode);
            Code += "RETURN_VALUE\n";//以出栈作为Value的返回值
            AddCode(Code,VarLevel);        //返回值已经压入堆栈
        }

        static void raise语句(int Index)
        {
            SetCLine(ParseNet.NodeSet[Index][1]);
            AddNewIns();
            int ExpNode = int.Parse(ParseNet.NodeSet[Index][2]);
            string Code = Expression.表达式(ExpNode);
            // RAISE is followed by RETURN_VALUE in the same emitted block.
            Code += "RAISE\n";
            Code += "RETURN_VALUE\n";
            AddCode(Code, VarLevel);
        }
        #endregion

        #region 标号语句
        static void 标号语句(int Index)
        {
            //跳转的方法一直在变，还是在代码构造时再处理标号语句吧
        }

        #endregion

        static void 表达式语句(int Index)
        {
            int ExpIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            ExpLevel = 0;
            SetValue = false;
            // The expression text is built first so that SetValue reflects it; NEW_INS is still
            // written ahead of that text.
            string Code = Expression.表达式(ExpIndex);
            AddNewIns();
            AddCode(Code, VarLevel);
            if (!SetValue && !isInnerCall)
                AddCode("POP_TOP\n", VarLevel);
        }

        static void 控制语句(int Index, int ControlIndex)
        {
            ControlSence.控制语句(Index,ControlIndex);
        }

        /// <summary>
        /// Set by 函数 for Innercall functions and cleared after their RETURN_VALUE.
        /// </summary>
        static bool isInnerCall = false;
        #endregion

        public static void 跳转(string Label)
        {
            AddCode("JUMP_ABSOLUTE " + Label + "\n",VarLevel);
        }

        /// <summary>
        /// word is a word index held as a string; its source line becomes the line used by NEW_INS.
        /// </summary>
        public static void SetCLine(string word)
        {
            int wa = int.Parse(word);
            CurrentLine = WordList.GetLine(wa);
        }

        /// <summary>
        /// Line markers appear only while PySysFlag.AddLine is true, which the addline and noline
        /// flags toggle.
        /// </summary>
        public static void AddNewIns()
        {
            if (PySysFlag.AddLine)
                AddCode("NEW_INS " + CurrentLine + "\n", VarLevel);
        }

        /// <summary>
        /// Prefixes varleval - 1 tabs, so level 1 or below gets none and level 3 gets two, then
        /// appends the text to MainResult or Result depending on AddMain.
        /// </summary>
        public static void AddCode(string code,int varleval)   //根据varlevel对齐代码
        {
            string space = "";
            for (int i = 0; i < varleval-1; i++)
                space += '\t';
            space += code;
            if (AddMain)
                MainResult += space;
            else
            {
                Result += space;
            }
        }

    }
}
