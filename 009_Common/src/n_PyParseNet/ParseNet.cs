/*
 * Recursive-descent parser that turns the word list into NodeSet, a table of string arrays
 * addressed by index. The first WordList.length entries stand for the words themselves, so every
 * child slot holds either a word index or the index of a node, with -1 for an absent part. P is
 * the cursor into the word list; each rule consumes words and returns the index of the node it
 * built. A syntax error is written to ET and then thrown, and Parse swallows the exception only
 * when ET has recorded errors.
 */
using System;
using System.Collections.Generic;
using n_PyWordList;
using n_PyKeyWord;
using n_PyOperation;
using n_PyET;

namespace n_PyParseNet
{
	//语法分析: 由词法列表生成语法树 NodeSet
	//节点: [0]="@规则名", 后面是子项的序号: 词的序号或者节点的序号, -1表示没有这一项
	//前 WordList.length 个节点是词本身(@终结词), 所以词序号也是节点序号
	public static class ParseNet
	{
		public static string[][] NodeSet;
		public static int length;
		//根节点: 程序的成员列表
		public static int RootIndex;
		//当前词
		static int P;

		public static void Init()
		{
			NodeSet = new string[1000][];
			length = 0;
		}

		public static void Parse()
		{
			// Nodes are renumbered from zero on each call, and the word entries are recreated
			// first so that node numbers start after the last word.
			length = 0;
			for (int i = 0; i < WordList.length; i++)
			{
				Node("@终结词");
			}
			// RootIndex stays -1 when earlier stages already reported errors or when parsing
			// throws.
			RootIndex = -1;
			if (ET.isErrors())
			{
				return;
			}
			P = 0;
			try
			{
				RootIndex = 成员列表();
			}
			catch (Exception)
			{
				// An exception with no recorded error did not come from Error, so it is rethrown
				// rather than hidden.
				if (!ET.isErrors()) throw;
			}
		}

		//取一个节点的第一个词
		public static int GetFirstWord(int Index)
		{
			// Follows the first child that is not -1 at each level until a word index is reached.
			// A node whose children are all -1, or that has none, returns its own node index,
			// which is why callers such as Parse.GetType range-check the result.
			while (Index >= WordList.length && Index < length)
			{
				int Sub = -1;
				for (int i = 1; i < NodeSet[Index].Length && Sub == -1; i++)
					Sub = int.Parse(NodeSet[Index][i]);
				if (Sub == -1) break;
				Index = Sub;
			}
			return Index;
		}

		public static string Show()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Starts after the word entries so that only built nodes are listed.
			for (int i = WordList.length; i < length; i++)
			{
				sb.Append(i + "\t" + string.Join(" ", NodeSet[i]) + "\n");
			}
			return sb.ToString();
		}

		#region 节点和词
		static int Node(string Head, params int[] Sub)
		{
			// Children are stored as decimal strings, so every reader turns them back into numbers
			// with int.Parse.
			if (length == NodeSet.Length)
			{
				Array.Resize(ref NodeSet, length * 2);
			}
			string[] n = new string[Sub.Length + 1];
			n[0] = Head;
			for (int i = 0; i < Sub.Length; i++)
			{
				n[i + 1] = Sub[i].ToString();
			}
			NodeSet[length] = n;
			length++;
			return length - 1;
		}
		static string Tok(int k)
		{
			// Reading past the last word yields an empty string, which every rule treats as end of
			// input.
			if (P + k < WordList.length) return WordList.GetWord(P + k);
			return "";
		}
		static int Take(string Word)
		{
			// Error throws, so P advances only when the expected word matched; the message
			// mentions the line end when the current word is ";".
			if (Tok(0) != Word)
			{
				Error(P, "这里需要 " + Word + (Tok(0) == ";" ? ", 但是这一行已经结束了" : ", 不能是 " + Tok(0)));
			}
			P++;
			return P - 1;
		}
		static void Error(int Index, string Describe)
		{
			// An index at end of input is moved back to the last word so the error still has a
			// position.
			if (Index >= WordList.length) Index = WordList.length - 1;
			ET.WriteParseError(Index, Describe);
			throw new Exception(Describe);
		}
		static bool isName(string Word)
		{
			// True and False fail here because they are keywords, but isConst accepts them.
			return Word != "" && (char.IsLetter(Word[0]) || Word[0] == '_') && !KeyWord.isKeyWord(Word);
		}
		static bool isConst(string Word)
		{
			// Constants are recognised by their first character only: a digit or a double quote,
			// plus the two boolean words.
			return Word != "" && (Word[0] >= '0' && Word[0] <= '9' || Word[0] == '"' || Word == "True" || Word == "False");
		}
		static int 名字()
		{
			if (!isName(Tok(0)))
			{
				Error(P, "这里需要一个名字, 不能是 " + Tok(0));
			}
			P++;
			return P - 1;
		}
		#endregion

		#region 成员
		//程序或者类的成员列表, 到文件结束或者 "}" 为止
		static int 成员列表()
		{
			List<int> Sub = new List<int>();
			// Stops at end of input or at a "}" it does not consume, leaving the brace for 元件's
			// Take.
			while (Tok(0) != "" && Tok(0) != "}")
			{
				// A system flag is recognised only by the three words <, sys and > in a row.
				if (Tok(0) == "class")
					Sub.Add(元件());
				else if (Tok(0) == "def")
					Sub.Add(函数());
				else if (Tok(0) == "<" && Tok(1) == "sys" && Tok(2) == ">")
					Sub.Add(系统标志());
				else
					Sub.Add(语句());
			}
			return Node("@成员列表", Sub.ToArray());
		}
		//class Name : { 成员列表 }
		static int 元件()
		{
			// Slot 2 is filled with -1 so the class name lands in slot 3 and the member list in
			// slot 6, where Parse.Unit and Unit.元件 read them.
			int W = P++;
			int Name = 名字();
			int Colon = Take(":");
			// A class body must begin on a new indented line, that is, the ";" line end followed
			// by "{".
			Take(";");
			if (Tok(0) != "{") Error(P, "类的下面需要缩进的成员");
			int Open = P++;
			int List = 成员列表();
			int Close = Take("}");
			return Node("@元件", W, -1, Name, Colon, Open, List, Close);
		}
		//def name ( 形参 ) : { 语句列表 }
		static int 函数()
		{
			// In the @函数 node slot 2 is the name word read by Unit.成员列表. Parameters are kept as
			// name, comma, name, so names sit in odd slots, and slot 4 is -1 when there are none.
			int W = P++;
			int Name = 名字();
			int A = Take("(");
			int Params = -1;
			if (Tok(0) != ")")
			{
				List<int> Sub = new List<int>();
				Sub.Add(名字());
				while (Tok(0) == ",")
				{
					Sub.Add(P++);
					Sub.Add(名字());
				}
				Params = Node("@形参列表", Sub.ToArray());
			}
			int B = Take(")");
			int Colon = Take(":");
			int Open, List, Close;
			语句块(out Open, out List, out Close);
			return Node("@函数", W, Name, A, Params, B, Colon, Open, List, Close);
		}
		//<sys> flag
		static int 系统标志()
		{
			// Skips the <, sys and > words already matched by 成员列表; the line end after the flag is
			// optional.
			int W = P;
			P += 3;
			int Flag = 名字();
			if (Tok(0) == ";") P++;
			return Node("@系统标志", W, W + 1, W + 2, Flag);
		}
		#endregion

		#region 语句
		//冒号后面的语句块: 换行后缩进的语句, 或者同一行的一条语句
		static void 语句块(out int Open, out int List, out int Close)
		{
			// Without a line end after the colon the block is one simple statement on the same
			// line, with Open and Close left at -1, so if, while or for cannot follow a colon on
			// the same line.
			if (Tok(0) != ";")
			{
				Open = -1;
				Close = -1;
				List = Node("@语句列表", 简单语句());
				return;
			}
			P++;
			if (Tok(0) != "{")
			{
				Error(P, "这里需要缩进的语句块");
			}
			Open = P++;
			List<int> Sub = new List<int>();
			// Stopping at end of input lets Take("}") report the missing closing brace.
			while (Tok(0) != "}" && Tok(0) != "")
			{
				Sub.Add(语句());
			}
			Close = Take("}");
			List = Node("@语句列表", Sub.ToArray());
		}

		static int 语句()
		{
			string T = Tok(0);
			if (T == "if")
				return 如果语句();
			if (T == "while")
				return while语句();
			if (T == "for")
				return 迭代语句();
			// A "{" here is an indentation that no colon opened.
			if (T == "{")
				Error(P, "意外的缩进");
			// Functions, classes and flags can only be created by 成员列表, so they are rejected
			// inside statement blocks.
			if (T == "def" || T == "class" || T == "<")
				Error(P, "函数, 类和系统标志只能写在程序的最外层或者类里面");
			return 简单语句();
		}

		static int 简单语句()
		{
			string T = Tok(0);
			int N;
			if (T == "break")
				N = Node("@流程语句", Node("@中断控制", P++));
			else if (T == "continue")
				N = Node("@流程语句", Node("@跳至结尾控制", P++));
			else if (T == "pass")
				N = Node("@流程语句", Node("@空语句控制", P++));
			else if (T == "return" || T == "raise")
			{
				int W = P++;
				// return and raise need a value; a bare one at line end, end of input or before
				// "}" is an error.
				if (Tok(0) == ";" || Tok(0) == "" || Tok(0) == "}")
				{
					Error(W, T + " 后面需要一个表达式");
				}
				int E = 表达式();
				N = Node("@流程语句", Node(T == "return" ? "@返回控制" : "@异常控制", W, E));
			}
			else
				N = Node("@表达式语句", 表达式语句());

			// A statement must end at ";", end of input or a "}" left for the enclosing block, so
			// two expressions on one line are rejected.
			if (Tok(0) == ";")
				P++;
			else if (Tok(0) != "" && Tok(0) != "}")
				Error(P, "语句的后面不能是 " + Tok(0));
			return N;
		}

		//if e : 语句块 [elif ...] [else : 语句块]
		static int 如果语句()
		{
			int W = P++;
			int E = 表达式();
			int Colon = Take(":");
			int Open, List, Close;
			语句块(out Open, out List, out Close);
			// elif is parsed as a nested if whose node becomes a one-item list in slot 10 of
			// @如果否则语句, with -1 for the colon and braces. W2 records the elif word without
			// consuming it, because the nested call takes it as its own keyword.
			if (Tok(0) == "elif")
			{
				int W2 = P;
				int List2 = Node("@语句列表", 如果语句());
				return Node("@如果否则语句", W, E, Colon, Open, List, Close, W2, -1, -1, List2, -1);
			}
			if (Tok(0) == "else")
			{
				int W2 = P++;
				int Colon2 = Take(":");
				int Open2, List2, Close2;
				语句块(out Open2, out List2, out Close2);
				return Node("@如果否则语句", W, E, Colon, Open, List, Close, W2, Colon2, Open2, List2, Close2);
			}
			return Node("@如果语句", W, E, Colon, Open, List, Close);
		}

		//while e : 语句块 [else : 语句块]
		static int while语句()
		{
			int W = P++;
			int E = 表达式();
			int Colon = Take(":");
			int Open, List, Close;
			语句块(out Open, out List, out Close);
			// 否则部分 gives -1 when no else follows, so the last slot is either -1 or an @否则部分 node.
			return Node("@while语句", W, E, Colon, Open, List, Close, 否则部分());
		}

		//for id in e : 语句块 [else : 语句块]
		static int 迭代语句()
		{
			int W = P++;
			int Id = 名字();
			int In = Take("in");
			int E = 表达式();
			int Colon = Take(":");
			int Open, List, Close;
			语句块(out Open, out List, out Close);
			return Node("@迭代语句", W, Id, In, E, Colon, Open, List, Close, 否则部分());
		}

		static int 否则部分()
		{
			if (Tok(0) != "else")
			{
				return -1;
			}
			int W = P++;
			int Colon = Take(":");
			int Open, List, Close;
			语句块(out Open, out List, out Close);
			return Node("@否则部分", W, Colon, Open, List, Close);
		}
		#endregion

		#region 表达式
		//表达式 [赋值运算符 表达式]
		static int 表达式语句()
		{
			int Left = 表达式();
			string T = Tok(0);
			// Assignment is only recognised at statement level and reuses the @双目运算符 shape, told
			// apart only by the operator word. The left side must be an @变量 whose slot 2 word is a
			// name, so a, a.b and a[i] are accepted but 1 = x or f() = x are not.
			if (T == "=" || T == "+=" || T == "-=" || T == "*=" || T == "/=" || T == "//=" || T == "%=" || T == "**=")
			{
				if (NodeSet[Left][0] != "@变量" || !isName(WordList.GetWord(int.Parse(NodeSet[Left][2]))))
				{
					Error(P, "赋值号的左边必须是变量");
				}
				int Op = P++;
				int Right = 表达式();
				return Node("@双目运算符", Left, Op, Right);
			}
			return Left;
		}

		static int 表达式()
		{
			return 运算(0);
		}

		//按运算符优先级分析, 只接受优先级不小于 Min 的双目运算符
		static int 运算(int Min)
		{
			int Left;
			if (Tok(0) == "not")
			{
				int W = P++;
				// not parses its operand at Min 4, so comparisons bind inside it but and/or do
				// not: not a == b is not (a == b).
				Left = Node("@单目运算", W, 运算(Operation.NotLevel + 1));
			}
			else if (Tok(0) == "-")
			{
				int W = P++;
				Left = Node("@单目运算", W, 运算(Operation.NegLevel + 1));
			}
			else
			{
				Left = 基本项();
			}
			while (true)
			{
				// Words that are not binary operators, such as ")", ":" or ",", give -1 and end
				// the loop.
				int Level = Operation.GetLevel(Tok(0));
				if (Level == -1 || Level < Min)
				{
					break;
				}
				int Op = P++;
				int Right = 运算(WordList.GetWord(Op) == "**" ? Level : Level + 1);
				Left = Node("@双目运算符", Left, Op, Right);
			}
			return Left;
		}

		//( e ) , [ e, e ] , 变量和常量 (后面可以有 .x 和 [e]) , 函数调用 a.b( e, e )
		static int 基本项()
		{
			string T = Tok(0);
			if (T == "(")
			{
				int A = P++;
				int E = 表达式();
				int B = Take(")");
				return Node("@括号运算", A, E, B);
			}
			if (T == "[")
			{
				int A = P++;
				int List = -1;
				if (Tok(0) != "]")
				{
					List = 表达式列表("@列表元素");
				}
				int B = Take("]");
				return Node("@列表定义", A, List, B);
			}
			// Error throws, so beyond this point T is a name or a constant.
			if (!isName(T) && !isConst(T))
			{
				Error(P, "这里需要一个表达式, 不能是 " + (T == ";" ? "行尾" : T));
			}
			int W = P++;
			List<int> Sub = new List<int>();
			//只由名字和点组成时可以作为函数名
			List<int> Names = new List<int>();
			// Names grows only while the chain starts with a name and has no [e]. A constant start
			// or any index empties it, so 1.x() and a[0].f() are refused as calls.
			if (isName(T)) Names.Add(W);
			while (true)
			{
				if (Tok(0) == ".")
				{
					int D = P++;
					int M = 名字();
					Sub.Add(Node("@点运算", D, M));
					if (Names.Count != 0)
					{
						Names.Add(D);
						Names.Add(M);
					}
				}
				else if (Tok(0) == "[")
				{
					int A = P++;
					int E = 表达式();
					int B = Take("]");
					Sub.Add(Node("@数组分量", A, E, B));
					Names.Clear();
				}
				else if (Tok(0) == "(")
				{
					if (Names.Count == 0)
					{
						Error(P, "只能调用函数名或者对象的方法");
					}
					// The call takes the whole dotted chain as an @成员名 and returns at once, so
					// anything after the closing parenthesis is not part of this term.
					int Name = Node("@成员名", Names.ToArray());
					int A = P++;
					int Args = -1;
					if (Tok(0) != ")")
					{
						Args = 表达式列表("@实参列表");
					}
					int B = Take(")");
					return Node("@函数调用", Name, A, Args, B);
				}
				else
				{
					break;
				}
			}
			// A variable or constant has -1 in slot 1, its first word in slot 2 and an @后缀列表 of
			// dot and index suffixes in slot 3, which may be empty.
			return Node("@变量", -1, W, Node("@后缀列表", Sub.ToArray()));
		}

		//e , e , e  (表达式在奇数位置)
		static int 表达式列表(string Head)
		{
			List<int> Sub = new List<int>();
			Sub.Add(表达式());
			while (Tok(0) == ",")
			{
				Sub.Add(P++);
				Sub.Add(表达式());
			}
			return Node(Head, Sub.ToArray());
		}
		#endregion
	}
}
