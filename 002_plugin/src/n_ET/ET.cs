/*
 * Collects compile errors as newline-separated records in a static string, together with a static
 * error flag. Clear resets both and must run before Show, which trims newlines off the text.
 * ShowError sends a message to the IDE through Compiler.Show instead of storing it. Both ShowError
 * and the Write methods set the flag.
 */
using System;
using n_UseFileList;
using n_WordList;
using i_Compiler;

namespace n_ET
{
    //错误检查类,工程编译的过程中会发现的错误都被记录在此类中
    public static class ET
    {
        //保存出错信息的提示
        static private string ErrorMessage;
        //是否有错
        static bool isError = false;
        //清空错误信息
        public static void Clear()
        {
            ErrorMessage = "";
            isError = false;
        }
        //是否出了错误
        public static bool isErrors()
        {
            return isError;
        }
        //返回处理结果为字符串
        public static string Show()
        {
            return ErrorMessage.Trim('\n');
        }
        //在IDE的状态栏显示错误信息 
        public static void ShowError(string Describe)
        {
            isError = true;
            Compiler.Show(Describe);
        }
        //写入语法分析中出现的错误
        public static void WriteParseError(int Index, string Describe)
        {
            isError = true;
            //如果该错误找不到.则用第一个词的所在行作为错误行,列固定为0
            if (Index == -1) Index = 0;
            try
            {
                int Line = WordList.GetLine(Index) + 1;
                int Column = WordList.GetColumn(Index);
                int FileIndex = WordList.GetFileIndex(Index);
                // Each record starts with a fixed prefix: 词, the file index, the 1-based line, the
                // column and the word length. The readable text and the file path follow.
                ErrorMessage =
                    ErrorMessage +
                    "词 " + FileIndex + " " + Line + " " + Column + " " + WordList.GetWord(Index).Length + " ,第" +
                    (Line) + "行有错: " + Describe + " (" + UseFileList.GetPath(FileIndex) + ")\n";
            }
            catch (Exception ErrorDescribe)
            {
                // If a WordList or UseFileList call throws for this index, the failure goes to the
                // IDE status bar instead, and nothing is added to ErrorMessage.
                ShowError("输出错误时发生异常, 当前的错误描述:\n" + Describe + "\n出错点: " + Index + "\n" + ErrorDescribe);
            }
        }
        //写入行错误信息
        public static void WriteLineError(int FileIndex, int Line, string Describe)
        {
            isError = true;
            // Line arrives 0-based and is shown 1-based. Line records use the 行 prefix with the
            // file index and line, and carry no column.
            Line++;
            ErrorMessage =
                    ErrorMessage +
                    "行 " + FileIndex + " " + Line + ","
                    + FileIndex + "-第" +
                    (Line) + "行有错: " + Describe + " (" + UseFileList.GetPath(FileIndex) + ")\n";
        }
    }
}
