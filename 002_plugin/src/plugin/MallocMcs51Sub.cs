/*
 * Reads a function's callees as a space-separated list of indices. For each callee it calls
 * ResetFunction, then recurses into that callee's callees. An empty or blank list ends the
 * recursion.
 */
namespace n_Malloc
{
using System;
using n_CallList;

public static partial class MallocMcs51
{
    //子函数的局部变量在调用期间保持占用, 递归处理子函数的子函数
    private static void ResetSubFunction(int FuncIndex)
    {
        string FuncNameTrim = CallList.GetSubFunction(FuncIndex).Trim(' ');
        if(FuncNameTrim == "")
        {
            return;
        }
        string[] FuncIndexArray = FuncNameTrim.Split(' ');
        for(int j = 0; j < FuncIndexArray.Length; j++)
        {
            int Index = Int32.Parse(FuncIndexArray[j]);
            ResetFunction(Index);
            ResetSubFunction(Index);
        }
    }
}
}
