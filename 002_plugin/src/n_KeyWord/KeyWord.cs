/*
 * Loads the keyword colouring table from c_english_UL.txt in the compiler directory and looks
 * words up in it. Init keeps only the text before "\n<end>" and, on each line, the part before
 * "<<<<". Lines starting with "color " are colour-type headers, and every other line is a keyword
 * that belongs to the most recent header. isKeyWord returns that header's position, so Init must
 * run first.
 */
using System;
using System.Collections.Generic;
using n_Config;
using n_WordList;
using i_Compiler;

namespace n_KeyWord
{
    public static class KeyWord
    {
        private static int ColorWordListLength;
        private static string[] ColorWordList;
        private static int[] ColorList;
        private static int ColorTypeListLength;
        private static string[] ColorTypeList;
        public static void Init()
        {
            //关键字文件所用的语言
            string Lang = "english_UL";
            string FileContent = Compiler.OpenCompileFile(Config.Path_compiler + "c_" + Lang + ".txt");
            FileContent = FileContent.Remove(FileContent.IndexOf("\n<end>"));
            string[] Words = FileContent.Split('\n');
            ColorWordListLength = 0;
            ColorWordList = new string[Words.Length];
            ColorList = new int[Words.Length];
            ColorTypeListLength = 0;
            ColorTypeList = new string[Words.Length];

            //依次处理这里面的每一行
            for (int i = 0; i < Words.Length; i++)
            {
                // Every line must contain "<<<<", or Remove throws.
                string Word = Words[i].Remove(Words[i].IndexOf("<<<<"));
                if (Word.StartsWith("color "))
                {
                    ColorTypeList[ColorTypeListLength] = Word.Remove(0, 6);
                    ColorTypeListLength++;
                    continue;
                }
                // A keyword that comes before any header gets -1. For example, the lines header,
                // a, b, header, c give a and b position 0 and c position 1.
                ColorList[ColorWordListLength] = ColorTypeListLength-1;
                ColorWordList[ColorWordListLength] = Word;
                ColorWordListLength++;
            }
        }
        //判断此词是否是编译器的关键字,如果是,则返回这个词在颜色型的下标
        public static bool isKeyWord(string name, ref int Index)
        {
            // The search is linear and case-sensitive. On a miss, Index is left unchanged.
            for (int i = 0; i < ColorWordListLength; i++)
            {
                if (name == ColorWordList[i])
                {
                    Index = ColorList[i];
                    return true;
                }
            }
            return false;
        }
    }
}
