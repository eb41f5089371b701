/*
 * Builds the list of virtual data definitions from the parse tree. Record clears VdataList and
 * adds two built-in entries. It then has Parse walk the units, calling 成员列表 on each member list.
 * That handler sends nested units back through Parse.Unit and each definition to 虚拟数据定义. The
 * static UnitName carries the current unit name through the walk and prefixes every definition
 * name. Each definition is checked, given defaults, added as a VdataNode, and optionally given a
 * projected target member.
 */
namespace n_PyVdata
{
    using System;
    using n_PyET;
    using n_PyVdataList;
    using n_PyVdataNode;
    using n_PyParseNet;
    using n_PyParse;
    using n_PyWordList;
    using n_PyConstString;
    using n_PyVarType;

    public static class Vdata
    {
        /// <summary>
        /// Passed by ref into Parse.DealWith and Parse.Unit, so it holds whatever unit name the
        /// walk has set when a definition is read; definitions are named "UnitName.word".
        /// </summary>
        private static string UnitName; //字符串值，单元的名称

        public static void Record()
        {

            VdataList.Clear();//清空缓冲区，以准备装载虚拟数据
            //先创建base变量
            n_PyVdataNode.VdataNode x1 = new n_PyVdataNode.VdataNode("public", "real", "#.base", "uint8", "uint32", null, true, 0, 65535, null);
            VdataList.Add(x1);
            n_PyVdataNode.VdataNode x2 = new n_PyVdataNode.VdataNode("public", "real", "#.code", "uint8", "uint32", null, true,0, 65535, null);
            VdataList.Add(x2);
            Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
        }
        private static void 成员列表(int Index)
        {

            // Element 0 of a parse node is its label and the rest are child positions stored as
            // strings, so children start at 1; children that are neither a unit nor a definition
            // are skipped.
            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Pos][0] == "@元件")
                    元件(Pos);
                else if (ParseNet.NodeSet[Pos][0] == "@虚拟数据定义")
                    虚拟数据定义(Pos);
                else
                    continue;

            }
        }
        /// <summary>
        /// Nested units go back through Parse.Unit with this same handler and UnitName by ref, so
        /// definitions inside nested units are reached by recursion.
        /// </summary>
        private static void 元件(int Index) { Parse.Unit(ref UnitName, Index, new Parse.MemberListHandle(成员列表)); }
        /// <summary>
        /// Reads the definition node's children by fixed slot: [1] member type, [3] name word, [4]
        /// position used for the link error, [5] item list, [7] projection or -1.
        /// </summary>
        private static void 虚拟数据定义(int Index)
        {
            string ControlWord;      //控制字： "link" "real" "public" "private"
            string Type;

            //实例类型
            int TypeIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            //记录实例是public的还是private的
            Parse.GetMemberType(TypeIndex, out ControlWord, out Type);
            //获取虚拟数据类型名称
            int  nameCodeIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            string name = UnitName + "." + WordList.GetWord(nameCodeIndex);
            // Names are compared in qualified form, so the same word in two different units does
            // not clash.
            if (VdataList.isExist(name) == true)
                ET.WriteParseError(nameCodeIndex, "已经定义了同名的虚拟数据类型: " + name);

            // These keep their initial values when the list has no address item; DataType and
            // TargetName get defaults after the loop, while RefType stays null and constaddr
            // false.
            string DataType = null;
            string RefType = null;
            string TargetName = null;
            long startaddr=0, endaddr=0;
            bool constaddr=false;




            //得到虚拟类型定义链表
            int ListIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            int ListLen = ParseNet.NodeSet[ListIndex].Length;
            for (int i = 1; i < ListLen; i++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[ListIndex][i]);
                if (ParseNet.NodeSet[Pos][0] == "@虚拟数据元件引用")
                {
                    // Only one component reference is allowed per definition; a second one is
                    // reported at its first child.
                    if (TargetName != null)
                    {
                        {
                            int posj = int.Parse(ParseNet.NodeSet[Pos][1]);
                            ET.WriteParseError(posj, "虚拟数据类型定义中已定义元件链接目标");
                        }
                    }
                    int Pj = int.Parse(ParseNet.NodeSet[Pos][3]);
                    int t = -1;
                    string name2 = null;
                    n_PyParse.Parse.GetMemberNames(UnitName, Pj, out name2, out t);
                    TargetName = name2;
                }
                else
                {
                    // Any item that is not a component reference is treated as the address item,
                    // read from slots [7] data type, [4] address type and [5] range or -1; only
                    // one is allowed.
                    if(RefType!=null)
                    {
                        int posj = int.Parse(ParseNet.NodeSet[Pos][1]);
                        ET.WriteParseError(posj, "虚拟数据类型定义中已定义地址类型");
                    }

                    //数据类型
                    int dataIndex = int.Parse(ParseNet.NodeSet[Pos][7]);
                    DataType = WordList.GetWord(dataIndex);
                    // Data may be "bit" or any type isUint accepts, while the address type must
                    // pass isUint with no "bit" exception.
                    if (DataType != "bit" && n_PyVarType.VarType.BaseType.isUint(DataType) == false)
                        ET.WriteParseError(dataIndex, "虚拟数据类型中的数据类型应为无符号数类型: " + DataType);
                    //地址类型
                    int refIndex = int.Parse(ParseNet.NodeSet[Pos][4]);
                    RefType = WordList.GetWord(refIndex);
                    if (n_PyVarType.VarType.BaseType.isUint(RefType) == false)
                        ET.WriteParseError(Index, "虚拟数据类型中的地址类型应为无符号类型: " + RefType);

                    //地址范围
                    int rangeIndex = int.Parse(ParseNet.NodeSet[Pos][5]);
                    // -1 means no range was written, so the address is not constant and
                    // startaddr/endaddr stay 0.
                    if (rangeIndex == -1)
                    {
                        constaddr = false;
                    }
                    else
                    {
                        constaddr = true;
                        // The range node holds start at [1] and end at [3]; each constant
                        // expression is evaluated in the current unit, resolved by
                        // ConstString.GetValue, then parsed as long.
                        int startaddrIndex = int.Parse(ParseNet.NodeSet[rangeIndex][1]);
                        int endaddrIndex = int.Parse(ParseNet.NodeSet[rangeIndex][3]);
                        string value1 = ConstExpression.GetExpressionValue(startaddrIndex, UnitName);
                        string value2 = ConstExpression.GetExpressionValue(endaddrIndex, UnitName);
                        string val1=null,val2=null;
                        value1 = ConstString.GetValue(ref val1, value1, startaddrIndex);
                        value2 = ConstString.GetValue(ref val2, value2, endaddrIndex);
                        startaddr = long.Parse(value1);
                        endaddr = long.Parse(value2);
                        if (startaddr > endaddr)
                            ET.WriteParseError(startaddrIndex, "虚拟数据类型中的起始地址不能大于结束地址: " + startaddr+" - "+endaddr);

                        // Only the end address is bound-checked, and only for uint8 and uint16:
                        // uint8 with 0..300 reports 300 over 255, while 0..255 passes. Other
                        // unsigned address types get no bound check here.
                        if(RefType=="uint8")
                        {
                            if(endaddr>255)
                                ET.WriteParseError(endaddrIndex, "虚拟数据类型中的地址常量超出地址数据类型: " + RefType+" - "+endaddr);
                        }

                        if(RefType=="uint16")
                        {
                            if(endaddr>65535)
                                ET.WriteParseError(endaddrIndex, "虚拟数据类型中的地址常量超出地址数据类型: " + RefType+" - "+endaddr);
                        }
                    }

                }
            }

            //清算缺省赋值
            if (DataType == null)
                DataType = "bit";
            // Without an address item the data defaults to bit; without a component reference the
            // target is the enclosing unit itself.
            if (TargetName == null)
                TargetName = UnitName;




            VdataNode node = new VdataNode(ControlWord, Type, name, DataType, RefType, TargetName, constaddr, startaddr, endaddr, UnitName);
            VdataList.Add(node);







            //投射处理
            int ProjectIndex = int.Parse(ParseNet.NodeSet[Index][7]);
            // -1 means no projection; otherwise child [2] names a member that is resolved within
            // this unit.
            if (ProjectIndex != -1)
            {
                int Pos = int.Parse(ParseNet.NodeSet[ProjectIndex][2]);
                int t = 0; string Name = null;
                n_PyParse.Parse.GetMemberNames(UnitName, Pos, out Name, out t);

                //投射的左端必须为元件类型(虚拟类型定义中已保证了是link类型的struct)
                if (Type != "link")
                {
                    // The projection's left side must be a link member; the error is placed at the
                    // definition's slot [4] position.
                    ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]),
                            "连接器的左端必须为引用类型成员:" + UnitName);
                }
                // The projected member is set on the node after it was added to VdataList.
                node.TargetMemberName = Name;

            }




        }
    }
}
