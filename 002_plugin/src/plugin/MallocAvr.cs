/*
 * Allocates addresses in two passes over all chips: first every chip's static variables, then for
 * each chip the interrupt flags and the code of each needed function, run through SuperASM. Static
 * allocation of all chips comes first because it can mark further functions used.
 */
namespace n_Malloc
{
using System;
using System.Text;
using n_VarType;
using n_VarList;
using n_FunctionCodeList;
using n_FunctionList;
using n_CallList;
using n_Config;
using n_AddressList;
using n_ET;
using n_VdataList;
using n_SuperASM;
using n_ConstString;
using n_CodeData;
using n_Interrupt;

public static class MallocAvr
{
    public static string[] ApplyAddress()
    {
        AddressList.Reset();
        VarList.ResetAllVar();
        CodeData.Reset(Config.ChipNumber);
        string[] Results = new string[Config.ChipNumber];
		
        for(int i = 0; i < Config.ChipNumber; i++)
        {
			Config.SetChipIndex(i);
            Malloc.ApplyStaticAddress(i);
        }
		
        for(int i = 0; i < Config.ChipNumber; i++)
        {
			Config.SetChipIndex(i);
			// Must run before SwitchOnceChipCode so isInter is already set on every function an
			// interrupt handler reaches.
			SetFuncIntFlag(i);
			SwitchOnceChipCode(i);
            Results[i] = Malloc.Result.ToString();
        }
        return Results;
    }
    private static void SwitchOnceChipCode(int ChipIndex)
    {
		Malloc.Result = new StringBuilder("");
        string[] Function = Malloc.GetFunctionArray(ChipIndex);
		
        for(int FuncIndex = 0; (FuncIndex < Function.Length); FuncIndex++)
        {
            if(Function[FuncIndex] != null)
            {
                // Unused functions are skipped unless they are interrupt handlers or the start
                // function.
                if((FunctionList.Get(FuncIndex).isUsed == false) && (FunctionList.Get(FuncIndex).InterType != "interrupt") && (FuncIndex != Config.GetStartFunction()))
                {
                    continue;
                }
                // Each function starts from a cleared AddressList with the VBase region starting
                // at 0.
                AddressList.Clear();
                VdataList.Get(VdataList.GetIndex(VarType.VBase)).StartAddress = 0;
                SuperASM.Run(FuncIndex, Function[FuncIndex]);
            }
        }

    }

    private static void SetFuncIntFlag(int ChipIndex)
    {
        // Dealed is also Opti.SetSubUsed's visited flag and is left set by it, so it is cleared
        // first.
        for(int FuncIndex = 0; FuncIndex < FunctionList.length; FuncIndex++)
        {
            FunctionList.Get(FuncIndex).Dealed = false;
        }
        for(int FuncIndex = 0; FuncIndex < FunctionList.length; FuncIndex++)
        {
            if(FunctionList.Get(FuncIndex).InterType == "interrupt")
            {
                 FunctionList.Get(FuncIndex).isInter = true;
                 SetSubInt(FuncIndex);
            }
        }
    }

    /// <summary>
    /// Depth-first walk over callee indices given as space-separated text such as " 3 7 "; Dealed
    /// stops recursion on call cycles.
    /// </summary>
    private static void SetSubInt(int FuncIndex)
    {
        if(FunctionList.Get(FuncIndex).Dealed == true)
        {
            return;
        }
        FunctionList.Get(FuncIndex).Dealed = true;
       string FuncName = CallList.GetSubFunction(FuncIndex);
       string FuncNameTrim = FuncName.Trim(' ');
       if(FuncNameTrim != "")
      {
          string[] FuncIndexArray = FuncNameTrim.Split(' ');
          for(int j = 0; (j < FuncIndexArray.Length); j++)
          {
            int Index = Int32.Parse(FuncIndexArray[j]);
            FunctionList.Get(Index).isInter = true;
            SetSubInt(Index);
          }
        }
    }
}
}
