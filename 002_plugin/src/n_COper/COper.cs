/*
 * Loads a list of operation names from oper.lst in the compiler directory and answers whether a
 * given name is in that list. LoadFile must run before isExist, because COperList stays null until
 * it is loaded.
 */
using System;
using System.Collections.Generic;
using i_Compiler;
using n_Config;

namespace n_COper
{
    //C操作语句类,主要是针对注释以及一些其他编译器的特殊语言进行处理
    public static class COper
    {
        //存储CPU用到的操作
        public static string[] COperList = null;
        //加载操作列表文件
        public static void LoadFile()
        {
            string COperListFileContent = Compiler.OpenCompileFile(Config.Path_compiler + "oper.lst");
            // Everything from the first "\n<end>" onward is dropped. Each remaining line keeps
            // only the text before its "<line>" marker, so every line must contain that marker or
            // Remove throws.
            COperListFileContent = COperListFileContent.Remove(COperListFileContent.IndexOf("\n<end>"));
            string[] COperListInfo = COperListFileContent.Split('\n');
            COperList = new string[COperListInfo.Length];
            for (int i = 0; i < COperListInfo.Length; i++)
            {
                COperList[i] = COperListInfo[i].Remove(COperListInfo[i].IndexOf("<line>"));
            }
        }
        //判断此操作是否有效
        public static bool isExist(string Oper)
        {
            for(int i = 0;i < COperList.Length;i++)
            {
                if(COperList[i] == Oper) return true;
            }
            return false;
        }
    }
}
