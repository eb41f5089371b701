// Stand-in for the NPinyin library (Chinese characters -> pinyin), which is not available as a package here.
// Only GUIcoder.GetPinYin calls it (Python export names, a path the IDE never takes with the present code).
// ASCII text is kept; each other character becomes "u" + its hexadecimal code, separated by spaces like pinyin syllables.
namespace NPinyin
{
	public static class Pinyin
	{
		public static string GetPinyin(string s)
		{
			string o = "";
			for (int i = 0; i < s.Length; i++) {
				if (s[i] < 0x80) {
					o += s[i];
				}
				else {
					o += " u" + ((int)s[i]).ToString("x4") + " ";
				}
			}
			return o.Replace("  ", " ").Trim();
		}
	}
}
