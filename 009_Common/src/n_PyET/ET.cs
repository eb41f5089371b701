/*
 * Collects compile errors as text for the Python compiler. Any write sets isError, which stays set
 * until Clear. Show returns the messages without leading or trailing newlines. WriteParseError
 * turns a word or node index into file, line, column and word length. WriteLineError takes a
 * zero-based line number directly.
 */
using System;
using n_PyWordList;
using n_PyParseNet;
using n_PyInclude;

namespace n_PyET
{
	//错误检查类,Python程序编译的过程中会发现的错误都被记录在此类中
	public static class ET
	{
		//保存出错信息的提示
		static string ErrorMessage = "";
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
		//没有位置的错误信息
		public static void ShowError(string Describe)
		{
			isError = true;
			ErrorMessage += Describe + "\n";
		}
		//写入语法分析中出现的错误, Index 为词序号, 也可以是语法节点序号(取节点的第一个词)
		public static void WriteParseError(int Index, string Describe)
		{
			isError = true;
			//如果该错误找不到.则用第一个词的所在行作为错误行
			if (Index < 0) Index = 0;
			Index = ParseNet.GetFirstWord(Index);
			try
			{
				int Line = WordList.GetLine(Index) + 1;
				int Column = WordList.GetColumn(Index);
				int FileIndex = WordList.GetFileIndex(Index);
				// The message starts with the file index, one-based line, column and word length,
				// followed by the readable text and the file path from Include.
				ErrorMessage =
					ErrorMessage +
					"词 " + FileIndex + " " + Line + " " + Column + " " + WordList.GetWord(Index).Length + " ,第" +
					(Line) + "行有错: " + Describe + " (" + Include.GetPath(FileIndex) + ")\n";
			}
			catch (Exception ErrorDescribe)
			{
				// If the position lookup throws, the description is still recorded, without a
				// location, through ShowError.
				ShowError("输出错误时发生异常, 当前的错误描述:\n" + Describe + "\n出错点: " + Index + "\n" + ErrorDescribe.Message);
			}
		}
		//写入行错误信息
		public static void WriteLineError(int FileIndex, int Line, string Describe)
		{
			isError = true;
			// Converts to the one-based line shown to the user.
			Line++;
			ErrorMessage =
					ErrorMessage +
					"行 " + FileIndex + " " + Line + ","
					+ FileIndex + "-第" +
					(Line) + "行有错: " + Describe + " (" + Include.GetPath(FileIndex) + ")\n";
		}
	}
}
