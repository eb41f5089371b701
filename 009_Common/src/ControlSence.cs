/*
 * Lowers the parse tree's if, if-else, while and for nodes into labelled stack-machine assembly
 * text, appending it through Deploy.AddCode. 控制语句 advances Deploy.SenceNumber once per control
 * statement. Each handler captures that number before compiling its body, so nested statements get
 * their own labels such as ifend_4 or while_start_4. Deploy.VarLevel is raised around the handler,
 * so body code sits one tab deeper than the jumps and labels, which are written at VarLevel - 1.
 * Loop bodies receive the loop's number as ControlIndex, from which Deploy builds break and
 * continue targets.
 */
using System;
using n_PyParseNet;
using n_PyDeploy;
using n_PyExpression;
using n_PyVarList;
using n_PyWordList;
using n_PyVarNode;
using n_PyET;

namespace n_PyControlSence
{
    public static class ControlSence
    {
        /// <summary>
        /// SenceNumber is never decremented, so it acts as a unique counter for the whole compile.
        /// VarLevel is restored even when a handler returns early on a missing expression, because
        /// the increment and decrement bracket the whole dispatch.
        /// </summary>
        public static void 控制语句(int Index,int LastControlIndex)
        {
            Deploy.VarLevel++;     //压入代码堆栈
            Deploy.SenceNumber++;  //进入代码句段
            if (ParseNet.NodeSet[Index][0]=="@如果语句")
            {
                if语句(Index, LastControlIndex);
            }
            else if (ParseNet.NodeSet[Index][0]=="@如果否则语句")
            {
                ifelse语句(Index, LastControlIndex);
            }
            else if (ParseNet.NodeSet[Index][0] == "@迭代语句")
            {
                for语句(Index);
            }
            else if (ParseNet.NodeSet[Index][0] == "@while语句")
            {
                while语句(Index);
            }
            else
            {
                ET.ShowError("<控制语句> 未定义的控制语句: " + ParseNet.NodeSet[Index][0]);
            }

            Deploy.VarLevel--;     //弹出代码堆栈
        }

        /// <summary>
        /// Emits the condition, a jump past the body when it is false, the body, then the ifend
        /// label. CurrentControlIndex is passed through unchanged, so break or continue inside the
        /// if still targets the enclosing loop's labels.
        /// </summary>
        static void if语句(int Index, int CurrentControlIndex)
        {
            // Captured first because nested control statements in the body advance
            // Deploy.SenceNumber; reading it after the body would name the wrong label.
            int CurrentSenceNumber = Deploy.SenceNumber;
            Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
            Deploy.AddNewIns();

            int ExpIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string exp = 计算表达式(ExpIndex);
            // A missing or failed condition drops the whole statement, body included.
            if (exp == null) return;
            Deploy.AddCode(exp, Deploy.VarLevel);
            Deploy.AddCode("POP_JUMP_IF_FALSE ifend_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            int StatementIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            Deploy.语句列表(StatementIndex, CurrentControlIndex);

            Deploy.AddCode("ifend_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
        }

        /// <summary>
        /// Layout for number N: condition, POP_JUMP_IF_FALSE ifelse_N, then-branch, JUMP_FORWARD
        /// ifend_N, label ifelse_N, else-branch, label ifend_N. Child 7 supplies the else keyword's
        /// line for the second NEW_INS, and child 10 supplies the else statements.
        /// </summary>
        static void ifelse语句(int Index, int CurrentControlIndex)
        {
            int CurrentSenceNumber = Deploy.SenceNumber;

            // Unlike if语句, the condition is compiled before SetCLine, so a failed condition emits
            // no NEW_INS.
            int ExpIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string exp = 计算表达式(ExpIndex);
            if (exp == null) return;

            Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
            Deploy.AddNewIns();

            Deploy.AddCode(exp, Deploy.VarLevel);
            Deploy.AddCode("POP_JUMP_IF_FALSE ifelse_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            int StatementIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            Deploy.语句列表(StatementIndex, CurrentControlIndex);

            // Without this jump the then-branch would fall through into the else-branch.
            Deploy.AddCode("JUMP_FORWARD ifend_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);
            Deploy.AddCode("ifelse_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);

            Deploy.SetCLine(ParseNet.NodeSet[Index][7]);
            Deploy.AddNewIns();

            int NStatementIndex = int.Parse(ParseNet.NodeSet[Index][10]);
            Deploy.语句列表(NStatementIndex, CurrentControlIndex);

            Deploy.AddCode("ifend_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
        }

        /// <summary>
        /// Loop shape for number N: SETUP_LOOP while_loop_end_N, label while_start_N, condition,
        /// POP_JUMP_IF_FALSE while_loop_else_N, body, label while_end_N, jump back to
        /// while_start_N, label while_loop_else_N, optional else-clause, label while_loop_end_N.
        /// The body gets N as ControlIndex, so continue lands on while_end_N and goes back to
        /// re-test the condition.
        /// </summary>
        static void while语句(int Index)
        {
            int CurrentSenceNumber = Deploy.SenceNumber;

            int ExpIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            // The expression text is built once here but emitted after while_start_N, so the
            // generated code re-evaluates it on every pass.
            string exp = 计算表达式(ExpIndex);
            if (exp == null) return;

            Deploy.AddCode("SETUP_LOOP while_loop_end_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);    //告诉虚拟机，一条loop开始了
            Deploy.AddCode("while_start_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);

            Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
            Deploy.AddNewIns();
            Deploy.AddCode(exp, Deploy.VarLevel);
            Deploy.AddCode("POP_JUMP_IF_FALSE while_loop_else_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            int StatementIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            Deploy.语句列表(StatementIndex, CurrentSenceNumber);

            Deploy.AddCode("while_end_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode("JUMP_ABSOLUTE while_start_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            Deploy.AddCode("while_loop_else_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);

            // Child 7 is -1 when there is no else-clause; otherwise child 4 of that node holds the
            // clause's statements.
            int OtherIndex = int.Parse(ParseNet.NodeSet[Index][7]);
            if (OtherIndex != -1)
            {
                int StatementIndex_ = int.Parse(ParseNet.NodeSet[OtherIndex][4]);
                Deploy.语句列表(StatementIndex_, CurrentSenceNumber);
            }

            Deploy.AddCode("while_loop_end_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
        }

        /// <summary>
        /// Uses the same label scheme as while语句, but the loop variable is stored from each
        /// __next__ result, and exhaustion is detected by JUMP_IF_ERROR rather than by a false
        /// condition.
        /// </summary>
        static void for语句(int Index)
        {
            int CurrentSenceNumber = Deploy.SenceNumber;

            int IndexIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string IndexName = WordList.GetWord(IndexIndex);
            int IndexAddr = -1;
            // Resolves the loop variable to a VarList index. A new VarNode is added only when both
            // CanDefineLocal and CanDefineStatic allow it, with owner -1 for top-level code;
            // otherwise the existing static or local entry is reused.
            if (VarList.CanDefineLocal(Deploy.FunctionIndex, IndexName))
            {
                if (VarList.CanDefineStatic(IndexName))
                {
                    VarNode vn = new VarNode(IndexName, Deploy.AddMain ? -1 : Deploy.FunctionIndex, Index, Deploy.AddMain);
                    IndexAddr = VarList.Add(vn);
                }
                else
                    IndexAddr = VarList.GetStaticIndex(IndexName);  //这种情况一般为在else里定义了。
            }
            else
                IndexAddr = VarList.GetLocalIndex(Deploy.FunctionIndex, IndexName);

            int ExpIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            string exp = 计算表达式(ExpIndex);
            if (exp == null) return;
            // The iterable and its __iter__ call are emitted before SETUP_LOOP and while_start_N,
            // so the iterator is created once, outside the region the loop jumps back into.
            Deploy.AddCode(exp, Deploy.VarLevel - 1);
            Deploy.AddCode(Expression.SetClassFunc("__iter__"), Deploy.VarLevel - 1);
            Deploy.AddCode("CALL_FUNCTION 1\n", Deploy.VarLevel - 1);

            Deploy.AddCode("SETUP_LOOP while_loop_end_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);    //告诉虚拟机，一条loop开始了
            Deploy.AddCode("while_start_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);

            Deploy.SetCLine(ParseNet.NodeSet[Index][1]);
            Deploy.AddNewIns();
            // Runs on every pass because it follows while_start_N. When __next__ fails, control
            // leaves through the while_loop_else_N label, which runs the else-clause.
            Deploy.AddCode(Expression.SetClassFuncSave("__next__"), Deploy.VarLevel - 1);
            Deploy.AddCode("CALL_FUNCTION 1\n", Deploy.VarLevel - 1);
            Deploy.AddCode("JUMP_IF_ERROR while_loop_else_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            // Top-level loops store into a global slot and function loops into a fast local, both
            // addressed by the VarNode's Addr.
            if (Deploy.AddMain)
                Deploy.AddCode("STORE_GLOBAL " + VarList.Get(IndexAddr).Addr + "\n", Deploy.VarLevel - 1);
            else
                Deploy.AddCode("STORE_FAST " + VarList.Get(IndexAddr).Addr + "\n", Deploy.VarLevel - 1);

            int StatementIndex = int.Parse(ParseNet.NodeSet[Index][7]);
            Deploy.语句列表(StatementIndex, CurrentSenceNumber);

            Deploy.AddCode("while_end_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode("JUMP_ABSOLUTE while_start_" + CurrentSenceNumber + "\n", Deploy.VarLevel - 1);

            Deploy.AddCode("while_loop_else_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);

            int OtherIndex = int.Parse(ParseNet.NodeSet[Index][9]);
            if (OtherIndex != -1)
            {
                int StatementIndex_ = int.Parse(ParseNet.NodeSet[OtherIndex][4]);
                Deploy.语句列表(StatementIndex_, CurrentSenceNumber);
            }

            Deploy.AddCode("while_loop_end_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode("POP_TOP\n", Deploy.VarLevel - 1);            //由__iter__创建的放在栈底的对象弹出
            // break in the body jumps to while_break_N. That path therefore executes one POP_TOP,
            // while falling out through while_loop_end_N executes two.
            Deploy.AddCode("while_break_" + CurrentSenceNumber + ":\n", Deploy.VarLevel - 1);
            Deploy.AddCode("POP_TOP\n", Deploy.VarLevel - 1);
        }

        /// <summary>
        /// Returns null both for an absent node (-1) and for an expression that Expression.表达式
        /// could not compile, so callers need only one null check.
        /// </summary>
        static string 计算表达式(int Index)
        {
            if (Index == -1) return null;
            string exp = Expression.表达式(Index);
            if (exp == null) return null;
            return exp;
        }
    }
}
