/*
 * Plain counters of the instruction and value kinds used in a program. USER_funcins counts one new
 * function instruction by scanning its expression text.
 */
namespace n_NL
{
	//各种指令和变量的使用次数
	public class NNode
	{
		public int oPER_set, oPER_neg, oPER_abs, oPER_plus, oPER_minute, oPER_mul, oPER_div, oPER_mode;
		public int oPER_e_plus, oPER_e_minute, oPER_e_mul, oPER_e_div, oPER_e_mode;
		public int bOOL_l, bOOL_le, bOOL_s, bOOL_se, bOOL_e, bOOL_ne;
		public int lOGIC_and, lOGIC_or, lOGIC_not;
		public int vALUE_int, vALUE_bool, vALUE_fix, vALUE_music, vALUE_img, vALUE_font;
		public int fUNC_v_void, fUNC_v_int, fUNC_v_bool, fUNC_v_string;
		public int fUNC_r_void, fUNC_r_int, fUNC_r_bool, fUNC_r_string;
		public int fLOW_forever, fLOW_loop, fLOW_while, fLOW_if, fLOW_wait, fLOW_break, fLOW_continue;
		public int fLOW_return_int, fLOW_return_fix, fLOW_return_bool, fLOW_return_void, fLOW_return_string;
		public int o_note;
		public string eVENT_list = "";

		//新建一个功能指令: 流程指令按种类计数, 其他按表达式的类型计数
		public void USER_funcins(string Exp)
		{
			// Flow expressions are matched in order, so break and continue win over the return
			// markers, and a flow text with none of the type markers counts as a void return. For
			// example, a flow text containing ?int32 raises fLOW_return_int.
			if (Exp.IndexOf("@FLOW") != -1) {
				if (Exp.IndexOf(n_Language.Language.I_Break) != -1) fLOW_break++;
				else if (Exp.IndexOf(n_Language.Language.I_Continue) != -1) fLOW_continue++;
				else if (Exp.IndexOf("?int32") != -1) fLOW_return_int++;
				else if (Exp.IndexOf("?fix") != -1) fLOW_return_fix++;
				else if (Exp.IndexOf("?bool") != -1) fLOW_return_bool++;
				else if (Exp.IndexOf("?Cstring") != -1) fLOW_return_string++;
				else fLOW_return_void++;
				return;
			}
			// Other expressions are counted only by their leading type marker, defaulting to void.
			if (Exp.StartsWith("?int32")) fUNC_v_int++;
			else if (Exp.StartsWith("?bool")) fUNC_v_bool++;
			else if (Exp.StartsWith("?Cstring")) fUNC_v_string++;
			else fUNC_v_void++;
		}
	}
}
