namespace n_ConstExpression
{
	using System.Text;
	using n_CharType;

	//展开宏之后的汇编代码中的整数常量表达式求值, 例如 lds r16,256+1 -> lds r16,257
	//表达式由十进制整数, + - * / % 和括号组成, 不能紧跟在名称之后
	public static class ConstExpression
	{
		static string Exp;
		static int Pos;

		public static string Expression(string Code)
		{
			StringBuilder Out = new StringBuilder("");
			int i = 0;
			while (i < Code.Length) {
				char c = Code[i];
				// A run may start only at a digit, '(' or '-' that is not glued to a name, so r16
				// or x1 stay as they are; a '-' right after ')' never starts a run.
				bool Start = (CharType.isNumber(c) || c == '(' || c == '-') && (i == 0 || !CharType.isLetterOrNumber(Code[i - 1])) && (c != '-' || i == 0 || Code[i - 1] != ')');
				if (!Start) {
					Out.Append(c);
					i++;
					continue;
				}
				int j = i;
				while (j < Code.Length && "0123456789+-*/%() ".IndexOf(Code[j]) != -1) {
					j++;
				}
				string Run = Code.Substring(i, j - i).TrimEnd(' ');
				long Value = 0;
				// A run with no operator is copied unchanged. A run that fails to evaluate (bad
				// syntax, division by zero, a number too big for long) emits one char, and
				// scanning goes on.
				if (Run.IndexOfAny(new char[] { '+', '-', '*', '/', '%' }) != -1 && Evaluate(Run, ref Value)) {
					Out.Append(Value);
					i += Run.Length;
				}
				else {
					Out.Append(c);
					i++;
				}
			}
			return Out.ToString();
		}

		//整个字符串是一个合法的表达式时求值
		static bool Evaluate(string s, ref long Value)
		{
			Exp = s.Replace(" ", "");
			Pos = 0;
			try {
				Value = Sum();
			}
			catch (System.Exception) {
				return false;
			}
			// Leftover input, e.g. the ')' in "1+2)", rejects the whole run.
			return Pos == Exp.Length;
		}

		static long Sum()
		{
			long v = Product();
			while (Pos < Exp.Length && (Exp[Pos] == '+' || Exp[Pos] == '-')) {
				char op = Exp[Pos++];
				long r = Product();
				v = op == '+' ? v + r : v - r;
			}
			return v;
		}

		static long Product()
		{
			long v = Factor();
			while (Pos < Exp.Length && (Exp[Pos] == '*' || Exp[Pos] == '/' || Exp[Pos] == '%')) {
				char op = Exp[Pos++];
				long r = Factor();
				v = op == '*' ? v * r : (op == '/' ? v / r : v % r);
			}
			return v;
		}

		static long Factor()
		{
			if (Exp[Pos] == '(') {
				Pos++;
				long v = Sum();
				if (Exp[Pos] != ')') {
					throw new System.FormatException();
				}
				Pos++;
				return v;
			}
			if (Exp[Pos] == '-') {
				Pos++;
				return -Factor();
			}
			int s = Pos;
			while (Pos < Exp.Length && CharType.isNumber(Exp[Pos])) {
				Pos++;
			}
			return long.Parse(Exp.Substring(s, Pos - s));
		}
	}
}
