/*
 * Assigns addresses to each chip's static variables, turns constant arrays with initial values
 * into CodeData entries, and builds the per-chip function code list that the chip allocators pass
 * to SuperASM. ApplyStaticAddress works on the shared VarList, AddressList and CodeData. It can
 * also mark functions used when an array names them. Result is the shared output buffer those
 * allocators recreate for each chip.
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
using n_Opti;

public static class Malloc
{
    /// <summary>
    /// Recreated by the chip allocators before each chip's functions run, then read back as that
    /// chip's output text.
    /// </summary>
    public static StringBuilder Result;
    /// <summary>
    /// Skips variables that are not static, are links, belong to another chip, or belong to a
    /// function not marked used; FunctionIndex -1 means no owning function.
    /// </summary>
    public static void ApplyStaticAddress(int ChipIndex)
    {
        for(int i = 0; (i < VarList.length); i++)
        {
            if((VarList.Get(i).ActiveType != "static")||(VarList.Get(i).RealRefType == "link")||(VarList.Get(i).ChipIndex != ChipIndex))
            {
                continue;
            }
            int FuncIndex = VarList.Get(i).FunctionIndex;
            if((FuncIndex != -1)&&(FunctionList.Get(FuncIndex).isUsed == false))
            {
                continue;
            }
            string VarAddr = VarList.GetAddr(i);
            // With no address yet, one is allocated and the highest byte is recorded for its store
            // type: address 10 with size 4 records 13.
            if(VarAddr == null)
            {
                int VarAddress = AddressList.ApplyVarAddress(VarList.Get(i).Type);
                VarList.Get(i).Address = VarAddress.ToString();
                string VTypeStr = VarType.GetStoreType(VarList.Get(i).Type);
                int Index = VdataList.GetIndex(VTypeStr);
                if(Index == -1)
                {
                     ET.WriteParseError(VarList.Get(i).Location, "分配静态变量地址时发现未定义的虚拟数据类型:" + VTypeStr);
                    continue;
                }
                int VarSize = VarType.GetSize(VarList.Get(i).Type);
                AddressList.RefreshMaxStaticUsedAddress(Index, VarAddress + VarSize - 1);
            }
            else
            {
                 // Only preset addresses starting with "@code " are handled; other preset
                 // addresses are left as they are.
                 if(VarAddr.StartsWith("@code ") == false)
                {
                    continue;
                }
                string VType = VarList.Get(i).Type;
                int Location = VarList.Get(i).Location;
                if(VarType.StoreTypeisVcode( VType)== false)
                {
                    ET.WriteParseError(Location, "数组常量只能放在ROM存储区中: " + VarType.GetStoreType(VType));
                    continue;
                }
                int VarAddress = AddressList.ApplyVarAddress(VType);
                VarList.Get(i).Address = VarAddress.ToString();
                string CpuType = Config.GetCPU();
                // Only the second space-separated token of the address text is read as the value
                // list, so that list must contain no spaces.
                string StoreType = VType.Remove(0, VType.LastIndexOf(' ') + 1);
                string Expression = VarAddr.Split(' ')[1];
                int VarSize = VarType.GetSize(VType);
                // On MEGA CPUs an odd-sized byte array gets one extra zero element and one extra
                // int8 code address, so uint8 "1,2,3" becomes "1,2,3,0".
                if( CpuType.StartsWith("MEGA") && ((VarSize  % 2) != 0) && (StoreType=="uint8"||StoreType=="int8"||StoreType == "bool" || StoreType == "bit"))
                {
                    Expression = Expression + ",0";
                    string StoreTypeNew = VarType.CreatVdataType(VarType.VCode, "int8");
                    AddressList.ApplyVarAddress(StoreTypeNew);
                }
                string[] ExpNum = Expression.Split(',');
                Expression = "";
                for(int j = 0; (j < ExpNum.Length); j++)
                {
                    string ConstValue = null;
                    // Items starting with "#" name a symbol, optionally after "#addrw0+", and are
                    // kept verbatim; a name that is a function rather than a static variable marks
                    // it and its callees used.
                    if(ExpNum[j].StartsWith("#"))
                    {
                        string ConstNum = ExpNum[j].Remove(0, 1);
                        if(ExpNum[j].StartsWith("#addrw0+"))
                        {
                            ConstNum = ExpNum[j].Remove(0, 8);
                        }
                        int VarIndex = VarList.GetStaticIndex(ConstNum);
                        if(VarIndex == -1)
                        {
                            int FuncIndex1 = FunctionList.GetIndex(ConstNum);
                            if(FuncIndex1 != -1)
                            {
                                FunctionList.Get(FuncIndex1).isUsed = true;
                                Opti.SetSubUsed(FuncIndex1);
                            }
                        }
                        ConstValue = ExpNum[j];
                    }
                    else
                    {
                        ConstValue = ConstExpression.GetRealValue(ExpNum[j], StoreType);
                    }
                    // An out-of-range value is reported and replaced by "0", so the list keeps its
                    // length.
                    if(ConstValue == null)
                    {
                        ET.WriteParseError(Location, "常量超出范围: " + ExpNum[j]);
                        ConstValue = "0";
                    }
                    Expression = Expression + ConstValue;
                    if(j != (ExpNum.Length - 1))
                    {
                        Expression = Expression + ',';
                    }
                }
                CodeData.Add(StoreType + " " + Expression);
            }
        }
   }

    /// <summary>
    /// Keeps one slot per FunctionList index, holding code for this chip's functions and for those
    /// with ChipIndex -1, and null otherwise.
    /// </summary>
    public static string[] GetFunctionArray(int ChipIndex)
    {
        string[] Function = new string[FunctionList.length];
        for(int i = 0; (i < FunctionList.length); i++)
        {
            if((FunctionList.Get(i).ChipIndex == ChipIndex)||(FunctionList.Get(i).ChipIndex == -1))
            {
                Function[i] = FunctionCodeList.GetCode(i);
            }
            else
            {
                Function[i] = null;
            }
        }
        return Function;
    }
}
}
