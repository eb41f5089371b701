/*
 * Lowers control-statement nodes from the parse net into a flat instruction stream, built from
 * labels, conditional jumps and nested statement output emitted through
 * n_Expression.Expression.AddIns. 控制语句 is the entry point. It raises the shared VarLevel and
 * SenceNumber, picks a handler from the node tag in NodeSet[Index][0], then lowers VarLevel and
 * clears variables above it. Each handler copies SenceNumber into a local number first, so its
 * Start/Head/Continue/End/Else/Case labels stay distinct even when nested statements advance the
 * counter. Handlers wrap their output in "#语句层加"/"#语句层减", and the two expression helpers at the
 * end return a variable index, or -1 after an error has been reported.
 */
using System;
using System.Runtime.InteropServices;

namespace n_ControlSence
{
    ///生成 <控制语句>
    public static class ControlSence
    {
        ///功能：控制语句
        ///参数：
        ///    Index,int型,控制语句的序号
        ///    LastControlIndex,int型,上一个控制语句的序号
        public static void 控制语句(int Index , int LastControlIndex)
        {
            // Raise the scope level before any handler runs, so temporaries created for this
            // statement are tagged with the deeper level. The matching decrement and cleanup come
            // after the dispatch.
            n_Deploy.Deploy.VarLevel = n_Deploy.Deploy.VarLevel + 1;
            // This counter only grows here. Handlers read it on entry to name their labels; a
            // nested control statement reached through 语句 or 语句列表 bumps it again and therefore
            // gets different labels.
            n_Deploy.Deploy.SenceNumber = n_Deploy.Deploy.SenceNumber + 1;
            // The if forms pass the caller's LastControlIndex on to their bodies. The loop forms
            // instead pass their own label number to the statements inside them.
            if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@如果语句")
            {
                if语句(Index, LastControlIndex);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@如果否则语句")
            {
                ifelse语句(Index, LastControlIndex);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@迭代语句")
            {
                for语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@loop语句")
            {
                loop语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@while语句")
            {
                while语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@dowhile语句")
            {
                dowhile语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@switch语句")
            {
                switch语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@多分支如果语句")
            {
                switchelse语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@反复执行语句")
            {
                repeat语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@forever语句")
            {
                forever语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@单次执行语句")
            {
                once语句(Index);
            }
            else if(n_ParseNet.ParseNet.NodeSet[Index][0] == "@用户流程语句")
            {
                用户流程语句(Index);
            }
            else
            {
                // An unknown tag is reported but not thrown, so the scope level is still restored
                // below.
                n_ET.ET.ShowError("<控制语句> 未定义的控制语句: " + n_ParseNet.ParseNet.NodeSet[Index][0]);
            }
            // Restore the level before clearing, so ClearUselessVar receives the enclosing level
            // and can drop what the finished statement created.
            n_Deploy.Deploy.VarLevel = n_Deploy.Deploy.VarLevel - 1;
            n_VarList.VarList.ClearUselessVar(n_Deploy.Deploy.VarLevel);
        }

        ///功能：switch语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void switch语句(int Index)
        {
            // Snapshot the number now, because case bodies may contain control statements that
            // advance SenceNumber before the End label is written.
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间

            // Slot 3 of a switch node holds the selector expression.
            int MidExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            int MidV = 计算整型表达式(MidExpIndex);
            // -1 means the expression helper has already reported the error.
            if(MidV == -1) return;

            string MiddVarType = n_VarList.VarList.Get(MidV).Type;
            // The constant table built in case分支判断 is declared as uint8, so the selector must have
            // exactly that type.
            if(MiddVarType != "uint8")
            {
                n_ET.ET.WriteParseError(n_VarList.VarList.Get(MidV).Location,
                    "当前版本语法限定switch的表达式应是一个uint8类型: " + MiddVarType);
                return;
            }

            case分支判断(Index, Number, MidV);
            // This End label is the common exit, and it is also the fallback target when there is
            // no default branch.
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：case语句分支
        ///参数：
        ///    Index,int型,控制语句的序号
        ///    ControlIndex,int型,控制语句的编号
        ///    MidVar,int型,待匹配变量的序号
        private static void case分支判断(int Index , int ControlIndex , int MidVar)
        {
            // Two parallel comma lists are built: case label addresses, and the constant each case
            // matches. Both keep source order.
            string CaseList = null;
            string ConstList = null;
            int CaseCount = 0;
            int DefaultCount = 0;
            int CaseSum = 0;
            // Slot 6 points to the branch list node. Its children start at position 1, because
            // position 0 holds the tag.
            int ListIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][6]);
            for(int n = 1; n < n_ParseNet.ParseNet.NodeSet[ListIndex].Length; n = n + 1)
            {
                int CaseIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[ListIndex][n]);
                // A default entry is counted but adds nothing to either table.
                if (n_ParseNet.ParseNet.NodeSet[CaseIndex][0] == "@default语句")
                {
                    DefaultCount = DefaultCount + 1;
                    // Any default after the first is reported at its own position (slot 1), and
                    // the loop carries on.
                    if (DefaultCount > 1)
                    {
                        int Position = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][1]);
                        n_ET.ET.WriteParseError(Position, "switch语句中最多只能有1个default语句");
                    }
                }
                else
                {
                    CaseSum = CaseSum + 1;
                    // Slot 2 holds the case constant expression. It is folded at compile time
                    // within the current unit, and a null result is written as "0".
                    int ConstValue = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][2]);
                    string StrValue = n_ConstString.ConstExpression.
                        GetExpressionValue(ConstValue, n_Deploy.Deploy.UnitName);
                    if (StrValue == null)
                    {
                        StrValue = "0";
                    }
                    // The label uses the list position n, not the case count, so the second loop
                    // at the bottom rebuilds the same name. For example, ControlIndex 7 with the
                    // case at position 3 gives Case prefix + "7_3". A default at position 2 would
                    // leave no label with suffix _2.
                    string CaseLabel = n_Config.Config.PreLabel.Case + ControlIndex + "_" + n;
                    // The first case opens both lists with "@code "; later cases add a comma
                    // first. Cases 1 and 5 at positions 1 and 2 give ConstList "@code 1,5" and
                    // CaseList "@code #<Case>7_1,#<Case>7_2".
                    if (CaseList == null)
                    {
                        CaseList = "@code ";
                        ConstList = "@code ";
                    }
                    else
                    {
                        CaseList = CaseList + ",";
                        ConstList = ConstList + ",";
                    }
                    // The "#" prefix takes the label's address, so the table holds jump targets
                    // rather than values.
                    CaseList = CaseList + "#" + CaseLabel; //"#".从PTL指令集中可以知道，这是一个取址操作
                    ConstList = ConstList + StrValue;
                    CaseCount = CaseCount + 1;
                }
            }

            int MidPos = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]);
            // The number of non-default cases must lie between 1 and 255. Outside that range
            // nothing is emitted.
            if (CaseSum == 0)
            {
                n_ET.ET.WriteParseError(MidPos, "switch语句中至少要有1个case语句");
                return;
            }
            else if (CaseSum > 255)
            {
                n_ET.ET.WriteParseError(MidPos, "目前版本语法switch语句中case语句的数量不能大于255个");
                return;
            }

            // Only the constant table is padded to an even length. Three cases give CaseBoxSize 4
            // and a trailing ",0", while the label table keeps CaseCount entries.
            int CaseBoxSize = CaseCount;
            if(CaseBoxSize % 2 != 0)
            {
                CaseBoxSize = CaseBoxSize + 1;
                ConstList = ConstList + ",0";
            }

            //在生成的程序里存储着一个数组,code里存的是标号,各个case语句的标号;
            //constlist存着各个case语句里的常量.
            string CaBoTypeB = "#.__sysbox__0.sys.code";
            // The label table is a static array with CaseCount elements of the configured
            // function-pointer type. Its initial contents are the address list set through
            // Address.
            n_VarNode.VarNode CaseBox = new n_VarNode.VarNode();
            string CaseBoxName = n_Config.Config.PreLabel.Switchlist + ControlIndex;
            string CaseBoxType = "[" + CaseCount + " " + CaBoTypeB + " " + n_Config.Config.GetFunctionPointType();
            CaseBox.SetStaticValue(CaseBoxName , CaseBoxType , "Private" , "real" , true , MidPos , 0 , 0);
            
            CaseBox.Address = CaseList;
            int CaseBoxIndex = n_VarList.VarList.Add(CaseBox);
            // The index returned by 创建引用 replaces the list index. It is the one used in the
            // instructions below.
            CaseBoxIndex = n_Expression.Expression.创建引用(CaseBoxIndex);
            CaseBox.FunctionIndex = n_Deploy.Deploy.FunctionIndex;


            // The constant table is declared with the padded size and uint8 elements, and is
            // initialised from ConstList.
            n_VarNode.VarNode ConstBox = new n_VarNode.VarNode();
            string ConstBoxName = n_Config.Config.PreLabel.Switchlist + ControlIndex;
            string ConstBoxType = "[" + CaseBoxSize  + " " + CaBoTypeB + " uint8";
            ConstBox.SetStaticValue(ConstBoxName , ConstBoxType , "Private" , "real" , true , MidPos , 0 , 0);
            
            ConstBox.Address = ConstList;
            int ConstBoxIndex = n_VarList.VarList.Add(ConstBox);
            ConstBoxIndex = n_Expression.Expression.创建引用(ConstBoxIndex);
            ConstBox.FunctionIndex = n_Deploy.Deploy.FunctionIndex;

            // Without a default, an unmatched selector goes straight to End, so every case body is
            // skipped.
            string DefaultLabel = n_Config.Config.PreLabel.Default + ControlIndex;
            if(DefaultCount == 0) DefaultLabel = n_Config.Config.PreLabel.End + ControlIndex;
            // The compare instruction receives the constant table, the selector, the real case
            // count (not the padded size) and the fallback label. The dispatch instruction then
            // uses the label table, so both tables must stay in the same order.
            n_Expression.Expression.AddIns("分支比较 # " + ConstBoxIndex + " " + MidVar + " #" + CaseCount + " #" + DefaultLabel);
            n_Expression.Expression.AddIns("分支散转 # " + CaseBoxIndex);
            // The second pass writes the bodies in source order, each after its label. No jump is
            // emitted between bodies here, so leaving a body early is up to the body itself.
            for(int n = 1; n < n_ParseNet.ParseNet.NodeSet[ListIndex].Length; n = n + 1)
            {
                int CaseIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[ListIndex][n]);
                if (n_ParseNet.ParseNet.NodeSet[CaseIndex][0] == "@default语句")
                {
                    string DefaultLabel1 = n_Config.Config.PreLabel.Default + ControlIndex;
                    n_Expression.Expression.AddIns("#标号 " + DefaultLabel1);
                    // Default nodes keep their statement list in slot 3; case nodes keep it in
                    // slot 4.
                    int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][3]);
                    n_Deploy.Deploy.语句列表(SutIndex, ControlIndex);
                }
                else
                {
                    string CaseLabel = n_Config.Config.PreLabel.Case + ControlIndex + "_" + n;
                    n_Expression.Expression.AddIns("#标号 " + CaseLabel);
                    int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][4]);
                    n_Deploy.Deploy.语句列表(SutIndex, ControlIndex);
                }
            }
        }

        ///功能：switch...else语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void switchelse语句(int Index)
        {
            // Same framing as switch语句, but the branches are tested one after another instead of
            // through a table, so there is no type or count restriction.
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int MidExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            // The selector is passed on even when it is -1; 分支判断 checks it only after building the
            // first comparison.
            int MidV = 计算整型表达式(MidExpIndex);
            分支判断(Index, Number, MidV);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：多分支判断
        ///参数：
        ///    Index,int型,控制语句的序号
        ///    ControlIndex,int型,控制语句的编号
        ///    MidVar,int型,变量的序号
        private static void 分支判断(int Index , int ControlIndex , int MidVar)
        {
            // Slot 6 holds the branch list, as in switch, and slot 9 of the same node holds the
            // else statements.
            int ListIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][6]);
            for(int n = 1; n < n_ParseNet.ParseNet.NodeSet[ListIndex].Length; n = n + 1)
            {
                int CaseIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[ListIndex][n]);
                // Slot 1 of the branch gives a position in the word list. The word found there is
                // used as the binary operator between the branch expression and the selector.
                int TypePosition = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][1]);
                string TypeString = n_WordList.WordList.GetWord(TypePosition);
                int BoolExpIndex = n_Expression.Expression.表达式(Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][2]));
                if(BoolExpIndex == -1) return;
                BoolExpIndex = n_Expression.Expression.读取宏变量(BoolExpIndex);
                // Operand order matters: the branch expression is the left operand and the
                // selector is the right.
                int CompareVar = n_Expression.Expression.双目解析运算(TypeString , BoolExpIndex , MidVar);
                if(CompareVar == -1) return;

                // 隐式创建引用
                CompareVar = n_Expression.Expression.读取宏变量(CompareVar);

                if(MidVar == -1) return;
                CompareVar = n_Expression.Expression.读取方法(CompareVar);
                if(CompareVar == -1) return;

                string ReturnType = n_VarList.VarList.Get(CompareVar).Type;
                // A non-bool comparison is reported, but the jump is still emitted, so code
                // generation continues.
                if(ReturnType != "bool")
                {
                    n_ET.ET.WriteParseError(n_VarList.VarList.Get(CompareVar).Location , "<分支判断> 表达式应返回判断类型: " + ReturnType);
                }
                // If the test fails, control jumps to this branch's Case label. That label is
                // placed after the body and its jump to End, so it works as the entry to the next
                // test. Branch n=2 of statement 7 falls to Case7_2.
                n_Expression.Expression.AddIns("否定跳转 # " + CompareVar + " #" + n_Config.Config.PreLabel.Case + ControlIndex + "_" + n);
                int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[CaseIndex][4]);
                n_Deploy.Deploy.语句列表(SutIndex, ControlIndex);
                n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.End + ControlIndex);
                n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Case + ControlIndex + "_" + n);
            }
            // The else statements run only when every test has jumped past its body.
            int ElseSutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][9]);
            n_Deploy.Deploy.语句列表(ElseSutIndex, ControlIndex);
        }

        ///功能：if语句
        ///参数：
        ///    Index,int型,控制语句的序号
        ///    CurrentControlIndex,int型,控制语句的内部标识号
        private static void if语句(int Index , int CurrentControlIndex)
        {
            // Layout: condition, jump to End when false, body, End label.
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            
            int BoolExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            int BoolIndex = 计算条件表达式(BoolExpIndex);
            if(BoolIndex == -1) return;
            n_Expression.Expression.AddIns("否定跳转 # " + BoolIndex + " #" + n_Config.Config.PreLabel.End + Number);

            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            // The body receives the caller's control index, not this statement's number, so the if
            // does not become a new target for the inner statements.
            n_Deploy.Deploy.语句(SutIndex, CurrentControlIndex);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：if/else语句
        ///参数：
        ///    Index,int型,控制语句的序号
        ///    CurrentControlIndex,int型,控制语句的内部标识号
        private static void ifelse语句(int Index , int CurrentControlIndex)
        {
            // Layout: condition, false jump to Else, then-body, jump to End, Else label,
            // else-body, End label.
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int BoolExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            int BoolIndex = 计算条件表达式(BoolExpIndex);
            if(BoolIndex == -1) return;
            n_Expression.Expression.AddIns("否定跳转 # " + BoolIndex + " #" + n_Config.Config.PreLabel.Else + Number);
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            n_Deploy.Deploy.语句(SutIndex, CurrentControlIndex);
            // Variables created by the then-branch are released before the else-branch is
            // generated, because the two branches never run together.
            n_VarList.VarList.ClearUselessVar(n_Deploy.Deploy.VarLevel - 1);// 用于及时释放空间
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.End + Number);

            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Else + Number);
            // Slot 7 holds the else statement and slot 5 the then statement.
            int SutIndex1 = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][7]);
            n_Deploy.Deploy.语句(SutIndex1, CurrentControlIndex);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：for语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void for语句(int Index)
        {
            // Slots 3, 5, 7 and 9 hold the initialiser, condition, step and body. -1 in the first
            // three means that part is omitted.
            int Number = n_Deploy.Deploy.SenceNumber;
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][9]);
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int ExpIndex1 = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            // The initialiser runs once, before the Start label.
            if(ExpIndex1 != -1) n_Deploy.Deploy.无值表达式(ExpIndex1);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            int ExpIndex2 = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            // Without a condition, no exit jump is emitted, and the loop ends only through jumps
            // inside the body.
            if(ExpIndex2 != -1)
            {
                int BoolIndex = 计算条件表达式(ExpIndex2);
                if(BoolIndex == -1) return;
                n_Expression.Expression.AddIns("否定跳转 # " + BoolIndex + " #" + n_Config.Config.PreLabel.End + Number);
            }
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            // The step sits after Continue and before the jump back. Jumping to Continue therefore
            // still runs the step, and the condition is re-tested at Start.
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            int ExpIndex3 = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][7]);
            if(ExpIndex3 != -1) n_Deploy.Deploy.无值表达式(ExpIndex3);
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：loop语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void loop语句(int Index)
        {
            // The count expression in slot 3 is evaluated once, into a temporary, before the Start
            // label.
            int Number = n_Deploy.Deploy.SenceNumber;
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int TimesIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            int VarIndex = 计算整型表达式(TimesIndex);
            if(VarIndex == -1) return;
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            // This instruction is placed at Start, so it runs on every pass. It receives the
            // counter temporary as both operands and End as its target.
            n_Expression.Expression.AddIns("跳转递减 " + VarIndex + " " + VarIndex + " #" + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：while语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void while语句(int Index)
        {
            // The condition code is placed after Start, so it is evaluated again on every pass.
            int Number = n_Deploy.Deploy.SenceNumber;
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            int BoolExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            // A missing condition (-1) makes this an unconditional loop.
            if(BoolExpIndex != -1)
            {
                int BoolIndex = 计算条件表达式(BoolExpIndex);
                if(BoolIndex == -1) return;
                n_Expression.Expression.AddIns("否定跳转 # " + BoolIndex + " #" + n_Config.Config.PreLabel.End + Number);
            }
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：dowhile语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void dowhile语句(int Index)
        {
            // In this form the body is in slot 2 and the condition in slot 5. Start and Head are
            // on the same spot, so the body runs once before any test.
            int Number = n_Deploy.Deploy.SenceNumber;
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            int BoolExpIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][5]);
            // The test follows Continue: a false result exits to End, otherwise the jump below
            // goes back to Start.
            if(BoolExpIndex != -1)
            {
                int BoolIndex = 计算条件表达式(BoolExpIndex);
                if(BoolIndex == -1) return;
                n_Expression.Expression.AddIns("否定跳转 # " + BoolIndex + " #" + n_Config.Config.PreLabel.End + Number);
            }
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：repeat语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void repeat语句(int Index)
        {
            // Slot 2 lists the optional helper clauses, which 获取流程辅助语句 sorts into four slots, and
            // slot 3 is the body.
            int Number = n_Deploy.Deploy.SenceNumber;
            int ExSenceIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);
            int InitIndex = -1; int ExIndex = -1; int BoolIndex = -1; int TimesIndex = -1;
            获取流程辅助语句(ExSenceIndex , ref InitIndex , ref ExIndex , ref BoolIndex , ref TimesIndex);
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            
            if(InitIndex != -1) n_Deploy.Deploy.无值表达式(InitIndex);
            // The count is evaluated once, before Start. When no count clause exists, the helper
            // returns -1 and no decrement instruction is emitted.
            int VarIndex = 计算整型表达式(TimesIndex);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            if(BoolIndex != -1)
            {
                int CheckBoolIndex = 计算条件表达式(BoolIndex);
                if(CheckBoolIndex == -1) return;
                // Unlike while, this jump is taken when the condition is true, so the loop runs
                // until the condition holds. The test is made at the top of each pass.
                n_Expression.Expression.AddIns("肯定跳转 # " + CheckBoolIndex + " #" + n_Config.Config.PreLabel.End + Number);
            }
            if(VarIndex != -1)
            {
                n_Expression.Expression.AddIns("跳转递减 " + VarIndex + " " + VarIndex + " #" + n_Config.Config.PreLabel.End + Number);
            }
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            // The extra operation runs after Continue, on each pass, just before jumping back.
            if(ExIndex != -1) n_Deploy.Deploy.无值表达式(ExIndex);
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + Number);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：once语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void once语句(int Index)
        {
            // Start and body numbers are equal. The body runs once with no jump back, but it still
            // gets Head, Continue and End labels so that jumps inside it have targets.
            int StartNumber = n_Deploy.Deploy.SenceNumber;
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + StartNumber);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：用户流程语句处理
        ///参数：
        ///     Index,int型,控制序号
        private static void 用户流程语句(int Index)
        {
            // Runs a body between a user flow's enter and leave functions. If no name resolves,
            // only the labelled body is emitted.
            int StartNumber = n_Deploy.Deploy.SenceNumber;
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间

            string FlowName = null; int Position = -1;
            // Slot 1 names the flow. The name is resolved inside the current unit, and Position is
            // kept for error messages.
            int NameIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][1]);
            if(NameIndex != -1)
            {
                n_Parse.Parse.GetMemberNames(n_Deploy.Deploy.UnitName, NameIndex, ref FlowName, ref Position);
            }
            if(FlowName != null)
            {
                // The enter function is looked up by the name FlowName + ".enter". If it is
                // missing, the error is reported and no call is made.
                int FunctionIndex = n_FunctionList.FunctionList.GetIndex(FlowName + ".enter");
                if(FunctionIndex == -1)
                {
                    n_ET.ET.WriteParseError(Position, "未找到自定义流程的 enter 函数");
                }
                else
                {
                    // The call is wrapped in a stack increment and decrement keyed by the current
                    // function's index, and the callee is recorded as a sub-function of the
                    // current function in the call list.
                    n_Expression.Expression.AddIns("堆栈递增 #" + n_Deploy.Deploy.FunctionIndex); //创建社区段
                    n_Expression.Expression.AddIns("#函数调用 " + FunctionIndex);
                    n_Expression.Expression.AddIns("堆栈递减 #" + n_Deploy.Deploy.FunctionIndex); //去除社区段
                    n_CallList.CallList.AddSubFunction(n_Deploy.Deploy.FunctionIndex , FunctionIndex.ToString());
                }
                // The Safe system flag is set after the enter part whether or not the function was
                // found; the Unsafe flag is set after the leave part.
                n_Expression.Expression.AddIns("#系统标志 " + n_Param.Param.Safe);
            }
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][3]);
            if(SutIndex != -1) n_Deploy.Deploy.语句列表(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            // The leave call is placed after the End label, so a jump to End still runs the leave
            // function.
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + StartNumber);
            if(FlowName != null)
            {
                // The leave function is looked up by the name FlowName + ".leave", and it is
                // wrapped the same way as enter.
                int FunctionIndex = n_FunctionList.FunctionList.GetIndex(FlowName + ".leave");
                if(FunctionIndex == -1)
                {
                    n_ET.ET.WriteParseError(Position, "未找到自定义流程的 leaver 函数");
                }
                else
                {
                    n_Expression.Expression.AddIns("堆栈递增 #" + n_Deploy.Deploy.FunctionIndex); //创建社区段
                    n_Expression.Expression.AddIns("#函数调用 " + FunctionIndex);
                    n_Expression.Expression.AddIns("堆栈递减 #" + n_Deploy.Deploy.FunctionIndex); //去除社区段
                    n_CallList.CallList.AddSubFunction(n_Deploy.Deploy.FunctionIndex , FunctionIndex.ToString());
                }
                n_Expression.Expression.AddIns("#系统标志 " + n_Param.Param.Unsafe);
            }
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：forever语句
        ///参数：
        ///    Index,int型,控制语句的序号
        private static void forever语句(int Index)
        {
            // An unconditional loop. End can only be reached by jumps from inside the body,
            // because the jump back to Start always precedes it.
            int StartNumber = n_Deploy.Deploy.SenceNumber;
            int Number = n_Deploy.Deploy.SenceNumber;
            n_Expression.Expression.AddIns("#语句层加"); // 用于自动释放堆栈空间
            int SutIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[Index][2]);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Head + Number);
            n_Deploy.Deploy.语句(SutIndex, Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.Continue + Number);
            n_Deploy.Deploy.跳转(n_Config.Config.PreLabel.Start + Number);
            n_Expression.Expression.AddIns("#标号 " + n_Config.Config.PreLabel.End + StartNumber);
            n_Expression.Expression.AddIns("#语句层减"); // 用于自动释放堆栈空间
        }

        ///功能：从代码反复执行语句中，获取相关的辅助语句
        ///参数：
        ///    ExSenceIndex,int型,“反复执行”语句的编号
        ///    InitIndex
        ///    ExIndex
        ///    BoolIndex
        ///    TimesIndex
        private static void 获取流程辅助语句(int ExSenceIndex , ref int InitIndex , 
                ref int ExIndex , ref int BoolIndex , ref int TimesIndex)
        {
            // Goes through the clause children from position 1 and stores each clause's expression
            // index in the matching ref argument. Callers start all four at -1.
            int PaCount = n_ParseNet.ParseNet.NodeSet[ExSenceIndex].Length;
            for(int n = 1; n < PaCount; n = n + 1)
            {
                int SenceIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[ExSenceIndex][n]);
                if(n_ParseNet.ParseNet.NodeSet[SenceIndex][0] == "@流程初始化")
                {
                    // A repeated clause is reported, but the assignment below still runs, so the
                    // last occurrence wins.
                    if(InitIndex != -1)
                    {
                        int Position = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][1]);
                        n_ET.ET.WriteParseError(Position, "<获取流程辅助语句> 当前控制语句中已经定义了初始化语句");
                    }
                    InitIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][2]);
                }
                else if(n_ParseNet.ParseNet.NodeSet[SenceIndex][0] == "@流程附加操作")
                {
                    if(ExIndex != -1)
                    {
                        int Position = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][1]);
                        n_ET.ET.WriteParseError(Position, "<获取流程辅助语句> 当前控制语句中已经定义了附加语句");
                    }
                    ExIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][2]);
                }
                else if(n_ParseNet.ParseNet.NodeSet[SenceIndex][0] == "@流程条件判断")
                {
                    // Condition and count share one slot: once either is set, a later condition or
                    // count clause is reported as a duplicate.
                    if(BoolIndex != -1 || TimesIndex != -1)
                    {
                        int Position = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][1]);
                        n_ET.ET.WriteParseError(Position, "<获取流程辅助语句> 当前控制语句中已经定义了条件语句");
                    }
                    BoolIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][2]);
                }
                else if(n_ParseNet.ParseNet.NodeSet[SenceIndex][0] == "@流程次数判断")
                {
                    if(BoolIndex != -1 || TimesIndex != -1)
                    {
                        // A count clause has its position in slot 2 and its expression in slot 1,
                        // the reverse of the other clause kinds.
                        int Position = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][2]);
                        n_ET.ET.WriteParseError(Position, "<获取流程辅助语句> 当前控制语句中已经定义了条件语句");
                    }
                    TimesIndex = Int32.Parse(n_ParseNet.ParseNet.NodeSet[SenceIndex][1]);
                }
                else
                {
                    // An unknown clause tag is reported through ShowError and skipped.
                    n_ET.ET.ShowError("<获取流程辅助语句> 未定义的'反复执行'语句附加项: " + n_ParseNet.ParseNet.NodeSet[SenceIndex][0]);
                }
            }
        }

        ///功能：计算整型表达式
        ///参数：
        ///    ExpIndex,int型,表达式的序号
        private static int 计算整型表达式(int ExpIndex)
        {
            // Each stage can fail: evaluate the expression, resolve macro variables, then resolve
            // method reads. The first -1 is passed straight back.
            if(ExpIndex == -1) return -1;
            int Var1 = n_Expression.Expression.表达式(ExpIndex);
            if(Var1 == -1) return -1;
            Var1 = n_Expression.Expression.读取宏变量(Var1);
            if(Var1 == -1) return -1;
            Var1 = n_Expression.Expression.读取方法(Var1);
            if(Var1 == -1) return -1;

            //此处检测表达式的类型
            string TempType = n_VarList.VarList.Get(Var1).Type;
            // A comma-separated type is cut down to its first part, and a first part of "bit"
            // becomes "uint8". The variable's stored type is rewritten in place.
            if(TempType.IndexOf(',') != -1)
            {
                TempType = TempType.Split(new char[]{','})[0];
                if(TempType == "bit") TempType = "uint8";
                n_VarList.VarList.Get(Var1).Type = TempType;
            }

            // A result that is not already a temporary is copied into a new temporary at the
            // current VarLevel. Later instructions, such as the loop decrement, then work on that
            // copy instead of the source variable.
            if(n_VarList.VarList.Get(Var1).ActiveType != "temp")
            {
                n_VarNode.VarNode TempVar = new n_VarNode.VarNode();
                TempVar.SetTempValue(n_VarList.VarList.Get(Var1).Type , n_Deploy.Deploy.VarLevel , n_VarList.VarList.Get(Var1).Location);
                int TempIndex = n_VarList.VarList.Add(TempVar);
                n_Expression.Expression.赋值运算(TempIndex , Var1);
                Var1 = TempIndex;
            }
            // With user space on, the result is marked static before write-back. Otherwise it is
            // marked local only after write-back.
            if(n_Param.Param.UserspaceOn) 
            {
                n_VarList.VarList.Get(Var1).ActiveType = "static";
                n_Expression.Expression.WriteBack();
            }
            else
            {
                n_Expression.Expression.WriteBack();
                n_VarList.VarList.Get(Var1).ActiveType = "local";
            }
            return Var1;
        }

        ///功能：计算条件表达式
        ///参数：
        ///    BoolIndex,int型,表达式的序号
        private static int 计算条件表达式(int BoolIndex)
        {
            // Same three-stage resolution as the integer helper, but the result must be bool. Any
            // other type is reported and gives -1, so callers emit no jump.
            int ArrayVarIndex = n_Expression.Expression.表达式(BoolIndex);
            if(ArrayVarIndex == -1) return -1;
            ArrayVarIndex = n_Expression.Expression.读取宏变量(ArrayVarIndex);
            if(ArrayVarIndex == -1) return -1;
            ArrayVarIndex = n_Expression.Expression.读取方法(ArrayVarIndex);
            if(ArrayVarIndex == -1) return -1;
            string ReturnType = n_VarList.VarList.Get(ArrayVarIndex).Type;
            if(ReturnType != "bool")
            {
                n_ET.ET.WriteParseError(n_VarList.VarList.Get(ArrayVarIndex).Location , "条件表达式应返回判断类型: " + ReturnType);
                return -1;
            }
            return ArrayVarIndex;
        }
    }
}
