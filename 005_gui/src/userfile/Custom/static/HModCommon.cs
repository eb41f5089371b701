/*
 * Parses config lines into text substitutions, C-style #define text and name lookups, and each
 * method reads a different kind of line. A line that starts with "<B>" holds substitution pairs, a
 * line that starts with "*" holds name pairs, and any other line holds define pairs. Every kind of
 * line is a list of "key,value" entries separated by ';'. Each entry must contain a comma, because
 * index 1 of the split entry is read without a check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using n_MyObject;
using n_CCode;
using n_MainSystemData;
namespace n_HModCommon
{
    public static class HModCommon
    {
        /// <summary>
        /// Applies every "&lt;B&gt;" pair to Mes in order, so later pairs also rewrite text
        /// produced by earlier ones. For example, "&lt;B&gt;a,b;b,c" turns "a" into "c".
        /// </summary>
        public static string GetMes(string[] ConfigList, string Mes)
        {
            for (int i = 0; i < ConfigList.Length; i++)
            {
                if (ConfigList[i].StartsWith("<B>"))
                {
                    string str = ConfigList[i].Remove(0, 3);
                    foreach (string item in str.Split(';'))
                    {
                        string[] items = item.Split(',');
                        Mes = Mes.Replace(items[0], items[1]);
                    }
                }
            }
            return Mes;
        }

        /// <summary>
        /// Skips "&lt;B&gt;" and "*" lines and turns each entry of the remaining lines into one
        /// define. For example, "X,5" becomes "#define $X$ 5" plus a newline. An empty array gives
        /// "".
        /// </summary>
        public static string GetDefine(string[] ConfigList)
        {
            string Def = "";
            for (int i = 0; i < ConfigList.Length; i++)
            {
                if (ConfigList[i].StartsWith("<B>"))
                {
                    continue;
                }
                if (ConfigList[i].StartsWith("*"))
                {
                    continue;
                }

                string str = ConfigList[i];
                foreach (string item in str.Split(';'))
                {
                    string[] items = item.Split(',');
                    Def += "#define $" + items[0] + "$ " + items[1] + "\n";
                    
                }
            }

            return Def;
        }

        /// <summary>
        /// Returns the value of the first "*" entry whose key equals Name exactly. It returns null
        /// when ConfigList is null or when no entry matches.
        /// </summary>
        public static string GetName(string[] ConfigList,string Name)
        {
            if (ConfigList == null)
            {
                return null;
            }
            for (int i = 0; i < ConfigList.Length; i++)
            {
                if (ConfigList[i].StartsWith("*"))
                {
                    string str = ConfigList[i].Remove(0, 1);
                    foreach (string item in str.Split(';'))
                    {
                        string[] items = item.Split(',');
                        if (Name == items[0])
                            return items[1];
                    }
                }
            }
            return null;
        }
    }

}
