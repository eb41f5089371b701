/*
 * Turns the word list into a flat node table by recursive descent. The first N nodes stand for the
 * words, so one index can name either a word or a node. Each rule appends a node whose slots hold
 * word or child indices in source order, with -1 for absent parts. The first syntax error is
 * reported and unwinds the whole parse, which leaves RootIndex at -1 while NodeSet still holds the
 * nodes built so far.
 */
namespace n_ParseNet
{
	using System.Collections.Generic;
	using n_ET;
	using n_WordList;

	//语法分析: 单词列表 -> 语法树 NodeSet
	//NodeSet[i][0] 为 "@节点类型", 后面是子节点的索引(十进制字符串)或 -1, 位置与文法中的符号位置相同(包括标点);
	//第 i 个单词就是第 i 个节点 (@终结词), 非终结节点排在所有单词之后. 节点格式:
	//  @成员列表 成员...                                    @语句列表 语句...
	//  @元件 访问 名称 = { 成员列表 } (或 unit 名称 { 成员列表 })   @连接器 左 =或-> 右 ;
	//  @设置芯片 #setcpu CPU    @设置当前包 #resetcompiler   @设置编译参数 #param 词    @系统标志 #flag 词
	//  @常量定义 访问 const 类型 名称 = 表达式 ;           @变量定义 访问 类型 名称 = 初值 ;
	//  @虚拟数据定义 访问 vdata 名称 = (@地址范围 ( 起始 , 结束 ) 或 目标名称) ;
	//  @函数 @函数修饰(访问 类型 中断地址或接口名称) 返回类型 名称 ( 形参列表 ) { 语句列表 }   (接口函数: ... ) ; 空语句列表 -1)
	//  @形参列表 形参单元 , 形参单元 ...      @形参单元 类型 名称
	//  类型: 类型词 | @存储类型 虚拟数据名 类型 | @数组类型 [ 元素类型 * 个数或? ]   ([] 虚拟数据名 元素类型 时个数为-1)
	//        | @结构体类型 struct 名称 | @引用类型 -> 类型
	//  @结构体定义 访问 struct 名称 @结构体成员表 @结构体投射或-1 ;或-1
	//      @结构体成员表 { @结构体成员列表 }   @结构体成员 类型 名称 ;   @结构体投射 -> 目标名称
	//  @反复执行语句 反复执行 @流程子句列表 语句   (子句之后是 { 开始的复合语句), 子句:
	//      @流程初始化 初始化 表达式 | @流程条件判断 直到 表达式 | @流程附加操作 每次 表达式 | @流程次数判断 表达式 次
	//  @用户流程语句 名称 { 语句列表 }   (执行语句列表之前调用 名称.enter(), 之后调用 名称.leave())
	//  语句和表达式的格式见 n_Deploy, n_ControlSence, n_ConstString 和 n_Expression
	public static class ParseNet
	{
		public static string[][] NodeSet;
		public static int RootIndex;

		static List<string[]> Nodes;
		static int P;
		static int N;

		/// <summary>
		/// Only Error throws this, after it has written the message, to unwind the recursion.
		/// </summary>
		class ParseError : System.Exception
		{
		}

		public static void Init()
		{
			NodeSet = new string[0][];
			RootIndex = -1;
		}

		public static void Parse()
		{
			N = WordList.length;
			Nodes = new List<string[]>();
			// The word placeholders go first, so child slots can point at words and nodes through
			// one index.
			for (int i = 0; i < N; i++) {
				Nodes.Add(new string[] { "@终结词" });
			}
			P = 0;
			try {
				RootIndex = MemberList(false);
			}
			catch (ParseError) {
				RootIndex = -1;
			}
			// The table is copied even after an error, so node indices already handed out stay
			// valid.
			NodeSet = Nodes.ToArray();
		}

		//---------------------------------------------------------------
		static string W(int k)
		{
			// Past the end this returns an empty string, so lookahead near the last word cannot
			// overrun.
			return P + k < N ? WordList.GetWord(P + k) : "";
		}

		static bool Is(string s)
		{
			return W(0) == s;
		}

		static void Error(string Mes)
		{
			// At the end of input the position is clamped to the last word, so the message still
			// has a place to point at.
			ET.WriteParseError(P < N ? P : N - 1, "语法错误: " + Mes + (P < N ? " (在 " + W(0) + " 处)" : " (文件结束)"));
			throw new ParseError();
		}

		static int Take(string s)
		{
			if (!Is(s)) {
				Error("缺少 " + s);
			}
			return P++;
		}

		static int TakeIf(string s)
		{
			return Is(s) ? P++ : -1;
		}

		static bool isName(int k)
		{
			string s = W(k);
			int Color = 0;
			// A name starts with a letter and is not a keyword, and the color result of the
			// keyword check is ignored.
			return s != "" && n_CharType.CharType.isLetter(s[0]) && !n_KeyWord.KeyWord.isKeyWord(s, ref Color);
		}

		static int Name()
		{
			if (!isName(0)) {
				Error("应为名称");
			}
			return P++;
		}

		static int Node(string Kind, params int[] Child)
		{
			string[] n = new string[Child.Length + 1];
			n[0] = Kind;
			for (int i = 0; i < Child.Length; i++) {
				n[i + 1] = Child[i].ToString();
			}
			Nodes.Add(n);
			return Nodes.Count - 1;
		}

		static int List(string Kind, List<int> Items)
		{
			return Node(Kind, Items.ToArray());
		}

		//---------------------------------------------------------------
		static int MemberList(bool Inner)
		{
			List<int> m = new List<int>();
			// An inner list stops at } and leaves it for the caller, while the top level runs to
			// the last word. Stray semicolons are skipped.
			while (P < N && !(Inner && Is("}"))) {
				if (TakeIf(";") != -1) {
					continue;
				}
				m.Add(Member());
			}
			return List("@成员列表", m);
		}

		static int Member()
		{
			if (Is("#setcpu") || Is("#param") || Is("#flag")) {
				string k = Is("#setcpu") ? "@设置芯片" : (Is("#param") ? "@设置编译参数" : "@系统标志");
				int a = P++;
				// The argument is whatever word comes next, and at the end of input Take reports
				// the missing name.
				return Node(k, a, P < N ? P++ : Take("名称"));
			}
			if (Is("#resetcompiler")) {
				return Node("@设置当前包", P++);
			}
			int Start = P;
			int Access = (Is("public") || Is("private") || Is("link")) ? P++ : -1;
			//元件
			if (isName(0) && W(1) == "=" && (W(2) == "{" || W(2) == "unit")) {
				int nm = P++;
				int eq = P++;
				TakeIf("unit");
				int l = Take("{");
				int list = MemberList(true);
				return Node("@元件", Access, nm, eq, l, list, Take("}"));
			}
			//元件的另一种写法: unit 名称 { 成员列表 } (unit 在 = 的位置)
			if (Is("unit") && isName(1) && W(2) == "{") {
				int u = P++;
				int nm = P++;
				int l = P++;
				int list = MemberList(true);
				return Node("@元件", Access, nm, u, l, list, Take("}"));
			}
			if (Is("const")) {
				int c = P++;
				int t = Type();
				int nm = Name();
				int eq = Take("=");
				int e = Exp();
				return Node("@常量定义", Access, c, t, nm, eq, e, Take(";"));
			}
			if (Is("vdata")) {
				int v = P++;
				int nm = Name();
				int eq = Take("=");
				int r;
				// A vdata is either an address range (start, end) or the name of another member.
				if (Is("(")) {
					int l = P++;
					int s = Exp();
					int cm = Take(",");
					int e = Exp();
					r = Node("@地址范围", l, s, cm, e, Take(")"));
				}
				else {
					r = MemberName();
				}
				return Node("@虚拟数据定义", Access, v, nm, eq, r, Take(";"));
			}
			//结构体定义
			if (Is("struct") && isName(1) && W(2) == "{") {
				return StructDefine(Access);
			}
			//连接器
			if (Is("#.") || isName(0)) {
				// This is a speculative parse. If neither = nor -> follows the name, the position
				// is rewound and the nodes just added are removed, so no orphan nodes are left and
				// later nodes keep consecutive indices.
				int Save = P;
				int Count = Nodes.Count;
				int l = MemberName();
				if (Is("=") || Is("->")) {
					int op = P++;
					int r = MemberName();
					return Node("@连接器", l, op, r, Take(";"));
				}
				P = Save;
				Nodes.RemoveRange(Count, Nodes.Count - Count);
			}
			//函数或变量
			int Kind = (Is("interrupt") || Is("callback") || Is("interface") || Is("task")) ? P++ : -1;
			int Vector = -1;
			// The bracketed expression is kept, but the brackets themselves are not stored.
			if (Kind != -1 && Is("[")) {
				P++;
				Vector = Exp();
				Take("]");
			}
			int Ty = Type();
			int Nm = Name();
			if (Is("(")) {
				int Mod = Node("@函数修饰", Access, Kind, Vector);
				int l = P++;
				int f = -1;
				if (!Is(")")) {
					List<int> fl = new List<int>();
					while (true) {
						int t = Type();
						// Parameter units alternate with comma word indices, so (uint8 a, int8 b)
						// stores a unit, a comma and a unit.
						fl.Add(Node("@形参单元", t, Name()));
						if (!Is(",")) {
							break;
						}
						fl.Add(P++);
					}
					f = List("@形参列表", fl);
				}
				int r = Take(")");
				// An interface ending in ; gets an empty statement list and -1 in place of the
				// closing brace.
				if (Kind != -1 && WordList.GetWord(Kind) == "interface" && Is(";")) {
					return Node("@函数", Mod, Ty, Nm, l, f, r, P++, List("@语句列表", new List<int>()), -1);
				}
				int b = Take("{");
				int list = StmtList();
				return Node("@函数", Mod, Ty, Nm, l, f, r, b, list, Take("}"));
			}
			if (Kind != -1) {
				// Rewinding to the start of the member makes the error point at its first word.
				P = Start;
				Error("应为函数定义");
			}
			return VarDefine(Access, Ty, Nm);
		}

		static int StructDefine(int Access)
		{
			int k = P++;
			int nm = Name();
			int l = Take("{");
			List<int> m = new List<int>();
			// Each struct member is type name ;, and the closing brace has to appear before the
			// input runs out.
			while (!Is("}")) {
				if (P >= N) {
					Error("缺少 }");
				}
				int t = Type();
				int mn = Name();
				m.Add(Node("@结构体成员", t, mn, Take(";")));
			}
			int Body = Node("@结构体成员表", l, List("@结构体成员列表", m), P++);
			int Project = -1;
			if (Is("->")) {
				int a = P++;
				Project = Node("@结构体投射", a, MemberName());
			}
			return Node("@结构体定义", Access, k, nm, Body, Project, TakeIf(";"));
		}

		static int VarDefine(int Access, int Ty, int Nm)
		{
			int eq = TakeIf("=");
			int Init = -1;
			if (eq != -1) {
				// A [ after = starts a constant array initializer instead of an expression.
				Init = Is("[") ? ConstArray() : Exp();
			}
			return Node("@变量定义", Access, Ty, Nm, eq, Init, Take(";"));
		}

		static int ConstArray()
		{
			int l = Take("[");
			int list = ExpList("@常量列表", "]");
			return Node("@常量数组", l, list, Take("]"));
		}

		static int ExpList(string Kind, string End)
		{
			List<int> v = new List<int>();
			// Items alternate with commas, and a trailing comma before End is dropped, so [1, 2,]
			// stores 1, a comma and 2. End itself is left for the caller.
			while (!Is(End)) {
				v.Add(Exp());
				if (!Is(",")) {
					break;
				}
				int c = P++;
				if (Is(End)) {
					break;
				}
				v.Add(c);
			}
			return List(Kind, v);
		}

		//---------------------------------------------------------------
		static bool isType(int k)
		{
			string s = W(k);
			// #. counts as the start of a type only for the current word, where k is 0.
			return isBaseType(s) || s == "[" || s == "struct" || s == "->" || (s == "#." && k == 0);
		}

		static int Type()
		{
			if (Is("struct")) {
				int k = P++;
				return Node("@结构体类型", k, MemberName());
			}
			if (Is("->")) {
				int k = P++;
				return Node("@引用类型", k, Type());
			}
			if (Is("[")) {
				int l = P++;
				// In the [] form the element type follows the brackets, and the operator and count
				// slots are -1, so the slot layout matches the [elem * count] form.
				if (Is("]")) {
					int r0 = P++;
					return Node("@数组类型", l, Type(), -1, -1, r0);
				}
				int e = Type();
				int m = Take("*");
				int n = Is("?") ? P++ : Exp();
				return Node("@数组类型", l, e, m, n, Take("]"));
			}
			// A dotted name in front of a base type marks a storage type: the vdata name followed
			// by the element type.
			if (Is("#.") || (isName(0) && W(1) == ".")) {
				int v = MemberName();
				if (!isBaseType(W(0))) {
					Error("应为数据类型");
				}
				return Node("@存储类型", v, P++);
			}
			if (!isBaseType(W(0)) && !Is("void")) {
				Error("应为数据类型");
			}
			// A plain base type or void is returned as its word index and is not wrapped in a
			// node.
			return P++;
		}

		//成员名称: [#.] 名称 {. 名称}
		static int MemberName()
		{
			int Root = TakeIf("#.");
			int nm = Name();
			List<int> s = new List<int>();
			// A dot is taken only when a name follows it, so a dot before anything else stays for
			// the caller.
			while (Is(".") && isName(1)) {
				int d = P++;
				// The trailing -1 gives these suffix nodes the same shape as the dot suffixes
				// built in Primary.
				s.Add(Node("@点运算", d, P++, -1));
			}
			return Node("@变量", Root, nm, List("@后缀列表", s));
		}

		//---------------------------------------------------------------
		static int StmtList()
		{
			List<int> s = new List<int>();
			while (P < N && !Is("}")) {
				if (TakeIf(";") != -1) {
					continue;
				}
				s.Add(Stmt());
			}
			return List("@语句列表", s);
		}

		static int Stmt()
		{
			string w = W(0);
			switch (w) {
				case "{": {
						int l = P++;
						int list = StmtList();
						return Node("@复合语句", l, list, Take("}"));
					}
				case "if": {
						int k = P++;
						int l = Take("(");
						int c = Exp();
						int r = Take(")");
						int s = Stmt();
						if (Is("else")) {
							int e = P++;
							return Node("@如果否则语句", k, l, c, r, s, e, Stmt());
						}
						return Node("@如果语句", k, l, c, r, s);
					}
				case "for": {
						int k = P++;
						int l = Take("(");
						// Each of the three for clauses may be empty and is then stored as -1, but
						// both semicolons and the parentheses are required.
						int a = Is(";") ? -1 : Exp();
						int s1 = Take(";");
						int b = Is(";") ? -1 : Exp();
						int s2 = Take(";");
						int c = Is(")") ? -1 : Exp();
						int r = Take(")");
						return Node("@迭代语句", k, l, a, s1, b, s2, c, r, Stmt());
					}
				case "loop": {
						int k = P++;
						// loop (n) builds a counted loop, while a bare loop builds the same node
						// as forever.
						if (Is("(")) {
							int l = P++;
							int n = Exp();
							int r = Take(")");
							return Node("@loop语句", k, l, n, r, Stmt());
						}
						return Node("@forever语句", k, Stmt());
					}
				case "forever":
				case "once": {
						int k = P++;
						return Node(w == "once" ? "@单次执行语句" : "@forever语句", k, Stmt());
					}
				case "while": {
						int k = P++;
						int l = Take("(");
						int c = Is(")") ? -1 : Exp();
						int r = Take(")");
						return Node("@while语句", k, l, c, r, Stmt());
					}
				case "do": {
						int k = P++;
						int s = Stmt();
						int wh = Take("while");
						int l = Take("(");
						int c = Is(")") ? -1 : Exp();
						int r = Take(")");
						return Node("@dowhile语句", k, s, wh, l, c, r, Take(";"));
					}
				case "switch":
					return Switch();
				case "goto": {
						int k = P++;
						int c = Node("@跳至控制", k, Name());
						return Node("@流程语句", c, Take(";"));
					}
				case "break":
				case "continue":
				case "start": {
						// break, continue and start each become a control node, which is wrapped
						// together with its ; in a flow statement, as goto and return are.
						int c = Node(w == "break" ? "@中断控制" : (w == "continue" ? "@跳至结尾控制" : "@跳至开始控制"), P++);
						return Node("@流程语句", c, Take(";"));
					}
				case "return": {
						int k = P++;
						int e = Is(";") ? -1 : Exp();
						return Node("@流程语句", Node("@返回控制", k, e), Take(";"));
					}
				case "#asm": {
						int k = P++;
						// Only a string or verbatim string literal is accepted here, and the ;
						// after it is optional.
						if (!W(0).StartsWith("\"") && !W(0).StartsWith("@\"")) {
							Error("#asm 后面应为字符串");
						}
						int s = P++;
						TakeIf(";");
						return Node("@内嵌汇编", k, s);
					}
				case "#param":
				case "#flag": {
						int k = P++;
						return Node(w == "#param" ? "@设置编译参数" : "@系统标志", k, Name());
					}
				case "反复执行":
					return Repeat();
			}
			// A name followed by : declares a label.
			if (isName(0) && W(1) == ":") {
				int nm = P++;
				return Node("@标号语句", nm, P++);
			}
			//用户流程: 名称 { 语句列表 }
			if (isName(0) || (Is("#.") && isName(1))) {
				int Save = P;
				int Count = Nodes.Count;
				int nm = MemberName();
				if (Is("{")) {
					int l = P++;
					int list = StmtList();
					return Node("@用户流程语句", nm, l, list, Take("}"));
				}
				P = Save;
				Nodes.RemoveRange(Count, Nodes.Count - Count);
			}
			//局部变量定义
			if (isType(0) && (W(0) != "#." ) && !(W(0) == "[" && !isType(1))) {
				int t = Type();
				int nm = Name();
				// VarDefine has already taken the ;, so the semicolon slot of the statement is -1.
				return Node("@表达式语句", VarDefine(-1, t, nm), -1);
			}
			int ex = Exp();
			return Node("@表达式语句", ex, Take(";"));
		}

		static int Switch()
		{
			int k = P++;
			int l = Take("(");
			int e = Exp();
			int r = Take(")");
			int b = Take("{");
			List<int> cases = new List<int>();
			// The first word inside the braces decides the form. case or default gives a plain
			// switch. Anything else, including an immediate }, gives the comparison form, for
			// example switch (x) { < 3: ... == 5: ... } else ....
			bool Multi = !Is("case") && !Is("default");
			while (!Is("}")) {
				if (Is("default")) {
					int d = P++;
					int c = Take(":");
					cases.Add(Node("@default语句", d, c, CaseList()));
				}
				else if (Is("case")) {
					int c = P++;
					int v = Exp();
					int cl = Take(":");
					cases.Add(Node("@case语句", c, v, cl, CaseList()));
				}
				else if (Multi && isCompare(W(0))) {
					int op = P++;
					int v = Exp();
					int cl = Take(":");
					cases.Add(Node("@分支语句", op, v, cl, CaseList()));
				}
				else {
					Error("应为 case 或 default");
				}
			}
			int cs = List("@case列表", cases);
			int rb = Take("}");
			if (!Multi) {
				return Node("@switch语句", k, l, e, r, b, cs, rb);
			}
			int el = TakeIf("else");
			int elist;
			if (el != -1 && Is("{")) {
				P++;
				elist = StmtList();
				Take("}");
			}
			else {
				// An else without braces wraps a single statement in a list, and no else gives an
				// empty list with el set to -1.
				elist = el != -1 ? List("@语句列表", new List<int> { Stmt() }) : List("@语句列表", new List<int>());
			}
			return Node("@多分支如果语句", k, l, e, r, b, cs, rb, el, elist);
		}

		//反复执行 子句... { 语句列表 }, 子句: 初始化 表达式 | 直到 表达式 | 每次 表达式 | 表达式 次
		static int Repeat()
		{
			int k = P++;
			List<int> c = new List<int>();
			// Clauses are read until {. Each one is a keyword followed by an expression, or an
			// expression followed by 次. Stmt then parses the { as a compound statement.
			while (!Is("{")) {
				if (P >= N) {
					Error("缺少 {");
				}
				if (Is("初始化") || Is("直到") || Is("每次")) {
					string w = W(0);
					int p = P++;
					c.Add(Node(w == "初始化" ? "@流程初始化" : (w == "直到" ? "@流程条件判断" : "@流程附加操作"), p, Exp()));
				}
				else {
					int e = Exp();
					c.Add(Node("@流程次数判断", e, Take("次")));
				}
			}
			int list = List("@流程子句列表", c);
			return Node("@反复执行语句", k, list, Stmt());
		}

		static int CaseList()
		{
			List<int> s = new List<int>();
			// A branch's statements end at the next case, default, } or comparison operator, which
			// starts the next branch in the comparison form.
			while (!Is("case") && !Is("default") && !Is("}") && !isCompare(W(0))) {
				if (P >= N) {
					Error("缺少 }");
				}
				if (TakeIf(";") != -1) {
					continue;
				}
				s.Add(Stmt());
			}
			return List("@语句列表", s);
		}

		//---------------------------------------------------------------
		//表达式: 赋值 < || < && < | < ^ < & < == != < 比较 < 移位 < + - < * / % < 单目 < 后缀
		static readonly string[][] Levels = new string[][] {
			new string[] { "||" }, new string[] { "&&" }, new string[] { "|" }, new string[] { "^" }, new string[] { "&" },
			new string[] { "==", "!=" }, new string[] { "<", ">", "<=", ">=" }, new string[] { "<<", ">>" },
			new string[] { "+", "-" }, new string[] { "*", "/", "%" } };

		/// <summary>
		/// Assignment is parsed after all binary levels and recurses on its right side, so a = b =
		/// c groups as a = (b = c). -&gt; is treated as an assignment operator here.
		/// </summary>
		static int Exp()
		{
			int l = Binary(0);
			if (isAssign(W(0))) {
				int op = P++;
				return Node("@赋值运算", l, op, Exp());
			}
			return l;
		}

		static int Binary(int Level)
		{
			if (Level == Levels.Length) {
				return Unary();
			}
			int l = Binary(Level + 1);
			// The loop makes each level left-associative, so a - b - c builds (a - b) - c. In a +
			// b * c, the next level takes b * c first.
			while (System.Array.IndexOf(Levels[Level], W(0)) != -1) {
				int op = P++;
				l = Node("@双目运算符", l, op, Binary(Level + 1));
			}
			return l;
		}

		static int Unary()
		{
			if (Is("-") || Is("!") || Is("~") || Is("++") || Is("--")) {
				int op = P++;
				return Node("@单目运算", op, Unary());
			}
			// A cast needs exactly ( base type ) followed by its operand, while (x) with any other
			// word is a parenthesized expression.
			if (Is("(") && isBaseType(W(1)) && W(2) == ")") {
				int l = P++;
				int t = P++;
				int r = P++;
				return Node("@类型转换", l, t, r, Unary());
			}
			int x = Primary();
			if (Is("++") || Is("--")) {
				return Node("@后缀运算", x, P++);
			}
			return x;
		}

		static int Primary()
		{
			string w = W(0);
			if (w == "(") {
				int l = P++;
				int e = Exp();
				return Node("@括号运算", l, e, Take(")"));
			}
			if (w == "#addr" || w == "#addrw0") {
				int k = P++;
				return Node("@函数地址", k, MemberName());
			}
			if (w == "[") {
				// A constant array can be indexed right away, as in [1, 2, 3][i], and its bracket
				// and list indices are copied into the component node.
				int a = ConstArray();
				int l = Take("[");
				int ix = Exp();
				return Node("@常量数组分量", int.Parse(Nodes[a][1]), int.Parse(Nodes[a][2]), int.Parse(Nodes[a][3]), l, ix, Take("]"));
			}
			if (w != "" && (n_CharType.CharType.isNumber(w[0]) || w[0] == '\'' || w[0] == '"' || w.StartsWith("@\"") || w == "true" || w == "false")) {
				return P++;
			}
			if (w != "#." && !isName(0)) {
				Error("应为表达式");
			}
			int Root = TakeIf("#.");
			int nm = Name();
			List<int> s = new List<int>();
			while (true) {
				if (Is(".") && isName(1)) {
					int d = P++;
					s.Add(Node("@点运算", d, P++, -1));
				}
				else if (Is(".") && W(1) != "" && n_CharType.CharType.isNumber(W(1)[0]) && W(2) == "(") {
					int d = P++;
					int n = P++;
					int l = P++;
					int b = Take("bit");
					s.Add(Node("@位运算", d, n, l, b, Take(")")));
				}
				else if (Is("(")) {
					int l = P++;
					int a = Is(")") ? -1 : ExpList("@实参列表", ")");
					s.Add(Node("@函数调用", l, a, Take(")")));
				}
				else if (Is("[")) {
					int l = P++;
					int e = Exp();
					s.Add(Node("@数组下标", l, e, Take("]")));
				}
				else {
					break;
				}
			}
			return Node("@变量", Root, nm, List("@后缀列表", s));
		}

		//---------------------------------------------------------------
		static bool isBaseType(string s)
		{
			return n_VarType.VarType.GetBaseSize(s) != -1;
		}

		static bool isCompare(string s)
		{
			return s == "==" || s == "!=" || s == "<" || s == ">" || s == "<=" || s == ">=";
		}

		static bool isAssign(string s)
		{
			return s == "=" || s == "+=" || s == "-=" || s == "*=" || s == "/=" || s == "%=" || s == "&=" ||
				s == "|=" || s == "^=" || s == "<<=" || s == ">>=" || s == "->";
		}
	}
}
