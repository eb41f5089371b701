/*
 * Evaluates constant expressions and converts number literals to decimal text. ConstExpression
 * walks the parse nodes in ParseNet.NodeSet recursively, folding +, -, *, / and unary minus over
 * long values; its leaves come from ConstString.GetValue. ConstString parses True/False, hex,
 * binary and decimal literals. Decimals with a point become fixed-point values scaled by FixScale,
 * and each result is tagged with the integer widths it fits. StringCoder turns a quoted string
 * token into a comma-separated byte list ending in 0. Errors go to ET, after which evaluation
 * yields null or 0.
 */
using System.Text;
using n_PyWordList;
using n_PyET;
using n_PyParseNet;

namespace n_PyConstString
{
	//常量表达式类
	public static class ConstExpression
	{
		//取得常量表达式的值,ConstIndex表达式的初始节点数,UnitName表示常量空间的前缀名
		public static string GetExpressionValue(int ConstIndex, string UnitName)
		{
			return 表达式(ConstIndex, UnitName);
		}
		private static string 表达式(int Index, string UnitName)
		{
			string ExpressionValue = null;
			// Node entries are strings: entry 0 names the node kind, and later entries are
			// child-node or word indexes, hence the int.Parse calls.
			switch (ParseNet.NodeSet[Index][0])
			{
				case "@表达式": ExpressionValue = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), UnitName); break;
				case "@括号运算": ExpressionValue = 表达式(int.Parse(ParseNet.NodeSet[Index][2]), UnitName); break;
				case "@双目运算符": ExpressionValue = 双目运算(Index, UnitName); break;
				case "@单目运算": ExpressionValue = 单目运算(Index, UnitName); break;
				case "@变量": ExpressionValue = 终结词(int.Parse(ParseNet.NodeSet[Index][2])); break;
				default:
					ET.WriteParseError(Index, "<常量表达式> 未定义的运算项: " + ParseNet.NodeSet[Index][0]);
					break;
			}
			return ExpressionValue;
		}
		private static string 双目运算(int Index, string UnitName)
		{
			int BinocularIndex = int.Parse(ParseNet.NodeSet[Index][2]);
			string BinocularOper = WordList.GetWord(BinocularIndex);
			string Left = 表达式(int.Parse(ParseNet.NodeSet[Index][1]), UnitName);
			string Right = 表达式(int.Parse(ParseNet.NodeSet[Index][3]), UnitName);

			// A null from either side means an error was already logged; it propagates without a
			// second message.
			if (Left == null || Right == null) return null;

			long LeftNumber = long.Parse(Left);
			long RightNumber = long.Parse(Right);
			long Result = 0;

			// For any other operator the error is logged and Result stays 0, so "0" is returned.
			switch (BinocularOper)
			{
				case "+": Result = LeftNumber + RightNumber; break;
				case "-": Result = LeftNumber - RightNumber; break;
				case "*": Result = LeftNumber * RightNumber; break;
				// Integer division truncates toward zero. Example: -7 / 2 gives -3.
				case "/": Result = LeftNumber / RightNumber; break;
				default:
					ET.WriteParseError(BinocularIndex, "常量表达式中不支持此运算: " + BinocularOper);
					break;
			}
			return Result.ToString();
		}
		private static string 单目运算(int Index, string UnitName)
		{
			int UnitaryIndex = int.Parse(ParseNet.NodeSet[Index][1]);
			string UnitaryOper = WordList.GetWord(UnitaryIndex);
			string Value = 表达式(int.Parse(ParseNet.NodeSet[Index][2]), UnitName);

			if (Value == null) return null;
			if (UnitaryOper != "-")
			{
				ET.WriteParseError(UnitaryIndex, "常量表达式中不支持此运算: " + UnitaryOper);
				return null;
			}
			// Example: an operand of 5 gives "-5".
			return (0 - long.Parse(Value)).ToString();
		}
		//Python程序里没有常量定义, 只能是数值
		private static string 终结词(int Index)
		{
			string TempWord = WordList.GetWord(Index);
			if (!ConstString.isValue(TempWord))
			{
				ET.WriteParseError(Index, "未定义的常量: " + TempWord);
				return null;
			}
			string Type = null;
			// The type tag is requested but not used; only the decimal text is returned.
			return ConstString.GetValue(ref Type, TempWord, Index);
		}
	}
	//常量字符串类,负责将不同进制的数字转换为10进制
	public static class ConstString
	{
		/// <summary>
		/// Scale for fixed-point constants. Example: 1.5 becomes 1536.
		/// </summary>
		public static float FixScale = 1024;
		//此类的解释都是基于合法输入的情况下
		static int ErrorIndex = 0;
		//将任何合法常量转换成10进制整数
		public static string GetValue(ref string Type, string Const, int Index)
		{
			ErrorIndex = Index;
			if (Const == "True")
			{
				Type = "bool";
				return "1";
			}
			else if (Const == "False")
			{
				Type = "bool";
				return "0";
			}
			long Value = 0;
			//十六进制
			if (Const.StartsWith("0x") || Const.StartsWith("0X")) Value = SwitchHex(Const);
			//二进制
			else if (Const.StartsWith("0b") || Const.StartsWith("0B")) Value = SwitchBin(Const);
			//十进制
			else
			{
				bool Fix = false;
				Value = SwitchDec(Const, ref Fix);
				if (Fix == true)
				{
					Type = "fix";
					return Value.ToString();
				}
			}

			// Example: 300 gives uint16,int16; 200 gives uint8,int16; 1 gives uint8,int8,bit.
			string Unsigned = "uint" + GetUnsignedWidth(Value).ToString();
			string Signed = "int" + GetSignedWidth(Value).ToString();
			Type = Unsigned + "," + Signed;
			if (Value == 0 || Value == 1) Type += ",bit";
			return Value.ToString();
		}
		//判断是否为单一数值
		public static bool isValue(string Const)
		{
			// Only the first character is checked, so any word starting with a digit counts; the
			// Switch methods do the detailed checks.
			if (Const[0] >= '0' && Const[0] <= '9') return true;
			if (Const == "True" || Const == "False") return true;
			return false;
		}
		//将十六进制转换成整数
		private static long SwitchHex(string Const)
		{
			// Underscores are removed first, so 0x12_34 is checked as 0x1234.
			Const = string.Join("", Const.Split('_'));
			//如果包括"0x"在内的长度不为4,6,8或10
			if (Const.Length != 4 && Const.Length != 6 &&
				Const.Length != 8 && Const.Length != 10)
			{
				ET.WriteParseError(ErrorIndex, "十六进制常量的数值符号数目要求为: 2, 4, 6, 8");
				return 0;
			}
			// After the prefix is removed, 2, 4, 6 or 8 digits remain. Example: 0x1F gives 1*16 +
			// 15 = 31.
			Const = Const.Remove(0, 2);
			long Value = 0;
			for (int i = 0; i < Const.Length; i++)
			{
				int n = HexToInteger(Const[i]);
				//如果出现了不在范围的字符
				if (n == -1)
				{
					ET.WriteParseError(ErrorIndex, "十六进制常量中不能有非数值符号");
					return 0;
				}
				Value = Value * 16 + n;
			}
			return Value;
		}
		//将二进制转换成整数
		private static long SwitchBin(string Const)
		{
			// Example: 0b0000_0101 becomes 0b00000101, length 10, value 5.
			Const = string.Join("", Const.Split('_'));
			//如果包括"0b"在内的长度不为10,18,26或34
			if (Const.Length != 10 && Const.Length != 18 &&
				Const.Length != 26 && Const.Length != 34)
			{
				ET.WriteParseError(ErrorIndex, "二进制常量的数值符号数目要求为: 8, 16, 24, 32");
				return 0;
			}
			Const = Const.Remove(0, 2);
			long Value = 0;
			for (int i = 0; i < Const.Length; i++)
			{
				//如果出现了不在范围的字符
				if (Const[i] != '0' && Const[i] != '1')
				{
					ET.WriteParseError(ErrorIndex, "二进制常量的数值符号只能为 0 或 1");
					return 0;
				}
				Value = Value * 2 + (Const[i] - '0');
			}
			return Value;
		}
		//将十进制转换成整数, 小数转换成定点数(乘以FixScale)
		private static long SwitchDec(string Const, ref bool Fix)
		{
			// At most ten characters, counting any point; long holds every ten-digit value.
			if (Const.Length > 10)
			{
				ET.WriteParseError(ErrorIndex, "数值过大: " + Const);
				return 0;
			}
			int PointNum = 0;
			for (int i = 0; i < Const.Length; i++)
			{
				// Points are only counted, not checked for position, while the other characters
				// must be digits.
				if (Const[i] == '.') { PointNum++; continue; }
				//如果出现了不在范围的字符
				if (Const[i] < '0' || Const[i] > '9')
				{
					ET.WriteParseError(ErrorIndex, "十进制常量中不能有非数字符号: " + Const);
					return 0;
				}
			}
			if (PointNum != 0)
			{
				Fix = true;
				// Example: 2.5 * 1024 = 2560. The product is computed in float and truncated by
				// the uint cast.
				return (uint)(float.Parse(Const, System.Globalization.CultureInfo.InvariantCulture) * FixScale);
			}
			return long.Parse(Const);
		}
		//返回有符号数所需的位宽
		private static int GetSignedWidth(long n)
		{
			// The thresholds are the largest int8, int16 and int32 values.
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
		//将十六进制符号转换成整数, 不是十六进制符号时返回-1
		private static int HexToInteger(char c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			return -1;
		}
	}
	//字符串编码类
	public static class StringCoder
	{
		//把 "..." 转换成字节列表 "97,98,0", Length 为字节数(含结尾的0), RealLength 为字符数
		public static string GetCode(string Strings, ref int Length, ref int RealLength, int Index)
		{
			Length = 0;
			RealLength = 0;
			string Result = "";
			// Skips the first and last characters, so the token must include its surrounding
			// quotes.
			for (int i = 1; i < Strings.Length - 1; i++)
			{
				char OneWord = Strings[i];
				// RealLength counts characters and Length counts output bytes. Example: "a\n"
				// gives 97,10,0 with Length 3 and RealLength 2.
				RealLength++;
				if (OneWord == '\\')//转义字符
				{
					i++;
					OneWord = Strings[i];
					switch (OneWord)
					{
						case '0': Result += "0,"; break;
						case 'r': Result += "13,"; break;
						case 'n': Result += "10,"; break;
						case 't': Result += "9,"; break;
						case '\\': Result += (int)OneWord + ","; break;
						case '"': Result += (int)OneWord + ","; break;
						case '\'': Result += (int)OneWord + ","; break;
						default: ET.WriteParseError(Index, "<字符串> 不支持的转义字符: " + OneWord); break;
					}
					Length++;
				}
				else
				{
					int Value = (int)OneWord;
					if (Value > 255)
					{
						// Characters above 255 are written as their GBK bytes, usually two for a
						// Chinese character; lower characters are written as their code value.
						byte[] Values = Encoding.GetEncoding("GBK").GetBytes(OneWord.ToString());
						for (int j = 0; j < Values.Length; j++)
						{
							Result += Values[j] + ",";
							Length++;
						}
					}
					else
					{
						Result += Value + ",";
						Length++;
					}
				}
			}
			Result += "0";
			Length++;
			return Result;
		}
	}
}
