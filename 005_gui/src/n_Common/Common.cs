/*
 * Converts between a Font and its text form "Name, size pt, style=...", and snaps values to a
 * 10-pixel grid.
 */
using System;
using System.Drawing;

namespace n_Common
{
	//界面的公共函数
	public static class Common
	{
		//由字体描述文字得到字体, 格式为 "名称, 字号pt[, style=Bold, Italic]" (字号后面的pt可省略);
		//文字有误时返回默认字体 (宋体 12), 因为芯片端发来的文字不能让控件出错
		public static Font GetFontFromString(string s)
		{
			string Name = "宋体";
			float Size = 12;
			FontStyle Style = FontStyle.Regular;
			if (s != null)
			{
				string[] cut = s.Split(',');
				if (cut.Length >= 2)
				{
					float size;
					string ss = cut[1].Trim();
					if (ss.EndsWith("pt"))
					{
						ss = ss.Remove(ss.Length - 2);
					}
					// The size is parsed with the invariant culture, so "10.5" reads the same in
					// every locale. Name and styles are taken only if the size parses and is
					// positive; otherwise all defaults stay.
					if (float.TryParse(ss, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size) && size > 0)
					{
						Name = cut[0].Trim();
						Size = size;
						for (int i = 2; i < cut.Length; i++)
						{
							string st = cut[i].Trim();
							if (st.StartsWith("style="))
							{
								st = st.Remove(0, 6);
							}
							FontStyle fs;
							// Each later piece may be a FontStyle name, with or without "style=".
							// For example, "Arial, 9pt, style=Bold, Italic" splits into
							// "style=Bold" and "Italic", and both are OR-ed in. Unknown words are
							// skipped.
							if (Enum.TryParse(st, out fs))
							{
								Style |= fs;
							}
						}
					}
				}
			}
			return new Font(Name, Size, Style);
		}

		//对齐到10像素的网格
		public static int GetCrossValue(float v)
		{
			// For example, 14.9 becomes 1.49, rounds to 1 and gives 10. Math.Round rounds halves
			// to even, so 25 becomes 2.5, rounds to 2 and gives 20.
			return (int)Math.Round(v / 10) * 10;
		}

		//字体的描述文字, GetFontFromString 的逆过程
		public static string GetStringFromFont(Font f)
		{
			string s = f.Name + ", " + f.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt";
			if (f.Style != FontStyle.Regular)
			{
				// For a combined style, the enum text "Bold, Italic" adds extra commas, which
				// GetFontFromString parses back as separate pieces.
				s += ", style=" + f.Style;
			}
			return s;
		}
	}
}
