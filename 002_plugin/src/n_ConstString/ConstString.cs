/*
 * Evaluates compile-time constant expressions from the parse net, turns literal constants (bool,
 * character, hex, binary, decimal, fixed-point and time) into decimal strings with candidate
 * types, and encodes string literals as comma-separated code lists. ConstExpression walks
 * ParseNet.NodeSet recursively: 表达式 dispatches on each node's tag, and the walk bottoms out in
 * 终结词. There a literal is converted by ConstString.GetValue, or a name is looked up in VarList
 * under its unit-prefixed name. Values travel as strings, and null means the value could not be
 * resolved as a constant. GetRealValue then range-checks a value against a storage type.
 * StringCoder works on its own and shares only the ET error reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using n_WordList;
using n_UnitList;
using n_ET;
using n_ParseNet;
using n_Parse;
using n_VarList;
using n_VarNode;

namespace n_ConstString
{
    //常量表达式类
    public static class ConstExpression
    {
        //取得常量表达式的值,ConstIndex表达式的初始节点数,UnitName表示常量空间的前缀名
        public static string GetExpressionValue(int ConstIndex, string UnitName)
        {
            // The result is whatever the node walk produces: usually a decimal integer string, an
            // address form from 函数地址, a constant's stored value, or null when the value cannot be
            // resolved.
            return 表达式(ConstIndex, UnitName);
        }
        //将 Number 的值转换成 Type 类型的实际存储值
        public static string GetRealValue(string Number, string Type)
        {
            // A null input passes through as null, so an unresolved expression stays unresolved
            // here. Any other input must parse as long.
            if (Number == null) return null;
            long N = long.Parse(Number);
            // An out-of-range value or an unknown type gives null. An in-range negative value of a
            // signed type is stored as its two's-complement pattern. For example, int8 -1 gives
            // 256 + -1 = 255, and int16 -2 gives 65534.
            switch (Type)
            {
                case "bool":
                    if (N > 1) return null;
                    return N.ToString();
                case "bit":
                    if (N > 1) return null;
                    return N.ToString();
                case "uint8":
                    if (N < 0) return null;
                    if (N > 255) return null;
                    return N.ToString();
                case "uint16":
                    if (N < 0) return null;
                    if (N > 65535) return null;
                    return N.ToString();
                case "uint24":
                    if (N < 0) return null;
                    if (N > 16777215) return null;
                    return N.ToString();
                case "uint32":
                    if (N < 0) return null;
                    if (N > 4294967295) return null;
                    return N.ToString();
                case "int8":
                    if (N < -128) return null;
                    if (N > 127) return null;
                    if (N < 0) return (256 + N).ToString();
                    return N.ToString();
                case "int16":
                    if (N < -32768) return null;
                    if (N > 32767) return null;
                    if (N < 0) return (65536 + N).ToString();
                    return N.ToString();
                case "int24":
                    if (N < -8388608) return null;
                    if (N > 8388607) return null;
                    if (N < 0) return (16777216 + N).ToString();
                    return N.ToString();
                case "int32":
                // fix uses the int32 range because fixed-point literals are already scaled
                // integers, as SwitchDec's multiplication by FixScale shows.
                case "fix":
                    if (N < -2147483648) return null;
                    if (N > 2147483647) return null;
                    // For example, int32 -1 becomes 4294967296 - 1 = 4294967295.
                    if (N < 0) return (4294967296 + N).ToString();
                    return N.ToString();
                default: return null;
            }
        }
        //---------------------下面是对各个常量表达式类型的解释---------------------
        private static string 表达式(int Index, string UnitName)
        {
            string ExpressionValue = null;
            // Slot 0 of a node holds its tag. The other slots hold NodeSet or WordList indexes as
            // strings. @表达式 is only a wrapper whose slot 1 names the inner node.
            switch (ParseNet.NodeSet[Index][0])
            {
                case "@表达式": ExpressionValue = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), UnitName); break;
                case "@括号运算": ExpressionValue = 括号运算(Index, UnitName); break;
                case "@双目运算符": ExpressionValue = 双目运算(Index, UnitName); break;
                case "@单目运算": ExpressionValue = 单目运算(Index, UnitName); break;
                case "@常量数组分量": ExpressionValue = 常量数组分量(Index, UnitName); break;
                case "@变量": ExpressionValue = 变量(Index, UnitName); break;
                case "@终结词": ExpressionValue = 终结词(Index, UnitName); break;
                case "@函数地址": ExpressionValue = 函数地址(Index, UnitName); break;
                // An unknown tag is written both to the error list and to the IDE status bar, and
                // the result stays null.
                default:
                    ET.WriteParseError(Index, "<常量表达式> 未定义的运算项: " + ParseNet.NodeSet[Index][0]);
                    ET.ShowError("<常量表达式> 未定义的运算项: " + ParseNet.NodeSet[Index][0]);
                    break;
            }
            return ExpressionValue;
        }
        private static string 括号运算(int Index, string UnitName)
        {
            // Only slot 2, the enclosed expression node, is evaluated.
            int Temp = int.Parse(ParseNet.NodeSet[Index][2]);
            return 表达式(Temp, UnitName);
        }
        private static string 双目运算(int Index, string UnitName)
        {
            // Node layout: slot 1 is the left operand node, slot 2 is the operator's word index,
            // and slot 3 is the right operand node.
            int BinocularIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            string BinocularOper = WordList.GetWord(BinocularIndex);
            string Left = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), UnitName);
            string Right = 表达式(int.Parse(ParseNet.NodeSet[Index][3]), UnitName);

            // Both sides are evaluated before this check, so errors inside both operands get
            // recorded.
            if (Left == null || Right == null) return null;

            // Both operands must be plain decimal integers at this point. An address form such as
            // "#name" from 函数地址 is not numeric and makes long.Parse throw.
            long LeftNumber = long.Parse(Left);
            long RightNumber = long.Parse(Right);
            long Result = 0;

            switch (BinocularOper)
            {
                case "+": Result = LeftNumber + RightNumber; break;
                case "-": Result = LeftNumber - RightNumber; break;
                case "*": Result = LeftNumber * RightNumber; break;
                // Integer division truncates toward zero: 7 / 2 = 3 and -7 / 2 = -3. A zero
                // divisor throws DivideByZeroException.
                case "/": Result = LeftNumber / RightNumber; break;
                // For an unsupported operator the error is recorded, and the string "0" is still
                // returned rather than null.
                default:
                    ET.WriteParseError(BinocularIndex, "常量表达式中不支持此运算: " + BinocularOper);
                    break;
            }
            return Result.ToString();
        }
        private static string 单目运算(int Index, string UnitName)
        {
            // Slot 1 is the operator's word index and slot 2 is the operand node. Only negation is
            // evaluated, so an operand of 3 gives "-3".
            int UnitaryIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            string UnitaryOper = WordList.GetWord(UnitaryIndex);
            string Value = 表达式(int.Parse(ParseNet.NodeSet[Index][2]),UnitName);

            if (Value == null) return null;

            long ValueNumber = long.Parse(Value);
            long Result = 0;
            switch (UnitaryOper)
            {
                case "-": Result = 0 - ValueNumber; break;
                default:
                    ET.WriteParseError(UnitaryIndex, "常量表达式中不支持此运算: " + UnitaryOper);
                    break;
            }
            return Result.ToString();

        }
        private static string 常量数组分量(int Index, string UnitName)
        {
            //取得常量数据下标索引
            int Temp = int.Parse(ParseNet.NodeSet[Index][2]);
            //取得常量数据数量
            int DataCount = ParseNet.NodeSet[Temp].Length / 2;
            long[] Datas = new long[DataCount];
            //取得这些常量数据值
            string Value;
            for (int I = 1; I < ParseNet.NodeSet[Temp].Length; I += 2)
            {
                Value = 表达式(int.Parse(ParseNet.NodeSet[Temp][I]),UnitName);
                // (I - 1) / 2 maps slots 1, 3, 5 to array positions 0, 1, 2. Every element is
                // evaluated, even though only one is selected.
                Datas[(I - 1) / 2 ] = long.Parse(Value);
            }

            //取得数组下标
            string ArrayIndex = 表达式(int.Parse(ParseNet.NodeSet[Index][5]), UnitName);
            if (ArrayIndex == null) return null;
            long ArrayNumber = long.Parse(ArrayIndex);

            // Slot 4 is the word blamed for a bad index. Only the upper bound is checked: with 3
            // values, indexes 0 to 2 succeed and index 3 is reported.
            if (ArrayNumber >= DataCount)
            {
                ET.WriteParseError(int.Parse(ParseNet.NodeSet[Index][4]),
                    "常量数据的下标应小于分量数目: " + ArrayNumber + " >= " + DataCount);
                return null;
            }
            return Datas[ArrayNumber].ToString();

        }
        private static string 变量(int Index, string BaseUnitName)
        {
            // When slot 1 is not -1, the first name is looked up under "#." instead of the base
            // unit. Slot 2 is the first name's word index, and slot 3 is the node listing the
            // following dot operations.
            int Self = int.Parse(ParseNet.NodeSet[Index][1]);
            int CurIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            int Next = int.Parse(ParseNet.NodeSet[Index][3]);

            string[] Point = ParseNet.NodeSet[Next];
            int Cur = 1;
            string TypeName = null;
            string VarName = WordList.GetWord(CurIndex);
            if (Self != -1)
            {
                TypeName = "#." + VarName;
            }
            else
            {
                TypeName = BaseUnitName + "." + VarName;
            }
            // If the first name is not a known unit, it is resolved as a literal or a constant of
            // BaseUnitName. For example, the name N becomes a lookup of BaseUnitName.N.
            if (UnitList.GetIndex(TypeName) == -1)
            {
                return 终结词(CurIndex,BaseUnitName);
            }

            string NameSpace = TypeName;

            // The loop extends the unit path one dot segment at a time while the longer name is
            // still a known unit, and NameSpace keeps the longest unit path found. Example: for
            // A.B.C, where A and A.B are units but A.B.C is not, NameSpace ends as the prefixed
            // A.B, and Cur stops at the C segment.
            for(Cur = 1;Cur<Point.Length;Cur++)
            {
                int Temp = int.Parse(Point[Cur]);
                //考虑较长的引用,比如引用元件的内部成员
                if (ParseNet.NodeSet[Temp][0] != "@点运算" || ParseNet.NodeSet[Temp][3] != "-1")
                {
                    // Any segment that is not a plain dot operation, meaning its slot 3 is not
                    // "-1", stops evaluation with this error.
                    ET.WriteParseError(CurIndex, "<常量> 元件类型名只能进行点运算");
                    return null;
                }
                string PointWord = WordList.GetWord(int.Parse(ParseNet.NodeSet[Temp][2]));
                TypeName += "." + PointWord;
                if (UnitList.GetIndex(TypeName) == -1)
                {
                    break;
                }
                NameSpace = TypeName;
            }
            // This is reached when every segment named a unit, so no member is left to read as a
            // constant.
            if (Point.Length <= Cur)
            {
                ET.WriteParseError(CurIndex, "<常量> 变量名和元件名相同,引用错误");
                return null;
            }
            //此时句整个解析过的元件名已经超过了TypeName,成员可能是常量或变量
            int MemberIndex = int.Parse(Point[Cur]);
            // Slot 2 of the dot-operation node is the member's word index, which is resolved as a
            // constant inside the deepest unit found.
            MemberIndex = int.Parse(ParseNet.NodeSet[MemberIndex][2]);
            return 终结词(MemberIndex, NameSpace);
        }
        private static string 终结词(int Index, string UnitName)
        {
            string TempWord = WordList.GetWord(Index);

            //如果是数值
            if (ConstString.isValue(TempWord))
            {
                // GetValue records malformed literals itself and returns "0" for them. It also
                // sets Type to the list of candidate types.
                string Type = null;
                string Value = ConstString.GetValue(ref Type, TempWord, Index);
                if (Type == null) return null;
                return Value;
            }
            //如果是变量则需要搜索VarList
            else
            {
                int VarListIndex = VarList.GetStaticIndex(UnitName + "." + TempWord);//搜索子系统
                // The lookup uses UnitName.Word. Names inside other units reach this point only
                // through the dotted walk in 变量, which passes the deeper NameSpace.
                if (VarListIndex == -1)
                {
                    ET.WriteParseError(Index, "未定义的常量: " + UnitName + "." + TempWord);
                    return null;
                }
                VarNode Var = VarList.Get(VarListIndex);
                // Only const entries with a stored value resolve. A non-const variable, or a value
                // starting with "I ", gives null without an error being written.
                if (Var.isConst == false || Var.Value.StartsWith("I ")) return null;
                return Var.Value;
                
            }
        }
        private static string 函数地址(int Index, string UnitName)
        {
            // Slot 2 is the member reference handed to Parse.GetMemberNames, which fills in Addr
            // and the word index used for errors. Slot 1 is the operator word.
            int TempNodeIndex = int.Parse(ParseNet.NodeSet[Index][2]);
            int AddrIndex = -1;
            string Addr = null;
            Parse.GetMemberNames(UnitName, TempNodeIndex, ref Addr, ref AddrIndex);
            // A numeric result means the reference does not name a static variable, so no address
            // can be formed.
            if (ConstString.isValue(Addr))
            {
                ET.WriteParseError(AddrIndex, "数组成员常量用#addr只能获取静态变量的地址: " + Addr);
                return null;
            }
            int OperIndex = int.Parse(ParseNet.NodeSet[Index][1]);
            string Oper = WordList.GetWord(OperIndex);
            // #addr gives "#" followed by the name. Any other operator word W gives "W+name".
            // Neither form is numeric, so neither can take part in 双目运算 arithmetic.
            if (Oper == "#addr")
            {
                return "#" + Addr;//此成员的地址
            }
            return Oper + "+" + Addr;//此成员的addr加上偏移量
        }
        
    }
    //常量字符串类,负责将不同进制的数字转换为10进制
    public static class ConstString
    {
        /// <summary>
        /// This is the fixed-point scale. A decimal with a point or a trailing f is multiplied by
        /// 1024, so 1.5 becomes 1536. NFixScale holds the same scale as an int.
        /// </summary>
        public static float FixScale = 1024;
        public static int NFixScale = (int)FixScale;
        //此类的解释都是基于合法输入的情况下
        static int ErrorIndex = 0;
        //将任何合法常量转换成10进制整数
        public static string GetValue(ref string Type, string Const, int Index)
        {
            // The private Switch helpers report their errors at ErrorIndex, so it must be set
            // before any of them runs.
            ErrorIndex = Index;
            if (Const == "true")
            {
                Type = "bool";
                return "1";
            }
            else if (Const == "false")
            {
                Type = "bool";
                return "0";
            }
            long Value = 0;
            // The prefix picks the base: a quoted character, 0x/0X for hex, 0b/0B for binary, or
            // decimal otherwise. A trailing s first marks a time constant. It is stripped, the
            // rest is parsed as usual, and later the type is forced to uint32,int32, so "10s"
            // gives 10.
            bool Clock = false;
            //时间常量
            if (Const.EndsWith("s")) { Const = Const.Remove(Const.Length - 1); Clock = true; }
            //字符常量
            if (Const.StartsWith("'") && Const.EndsWith("'")) Value = SwitchChar(Const);
            //十六进制
            else if (Const.StartsWith("0x") || Const.StartsWith("0X")) Value = SwitchHex(Const);
            //二进制
            else if (Const.StartsWith("0b") || Const.StartsWith("0B")) Value = SwitchBin(Const);
            //十进制
            else
            {
                bool Fix = false;
                Value = SwitchDec(Const, ref Fix);
                // A decimal with a point or a trailing f returns at once with type fix. It skips
                // width typing and the Clock override, so "2.5" gives 2560.
                if (Fix == true)
                {
                    Type = "fix";
                    return Value.ToString();
                }
            }

            // Type lists each width that can hold the value. For example, 200 gives "uint8,int16",
            // 1 gives "uint8,int8,bit", and 70000 gives "uint32,int32".
            string Unsigned = "uint" + GetUnsignedWidth(Value).ToString();
            string Signed = "int" + GetSignedWidth(Value).ToString();
            Type = Unsigned + "," + Signed;
            if (Value == 0 || Value == 1) Type += ",bit";
            if (Clock) Type = "uint32,int32";
            return Value.ToString();
        }
        //判断是否为单一数值
        public static bool isValue(string Const)
        {
            // Only the first character decides, so a leading digit or quote counts as a literal.
            // For example, "0xZZ" passes here and is rejected later in SwitchHex. An empty string
            // throws at Const[0].
            if (Const[0] >= '0' && Const[0] <= '9' || Const.StartsWith("'")) return true;
            if (Const == "true" || Const == "false") return true;
            return false;
        }
        //将 "'v'" 类型转换成 v整数
        private static long SwitchChar(string Const)
        {
            // The quotes are stripped and four two-character escapes (\r, \n, \t and \\) are
            // handled. Anything else must be exactly one character.
            Const = Const.Substring(1, Const.Length - 2);
            if (Const == "\\r") return ('\r');
            if (Const == "\\n") return ('\n');
            if (Const == "\\t") return ('\t');
            if (Const == "\\\\") return ('\\');
            if (Const.Length != 1)
            {
                ET.WriteParseError(ErrorIndex, "字符常量的有效字符数只能是1个: " + Const);
                return 0;
            }
            long Value = (Int32)Const[0];
            // Characters at or above 128 are encoded as GBK, and the two bytes are combined with
            // the first byte low: bytes b0 and b1 give b1 * 256 + b0.
            if (Value >= 128)
            {
                byte[] ChinaAns = System.Text.Encoding.GetEncoding("GBK").GetBytes(Const);
                Value = ChinaAns[1] * 256 + ChinaAns[0];
            }
            return Value;
        }
        //将十六进制转换成整数
        private static long SwitchHex(string Const)
        {
            // Underscores are removed first, so 0x12_34 reads as 0x1234. The length including the
            // prefix must be 4, 6, 8 or 10, meaning 2, 4, 6 or 8 hex digits.
            Const = string.Join("", Const.Split('_'));
            //如果包括"0x"在内的长度不为4,6,8或10
            if (Const.Length != 4 && Const.Length != 6 &&
                Const.Length != 8 && Const.Length != 10)
            {
                ET.WriteParseError(ErrorIndex, "十六进制常量的数值符号数目要求为: 2, 4, 6, 8");
                return 0;
            }
            Const = Const.Remove(0, 2);
            //判断每个符号是合法字符
            for (int i = 0; i < Const.Length; i++)
            {
                //如果出现了不在范围的字符
                if (!isHexNumber(Const[i]))
                {
                    ET.WriteParseError(ErrorIndex, "十六进制常量中不能有非数值符号");
                    return 0;
                }
            }
            if (Const.Length > 8)
            {
                ET.WriteParseError(ErrorIndex, "十六进制常量的数值已经超出最大范围");
                return 0;
            }

            long Value = 0;
            //每个符号从后到前累乘16^i后相加
            long Power = 1;
            // Digits are accumulated from right to left. For 0x1A this is A * 1 + 1 * 16 = 26.
            // Eight digits reach at most 4294967295, which fits in a long.
            for (int i = Const.Length - 1; i >= 0; i--)
            {
                //主计数 + 此16进制代表的10进制 * 16的指数幂.递增16的指数幂
                Value += HexToInteger(Const[i]) * Power;
                Power *= 16;
            }
            return Value;
        }
        //将二进制转换成整数
        private static long SwitchBin(string Const)
        {
            // Same scheme as SwitchHex, with 8, 16, 24 or 32 binary digits after the prefix. For
            // example, 0b0000_0101 gives 5.
            Const = string.Join("", Const.Split('_'));
            //如果包括"0b"在内的长度不为10,18,26或34
            if (Const.Length != 10 && Const.Length != 18 &&
                Const.Length != 26 && Const.Length != 34)
            {
                ET.WriteParseError(ErrorIndex, "二进制常量的数值符号数目要求为: 8, 16, 24, 32");
                return 0;
            }
            Const = Const.Remove(0, 2);
            //判断合法性
            for (int i = 0; i < Const.Length; i++)
            {
                //如果出现了不在范围的字符
                if (Const[i] != '0' && Const[i] != '1')
                {
                    ET.WriteParseError(ErrorIndex, "二进制常量的数值符号只能为 0 或 1");
                    return 0;
                }
            }
            if (Const.Length > 32)
            {
                ET.WriteParseError(ErrorIndex, "二进制常量的数值已经超出最大范围");
                return 0;
            }
            //每个符号从后到前乘2^i后相加
            long Value = 0;
            long Power = 1;
            for (int i = Const.Length - 1; i >= 0; i--)
            {
                //主计数 + 此2进制代表的2进制 * 2的指数幂.递增2的指数幂
                Value += (Const[i] - '0') * Power;
                Power *= 2;
            }
            return Value;
        }
        //将十进制转换成整数
        private static long SwitchDec(string Const, ref bool Fix)
        {
            // The length limit counts every character, including a point or a trailing f. For
            // example, 4294967295 passes, while 12345678901 is rejected.
            if (Const.Length > 10)
            {
                ET.WriteParseError(ErrorIndex, "数值过大: " + Const);
                return 0;
            }
            int PointNum = 0;
            // A trailing f counts as one point, so "3f" becomes fix 3072. "3.5f" counts two points
            // and is rejected below.
            if (Const.EndsWith("f"))
            {
                Const = Const.Remove(Const.Length - 1);
                PointNum = 1;
            }
            for (int i = 0; i < Const.Length; i++)
            {
                if (Const[i] == '.') { PointNum++; continue; }
                //如果出现了不在范围的字符
                if (!isDecNumber(Const[i]))
                {
                    ET.WriteParseError(ErrorIndex, "十进制常量中不能有非数字符号: " + Const);
                    return 0;
                }
            }
            if (PointNum > 1)
            {
                ET.WriteParseError(ErrorIndex, "小数点只能有一个: " + Const);
                return 0;
            }
            if (PointNum != 0)
            {
                Fix = true;
                // The scaled value is truncated toward zero by the uint cast, so 0.001 * 1024 =
                // 1.024 becomes 1.
                return (uint)(float.Parse(Const) * ConstString.FixScale);
            }
            return long.Parse(Const);
        }
        //返回有符号数所需的位宽
        private static int GetSignedWidth(long n)
        {
            // Only 8, 16, 32 and 64 are produced, so a literal never gets a 24-bit candidate type.
            // For example, 100000 gives uint32,int32.
            if (n <= 127) return 8;
            if (n <= 32767) return 16;
            if (n <= 2147483647) return 32;
            return 64;
        }
        //返回无符号数所需的位宽
        private static int GetUnsignedWidth(long n)
        {
            if (n <= 255) return 8;
            if (n <= 65535) return 16;
            if (n <= 4294967295) return 32;
            return 64;
        }
        //判断是否为十进制数值
        private static bool isDecNumber(char c)
        {
            //如果是十进制数
            if ((c >= '0' && c <= '9'))
            {
                return true;
            }
            return false;
        }
        //判断是否为十六进制数值
        private static bool isHexNumber(char c)
        {
            if ((c >= '0' && c <= '9') ||
                (c >= 'a' && c <= 'f') ||
                (c >= 'A' && c <= 'F'))
            {
                return true;
            }
            return false;
        }
        //将十六进制常量转换成10进整数
        private static int HexToInteger(char c)
        {
            //如果是十进制数
            if (isDecNumber(c))
            {
                return int.Parse(c.ToString());
            }
            //如果是大写a-f
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            //如果是小写a-f
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            return -1;
        }
    }
    //字符串编码类
    public static class StringCoder
    {
        //如果字符串以(unicode)结尾则将整个字符转换成Unicode编码。只能是英文字符。CodeType:0=ascii,2=Unicode
        public static string GetCode(string Strings, ref int Length, ref int CodeType, int Index)
        {
            // A "(unicode)" suffix (9 characters) is cut off and selects CodeType 2; otherwise
            // CodeType is 0. The result is a comma-separated list of decimal codes that ends with
            // a 0 terminator, and Length receives the element count including that terminator.
            if(Strings.EndsWith("(unicode)"))
            {
                CodeType = 2;
                return GetCharCode(Strings.Remove(Strings.Length - 9), ref Length, Index, CodeType);
            }else{
                CodeType = 0;
                return GetCharCode(Strings, ref Length, Index, CodeType);
            }
        }
        private static string GetCharCode(string Strings, ref int Length, int Index, int CodeType)
        {
            Length = 0;
            string Result = "";
            // Strings still includes its quotes. Reading starts after the opening quote, or after
            // @" for the @ form, and the loop stops before the closing quote.
            int Cur = 1;
            if(Strings[0] == '@')
            {
                if(Strings[1] != '"') ET.WriteParseError(Index, "字符串需要以双引号开始: " + Strings);
                Cur = 2;
            }
            for(int i = Cur;i < Strings.Length-1;i++)
            {
                char OneWord = Strings[i];
                // Escapes are decoded only when Cur is 1, so @-strings keep their backslashes as
                // ordinary characters.
                if(Cur == 1 && OneWord == '\\')//转义字符
                {
                    i++;
                    OneWord = Strings[i];
                    if(i == Strings.Length) ET.WriteParseError(Index, "转义字符格式不对: " + Strings);
                    else
                    {
                        switch(OneWord)
                        {
                            case '0':Result +="0,"; break;
                            case 'r':  Result += "13,";  break;
                            case 'n': Result += "10,"; break;
                            case 't': Result += "9,"; break;
                            case 'z': Result += "26,"; break;//插入EOF结束符
                            case '\\': Result += (int)OneWord + ","; break;
                            case '"': Result += (int)OneWord + ","; break;
                            default: ET.WriteParseError(Index, "<字符串> 不支持的转义字符: "+OneWord);break;
                        }
                    }
                    // Each escape adds one element. For example, "a\n" gives "97,10,0" with Length
                    // 3.
                    Length++;
                }
                else
                {
                    int Value = (int)OneWord;
                    // In ASCII mode, a character above 255 is split into its two GBK bytes and
                    // counts as 2. In unicode mode, each character's UTF-16 code is one element.
                    if (CodeType == 0 && Value > 255)
                    {
                        byte[] Values = Encoding.GetEncoding("GBK").GetBytes(OneWord.ToString());
                        Result += Values[0] + ",";
                        Result += Values[1] + ",";
                        Length += 2;
                    }
                    else
                    {
                        Result += Value + ",";
                        Length++;
                    }
                }
            }
            // The terminating 0 is appended and counted on every call.
            Result += "0";
            Length++;
            return Result;
        }
    }
}
