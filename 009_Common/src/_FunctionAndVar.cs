/*
 * Walks the parsed member tree to register each function. For each one it creates a variable node
 * named after the function and a FunctionNode in FunctionList, and for functions inside a known
 * unit it also creates an address entry in PyFuncMap. Record resets the shared lists, then
 * Parse.DealWith drives 成员列表, which recurses into units and dispatches function and system-flag
 * nodes. The static UnitName is updated through Parse, so nested functions get the unit prefix. An
 * innercall system flag sets PySysFlag.InnerCall, which the next function consumes, so the flag
 * must come before the function it marks.
 */
namespace n_PyFunctionAndVar
{
    using System;
    using System.Collections.Generic;
    using n_PyET;
    using n_PyVarList;
    using n_PyVarNode;
    using n_PyFunctionList;
    using n_PyFunctionNode;
    using n_PyParseNet;
    using n_PyParse;
    using n_PyWordList;
    using n_PyUnitList;
    using n_PyByteCode;
    using n_PyFuncMap;
    using n_PySysFlag;


    
    public static class FunctionAndVar
    {
        /// <summary>
        /// Current unit name, written by Parse.DealWith and Parse.Unit through ref before member
        /// lists are walked.
        /// </summary>
        private static string UnitName;
        /// <summary>
        /// Counts function nodes seen since Record, which resets it to 0.
        /// </summary>
        private static int FunctionIndex;
        public static void Record()
        {

            //专门清除函数链表
            FunctionList.Clear();
            FunctionIndex = 0;

            VarNode node = new VarNode("__realn__", -1, -1, true);
            int VarIndex = VarList.Add(node);

            //先分析进入"元件"块
            Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
        }
        private static void 成员列表(int Index)
        {

            // Entry 0 of a node is its tag, so children start at 1; each child is an index into
            // NodeSet.
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Pos][0] == "@元件")
                    元件(Pos);
                else if (ParseNet.NodeSet[Pos][0] == "@函数")
                {
                    函数(Pos);
                    //为了能够使输出伪代码后，汇编语言能够自动重新链接，所以在函数者进行下列记录
                    //伪代码记录
                    FunctionIndex++;
                }
                else if (ParseNet.NodeSet[Pos][0] == "@系统标志")
                    系统标志(Pos);
                else
                    continue;

            }
        }
        private static void 元件(int Index)
        {
            //得到元件名
            int UnitNameIndex = int.Parse(ParseNet.NodeSet[Index][3]);

            Parse.Unit(ref UnitName, Index, new Parse.MemberListHandle(成员列表));
        }
        private static void 函数(int Index)
        {


            string ControlWord = null;
            string Type = null;
            string Kind = null;

            
            
            //函数只能为public real
            ControlWord = "public";
            Type = "real";
            Kind = "general";


            //得到函数名
            int NameCodeIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string FuncName = WordList.GetWord(NameCodeIndex);

            //函数名称，全部名（带#前缀），名素列表
            string Gene_NetFuncName = UnitName + "." + FuncName;
            // Drops the first two characters of the full name, e.g. UnitName "#.m" with function
            // "run" gives "#.m.run" and the variable "m.run".
            VarNode var = new VarNode(Gene_NetFuncName.Remove(0, 2), -1, NameCodeIndex, true);//如果出现冲突，自动重命名
            var.isFunctionName = true;
            int VarIndex=VarList.Add(var);

            //默认是返回为void，如果有返回值，一定要定义函数则把下列代码补充完整。
            string RetrunValueType = "void";

            //得到传入参数列表
            int Index4 = int.Parse(ParseNet.NodeSet[Index][4]);
            //读取参数名称
            if (Index4 != -1)
            {
                for (int i = 1; i < ParseNet.NodeSet[Index4].Length; i = i + 2)
                {
                    int Pos = int.Parse(ParseNet.NodeSet[Index4][i]);
                    string ParamName = WordList.GetWord(Pos);
                }

            }



            //获取函数所在类索引
            int UnitIndex = UnitList.GetDirectIndex(UnitName);
            //将函数完整信息
            FunctionNode FuncNode = new FunctionNode(ControlWord, Type, Kind, RetrunValueType, Gene_NetFuncName, null, NameCodeIndex, null);
            //检查当前是否是内部调用模块
            if (PySysFlag.InnerCall == true)
            {
                // Clearing the flag here limits an innercall mark to the first function defined
                // after it.
                PySysFlag.InnerCall = false;
                FuncNode.Innercall = true;
            }
            //加入函数链表，检查是否重复
            try
            {
                FunctionList.Add(FuncNode);
            }
            catch
            {
                // Any exception from Add is reported as a duplicate definition, and registration
                // continues with the PyFuncMap step.
                n_PyET.ET.WriteParseError(NameCodeIndex, "已经定义了同名的函数: " + Gene_NetFuncName);
            }



            //如果函数所在类不在函数索引中，则记录类函数，供给使用
            if (UnitIndex != -1)
            {
                //根据类函数名，获取函数索引值，并且记录到函数定位表中
                int InnerFuncIndex = PyInnerFunc.GetFuncIndex(FuncName);
                if (InnerFuncIndex == -1)
                {
                    n_PyET.ET.WriteParseError(NameCodeIndex, "类函数未知: " + UnitName + "-" + Gene_NetFuncName);
                    // After an unknown name is reported, slot 0 is used so SetAddr still receives
                    // a non-negative index.
                    InnerFuncIndex=0;
                }
                // Stores the function variable's Addr under its unit and the index found by name.
                PyFuncMap.SetAddr(UnitIndex, InnerFuncIndex,var.Addr);
            }


        }

        private static void 系统标志(int Index)
        {
            int iindex = int.Parse(ParseNet.NodeSet[Index][4]);
            string Name = WordList.GetWord(iindex);
            // Only the name innercall is acted on; other flag names are ignored.
            if (Name == "innercall")
                PySysFlag.InnerCall = true;//函数定义前用此标记将函数设为内置函数调用函数，即将被隐藏



        }



    }
}
