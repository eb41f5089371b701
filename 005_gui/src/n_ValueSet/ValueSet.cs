/*
 * Parses a '*'-separated string into optional name:value pairs and a file list, and answers
 * lookups by name. For "E=a:1,b:2*x**y", the first part gives a with 1 and b with 2, the empty
 * part is dropped and FileList is x, y.
 */
using System;
using System.Collections.Generic;

namespace n_ValueSet
{
    static class ValueSet
    {
		public static string[] FileList=null;

		private static string[][] ValueList = null;

		public static void SetValue(string s)
		{
			// A null string leaves the previous pairs and files untouched, while any other call
			// replaces both.
			if (s == null)
			{
				return;
			}

			string[] list1 = s.Split('*');
			int startIndex = 0;

			ValueList = null;
			FileList = null;

			//第一个串有没有E=
			if (list1[0].StartsWith("E=") == true)
			{
				startIndex = 1;
				string s1 = list1[0].Remove(0, 2);
				string s2 = s1.Trim(',');
				
				string[] list2 = s2.Split(',');
				ValueList = new string[list2.Length][];
				for (int i = 0; i < list2.Length; i++)
				{
					if (list2[i] == "")
					{
						continue;
					}
					string s3 = list2[i];
					string[] s4 = s3.Split(':');
					ValueList[i] = s4;
				}
			}

			string[] fileList1 = new string[list1.Length - startIndex];
			int fileIndex = 0;
			for (; startIndex < list1.Length; startIndex++)
			{
				if (list1[startIndex] != "")
				{
					fileList1[fileIndex] = list1[startIndex];
					fileIndex++;
				}
			}

			FileList = new string[fileIndex];
			for (int i = 0; i < FileList.Length; i++)
			{
				FileList[i] = fileList1[i];
			}
		}

		public static string GetValue(string Name)
		{
			if((ValueList==null)||(ValueList.Length==0))
			{
				return null;
			}

			for (int i = 0; i < ValueList.Length; i++)
			{
				// Entries without a colon are skipped and the first matching name wins; only the
				// text between the first and second colon is returned.
				if ((ValueList[i] == null) || (ValueList[i].Length < 2))
				{
					continue;
				}
				if (ValueList[i][0] == Name)
				{
					return ValueList[i][1];
				}
			}

			return null;

		}
	}
}
