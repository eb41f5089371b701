/*
 * Parses decimal text, or hexadecimal after a 0x prefix in either case; for example, "0x1F" gives
 * 31.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

namespace n_Data
	{
	public static class Const
		{
		public static int Parse(string s)
			{
			s = s.ToLower();
			if(s.StartsWith("0x"))
				{
				s = s.Remove(0, 2);
				return int.Parse(s, System.Globalization.NumberStyles.HexNumber);
				}
			else
				{
				return int.Parse(s);
				}
			}
		}
	}
