/*
 * Allocates addresses chip by chip, processing a function only after every function it calls has
 * been processed. Interrupt and task handlers and everything they reach go first, then
 * Interrupt.StartAddrOfBaseCode is set, then the remaining functions are done in repeated passes
 * until a pass processes nothing. isMalloc, NotComplete and MalocedIntFunction are shared by
 * ApplyOnceAddress and MallocFunction and rebuilt for each chip. In non-reentrant mode each
 * function's allocation first flags the addresses of static variables and of handlers already
 * done.
 */
namespace n_Malloc
{
using System;
using System.Text;
using System.Collections.Generic;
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

public static partial class MallocMcs51
{
    /// <summary>
    /// Per function index: true once run through SuperASM, or preset for interface functions on
    /// PC80X86.
    /// </summary>
    static bool[] isMalloc;
    /// <summary>
    /// Set by each MallocFunction call that processes a function; the do-while loops repeat until a
    /// full pass sets nothing.
    /// </summary>
    static bool NotComplete;
    /// <summary>
    /// Space-separated indices, each followed by a space, of the interrupt and task handlers
    /// handled so far on this chip.
    /// </summary>
    static string MalocedIntFunction;

    public static string[] ApplyAddress()
    {
        AddressList.Reset();
        VarList.ResetAllVar();
        CodeData.Reset(Config.ChipNumber);
        string[] Results = new string[Config.ChipNumber];
        for(int i = 0; (i < Results.Length); i++)
        {
			Config.SetChipIndex(i);
            Results[i] = ApplyOnceAddress(i);
        }
       return Results;
    }

    private static string ApplyOnceAddress(int ChipIndex)
    {
		Malloc.ApplyStaticAddress(ChipIndex);
        Malloc.Result = new StringBuilder("");
        string[] Function = Malloc.GetFunctionArray(ChipIndex);
		MalocedIntFunction = "";
        isMalloc = new bool[FunctionList.length];
        for(int i = 0; (i < isMalloc.Length); i++)
        {
            // On PC80X86, interface functions count as done from the start, so they are never run
            // and never block their callers.
            if((FunctionList.Get(i).InterType == "interface") && (Config.GetCPU() == "PC80X86"))
            {
                isMalloc[i] = true;
            }
            else
            {
                isMalloc[i] = false;
            }
        }
        for(int i = 0; (i < Function.Length); i++)
        {
            if((FunctionList.Get(i).InterType != "interrupt")&&(FunctionList.Get(i).InterType != "task"))
            {
                continue;
            }
            if(Function[i] == null)
            {
                continue;
            }
            string FuncName = CallList.GetSubFunction(i);
            string FuncNameTrim = FuncName.Trim(' ');
            if(FuncNameTrim != "")
            {
                // Repeats passes over every function the handler reaches so that callees are done
                // before callers; functions in a call cycle never become ready, which ends the
                // loop.
                string[] FuncIndexArray  = GetAllSubFunction(i);
                do
                {
                    NotComplete = false;
                    for(int j = 0; (j < FuncIndexArray.Length); j++)
                    {
                        int Index = Int32.Parse(FuncIndexArray[j]);
                        if(isMalloc[Index] == false)
                        {
                            MallocFunction(Function, Index, ChipIndex);
                        }
                    }
                } while (NotComplete == true);
            }
            // The handler is recorded in MalocedIntFunction even when MallocFunction returned
            // early for it.
            MallocFunction(Function, i, ChipIndex);
			MalocedIntFunction += i + " ";
        }
        int Index1 = n_VdataList.VdataList.GetIndex(n_VarType.VarType.VBase);

        // Base code starts one past the highest VBase address recorded so far: a maximum of 47
        // gives 48.
        Interrupt.StartAddrOfBaseCode = AddressList.StaticMaxAddr[Index1] + 1;

        do
        {
            NotComplete = false;
            for(int i = 0; i < Function.Length; i++)
            {
                if((isMalloc[i] == false)&&(Function[i] != null))
                {
                    MallocFunction(Function, i, ChipIndex);
                }
            }
        } while (NotComplete == true);

        // Functions still unprocessed wait on a callee that never finished, as in a recursive call
        // cycle, and are reported by name.
        for(int i = 0; (i < FunctionList.length); i++)
        {
            if((isMalloc[i] == false)&&(Function[i] != null))
            {
                ET.WriteParseError(0, "函数中存在递归调用----函数名: " + FunctionList.Get(i).FunctionName);
            }
        }

        return Malloc.Result.ToString();
    }

    /// <summary>
    /// Breadth-first collection of all functions reachable from FuncIndex, each index once as a
    /// string; FuncIndex itself appears only if a reached function calls it back. If 1 calls "2 3"
    /// and 2 calls "3", the result is ["2","3"].
    /// </summary>
    private static string[] GetAllSubFunction(int FuncIndex)
    {
        List<string> Result = new List<string>();
        List<int> Pending = new List<int>();
        Pending.Add(FuncIndex);
        for(int k = 0; k < Pending.Count; k++)
        {
            string Sub = CallList.GetSubFunction(Pending[k]).Trim(' ');
            if(Sub == "")
            {
                continue;
            }
            foreach(string s in Sub.Split(' '))
            {
                if(!Result.Contains(s))
                {
                    Result.Add(s);
                    Pending.Add(Int32.Parse(s));
                }
            }
        }
        return Result.ToArray();
    }

    private static void MallocFunction(string[] Function, int FuncIndex, int ChipIndex)
    {
        string FuncName= CallList.GetSubFunction(FuncIndex);
        string FuncNameTrim= FuncName.Trim(' ');
        // Returns without processing, and without setting NotComplete, while any direct callee is
        // still unprocessed.
        if(FuncNameTrim != "")
        {
            string[] FuncIndexArray  = FuncNameTrim.Split(' ');
            for(int j = 0; (j < FuncIndexArray.Length); j++)
                {
                    int Index = Int32.Parse(FuncIndexArray[j]);
                     if(isMalloc[Index]== false)
                    {
                    return;
                    }
                }
        }

        AddressList.Clear();
        // Non-reentrant mode flags in AddressList.Address the bytes of this chip's static
        // variables, then calls ResetSubFunction, then flags the addresses of every handler done
        // so far; reentrant mode only restarts the VBase region at 0.
        if(Config.isReentrant() == false)
        {
            ResetStaticVar(ChipIndex);
            ResetSubFunction(FuncIndex);
			//清除已经分配的地址
			if(MalocedIntFunction != "")
			{
				string[] FuncIndexArray = MalocedIntFunction.TrimEnd(' ').Split(' ');
				for(int i = 0; i < FuncIndexArray.Length; i++)
				{
					int Index = Int32.Parse(FuncIndexArray[i]);
					ResetFunction(Index);
				}
			}
        }
        else
        {
            VdataList.Get(VdataList.GetIndex(n_VarType.VarType.VBase)).StartAddress = 0;
        }
        SuperASM.Run(FuncIndex, Function[FuncIndex]);
        isMalloc[FuncIndex] = true;
        NotComplete = true;
    }

    /// <summary>
    /// For each static variable of this chip whose IsOut is false and whose store type is
    /// auto-allotted, flags every byte as an offset from the type's start address. A 2-byte
    /// variable at 36 in a region starting at 32 flags offsets 5 and 4. Int32.Parse relies on the
    /// decimal address text written by ApplyStaticAddress.
    /// </summary>
    private static void ResetStaticVar(int ChipIndex)
    {
        for(int i = 0; (i < VarList.length); i++)
        {
            if((VarList.Get(i).ActiveType != "static")||(VarList.Get(i).ChipIndex != ChipIndex))
            {
                continue;
            }
            if(VarList.Get(i).IsOut == true)
            {
                continue;
            }
            string VarTypeName = VarList.Get(i).Type;
            string VarStoreType = VarType.GetStoreType(VarTypeName);
            int Value = VdataList.GetIndex(VarStoreType);
            if(Value == -1)
            {
                ET.WriteParseError(VarList.Get(i).Location, "重置静态变量地址时发现未定义的虚拟数据类型:" + VarStoreType);
            }
            else
            {
                if(VdataList.Get(Value).AutoAllot != true)
                {
                    continue;
               }
               int VarStart = (Int32)Int32.Parse((VarList.GetAddr(i)));
                int VarSize = VarType.GetSize(VarTypeName);
				int VdataStart = VdataList.Get(Value).StartAddress;
				int VdataEnd = VdataList.Get(Value).EndAddress;
                int Temp = VarSize;
                while(Temp != 0)
                {
                    AddressList.Address[Value][(VarStart - VdataStart + Temp - 1)] = true;
                    Temp--;
                }
            }
        }
    }

    /// <summary>
    /// UsedAddressList holds, per data type and function, that function's absolute addresses as
    /// space-separated text; each is converted to an offset from the type's start address and
    /// flagged.
    /// </summary>
    private static void ResetFunction(int FuncIndex)
    {
        for(int i = 0; i < VdataList.length; i++)
        {
            string AddrList = AddressList.UsedAddressList[i][FuncIndex];
            string AddrListTrim = AddrList.Trim(' ');
            if(AddrListTrim == "")
            {
                continue;
            }
            string[] AddrArray = AddrListTrim.Split(' ');
            for(int j = 0; (j < AddrArray.Length); j++)
            {
                int Addr = Int32.Parse(AddrArray[j]);
                Addr = Addr - VdataList.Get(i).StartAddress;
                AddressList.Address[i][Addr] = true;
            }
        }
    }
}
}
