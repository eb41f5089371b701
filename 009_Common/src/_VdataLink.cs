/*
 * Binds link virtual data types to targets. Record walks the parse tree and, for each connector,
 * checks that the left side is a link Vdata entry and stores the right-side name as its
 * TargetMemberName.
 */
namespace n_PyVdataLink
{
    using System;
    using n_PyET;
    using n_PyVdataList;
    using n_PyParseNet;
    using n_PyParse;

    public static class VdataLink
    {
        private static string UnitName; //字符串值，单元的名称

        public static void Record()
        {

            Parse.DealWith(ref UnitName, new Parse.MemberListHandle(成员列表));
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
            // Entry 2 of the connector node holds the left side and entry 4 the right side;
            // GetMemberNames also yields a location used for errors.
            Pos = int.Parse(ParseNet.NodeSet[Index][2]);
            n_PyParse.Parse.GetMemberNames(UnitName, Pos, out LeftName, out temp0);

            //投射的右端必须为结构体类型，并且为引用类型
            int temp1 = 0; string RightName = null;
            Pos = int.Parse(ParseNet.NodeSet[Index][4]);
            n_PyParse.Parse.GetMemberNames(UnitName, Pos, out RightName, out temp1);

            //获取投射两端的结构体
            int LeftIndex = VdataList.GetDirectIndex(LeftName);
            if (LeftIndex == -1)//不会发生
                return;
            // Only link entries can be bound; non-link ones are reported and left unchanged.
            if (VdataList.Get(LeftIndex).RealRefType != "link")
            {
                ET.WriteParseError(temp0, "连接器的左端必须为引用类型元件:" + LeftName);
                return;
            }
            // An unknown right-side name is reported, but it is still stored as the target.
            if (VdataList.GetDirectIndex(RightName) == -1)
                ET.WriteParseError(temp1, "未定义的虚拟类型: " + RightName);

            VdataList.Get(LeftIndex).TargetMemberName = RightName;



        }
    }
}
