/*
 * Generates intermediate code for expressions by recursive descent over parse nodes. Instructions
 * go to the current function through FunctionCodeList. Every value is a VarList node index, and -1
 * signals an error that was already reported. 表达式 dispatches on the node kind. Variable paths go
 * through 变量, which may produce deferred "method", "ref" or "bitref" nodes. 读取方法 must be applied
 * before such a value is used. Binary and 单目运算 unify the operand types, then either fold numeric
 * constants at compile time or emit an instruction into a new temp. Assign and RefLink emit the
 * writes. Numeric literals may carry comma-separated type lists that narrow when they are
 * converted.
 */
namespace n_Expression
{
	using n_CallList;
	using n_Config;
	using n_ConstString;
	using n_Deploy;
	using n_ET;
	using n_FunctionCodeList;
	using n_FunctionList;
	using n_FunctionNode;
	using n_Operation;
	using n_Parse;
	using n_ParseNet;
	using n_StructList;
	using n_StructNode;
	using n_VarList;
	using n_VarNode;
	using n_VarType;
	using n_WordList;

	//表达式的中间代码生成. 表达式的值都放在变量节点中, 返回节点的索引, 出错时返回-1. 节点的 ActiveType:
	//  static/local/temp: 变量;  const: 常量 (Value 为数值, "@标号" 为代码地址, "&变量索引" 为变量地址);
	//  ref: 数组元素或结构体成员, Value 为存放元素地址的变量, RealRefType 为 ram 或 code;  bitref: 变量的一位, Value 为 "变量 位号";
	//  method: 方法, 即没有形参、有返回值的函数的名称 (不带括号), Value 为函数索引, 读取时调用函数
	//引用类型 (->T) 的变量存放地址: 使用它的值时读取它指向的变量, 赋值时写入它指向的变量, "引用 -> 变量" 使它指向这个变量;
	//表达式的结果要用 读取方法 得到值: 方法被调用, 引用得到它指向的变量, 位被读出
	//中间代码 (# 之后的数字是变量索引, #x 是常数或标号):
	//  赋值/转换/负/取反/非 # d s;  加/减/乘/除/余/与/或/异或/左移/右移/等于/小于 # d a b;  取位 # d s #k
	//  取址 # p v;  索引 # p i #元素字节数;  传参 # v #偏移;  读系统量 # d  (写入一位时用 与/或/左移 实现)
	public static class Expression
	{
		//在当前函数的代码后添加一条中间代码
		public static void AddIns(string Ins)
		{
			FunctionCodeList.AddCode(Ins);
		}

		static string[] N(int i)
		{
			return ParseNet.NodeSet[i];
		}

		/// <summary>
		/// Reads field k of a parse node as an integer, usually the index of a child node or a
		/// word.
		/// </summary>
		static int P(string[] n, int k)
		{
			return int.Parse(n[k]);
		}

		static VarNode V(int i)
		{
			return VarList.Get(i);
		}

		/// <summary>
		/// A new temporary at the current Deploy.VarLevel; its VarList index is returned.
		/// </summary>
		static int NewTemp(string Type, int Location)
		{
			VarNode v = new VarNode();
			v.SetTempValue(Type, Deploy.VarLevel, Location);
			return VarList.Add(v);
		}

		/// <summary>
		/// A constant is a temp marked const. No instruction is emitted; the number, label or
		/// address travels in Value.
		/// </summary>
		static int NewConst(string Type, string Value, int Location)
		{
			int i = NewTemp(Type, Location);
			V(i).ActiveType = "const";
			V(i).isConst = true;
			V(i).Value = Value;
			return i;
		}

		//值的类型: 标量去掉存储区名称, 数组保持原样
		static string VT(int v)
		{
			string t = V(v).Type;
			return t.StartsWith("[") ? t : VarType.GetElementType(t);
		}

		//是否为数值常量
		static bool isNum(int v)
		{
			string s = V(v).Value;
			// Values beginning with '@' (label) or '&' (address) are not numeric, so they are
			// never folded.
			return V(v).isConst && s != null && s.Length > 0 && (char.IsDigit(s[0]) || s[0] == '-');
		}

		static long Num(int v)
		{
			return long.Parse(V(v).Value);
		}

		static string PtrType()
		{
			return Config.GetFunctionPointType();
		}

		//生成表达式的代码, 返回结果变量的索引, 出错时返回-1
		public static int 表达式(int Index)
		{
			string[] n = N(Index);
			switch (n[0]) {
				case "@终结词": return 终结词(Index);
				case "@表达式": return 表达式(P(n, 1));
				case "@括号运算": return 表达式(P(n, 2));
				case "@变量": return 变量(Index);
				case "@变量定义": return 局部变量(n);
				case "@双目运算符": {
						int l = 表达式(P(n, 1));
						// The right operand is evaluated only if the left one succeeded, so the
						// first error stops code generation for the expression.
						int r = l == -1 ? -1 : 表达式(P(n, 3));
						return r == -1 ? -1 : Binary(WordList.GetWord(P(n, 2)), l, r, P(n, 2));
					}
				case "@单目运算": return 单目运算(WordList.GetWord(P(n, 1)), P(n, 2), P(n, 1));
				case "@后缀运算": return 单目运算(WordList.GetWord(P(n, 2)), P(n, 1), P(n, 2));
				case "@赋值运算": {
						string op = WordList.GetWord(P(n, 2));
						int l = 表达式(P(n, 1));
						int r = l == -1 ? -1 : 表达式(P(n, 3));
						if (r == -1) {
							return -1;
						}
						if (op == "->") {
							return RefLink(l, r, P(n, 2));
						}
						if (op != "=") {
							// Compound assignment drops the trailing "=": "a += b" becomes
							// Binary("+", a, b), assigned back to the same left node.
							r = Binary(op.Remove(op.Length - 1), l, r, P(n, 2));
						}
						return Assign(l, r, P(n, 2));
					}
				case "@类型转换": {
						int v = 读取方法(表达式(P(n, 4)));
						return v == -1 ? -1 : Convert(WordList.GetWord(P(n, 2)), v, true, P(n, 2));
					}
				case "@函数地址": {
						string Name = null;
						int w = 0;
						// Three cases, in order. A function name gives the label constant
						// "@f_<index>" plus a call-list edge. A bare unqualified name that is not
						// a static variable gives a label inside the current function. Anything
						// else gives "&<static index>".
						Parse.GetMemberNames(Deploy.UnitName, P(n, 2), ref Name, ref w);
						int f = FunctionList.GetIndex(Name);
						if (f != -1) {
							CallList.AddSubFunction(Deploy.FunctionIndex, f.ToString());
							return NewConst(PtrType(), "@" + Config.PreLabel.Function + f, w);
						}
						string[] m = N(P(n, 2));
						if (VarList.GetStaticIndex(Name) == -1 && m[1] == "-1" && N(P(m, 3)).Length == 1) {
							//当前函数中的标号
							return NewConst(PtrType(), "@" + Config.PreLabel.Label + Deploy.FunctionIndex + "_" + WordList.GetWord(w), w);
						}
						int s = Static(Name, w);
						return s == -1 ? -1 : NewConst(PtrType(), "&" + s, w);
					}
				case "@常量数组分量": {
						string[] l = N(P(n, 2));
						string Values = "";
						string Type = "uint8";
						// Element values sit at the odd fields of the list node. The element type
						// widens from uint8 to int16 to int32 until every value fits. Example:
						// values 1 and 300 give int16, and -1 also gives int16, because int8 is
						// never tried.
						for (int i = 1; i < l.Length; i += 2) {
							string v = ConstExpression.GetExpressionValue(P(l, i), Deploy.UnitName);
							if (v == null) {
								return -1;
							}
							Values += (i == 1 ? "" : ",") + v;
							while (Type != "int32" && ConstExpression.GetRealValue(v, Type) == null) {
								Type = Type == "uint8" ? "int16" : "int32";
							}
						}
						// The node holds its kind plus value/separator pairs, so Length/2 is the
						// element count. The array is placed in the code area and indexed at once.
						int a = NewStatic("[" + (l.Length / 2) + " " + VarType.VCode + " " + Type, "@code " + Values, P(n, 1));
						return Element(a, P(n, 5), P(n, 4));
					}
			}
			ET.WriteParseError(Index, "<表达式> 未定义的运算项: " + n[0]);
			return -1;
		}

		static int NewStatic(string Type, string Address, int Location)
		{
			VarNode v = new VarNode();
			v.SetStaticValue("", Type, "private", "real", false, Location, Deploy.VarLevel, Deploy.FunctionIndex);
			v.Address = Address;
			return VarList.Add(v);
		}

		static int 终结词(int Index)
		{
			string w = WordList.GetWord(Index);
			// A string literal becomes an anonymous uint8 array in the code area, with its length
			// taken from the encoder.
			if (w.StartsWith("\"") || w.StartsWith("@\"")) {
				int Length = 0;
				int CodeType = 0;
				string Code = StringCoder.GetCode(w, ref Length, ref CodeType, Index);
				return NewStatic("[" + Length + " " + VarType.VCode + " uint8", "@code " + Code, Index);
			}
			if (!ConstString.isValue(w)) {
				ET.WriteParseError(Index, "未定义的常量: " + w);
				return -1;
			}
			string Type = null;
			string Value = ConstString.GetValue(ref Type, w, Index);
			return NewConst(Type, Value, Index);
		}

		//局部变量
		static int FindLocal(string Name)
		{
			// Searches from the newest node back, so the innermost declaration of a name wins.
			// Nodes flagged Useless are skipped.
			for (int i = VarList.length - 1; i >= 0; i--) {
				VarNode v = V(i);
				if (v.ActiveType == "local" && v.Name == Name && v.FunctionIndex == Deploy.FunctionIndex && !v.Useless) {
					return i;
				}
			}
			return -1;
		}

		static int 局部变量(string[] n)
		{
			int w = P(n, 3);
			string Name = WordList.GetWord(w);
			string Type = Parse.GetType(Deploy.UnitName, P(n, 2));
			int Old = FindLocal(Name);
			// The same name at the same VarLevel is a redeclaration. At a deeper level it shadows
			// the outer variable.
			if (Old != -1 && V(Old).VarLevel == Deploy.VarLevel) {
				ET.WriteParseError(w, "已经定义了同名的局部变量: " + Name);
				return -1;
			}
			if (Type.IndexOf("struct ") != -1 && StructList.GetIndex(Type.Substring(Type.IndexOf("struct ") + 7)) == -1) {
				ET.WriteParseError(w, "未定义的结构体类型: " + Type.Substring(Type.IndexOf("struct ") + 7));
				return -1;
			}
			// Rejects code-area types, arrays of unknown length ("[?") and types whose size is not
			// positive.
			if (VarType.StoreTypeisVcode(Type) || Type.StartsWith("[?") || VarType.GetSize(Type) <= 0) {
				ET.WriteParseError(w, "局部变量的类型错误: " + Type);
				return -1;
			}
			int v = NewTemp(Type, w);
			V(v).Name = Name;
			V(v).ActiveType = "local";
			if (n[5] != "-1") {
				int r = 表达式(P(n, 5));
				// A reference initializer links the reference; any other initializer is read and
				// assigned. The declaration then yields a void constant.
				if (r == -1 || (Type.StartsWith("->") ? RefLink(v, r, w) : Assign(v, 读取方法(r), w)) == -1) {
					return -1;
				}
			}
			return NewConst("void", "0", w);
		}

		static int Static(string Name, int w)
		{
			int i = VarList.GetStaticIndex(Name);
			// A static variable whose RealRefType is "link" is an unconnected reference and cannot
			// be used.
			if (i != -1 && V(i).RealRefType == "link") {
				ET.WriteParseError(w, "引用变量没有连接到实际的变量: " + Name);
				return -1;
			}
			if (i == -1) {
				i = Method(Name, w);
			}
			if (i == -1) {
				ET.WriteParseError(w, (FunctionList.GetIndex(Name) != -1 ? "函数调用缺少括号: " : "未定义的变量: ") + Name);
			}
			return i;
		}

		//没有形参、有返回值的函数名称作为方法, 不是时返回-1
		static int Method(string Name, int w)
		{
			int f = FunctionList.GetIndex(Name);
			if (f == -1 || FunctionList.Get(f).VarIndexList != null || FunctionList.Get(f).ReturnType == "void") {
				return -1;
			}
			int m = NewTemp(FunctionList.Get(f).ReturnType, w);
			V(m).ActiveType = "method";
			V(m).Value = f.ToString();
			return m;
		}

		//名称, 成员, 函数调用, 数组元素, 位
		static int 变量(int Index)
		{
			string[] n = N(Index);
			int Pos = P(n, 2);
			// Unqualified names are prefixed with the current unit, and qualified ones with "#".
			// Only unqualified names are looked up as locals.
			string Path = (n[1] == "-1" ? Deploy.UnitName : "#") + "." + WordList.GetWord(Pos);
			int v = n[1] == "-1" ? FindLocal(WordList.GetWord(Pos)) : -1;
			string[] s = N(P(n, 3));
			for (int i = 1; i < s.Length; i++) {
				string[] x = N(int.Parse(s[i]));
				// Dot segments are appended to the path while the path so far names neither a
				// static variable nor a function, so dotted unit names resolve before member
				// access.
				if (v == -1 && x[0] == "@点运算" && VarList.GetStaticIndex(Path) == -1 && FunctionList.GetIndex(Path) == -1) {
					Pos = P(x, 2);
					Path += "." + WordList.GetWord(Pos);
					continue;
				}
				if (v == -1 && x[0] == "@函数调用") {
					v = Call(Path, Pos, x);
				}
				else {
					if (v == -1) {
						v = Static(Path, Pos);
					}
					if (v == -1) {
						return -1;
					}
					// Methods and references are read first, so a subscript, bit or member applies
					// to the value they produce.
					if (V(v).ActiveType == "method" || VT(v).StartsWith("->")) {
						v = 读取方法(v);
					}
					if (x[0] == "@数组下标") {
						v = Element(v, P(x, 2), P(x, 1));
					}
					else if (x[0] == "@位运算") {
						v = BitRef(v, P(x, 2));
					}
					else if (x[0] == "@点运算") {
						v = Member(v, P(x, 2));
					}
					else {
						ET.WriteParseError(P(x, 1), "不支持的成员运算: " + WordList.GetWord(P(x, 1)));
						return -1;
					}
				}
				if (v == -1) {
					return -1;
				}
			}
			// With no suffixes left unresolved, the whole path is looked up as a static variable
			// or a method.
			return v != -1 ? v : Static(Path, Pos);
		}

		static int Call(string Path, int Pos, string[] x)
		{
			int f = FunctionList.GetIndex(Path);
			if (f == -1) {
				ET.WriteParseError(Pos, "未定义的函数: " + Path);
				return -1;
			}
			FunctionNode fn = FunctionList.Get(f);
			string[] Param = fn.VarIndexList == null ? new string[0] : fn.VarIndexList.Split(' ');
			// An empty argument list becomes one empty entry, so a.Length/2 is 0. Arguments sit at
			// the odd fields.
			string[] a = x[2] == "-1" ? new string[] { "" } : N(P(x, 2));
			if (Param.Length != a.Length / 2) {
				ET.WriteParseError(Pos, "函数 " + Path + " 需要 " + Param.Length + " 个参数, 实际有 " + a.Length / 2 + " 个");
				return -1;
			}
			int[] Arg = new int[Param.Length];
			for (int k = 0; k < Param.Length; k++) {
				int v = 读取方法(表达式(P(a, 2 * k + 1)));
				// Each argument is converted implicitly to its parameter's type. Reference
				// parameters go through ToRef.
				Arg[k] = v == -1 ? -1 : Convert(V(int.Parse(Param[k])).Type, v, false, V(v).Location);
				if (Arg[k] == -1) {
					return -1;
				}
			}
			// All arguments are evaluated before any is passed. Offsets accumulate the converted
			// sizes: a uint8 followed by an int32 gives offsets 0 and 1.
			int Offset = 0;
			for (int k = 0; k < Param.Length; k++) {
				AddIns("传参 # " + Arg[k] + " #" + Offset);
				Offset += VarType.GetSize(V(Arg[k]).Type);
			}
			return CallFunction(f, Pos);
		}

		//调用函数 (实参已经传递), 返回值读到临时变量中
		static int CallFunction(int f, int Pos)
		{
			// The call is bracketed by stack increment and decrement, both tagged with the
			// caller's function index, and the callee is recorded as a sub-function of the caller.
			AddIns("堆栈递增 #" + Deploy.FunctionIndex);
			AddIns("#函数调用 " + f);
			AddIns("堆栈递减 #" + Deploy.FunctionIndex);
			CallList.AddSubFunction(Deploy.FunctionIndex, f.ToString());
			if (FunctionList.Get(f).ReturnType == "void") {
				return NewConst("void", "0", Pos);
			}
			int t = NewTemp(FunctionList.Get(f).ReturnType, Pos);
			// A non-void return value is read into a new temp through 读系统量.
			AddIns("读系统量 # " + t);
			return t;
		}

		static int Element(int a, int IndexNode, int Pos)
		{
			string Type = V(a).Type;
			if (!Type.StartsWith("[")) {
				ET.WriteParseError(Pos, "不是数组, 不能使用下标: " + Type);
				return -1;
			}
			//个数为?的数组 (引用形参指向的字符串等) 不检查下标范围
			string n = Type.Substring(1, Type.IndexOf(' ') - 1);
			// A count of "?" means any constant index passes the range check.
			int Length = n == "?" ? int.MaxValue : int.Parse(n);
			string Elem = Type.Substring(Type.IndexOf(' ') + 1);
			int i = 读取方法(表达式(IndexNode));
			if (i == -1) {
				return -1;
			}
			// Only constant indices are range-checked: on "[4 ..." the index 4 is an error and 3
			// is accepted.
			if (isNum(i) && (Num(i) < 0 || Num(i) >= Length)) {
				ET.WriteParseError(Pos, "数组下标超出范围: " + Num(i) + ", 数组长度为 " + Length);
				return -1;
			}
			if (!Operation.isInteger(VT(i).Split(',')[0])) {
				ET.WriteParseError(Pos, "数组下标应为整数: " + VT(i));
				return -1;
			}
			// The element address is the array's address plus the index scaled by the element
			// size, so index 3 into uint16 elements adds 6.
			i = Convert(PtrType(), i, true, Pos);
			int p = NewTemp(PtrType(), Pos);
			AddIns("取址 # " + p + " " + a);
			AddIns("索引 # " + p + " " + i + " #" + VarType.GetSize(Elem));
			int r = NewTemp(Elem.StartsWith("[") ? Elem : VarType.GetElementType(Elem), Pos);
			V(r).ActiveType = "ref";
			// The element is read-only code data if the array type is stored in code, or if the
			// array itself was reached through a code reference.
			V(r).RealRefType = VarType.StoreTypeisVcode(Type) || V(a).RealRefType == "code" ? "code" : "ram";
			V(r).Value = p.ToString();
			return r;
		}

		//结构体的成员: 结构体的地址加上成员的偏移
		static int Member(int v, int w)
		{
			string t = VT(v);
			string Name = WordList.GetWord(w);
			if (!t.StartsWith("struct ")) {
				ET.WriteParseError(w, "不是结构体, 没有成员: " + Name + " (" + t + ")");
				return -1;
			}
			int s = StructList.GetIndex(t.Remove(0, 7));
			MemberNode m = s == -1 ? null : StructList.Get(s).GetMember(Name);
			if (m == null) {
				ET.WriteParseError(w, (s == -1 ? "未定义的结构体类型: " + t.Remove(0, 7) : "结构体没有这个成员: " + t.Remove(0, 7) + "." + Name));
				return -1;
			}
			int p = NewTemp(PtrType(), w);
			AddIns("取址 # " + p + " " + v);
			// A member at offset 0 needs no 索引 instruction. Otherwise the offset is added with a
			// scale of 1.
			if (m.Offset != 0) {
				AddIns("索引 # " + p + " " + NewConst(PtrType(), m.Offset.ToString(), w) + " #1");
			}
			int r = NewTemp(m.Type.StartsWith("[") ? m.Type : VarType.GetElementType(m.Type), w);
			V(r).ActiveType = "ref";
			V(r).RealRefType = isCode(v) ? "code" : "ram";
			V(r).Value = p.ToString();
			return r;
		}

		//变量在只读的代码区中
		static bool isCode(int v)
		{
			return V(v).ActiveType == "ref" ? V(v).RealRefType == "code" : V(v).ActiveType == "static" && VarType.StoreTypeisVcode(V(v).Type);
		}

		//引用指向的变量: 地址就是引用的值
		static int Deref(int v)
		{
			string t = VT(v).Remove(0, 2);
			int p = v;
			// A reference held in a ref or method result is first copied into a pointer temp, so
			// the new ref's Value always names a variable holding the address.
			if (V(v).ActiveType != "static" && V(v).ActiveType != "local" && V(v).ActiveType != "temp") {
				p = NewTemp(PtrType(), V(v).Location);
				AddIns("赋值 # " + p + " " + v);
			}
			int r = NewTemp(t.StartsWith("[") ? t : VarType.GetElementType(t), V(v).Location);
			V(r).ActiveType = "ref";
			V(r).RealRefType = VarType.StoreTypeisVcode(t) ? "code" : "ram";
			V(r).Value = p.ToString();
			return r;
		}

		//变量转换为 RefType (->T) 类型的引用, 即取得它的地址; 变量应为 T 类型
		static int ToRef(string RefType, int v, int Pos)
		{
			if (Same(VT(v), RefType)) {
				return v;
			}
			string t = RefType.Remove(0, 2);
			string a = V(v).ActiveType;
			//个数为?的数组引用可以指向同样元素类型的任何数组
			string vt = t.StartsWith("[?") && VT(v).StartsWith("[") ? "[?" + VT(v).Substring(VT(v).IndexOf(' ')) : VT(v);
			if (!Same(vt, t.StartsWith("[") ? t : VarType.GetElementType(t)) || isCode(v) != VarType.StoreTypeisVcode(t) ||
				(a != "static" && a != "local" && a != "ref") || V(v).isConst) {
				ET.WriteParseError(Pos, "引用类型不匹配: " + RefType + " 不能指向" + (a == "static" || a == "local" || a == "ref" ? "" : "表达式的值") + " " + VT(v));
				return -1;
			}
			int p = NewTemp(RefType, Pos);
			AddIns("取址 # " + p + " " + v);
			return p;
		}

		//类型相同, 结构体按连接之后的实际结构体比较
		static bool Same(string a, string b)
		{
			int i = a.IndexOf("struct ");
			int j = b.IndexOf("struct ");
			if (i == -1 || j == -1) {
				return a == b;
			}
			// The text before "struct " must match, and both struct names must resolve to the same
			// StructList index.
			return a.Remove(i) == b.Remove(j) && StructList.GetIndex(a.Substring(i + 7)) == StructList.GetIndex(b.Substring(j + 7));
		}

		//引用连接: 左边的引用指向右边的变量
		static int RefLink(int l, int r, int Pos)
		{
			if (!VT(l).StartsWith("->") || !Writable(l)) {
				ET.WriteParseError(Pos, "引用连接运算 -> 的左边应为引用类型的变量: " + VT(l));
				return -1;
			}
			r = ToRef(VT(l), 读取方法(r), Pos);
			if (r == -1) {
				return -1;
			}
			AddIns("赋值 # " + l + " " + r);
			return NewConst("void", "0", Pos);
		}

		//可以写入的变量: RAM 中的静态变量, 局部变量, 数组元素, 结构体成员, 位
		static bool Writable(int v)
		{
			string a = V(v).ActiveType;
			if (a == "bitref") {
				// A bit is writable exactly when its underlying variable is.
				return Writable(int.Parse(V(v).Value.Split(' ')[0]));
			}
			return !V(v).isConst && (a == "static" || a == "local" || a == "ref") && !isCode(v);
		}

		static int BitRef(int v, int w)
		{
			int k = int.Parse(WordList.GetWord(w));
			string t = VT(v);
			// The bit number must be below the bit width: uint16 allows 0 to 15. A bit of a bit is
			// rejected.
			if (VarType.GetBaseSize(t) == -1 || k >= 8 * VarType.GetBaseSize(t) || V(v).ActiveType == "bitref") {
				ET.WriteParseError(w, "位运算超出变量的范围: " + k + " " + t);
				return -1;
			}
			int r = NewTemp("bit", w);
			V(r).ActiveType = "bitref";
			V(r).Value = v + " " + k;
			return r;
		}

		//----------------------------------------------------------------------
		//常量 Value 的类型列表
		static string ListOf(long Value)
		{
			// Example: -100 gives "int8,int16,int32" and -200 gives "int16,int32".
			if (Value < 0) {
				return Value >= -128 ? "int8,int16,int32" : (Value >= -32768 ? "int16,int32" : "int32");
			}
			string t = null;
			// Non-negative values take ConstString's type list. They fall back to int32 when the
			// value exceeds 4294967295 or no list is returned.
			return Value > 4294967295 || ConstString.GetValue(ref t, Value.ToString(), 0) == null ? "int32" : t;
		}

		//数值转换为 Type 类型 (截断并扩展符号)
		static long Wrap(long v, string Type)
		{
			int Bits = 8 * VarType.GetBaseSize(Type);
			if (Type == "bool" || Type == "bit") {
				return v & 1;
			}
			// Example: 300 as uint8 is 300 & 255 = 44. 200 as int8 is at least 128, so it becomes
			// 200 - 256 = -56.
			v &= (1L << Bits) - 1;
			if (Operation.isSigned(Type) && v >= (1L << (Bits - 1))) {
				v -= 1L << Bits;
			}
			return v;
		}

		static bool Fits(long v, string Type)
		{
			return ConstExpression.GetRealValue(v.ToString(), Type) != null;
		}

		//变量可以隐式转换为 Type 类型
		static bool CanConv(int v, string Type)
		{
			string t = VT(v);
			if (t == Type) {
				return true;
			}
			if (!isNum(v)) {
				// A value that is not a numeric constant and has a type list never converts
				// implicitly. A single type defers to Operation.ImplicitOK.
				return t.IndexOf(',') == -1 && Operation.ImplicitOK(t, Type);
			}
			// Membership in the list: "uint8,int8,bit" converts to int8.
			if (("," + t + ",").IndexOf("," + Type + ",") != -1) {
				return true;
			}
			if (t == "fix" || t == "bool" || !Operation.isInteger(Type) && Type != "fix") {
				return false;
			}
			// An integer constant converts to fix only if it still fits int32 after scaling by
			// NFixScale.
			return Type == "fix" ? Fits(Num(v) * ConstString.NFixScale, "int32") : Fits(Num(v), Type);
		}

		static readonly string[] AllTypes = { "uint8", "int8", "uint16", "int16", "uint24", "int24", "uint32", "int32", "fix" };

		//两个运算数的公共类型, 没有时返回null
		static string Unify(int l, int r)
		{
			// Candidates, in order: the left type, the right type, bool, bit, then AllTypes. The
			// first type both operands convert to wins. An operand's own first type is a candidate
			// only if it is a single type. Example: a uint8 variable plus the literal 1 gives
			// uint8.
			string[] c = new string[AllTypes.Length + 4];
			c[0] = VT(l).Split(',')[0];
			c[1] = VT(r).Split(',')[0];
			c[2] = "bool";
			c[3] = "bit";
			AllTypes.CopyTo(c, 4);
			for (int i = 0; i < c.Length; i++) {
				if ((i > 1 || VT(i == 0 ? l : r).IndexOf(',') == -1) && CanConv(l, c[i]) && CanConv(r, c[i])) {
					return c[i];
				}
			}
			return null;
		}

		//转换为 Type 类型, Explicit 为显式的类型转换
		static int Convert(string Type, int v, bool Explicit, int Pos)
		{
			string t = VT(v);
			if (t == Type) {
				return v;
			}
			if (Type.StartsWith("->")) {
				return ToRef(Type, v, Pos);
			}
			// Void values, arrays and targets without a base size are rejected. An implicit
			// conversion also needs CanConv.
			if (t == "void" || t.StartsWith("[") || Type.StartsWith("[") || VarType.GetBaseSize(Type) == -1 || (!Explicit && !CanConv(v, Type))) {
				ET.WriteParseError(Pos, "类型不匹配: " + t + " 不能转换为 " + Type);
				return -1;
			}
			if (isNum(v)) {
				// Numeric constants are converted at compile time, scaled by NFixScale when moving
				// into or out of fix, then wrapped.
				long x = Num(v);
				if (Type == "fix" && t != "fix") {
					x *= ConstString.NFixScale;
				}
				else if (t == "fix" && Type != "fix") {
					x /= ConstString.NFixScale;
				}
				return NewConst(Type, Wrap(x, Type).ToString(), Pos);
			}
			int d = NewTemp(Type, Pos);
			AddIns("转换 # " + d + " " + v);
			return d;
		}

		//----------------------------------------------------------------------
		static int Binary(string op, int l, int r, int Pos)
		{
			l = 读取方法(l);
			r = 读取方法(r);
			if (l == -1 || r == -1) {
				return -1;
			}
			string tl = VT(l), tr = VT(r);
			if (tl == "void" || tr == "void" || tl.StartsWith("[") || tr.StartsWith("[") || tl.StartsWith("struct ") || tr.StartsWith("struct ")) {
				ET.WriteParseError(Pos, "运算数的类型错误: " + tl + " " + op + " " + tr);
				return -1;
			}
			// A shift keeps the left operand's type. The right operand only has to be an integer
			// and is never converted.
			string T = (op == "<<" || op == ">>") ? tl.Split(',')[0] : Unify(l, r);
			if (T == null || (op == "<<" || op == ">>") && !Operation.isInteger(tr.Split(',')[0])) {
				ET.WriteParseError(Pos, "运算数的类型不匹配: " + tl + " " + op + " " + tr);
				return -1;
			}
			bool Logic = op == "&&" || op == "||";
			bool Compare = op == "==" || op == "!=" || op == "<" || op == ">" || op == "<=" || op == ">=";
			bool Bool = T == "bool";
			// && and || require bool, and arithmetic requires a non-bool type. bool additionally
			// allows & | ^ == and !=, and rejects the ordering comparisons.
			if (Logic != Bool && !Compare && !(Bool && (op == "&" || op == "|" || op == "^")) || Bool && Compare && op != "==" && op != "!=") {
				ET.WriteParseError(Pos, "运算 " + op + " 不能用于类型 " + T);
				return -1;
			}
			l = Convert(T, l, false, Pos);
			if (op != "<<" && op != ">>") {
				r = Convert(T, r, false, Pos);
			}
			if (l == -1 || r == -1) {
				return -1;
			}
			if (isNum(l) && isNum(r)) {
				// When both operands were type lists, the folded result gets a fresh list instead
				// of being wrapped.
				return Fold(op, T, Num(l), Num(r), Pos, tl.IndexOf(',') != -1 && tr.IndexOf(',') != -1);
			}
			string Rt = Compare ? "bool" : T;
			int d = NewTemp(Rt, Pos);
			switch (op) {
				// Only 等于 and 小于 are emitted for comparisons. ">" swaps the operands, and "!=",
				// "<=" and ">=" add a 非 to invert the result.
				case "==": AddIns("等于 # " + d + " " + l + " " + r); break;
				case "!=": AddIns("等于 # " + d + " " + l + " " + r); AddIns("非 # " + d + " " + d); break;
				case "<": AddIns("小于 # " + d + " " + l + " " + r); break;
				case ">": AddIns("小于 # " + d + " " + r + " " + l); break;
				case "<=": AddIns("小于 # " + d + " " + r + " " + l); AddIns("非 # " + d + " " + d); break;
				case ">=": AddIns("小于 # " + d + " " + l + " " + r); AddIns("非 # " + d + " " + d); break;
				default:
					// Operator and instruction name alternate, so i + 1 gives the name. && and ||
					// map to 与 and 或 on bool values.
					string[] o = { "+", "加", "-", "减", "*", "乘", "/", "除", "%", "余", "&", "与", "|", "或", "^", "异或", "&&", "与", "||", "或", "<<", "左移", ">>", "右移" };
					int i = System.Array.IndexOf(o, op);
					// % is refused for fix.
					if (i == -1 || (op == "%" && T == "fix")) {
						ET.WriteParseError(Pos, "不支持的运算: " + op + " " + T);
						return -1;
					}
					AddIns(o[i + 1] + " # " + d + " " + l + " " + r);
					break;
			}
			return d;
		}

		static int Fold(string op, string T, long a, long b, int Pos, bool List)
		{
			long v = 0;
			if ((op == "/" || op == "%") && b == 0) {
				ET.WriteParseError(Pos, "除数为0");
				return -1;
			}
			bool fix = T == "fix";
			switch (op) {
				case "+": v = a + b; break;
				case "-": v = a - b; break;
				// fix multiplication and division rescale by NFixScale so the result stays in
				// fixed point.
				case "*": v = fix ? a * b / ConstString.NFixScale : a * b; break;
				case "/": v = fix ? a * ConstString.NFixScale / b : a / b; break;
				case "%": v = a % b; break;
				case "&": case "&&": v = a & b; break;
				case "|": case "||": v = a | b; break;
				case "^": v = a ^ b; break;
				// The shift count is masked to 0..63.
				case "<<": v = a << (int)(b & 63); break;
				case ">>": v = a >> (int)(b & 63); break;
				default:
					bool c = op == "==" ? a == b : op == "!=" ? a != b : op == "<" ? a < b : op == ">" ? a > b : op == "<=" ? a <= b : a >= b;
					return NewConst("bool", c ? "1" : "0", Pos);
			}
			// List constants keep their exact value: 200 + 100 stays 300 and takes a new type
			// list.
			if (List && !fix && T != "bool") {
				return NewConst(ListOf(v), v.ToString(), Pos);
			}
			return NewConst(T, Wrap(v, T).ToString(), Pos);
		}

		static int 单目运算(string op, int Node, int Pos)
		{
			int v = 表达式(Node);
			if (v == -1) {
				return -1;
			}
			if (op == "++" || op == "--") {
				// ++ and -- become x = x + 1 and x = x - 1, with a literal 1 typed
				// "uint8,int8,bit". Both prefix and postfix forms yield void.
				return Assign(v, Binary(op.Remove(1), v, NewConst("uint8,int8,bit", "1", Pos), Pos), Pos);
			}
			v = 读取方法(v);
			string t = VT(v);
			// "!" needs bool. "-" and "~" need an integer or fix, and "~" is not allowed on fix.
			if (op == "!" ? t != "bool" : (!Operation.isInteger(t.Split(',')[0]) && t != "fix" || op == "~" && t == "fix")) {
				ET.WriteParseError(Pos, "运算 " + op + " 不能用于类型 " + t);
				return -1;
			}
			if (isNum(v)) {
				// "!" on a constant computes 1 - v, which swaps 0 and 1.
				long x = op == "-" ? -Num(v) : (op == "!" ? 1 - Num(v) : ~Num(v));
				return NewConst(t.IndexOf(',') != -1 ? ListOf(x) : t, (t.IndexOf(',') != -1 ? x : Wrap(x, t)).ToString(), Pos);
			}
			int d = NewTemp(t, Pos);
			AddIns((op == "-" ? "负" : op == "!" ? "非" : "取反") + " # " + d + " " + v);
			return d;
		}

		static int Assign(int l, int r, int Pos, bool Temp = false)
		{
			if (l == -1 || r == -1) {
				return -1;
			}
			// A method or reference on the left is resolved first, so the write lands in the
			// variable it yields.
			if (V(l).ActiveType == "method" || VT(l).StartsWith("->")) {
				l = 读取方法(l);
			}
			VarNode d = V(l);
			string a = d.ActiveType;
			// The Temp flag lets 赋值运算 write into temporaries.
			if (!Writable(l) && !(a == "temp" && Temp)) {
				ET.WriteParseError(Pos, "赋值运算的左边应为RAM中的变量");
				return -1;
			}
			if (d.Type.StartsWith("[") || d.Type.StartsWith("struct ")) {
				ET.WriteParseError(Pos, (d.Type.StartsWith("[") ? "数组" : "结构体") + "不能整体赋值");
				return -1;
			}
			r = Convert(VT(l), 读取方法(r), false, Pos);
			if (r == -1) {
				return -1;
			}
			// Example: for a uint8 variable and k = 3, the mask is Wrap(~8) = 247, giving x = (x &
			// 247) | ((r & 1) << 3).
			if (a == "bitref") {
				//x = (x & ~(1<<k)) | ((r & 1) << k)
				string[] b = d.Value.Split(' ');
				int x = int.Parse(b[0]);
				string T = VT(x);
				r = Binary("&", Convert(T, r, true, Pos), NewConst(T, "1", Pos), Pos);
				r = Binary("<<", r, NewConst("uint8", b[1], Pos), Pos);
				r = Binary("|", Binary("&", x, NewConst(T, Wrap(~(1L << int.Parse(b[1])), T).ToString(), Pos), Pos), r, Pos);
				if (r == -1) {
					return -1;
				}
				AddIns("赋值 # " + x + " " + r);
			}
			else {
				AddIns("赋值 # " + l + " " + r);
			}
			return NewConst("void", "0", Pos);
		}

		//----------------------------------------------------------------------
		//宏常量转换为可以使用的变量 (常量可以直接作为运算数)
		public static int 读取宏变量(int VarIndex)
		{
			return VarIndex;
		}

		//读取表达式的值: 方法调用它的函数, 引用得到它指向的变量, 位引用读出到临时变量中
		public static int 读取方法(int VarIndex)
		{
			if (VarIndex == -1) {
				return -1;
			}
			if (V(VarIndex).ActiveType == "method") {
				// Order matters: a method is called first, then a reference result is
				// dereferenced, then a bit is read. A method that returns a reference is therefore
				// called and then followed.
				VarIndex = CallFunction(int.Parse(V(VarIndex).Value), V(VarIndex).Location);
			}
			if (VT(VarIndex).StartsWith("->")) {
				VarIndex = Deref(VarIndex);
			}
			if (V(VarIndex).ActiveType != "bitref") {
				return VarIndex;
			}
			string[] b = V(VarIndex).Value.Split(' ');
			int d = NewTemp("bit", V(VarIndex).Location);
			AddIns("取位 # " + d + " " + b[0] + " #" + b[1]);
			return d;
		}

		public static int 双目解析运算(string Oper, int Left, int Right)
		{
			return Binary(Oper, Left, Right, V(Left).Location);
		}

		public static int 创建引用(int VarIndex)
		{
			return VarIndex;
		}

		public static int 隐式转换(string ToType, int VarIndex, string FromType)
		{
			return Convert(ToType, VarIndex, false, V(VarIndex).Location);
		}

		public static void 赋值运算(int Target, int Source)
		{
			// Passes Temp = true, so the target may be a temporary.
			Assign(Target, Source, V(Source).Location, true);
		}

		//所有的写操作都已直接生成, 没有延迟的写回
		public static void WriteBack()
		{
		}
	}
}
