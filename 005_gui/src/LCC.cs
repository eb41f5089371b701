/*
 * Turns a line-based source language into assembly text and then into hex bytes, keeping every
 * stage's output in shared static strings. SetParser loads rewrite rules, each a "#定义" header
 * followed by output lines. M_GetLabel strips label and "# define " lines from the source,
 * recording label addresses and macros. M_RepLabel swaps those names into each line, and M_Parse
 * rewrites each line through the first matching rule. M_ToHexFile evaluates an expression into a
 * hex byte. Init must run before any label or macro is stored, SetParser must run before M_Parse,
 * and Reset clears results and counters between runs.
 */
using System;
using System.Text;
using System.Collections;

namespace n_LCC
{
	/// <summary>
	/// LCC 是一个简易的编译器部件之一, 完成从LCC的高级表达式的文件到汇编源码文件的编译工作.
	/// </summary>

	//编译LCC语言源代码到汇编源码
	public static class LCC
	{
		/// <summary>
		/// LCC 编译信息, 包括转换结果, 转换过程信息 等等
		/// </summary>
		public static string CompMes,WordResult,ParseResult,ASMResult,HexResult;  //各阶段结果

		/// <summary>
		/// Counts values written by M_ToHexFile so that a line break can follow every tenth one.
		/// </summary>
		static int hexnumer;
		/// <summary>
		/// Filled in order by AddLabel, and LabLength counts the used slots. Init gives it room for
		/// 256 entries.
		/// </summary>
		static LabelNode[] LabelList;
		static int LabLength;
		static MacroNode[] MacrolList;
		static int MacroLength;
		/// <summary>
		/// Each row is one rule: slot 0 holds the header line, and the following slots hold output
		/// templates until the first null. Up to 20 rules with 29 outputs each fit.
		/// </summary>
		static string[][] Parser;
		static int PLength;
		/// <summary>
		/// Goes up once per matched statement, so each expansion gets its own "sys_label{N}_"
		/// prefix for '&amp;'.
		/// </summary>
		static int LabelIndex;

		/// <summary>
		/// Reset only rewinds the counters and never reallocates, so old entries past LabLength or
		/// MacroLength are ignored rather than erased.
		/// </summary>
		public static void Init()
		{
			LabelList = new LabelNode[256];
			MacrolList = new MacroNode[256];
		}

		public static void Reset()
		{
			WordResult = "";
			ParseResult = "";
			ASMResult = "";
			HexResult = "";
			CompMes = "";
			hexnumer = 0;

			LabLength = 0;
			MacroLength = 0;
			LabelIndex = 0;
		}

		/// <summary>
		/// 设置语法解释器
		/// </summary>
		/// <param name="ps">语法解释器内容</param>
		/// <returns>语法解释器解释结果</returns>
		public static string SetParser(string ps)
		{
            // Replaces any earlier rule set entirely.
            Parser = new string[20][] ;//读取解释规则
            // Starts at -1 so that the first header raises it to row 0.
            PLength = -1;

			string[] ps_s = ps.Split('\n');
			string parsemsg;				//语法解释信息
			
			int m = 0;
            for (int k = 0; k < ps_s.Length; k++)//处理语法解释器部分
            {
                string s = ps_s[k].Replace('\t',' ').Trim(' ');

                if(s == "")				//空行则忽略
                	continue;
                else if (s.StartsWith("#定义 "))
                {
                	// A header opens a new rule, and m=1 sends the lines that follow into that
                	// rule's output slots.
                	PLength ++;
                    Parser[PLength] = new string[30];
                    Parser[PLength][0] = s;

                    m = 1;
                    continue;
                }
                Parser[PLength][m] = s;
                m ++;
            }
            // Turns the last used index into a rule count. With no headers at all the count is 0.
            PLength ++;

            parsemsg = "";//语法解释信息
            for (int k = 0; k < PLength; k++)
            {
                // Produces text like "0: #定义 inc @1--add @1 1--", one rule per line.
                parsemsg += k + ": ";
                for (int i = 0; i < Parser[k].Length; i++)
                {
                    if (Parser[k][i] == null)
                        break;
                    
               		parsemsg += Parser[k][i] + "--";
                }
                parsemsg += "\n";
            }

            return parsemsg;
		}

		/// <summary>
		/// 语法解释器, 用于将按一定信息排列的文本转换为指令集信息
		/// </summary>
		/// <param name="line">供解释的源文本, 该文本为预处理文本</param>
		/// <returns>解释器返回信息, 如果源文本所有语句都解释成功, 则返回null</returns>
		public static string M_Parse(string line)
		{
		    //去除注释
			int noteloc = line.IndexOf("//");
		    // Cuts a trailing "//" comment before matching.
		    if(noteloc != -1)
				line = line.Remove(noteloc);

		    //分析语句
		    line = line.Replace('\t', ' ').Trim(' ');
		    if (line == "")
		        return null;
	
		    // Accid returns 50 slots, and the first null marks the end of the tokens.
		    string[] lin = Accid(line);//语句
		    bool done = false;
		    int i = 0;
		    string x1 = null, x2 = null, x3 = null, x4 = null;
		
		    for (i = 0; i < Parser.Length; i++)
		    {
		        if (Parser[i] == null)
		            break;
		        //语句匹配
		        string[] part = Parser[i][0].Split(' ');
		        bool found = true;
		        for (int j = 0; j < lin.Length; j++)
		        {
		            // Once the template words run out, the rule matches only if no tokens remain.
		            // Example: template "#定义 inc @1" against "inc a" sets x1="a", then at j=2 it
		            // finds lin[2] null and matches.
		            if(j+1 >= part.Length)
		            {
		                if(lin[j]!=null)
		                    found = false;
		                break;
		            }
		            // A placeholder takes whatever token sits in its position, even a null one. A
		            // null capture makes Replace delete the placeholder from the output.
		            if (part[j + 1] == "@1")
		            {
		                x1 = lin[j];
		                continue;
		            }
		            if (part[j + 1] == "@2")
		            {
		                x2 = lin[j];
		                continue;
		            }
		            if (part[j + 1] == "@3")
		            {
		                x3 = lin[j];
		                continue;
		            }
		            if (part[j + 1] == "@4")
		            {
		                x4 = lin[j];
		                continue;
		            }
		            if (part[j + 1] != lin[j])
		            {
		                found = false;
		                break;
		            }
		            if (part[j + 1] == null && lin[j] == null)
		                break;
		        }
		        if (found == true)
		        {
		            done = true;
		            break;
		        }
		    }
		    string ss = "";
		    for (int j = 0; j < lin.Length; j++)
		    {
		        if (lin[j] == null)
		            break;
		        ss += lin[j] + " ";
		    }
		    WordResult += ss + "\n";//解释源
		    if(done == false)
		    {
		        ParseResult += "未匹配: " + ss + "\n";//解释的源
		        ASMResult += ss + "\n";//当被源指令未被匹配解释，则直接输出
		    }
		    else
		    {
		        // After the break, i still indexes the matched rule.
		        ParseResult += "源: " + line + "\n\t模板: " + Parser[i][0] + "\n";//解释的源

		        for (int k = 1; k < Parser[i].Length; k++)
		        {
		            if (Parser[i][k] == null)
		                break;
		            ParseResult += "\t输出: " + Parser[i][k] + "\n";//解释的匹配的目标

		            string ssb = Parser[i][k].Replace("@1", x1).Replace("@2", x2).Replace("@3", x3).Replace("@4", x4);
		            if (ssb.IndexOf("&") != -1)
		                ssb = ssb.Replace("&", "sys_label" + LabelIndex + "_");
		            ASMResult += ssb + "\n";

		        }
		        // Goes up only when a rule matched, and M_Parse always returns null.
		        LabelIndex ++;
		    }
		    return null;
		}

		/// <summary>
		/// Appends every non-label, non-macro line to code. ca counts lines kept so far, blank ones
		/// included, so a label's address is the index of the next kept line. Example: "start:",
		/// "mov a", "loop:" gives start=0 and loop=1.
		/// </summary>
		public static string M_GetLabel(string source,ref string code)
		{
		    CompMes += "标签与宏定义列表:\n";
		    string[] all = source.Split('\n');
		    string ret = null;
		    int ca = 0;
		    for (int j = 0; j < all.Length; j++)
		    {
		        string l = all[j];
		        l = l.Trim(' ');
		        if (l.EndsWith(":"))
		        {
		            string name = l.Remove(l.Length - 1).Trim(' ');
		            AddLabel(name, ca);
		            CompMes += "标签名称:" + name + "  地址:" + ca + "\n";
		        }
		        else if (l.StartsWith("# define "))
		        {
		            // Drops the nine characters of "# define ".
		            l = l.Remove(0, 9);
		            string[] k = l.Split(' ');

		            // A malformed macro does not stop the scan. Only the last such message is
		            // returned.
		            if (k.Length < 2)
		                ret = "宏定义格式不正确, 需要为 #define name value  (" + l + ")";

		            else
		            {
		                string name = k[0].Trim(' ');
		                // Blanking the name and joining the rest keeps spaces inside the value. "#
		                // define N 1 + 2" gives name "N" and value "1 + 2".
		                k[0] = "";
		                string value = string.Join(" ", k);
		                value = value.Trim(' ');

		                AddMacro(name, value);
		                CompMes += "宏名称:" + name + "  值:" + value + "\n";
		            }
		        }
		        else
		        {
		            code += l + "\n";
		            ca ++;
		        }
		    }
		    return ret;
		}

		/// <summary>
		/// Replaces any token exactly equal to a label name with its decimal address, then checks
		/// macros on the result. Once a token is replaced it no longer equals the name, so the
		/// first entry with a duplicate name wins. The rebuilt line has tokens separated by single
		/// spaces: "jmp loop;" becomes "jmp 1 ; ".
		/// </summary>
		public static string M_RepLabel(ref string line)
		{
		    string[] lin = Accid(line);
		    for(int i=0;i<lin.Length;i++)
		    {
		        if (lin[i] == null)
		            break;
		        for (int j = 0; j < LabLength; j++)
		        {
		            if(lin[i] == LabelList[j].Name)
		                lin[i]=LabelList[j].Addr.ToString();
		        }
		        for (int j = 0; j < MacroLength; j++)
		        {
		            if (lin[i] == MacrolList[j].SName)
		                lin[i] = MacrolList[j].TName;
		        }
		    }
		    line = "";
		    for (int i = 0; i < lin.Length; i++)
		    {
		        if (lin[i] == null)
		            break;
		        line += lin[i] + " ";
		    }
		    return null;
		}

		public static string M_ToHexFile(string line)
		{
			string err = null;
		    try
		    {
		        // Lower-casing lets "0X" and "0B" prefixes work. PadLeft only adds digits: 10
		        // gives "0A", but 300 gives "12C" unchanged.
		        line = Calculate(line.ToLower(),ref err).ToString("X").PadLeft(2, '0');
		        HexResult += line+" ";
		        hexnumer ++;
		        if (hexnumer % 10 == 0)
		            HexResult += "\n";
		    }
		    catch
		    {
		        // Catches exceptions from evaluation, such as division by zero in Count. Errors
		        // that GetValue reports through err raise no exception, so their value is still
		        // written.
		        err = "计算出错: " + line;
		    }
		    return err;
		}

		/// <summary>
		/// Splits text into tokens with a fixed array of 50, where unused slots stay null.
		/// </summary>
		static string[] Accid(string Source)//分词
		{
		    int l = 0;
		    string[] str_s = new string[50];
		    int currentword = 0;
		    int i = 0;
		    while (i < Source.Length)
		    {
		        switch (Source[i])
		        {
		            // Each of these punctuation marks becomes a one-character token of its own.
		            case '{':
		            case '}':
		            case ';':
		            case ',':
		            case ':':
		            case '(':
		            case ')':
		            case '.':
		            case '?':
		                str_s[currentword] = Source[i].ToString();
		                currentword++;
		                i++;
		                break;
		            case '\n':
		                l ++;
		                i++;
		                break;
		            case ' ':
		            case '\t':
		            case '\r':
		                i++;
		                break;
		            default:
		                // Skips a "//" comment up to the newline, which is then dropped as
		                // whitespace.
		                if (Source[i] == '/' && i + 1 < Source.Length && Source[i + 1] == '/')
		                {
		                    while (i < Source.Length)
		                    {
		                        if (Source[i] == '\n')
		                            break;
		                        i++;
		                    }
		                    break;
		                }
		                // Collects a run of letters, digits and '_' as one token.
		                if (isLetter(Source[i]))
		                {
		                    string ss = "";
		                    do
		                    {
		                        ss += Source[i].ToString();
		                        i++;
		                    } while (i < Source.Length && isLetter(Source[i]));
		                    str_s[currentword] = ss;
		                    currentword++;
		                    break;
		                }
		                // Collects a run of operator characters as one token, so "a+=1" gives "a",
		                // "+=", "1".
		                if (isOper(Source[i])) //运算符
		                {
		                    string ss = "";
		                    do
		                    {
		                        ss += Source[i].ToString();
		                        i++;
		                    } while (i < Source.Length && isOper(Source[i]) );
		                    str_s[currentword] = ss;
		                    currentword++;
		                    break;
		                }

		                // Any other character, including '#', '@' or a non-ASCII character,
		                // becomes its own one-character token.
		                str_s[currentword] = Source[i].ToString();
		                currentword++;
		                i++;
		                break;
		        }
		    }
		    return str_s;
		}

		static bool isLetter(char c)
		{
		    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_')
		        return true;
		    return false;
		}

		static bool isOper(char c)
		{
			if(c =='*'||c == '/'||c== '+' || c=='-' || c=='=' || c=='>' || c=='<' || c=='&' || c=='^' || c=='&' || c=='|' || c=='%')
				return true;
		    return false;
		}

		class MacroNode
		{
		    public string SName, TName;
		    public MacroNode(string n, string a)
		    {
		        SName = n;
		        TName = a;
		    }
		}
		class LabelNode
		{
		    public string Name;
		    public int Addr;
		    public LabelNode(string n, int a)
		    {
		        Name = n;
		        Addr = a;
		    }
		}

		static void AddLabel(string name,int addr)
		{
		    LabelList[LabLength] = new LabelNode(name, addr);
		    LabLength ++;
		}
		static void AddMacro(string SName,string TName)
		{
		    MacrolList[MacroLength] = new MacroNode(SName,TName);
		    MacroLength ++;
		}

		/// <summary>
		/// Reads "0x" as hex, "0b" as binary, and anything else as decimal. On a parse failure it
		/// sets err and returns 0, so a leftover name such as an unknown label gives 0 plus an
		/// error.
		/// </summary>
		static int GetValue(string line,ref string err)//获取值信息
		{
		    int value = 0;
		    try
		    {
		        if (line.StartsWith("0x"))
		        {
		            line = line.Remove(0, 2);
		            value = int.Parse(line, System.Globalization.NumberStyles.HexNumber);
		        }
		        else if (line.StartsWith("0b"))
		        {
		            line = line.Remove(0, 2);
		            int pt = 1;
		            // Reads the digits from right to left with doubling weights: "0b101" gives
		            // 1+0+4=5.
		            for (int i = line.Length - 1; i >= 0; i--)
		            {
		                int v = line[i] - '0';
		                if (v > 1)
		                    err = "非法的二进制数据格式: " + line;
		                value += v * pt;
		                pt *= 2;
		            }
		        }
		        else
		            value = int.Parse(line);
		    }
		    catch
		    {
		        err = "数字解析出错";
		    }
		    return value;
		}

		/// <summary>
		/// Evaluates an expression with an operand stack and an operator stack, using '#' as a
		/// start and end marker. Operands are pushed as StringBuilder text and partial results as
		/// int, and GetValue parses both through ToString. Trace of "2+3*4": '+' and '*' are
		/// pushed. At the closing '#', '*' outranks it and reduces 3*4=12, then '+' gives 14, then
		/// the two '#' meet and the loop ends.
		/// </summary>
		static int Calculate(string _exp,ref string err)//计算表达式
		{
		    Stack numStack = new Stack();//数栈
		    Stack opStack = new Stack();//运算符栈
		    opStack.Push('#');//初始化运算符栈

		    char[] _arrary = (_exp + "#").ToCharArray();//将表达式每个字符保存到数组中
		    StringBuilder strBuild = new StringBuilder();//将表达式中的多位数字保存到strBuil中，构成一个整体

		    for (int i = 0; i < _arrary.Length; i++)
		    {
		        if (_arrary[i] == ' ')
		            continue;
		        // IsPerand also accepts lowercase letters, which keeps "0x1f" or "0b10" together
		        // as one operand.
		        if (IsPerand(_arrary[i]))////判断是不是数字
		            strBuild.Append(_arrary[i]);//如果是一个数字，保存到strbuilder中
		        else
		        {
		            string str = strBuild.ToString();
		            if( str != "") //对于数字位数大于1的,需要考虑 用空字符串拼接.
		                numStack.Push(strBuild);

		            strBuild = new StringBuilder();

		            // Compares the incoming operator's rank with the rank of the operator on top
		            // of the stack. A higher incoming rank means push, and a lower one means
		            // reduce the top first.
		            if (PriorityBeforeIn(_arrary[i]) > priorityAferIn((char)opStack.Peek()))
		                opStack.Push(_arrary[i]);
		            else if (PriorityBeforeIn(_arrary[i]) < priorityAferIn((char)opStack.Peek()))
		            {
		                object ob = numStack.Pop();
		                string s1 = ob.ToString();

		                ob = numStack.Pop();
		                string s2 = ob.ToString();

		                int n1 = GetValue(s1, ref err);
		                int n2 = GetValue(s2, ref err);
		                numStack.Push(Count((char)opStack.Pop(), n1, n2));
		                // Steps back so the same incoming operator is compared again with the new
		                // stack top.
		                i--;
		            }
		            else if (PriorityBeforeIn(_arrary[i]) == priorityAferIn((char)opStack.Peek()))
		            {
		                // A ')' meeting '(' removes the pair. The inner operators were already
		                // reduced by the lower-rank branch.
		                if (_arrary[i] == ')')//脱括号
		                    while (true)
		                    {
		                        char chs = (char)opStack.Peek();//判断是否是（,如果是就退出循环
		                        if (chs == '(')
		                        {
		                            opStack.Pop();
		                            break;
		                        }

		                        object ob = numStack.Pop();
		                        string s1 = ob.ToString();

		                        ob = numStack.Pop();
		                        string s2 = ob.ToString();

		                        int n1 = GetValue(s1, ref err);
		                        int n2 = GetValue(s2, ref err);
		                        numStack.Push(Count((char)opStack.Pop(), n1, n2));
		                    }

		                else if (_arrary[i] == '#')
		                    while (true)
		                    {
		                        char chs = (char)opStack.Peek();
		                        if (chs == '#')
		                        {
		                            opStack.Pop();
		                            break;
		                        }
		                        object ob = numStack.Pop();
		                        string s1 = ob.ToString();

		                        ob = numStack.Pop();
		                        string s2 = ob.ToString();

		                        int n1 = GetValue(s1, ref err);
		                        int n2 = GetValue(s2, ref err);
		                        numStack.Push(Count((char)opStack.Pop(), n1, n2));
		                    }
		            }
		        }
		    }
		    object reOb = numStack.Pop();
		    if (reOb is int)
		        return (int)reOb;
		    else
		        return GetValue(((StringBuilder)reOb).ToString(),ref err);
		}

		/// <summary>
		/// Any digit or lowercase letter counts as part of an operand, which lets hex digits and
		/// base prefixes through.
		/// </summary>
		static bool IsPerand(char c)//判断是数字则返回true
		{
		    bool value = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z');
		    return value;
		}
		/// <summary>
		/// 每个符号运算级别的判断
		/// </summary>
		/// <param name="_opertor"></param>
		/// <returns></returns>
		static int PriorityBeforeIn(char _opertor)//判断运算优先级
		{
		    int value = -1;
		    switch (_opertor)
		    {
		        case '#':
		            value = 0;
		            break;
		        case '(':
		            value = 8;
		            break;
		        case '^':
		            value = 6;
		            break;
		        case '*':
		        case '/':
		        case '%':
		            value = 4;
		            break;
		        case '+':
		        case '-':
		            value = 2;
		            break;
		        case ')':
		            value = 1;
		            break;
		    }
		    return value;
		}
		
		static int priorityAferIn(char _operator)//判断运算优先级
		{
		    int value = -1;
		    switch (_operator)
		    {
		        case '#':
		            value = 0;
		            break;
		        case '(':
		            value = 1;
		            break;
		        case '^':
		            value = 7;
		            break;
		        case '*':
		        case '/':
		        case '%':
		            value = 5;
		            break;
		        case '+':
		        case '-':
		            value = 3;
		            break;
		        case ')':
		            value = 8;
		            break;
		    }
		    return value;
		}

		/// <summary>
		/// a is the right operand because it is popped first, and b is the left: "7-2" gives b=7,
		/// a=2, result 5. An operator not listed yields 0.
		/// </summary>
		static int Count(char _operator, int a, int b)//计算数值
		{
		    int value = 0;
		    switch (_operator)
		    {
		        case '*':
		            value = b * a;
		            break;
		        case '/':
		            value = b / a;
		            break;
		        case '%':
		            value = b % a;
		            break;
		        case '+':
		            value = b + a;
		            break;
		        case '-':
		            value = b - a;
		            break;
		        case '^':
		            // Math.Pow works in double, and the cast drops any fraction.
		            value = (int)Math.Pow(b, a);
		            break;
		    }
		    return value;
		}
	}
}
