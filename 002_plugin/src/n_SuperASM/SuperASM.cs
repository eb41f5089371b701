/*
 * Turns one function's intermediate code, one instruction per line, into macro lines appended to
 * Malloc.Result, and assigns frame offsets to its locals and temporaries. Run first scans every
 * line to find each variable's last use and allocates the parameters. It then translates line by
 * line: # lines track block depth or pass through directives and inline assembly, and other lines
 * go to Op. Op reads operands into A through Load and Addr, which allocate on first use, and
 * writes results through Store. Temporaries are freed after their last line and locals when their
 * block closes. Once the frame size is known, every @FS offset in the output is rewritten.
 */
namespace n_SuperASM
{
	using System.Collections.Generic;
	using System.Text;
	using n_AddressList;
	using n_ET;
	using n_FunctionList;
	using n_Malloc;
	using n_Operation;
	using n_VarList;
	using n_VarNode;
	using n_VarType;
	using n_VdataList;
	using n_WordList;

	//把函数的中间代码转换为宏指令, 分配局部变量和临时变量的地址, 结果添加到 Malloc.Result
	//宏指令的模型: 32位累加器A和B, 指针P; 运算数都先读入A (按类型扩展为32位), 运算后写回(按类型截断). 宏指令 (n为字节数,
	//读1-3字节时后缀 _u/_s 表示零扩展/符号扩展):
	//  A常量 k, A标号 L, A代码地址 地址, A局部地址 偏移, A读静态_n 地址, A读局部_n 偏移, A读远局部_n 偏移, A读代码_n 地址, A读指针_n, A读代码指针_n,
	//  A写静态_n, A写局部_n, A写远局部_n, A写指针_n, A到B (之后A的值不再使用), B到A (之后B为指针), A到P,
	//  加 减 乘 除_u 除_s 余_u 余_s 与 或 异或 取反 负 非 左移 右移_u 右移_s 等于 小于_u 小于_s 定点乘 定点除 定点化 取整 取位 k 减一,
	//  跳转 L, 否定跳转 L, 肯定跳转 L, 为零跳转 L, 标号 L, 函数名称 L, 函数调用 n, 返回, 中断返回, 保护现场, 恢复现场, 写系统量, 读系统量,
	//  分支比较 表地址 个数 缺省标号 空闲偏移, 分支散转 表地址 空闲偏移, 设置堆栈/转移形参/堆栈递增/堆栈递减 函数 (由 Macro 计算尺寸)
	//局部变量的偏移相对于函数的帧 (最多63时用 局部, 否则用 远局部); 实参写到调用者的帧之后 (帧尺寸+形参偏移)
	public static class SuperASM
	{
		static List<string> Out;
		static int Func;
		static int BaseIndex;
		/// <summary>
		/// Lists the variables that currently hold a frame address. Alloc skips anything already
		/// listed, and Free removes it.
		/// </summary>
		static List<int> Allocated;

		public static void Run(int FunctionIndex, string Code)
		{
			Func = FunctionIndex;
			BaseIndex = VdataList.GetIndex(VarType.VBase);
			Out = new List<string>();
			Allocated = new List<int>();
			string[] Lines = Code.TrimEnd('\n').Split('\n');

			//临时变量最后一次使用的位置
			Dictionary<int, int> Last = new Dictionary<int, int>();
			// Every word after the first that parses as an integer is a variable index; literals
			// start with # and fail TryParse. A ref also counts as a use of the variable holding
			// its address, so that variable is not freed while the ref is still in use.
			for (int i = 0; i < Lines.Length; i++) {
				if (Lines[i].StartsWith("#")) {
					continue;
				}
				string[] w = Lines[i].Split(' ');
				for (int k = 1; k < w.Length; k++) {
					int v;
					if (int.TryParse(w[k], out v)) {
						Last[v] = i;
						if (VarList.Get(v).ActiveType == "ref") {
							Last[int.Parse(VarList.Get(v).Value)] = i;
						}
					}
				}
			}
			// Inverts Last so that FreeAt[i] holds the variables whose last use is line i; for
			// example, Last {7:2, 9:2} puts 7 and 9 in FreeAt[2].
			List<int>[] FreeAt = new List<int>[Lines.Length];
			foreach (KeyValuePair<int, int> x in Last) {
				if (FreeAt[x.Value] == null) {
					FreeAt[x.Value] = new List<int>();
				}
				FreeAt[x.Value].Add(x.Key);
			}
			string Param = FunctionList.Get(Func).VarIndexList;
			if (Param != null) {
				// Parameters are allocated before any line is translated, so they receive their
				// frame offsets first.
				foreach (string p in Param.Split(' ')) {
					Alloc(int.Parse(p));
				}
			}
			int Level = 1;
			for (int i = 0; i < Lines.Length; i++) {
				string L = Lines[i];
				int s = L.IndexOf(' ');
				string Name = s == -1 ? L : L.Remove(s);
				string Arg = s == -1 ? "" : L.Substring(s + 1);
				if (Name == "#语句层加") {
					Level++;
				}
				else if (Name == "#语句层减") {
					Level--;
					// Walks backwards because Free removes entries from Allocated. Only locals
					// deeper than the new level are released here; temporaries wait for their last
					// use.
					for (int k = Allocated.Count - 1; k >= 0; k--) {
						VarNode v = VarList.Get(Allocated[k]);
						if (v.ActiveType == "local" && v.VarLevel > Level) {
							Free(Allocated[k]);
						}
					}
				}
				else if (Name == "#内嵌汇编") {
					string t = WordList.GetWord(int.Parse(Arg));
					// Drops the last character and the first one, or the first two when the word
					// begins with @. The rest is split on the two-character text \n, not on real
					// newlines, and empty pieces are skipped.
					t = t.Remove(t.Length - 1).Remove(0, t.StartsWith("@") ? 2 : 1);
					foreach (string a in t.Split(new string[] { "\\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
						Out.Add("内嵌汇编 " + a.Trim());
					}
				}
				else if (L.StartsWith("#")) {
					Out.Add(L.Remove(0, 1));
				}
				else {
					Op(Name, Arg.Split(' '));
				}
				// Runs after the line is translated, so the operands it read were still in place.
				// Only temporaries that are still allocated are freed.
				if (FreeAt[i] != null) {
					foreach (int x in FreeAt[i]) {
						if (VarList.Get(x).ActiveType == "temp" && Allocated.Contains(x)) {
							Free(x);
						}
					}
				}
			}
			// Turns the highest used byte, relative to the area start, into a frame size rounded
			// up to a multiple of 4. For example, top byte 5 means 6 bytes, and (5+4)/4*4 = 8. A
			// negative value gives 0.
			int Length = AddressList.MaxUsedAddressList[BaseIndex][Func] - VdataList.Get(BaseIndex).StartAddress;
			Length = Length < 0 ? 0 : (Length + 4) / 4 * 4;
			//中断函数的栈区(缺省50字节)至少要能放下自己的帧
			n_FunctionNode.FunctionNode fn = FunctionList.Get(Func);
			// Raises the stack size only when it is still unset (-1) and the frame is at least 50
			// bytes; for example, a 60-byte frame gives 110.
			if ((fn.InterType == "interrupt" || fn.InterType == "callback") && fn.InterruptSpaceNumber == -1 && Length >= 50) {
				fn.InterruptSpaceNumber = Length + 50;
			}
			foreach (string o in Out) {
				// Replaces each " @FSn" suffix with the number Length + n and keeps the space.
				// With Length 12, "A写远局部_2 @FS4" becomes "A写远局部_2 16".
				int f = o.IndexOf(" @FS");
				Malloc.Result.Append(f == -1 ? o : o.Remove(f + 1) + (Length + int.Parse(o.Substring(f + 4))));
				Malloc.Result.Append("\n");
			}
		}

		static void Alloc(int v)
		{
			VarNode n = VarList.Get(v);
			// Only locals and temporaries get frame addresses, and a second call for the same
			// variable does nothing.
			if ((n.ActiveType != "local" && n.ActiveType != "temp") || Allocated.Contains(v)) {
				return;
			}
			int a = AddressList.ApplyVarAddress(n.Type);
			n.Address = a.ToString();
			Allocated.Add(v);
			AddressList.UsedAddressList[BaseIndex][Func] += a + " ";
			// Top is the last byte the variable occupies. The maximum of Top over all allocations
			// gives the frame length used in Run.
			int Top = a + VarType.GetSize(n.Type) - 1;
			if (Top > AddressList.MaxUsedAddressList[BaseIndex][Func]) {
				AddressList.MaxUsedAddressList[BaseIndex][Func] = Top;
			}
		}

		static void Free(int v)
		{
			AddressList.FreeVarAddress(VarList.Get(v).Type, int.Parse(VarList.Get(v).Address));
			Allocated.Remove(v);
		}

		//----------------------------------------------------------------------
		//基本类型或引用(地址)的字节数
		static int Size(VarNode n)
		{
			string e = VarType.GetElementType(n.Type);
			// For an array this is the size of one element. A reference uses GetSize, which
			// returns the configured pointer size for -> types.
			return e.StartsWith("->") ? VarType.GetSize(e) : VarType.GetBaseSize(e);
		}

		static string Signed(int v)
		{
			return Operation.isSigned(VarType.GetElementType(VarList.Get(v).Type)) ? "_s" : "_u";
		}

		//帧内的偏移: 最多63时用 局部, 否则用 远局部
		static string Local(string Op, VarNode n, string Sfx)
		{
			int d = int.Parse(n.Address);
			// The short form is used only when the last byte fits at offset 63 or below. Offset 62
			// with 2 bytes ends at 63 and uses 局部; offset 62 with 4 bytes ends at 65 and uses 远局部.
			return (d + Size(n) - 1 <= 63 ? Op + "局部" : Op + "远局部") + Sfx + " " + d;
		}

		static string Code(int v)
		{
			return VarType.StoreTypeisVcode(VarList.Get(v).Type) ? "A代码地址 " : "A常量 ";
		}

		//读取变量到A, 并按类型扩展为32位
		static void Load(int v)
		{
			VarNode n = VarList.Get(v);
			Alloc(v);
			int z = Size(n);
			// Constants load directly: @name becomes a label, &index becomes the address of that
			// variable, and anything else becomes a number masked to 32 bits, so -1 loads
			// 4294967295.
			if (n.ActiveType == "const" || (n.isConst && n.Value != null)) {
				if (n.Value.StartsWith("@")) {
					Out.Add("A标号 " + n.Value.Remove(0, 1));
				}
				else if (n.Value.StartsWith("&")) {
					int a = int.Parse(n.Value.Remove(0, 1));
					Out.Add(Code(a) + VarList.Get(a).Address);
				}
				else {
					Out.Add("A常量 " + (long.Parse(n.Value) & 0xFFFFFFFFL));
				}
				return;
			}
			// The suffix is the byte count, plus _s or _u only for 1 to 3 bytes; int16 gives _2_s
			// and uint32 gives _4.
			string Sfx = "_" + z + (z < 4 ? Signed(v) : "");
			if (n.ActiveType == "static") {
				Out.Add((VarType.StoreTypeisVcode(n.Type) ? "A读代码" : "A读静态") + Sfx + " " + n.Address);
			}
			else if (n.ActiveType == "ref") {
				// A ref is read through its pointer: the pointer variable is loaded and moved to
				// P, then the read happens. This recurses if the pointer is itself a ref.
				Load(int.Parse(n.Value));
				Out.Add("A到P");
				Out.Add((n.RealRefType == "code" ? "A读代码指针" : "A读指针") + Sfx);
			}
			else {
				Out.Add(Local("A读", n, Sfx));
			}
		}

		//把A写入变量
		static void Store(int v)
		{
			VarNode n = VarList.Get(v);
			Alloc(v);
			if (n.ActiveType == "static" && !VarType.StoreTypeisVcode(n.Type)) {
				Out.Add("A写静态_" + Size(n) + " " + n.Address);
			}
			else if (n.ActiveType == "ref" && n.RealRefType == "ram") {
				// The value in A is parked in B while the pointer is loaded and moved to P, then
				// brought back to A for the write.
				Out.Add("A到B");
				Load(int.Parse(n.Value));
				Out.Add("A到P");
				Out.Add("B到A");
				Out.Add("A写指针_" + Size(n));
			}
			else if (n.ActiveType == "local" || n.ActiveType == "temp") {
				Out.Add(Local("A写", n, "_" + Size(n)));
			}
			else {
				ET.WriteParseError(n.Location, "<SuperASM> 不能写入的变量: " + n);
			}
		}

		//变量的地址读入A
		static void Addr(int v)
		{
			VarNode n = VarList.Get(v);
			Alloc(v);
			if (n.ActiveType == "static") {
				Out.Add(Code(v) + n.Address);
			}
			else if (n.ActiveType == "ref") {
				Load(int.Parse(n.Value));
			}
			else {
				Out.Add("A局部地址 " + n.Address);
			}
		}

		static void Op(string Name, string[] w)
		{
			int[] v = new int[w.Length];
			int c = 0;
			string[] Lit = new string[w.Length];
			int l = 0;
			// Words starting with # are literals, collected in order without the #; a lone # is
			// skipped. The other non-empty words are variable indices. v and Lit each keep their
			// own order, however the two kinds interleave.
			for (int k = 0; k < w.Length; k++) {
				if (w[k].StartsWith("#")) {
					if (w[k] != "#") {
						Lit[l++] = w[k].Remove(0, 1);
					}
				}
				else if (w[k] != "") {
					v[c++] = int.Parse(w[k]);
				}
			}
			switch (Name) {
				case "赋值":
				case "转换":
					Load(v[1]);
					string ts = VarType.GetElementType(VarList.Get(v[1]).Type);
					string td = VarType.GetElementType(VarList.Get(v[0]).Type);
					// Converts between fixed point and integers. For bool or bit targets, 非 is
					// applied twice so any nonzero value becomes 1.
					if (td == "fix" && ts != "fix") {
						Out.Add("定点化");
					}
					if (ts == "fix" && td != "fix") {
						Out.Add("取整");
					}
					if ((td == "bool" || td == "bit") && ts != "bool" && ts != "bit") {
						Out.Add("非");
						Out.Add("非");
					}
					Store(v[0]);
					break;
				case "加":
				case "减":
				case "乘":
				case "除":
				case "余":
				case "与":
				case "或":
				case "异或":
				case "左移":
				case "右移":
				case "等于":
				case "小于":
					// The left operand v[1] decides fixed point and signedness. v[2] is loaded
					// first and moved to B, then v[1] is loaded into A, so the instruction
					// computes v[1] op v[2].
					bool fix = VarType.GetElementType(VarList.Get(v[1]).Type) == "fix";
					Load(v[2]);
					Out.Add("A到B");
					Load(v[1]);
					// Fixed-point multiply and divide use their own instructions. Otherwise
					// divide, remainder, right shift and less-than take _s or _u from v[1]'s type.
					if (fix && (Name == "乘" || Name == "除")) {
						Out.Add("定点" + Name);
					}
					else if (Name == "除" || Name == "余" || Name == "右移" || Name == "小于") {
						Out.Add(Name + Signed(v[1]));
					}
					else {
						Out.Add(Name);
					}
					Store(v[0]);
					break;
				case "负":
				case "取反":
				case "非":
					Load(v[1]);
					Out.Add(Name);
					Store(v[0]);
					break;
				case "取位":
					Load(v[1]);
					Out.Add("取位 " + Lit[0]);
					Store(v[0]);
					break;
				case "取址":
					Addr(v[1]);
					Store(v[0]);
					break;
				case "索引":
					// Adds index times element size to the pointer in v[0] and stores it back;
					// index 3 with size 2 adds 6. A size of 1 skips the multiply.
					Load(v[1]);
					if (Lit[0] != "1") {
						Out.Add("A到B");
						Out.Add("A常量 " + Lit[0]);
						Out.Add("乘");
					}
					Out.Add("A到B");
					Load(v[0]);
					Out.Add("加");
					Store(v[0]);
					break;
				case "否定跳转":
				case "肯定跳转":
					Load(v[0]);
					Out.Add(Name + " " + Lit[0]);
					break;
				case "跳转递减":
					// Jumps when the counter is already zero. Otherwise it decrements the counter
					// and stores it, so a counter of 0 is never decremented.
					Load(v[0]);
					Out.Add("为零跳转 " + Lit[0]);
					Out.Add("减一");
					Store(v[0]);
					break;
				case "写系统量":
					Load(v[0]);
					Out.Add(Name);
					break;
				case "读系统量":
					Out.Add(Name);
					Store(v[0]);
					break;
				case "传参":
					Load(v[0]);
					// Always uses the far form, because the final offset (frame size plus
					// parameter offset) is known only after Run rewrites @FS.
					Out.Add("A写远局部_" + Size(VarList.Get(v[0])) + " @FS" + Lit[0]);
					break;
				case "分支比较":
					Load(v[1]);
					// Emits the table address, the count and the default label. @FS0 becomes the
					// frame size, which is the first free offset after the frame.
					Out.Add(Name + " " + VarList.Get(v[0]).Address + " " + Lit[0] + " " + Lit[1] + " @FS0");
					break;
				case "分支散转":
					Out.Add(Name + " " + VarList.Get(v[0]).Address + " @FS0");
					break;
				case "设置堆栈":
				case "转移形参":
				case "堆栈递增":
				case "堆栈递减":
					Out.Add(Name + " " + Lit[0]);
					break;
				default:
					ET.ShowError("<SuperASM> 未知的中间代码: " + Name);
					break;
			}
		}
	}
}
