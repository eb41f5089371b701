/*
 * Collects structure type definitions from the parse tree into StructList and builds their member
 * lists. Record clears the list and the anonymous-struct counter, then Parse.DealWith walks member
 * lists through 成员列表, which recurses into units via 元件 and handles each struct definition. A named
 * struct gets UnitName plus "." plus its declared name. Anonymous structs made by
 * AddNewStructAndCheck are numbered from NameIndex and laid out at once through
 * StructLink.StandardStructList, while named ones are laid out later by that method.
 */
namespace n_PyStruct
{
    using System;
    using n_PyET;
    using n_PyStructList;
    using n_PyStructNode;
    using n_PyParseNet;
    using n_PyParse;
    using n_PyWordList;


    public static class Struct
    {
        private static string UnitName; //字符串值，单元的名称
        /// <summary>
        /// Next number for anonymous structs; Record resets it to 0, so names run "0", "1", ...
        /// within one pass.
        /// </summary>
        private static int NameIndex;


        public static void Record()
        {

            StructList.Clear();//清空缓冲区，以准备装载结构体类型
            NameIndex = 0;
            Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
        }
        private static void 成员列表(int Index)
        {

            for (int i = 1; i < ParseNet.NodeSet[Index].Length; i++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[Index][i]);
                if (ParseNet.NodeSet[Pos][0] == "@元件")
                    元件(Pos);
                else if (ParseNet.NodeSet[Pos][0] == "@结构体定义")
                    结构体(Pos);
                else
                    continue;

            }
        }
        private static void 元件(int Index) { Parse.Unit(ref UnitName, Index, new Parse.MemberListHandle(成员列表)); }

        private static void 结构体(int Index)
        {
            string ControlWord;      //控制字： "link" "real" "public" "private"
            string Type;

            //实例类型
            int TypeIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            //记录实例是public的还是private的
            Parse.GetMemberType(TypeIndex, out ControlWord, out Type);
            

            //获取struct名称
            int structnameIndex = int.Parse(ParseNet.NodeSet[Index][3]);
            string name = UnitName + "." + WordList.GetWord(structnameIndex);
            //检查名称
            if (StructList.GetDirectIndex(name) != -1)
            {
                ET.WriteParseError(structnameIndex, "当前的名称空间已经有同名的结构体类型: " + UnitName + "." + name);
                return;
            }


            StructNode node;
            int ListIndex;
            //得到成员链表
            ListIndex = int.Parse(ParseNet.NodeSet[Index][4]);
            int N = int.Parse(ParseNet.NodeSet[ListIndex][2]);
            int structbodylength = ParseNet.NodeSet[N].Length - 1;
            // An empty body is rejected only for real structs; a link struct may have no members.
            if (structbodylength == 0&&Type=="real")
            {
                ET.WriteParseError(structnameIndex, "结构体的成员不能为空: " + UnitName + "." + name);
                return;
            }


            MemberNode[] memberlist = AddNewStruct(N);
            if (memberlist == null)
                return;

            //根据结构体名，成员表，记录到结构体链表中
            node = new StructNode(ControlWord, Type, name, memberlist, UnitName,structnameIndex);
            StructList.Add(node);

            //投射处理
            int ProjectIndex = int.Parse(ParseNet.NodeSet[Index][5]);
            // A projection entry, when present, names the member this struct is bound to.
            if (ProjectIndex != -1)
            {
                int Pos = int.Parse(ParseNet.NodeSet[ProjectIndex][2]);
                int temp = 0; string Name = null;
                n_PyParse.Parse.GetMemberNames(UnitName, Pos, out Name, out temp);
                //投射的左端必须为元件类型(结构体声明前已保证了是link类型的struct)
                if (Type != "link")
                {
                    ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]),
                            "连接器的左端必须为引用类型成员:" + UnitName);
                }
                // The target name is stored even when the non-link error above was reported.
                node.TargetMemberName = Name;

            }




        }

        public static string AddNewStructAndCheck(int MemberIndex, string UnitName)
        {
            int structbodylength = ParseNet.NodeSet[MemberIndex].Length - 1;

            MemberNode[] memberlist = AddNewStruct(MemberIndex);
            if (memberlist == null)
                return null;
            else
            {

                // Anonymous structs are named by the counter alone, without a unit prefix.
                string name = NameIndex.ToString();
                NameIndex++;

                StructNode node = new StructNode("Private", "real", name, memberlist, UnitName,0);
                StructList.Add(node);

                // Runs the layout pass right away, so the new struct and any other pending ones
                // get sizes and offsets.
                n_PyStructLink.StructLink.StandardStructList();

                return name;
            }



        }


        /// <summary>
        /// Builds one MemberNode per child of the member list, holding the type index from entry 1
        /// and the name from entry 2.
        /// </summary>
        private static MemberNode[] AddNewStruct(int MemberIndex)
        {
            int structbodylength = ParseNet.NodeSet[MemberIndex].Length - 1;//结构体成员的数量
            MemberNode[] memberlist = new MemberNode[structbodylength];
            //维护标志串，结构体成员名不能重复
            string TempMark = ",";
            for (int ii = 1; ii < ParseNet.NodeSet[MemberIndex].Length; ii++)
            {
                int Pos = int.Parse(ParseNet.NodeSet[MemberIndex][ii]);
                int c = int.Parse(ParseNet.NodeSet[Pos][2]);
                string Content = WordList.GetWord(c);
                // TempMark holds names wrapped in commas, e.g. ",a,b," after members a and b, so
                // searching ",a," matches whole names only; a repeated name is reported but still
                // added.
                if (TempMark.IndexOf("," + Content + ",") != -1)
                    ET.WriteParseError(c, "结构体的这个成员已经定义过: " + Content);
                TempMark += Content + ",";

                int b = int.Parse(ParseNet.NodeSet[Pos][1]);
                memberlist[ii - 1] = new MemberNode(b, Content, c);
            }
            return memberlist;

        }

         }
}
