/*
 * Binds link structs to their targets and computes the memory layout of every struct in
 * StructList. Record walks the parse tree through 成员列表, handling each connector node, then calls
 * StandardStructList. A connector's left side must name a struct whose RealRefType is link, and
 * its right-side name is stored as that struct's TargetMemberName. StandardStructList resolves
 * member types, sizes and offsets in repeated passes, so a struct whose members are other structs
 * is finished once those are.
 */
namespace n_PyStructLink
{
    using System;
    using n_PyET;
    using n_PyStructList;
    using n_PyStructNode;
    using n_PyParseNet;
    using n_PyParse;
    using n_PyVarType;

    public static class StructLink
    {
        private static string UnitName; //字符串值，单元的名称

        public static void Record()
        {

            Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
            //先了解Struct的结构后，展开结构
            StandardStructList();
        }
        private static void 成员列表(int Index)
        {

            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Pos][0] == "@元件")
                    元件(Pos);
                else if (ParseNet.NodeSet[Pos][0] == "@连接器")
                    连接器(Pos);
                else
                    continue;

            }
        }
        private static void 元件(int Index) { Parse.Unit(ref UnitName, Index, new Parse.MemberListHandle(成员列表)); }
        private static void 连接器(int Index)
        {
            int Pos;
            //投射的左端必须为元件类型
            int temp0 = 0; string LeftName = null;
            Pos = int.Parse(ParseNet.NodeSet[Index][2]);
            n_PyParse.Parse.GetMemberNames(UnitName, Pos, out LeftName, out temp0);

            //投射的右端必须为结构体类型，并且为引用类型
            int temp1 = 0; string RightName = null;
            Pos = int.Parse(ParseNet.NodeSet[Index][4]);
            n_PyParse.Parse.GetMemberNames(UnitName, Pos, out RightName, out temp1);

            //获取投射两端的结构体
            int LeftIndex = StructList.GetDirectIndex(LeftName);
            if (LeftIndex == -1)//不会发生
                return;
            // Only link structs can be bound; the error uses the left side's location from
            // GetMemberNames.
            if (StructList.Get(LeftIndex).RealRefType != "link")
            {
                ET.WriteParseError(temp0, "连接器的左端必须为引用类型元件:" + LeftName);
                return;
            }

            StructList.Get(LeftIndex).TargetMemberName = RightName;



        }

        //标准化结构链表
        public static void StandardStructList()
        {
            // Bounds the number of passes; each pass can finish structs whose struct members were
            // laid out in an earlier pass, so nesting deeper than 20 levels or a cycle stops here.
            int RecursionCounter = 0;
            bool MemberHasStruct;
            do
            {
                RecursionCounter++;
                if (RecursionCounter > 20)
                {
                    n_PyET.ET.WriteLineError(0, 0, "结构体定义的层数过大,或者您的程序中出现结构体的递归定义");
                    break;
                }




                MemberHasStruct = false;
                for (int ii = 0; ii < StructList.length; ii++)
                {
                    if (StructList.Get(ii).Size != -1)//已经标准化过的肯定已经有配置值（-1是未配置，0是空值）
                        continue;
                    int OffSet = 0;
                    bool Pending = false;
                    string BaseType = null;//基础类型要么为bit，要么为存储类型
                    MemberNode[] memberlist = StructList.Get(ii).MemberList;
                    for (int jj = 0; jj < memberlist.Length; jj++)
                    {



                        string MemberType = memberlist[jj].Type;

                        // Member types are resolved once and cached on the member, so later passes
                        // skip the lookup.
                        if (MemberType == null)
                        {
                            string Unit = StructList.Get(ii).UnitName;
                            MemberType = Parse.GetType(Unit, memberlist[jj].TypeIndex);

                            // A type that cannot be resolved ends the whole method, leaving the
                            // remaining structs unsized.
                            if (MemberType == null)
                                return;
                            
                            
                            //如果是基础类型，则必须变成Vdata型
                            if (VarType.isBase(MemberType))
                                MemberType = VarType.CreatVdataType(VarType.VBase, MemberType);

                            memberlist[jj].Type = MemberType;
                        }


                        int var_size = VarType.GetSize(MemberType);
                        // A struct member whose struct has no size yet defers this struct to a
                        // later pass; an undefined struct name ends the method after an error.
                        if (MemberType.StartsWith("struct ") && var_size == -1)
                        {
                            //注：如果这个struct中的元素又是一个struct，需要重新寻找一次
                            string StructName = MemberType.Split(' ')[1];
                            if (StructList.GetIndex(StructName) == -1)
                            {
                                ET.WriteParseError(memberlist[jj].Location, "未定义的结构体类型: " + StructName);
                                return;
                            }
                            MemberHasStruct = true;
                            Pending = true;
                            break;
                        }

                        // The first member sets the store type the other members must share; a
                        // mismatch is reported but layout goes on.
                        string StoreType = VarType.GetStoreTypeonce(MemberType);
                        if (jj == 0)
                            BaseType = StoreType;
                        else
                        {
                            if (VarType.StoreTypeisSame(BaseType, StoreType) == false)
                                ET.WriteParseError(memberlist[jj].Location, "结构体中的所有成员必须在同一种元件类型中: " + BaseType + " <-- " + StoreType);
                        }


                        memberlist[jj].Size = var_size;
                        memberlist[jj].Offset = OffSet;

                        // Members are packed back to back: sizes 1, 2 and 4 give offsets 0, 1 and
                        // 3 and a struct Size of 7.
                        OffSet = OffSet + var_size;


                    }
                    // A deferred struct keeps Size -1, so the next pass retries it.
                    if (Pending)
                        continue;
                    StructList.Get(ii).Size = OffSet;
                    StructList.Get(ii).StoreType = BaseType;
                }
            } while (MemberHasStruct == true);




        }



    }
}
