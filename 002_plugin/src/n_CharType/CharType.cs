/*
 * Classifies characters for names: letters include '_' and every character from 0x80 upward.
 */
namespace n_CharType
{
	//字符类型判断, 词法分析和界面的名称检查共用
	public static class CharType
	{
		//是否为数字
		public static bool isNumber(char c)
		{
			return c >= '0' && c <= '9';
		}

		//是否为字母(包括下划线和汉字等非ASCII字符)
		public static bool isLetter(char c)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '_' || c >= 0x80;
		}

		//是否为名称中可以出现的字符
		public static bool isLetterOrNumber(char c)
		{
			return isLetter(c) || isNumber(c);
		}
	}
}
