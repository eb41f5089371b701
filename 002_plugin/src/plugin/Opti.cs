/*
 * Marks the start function and every function it reaches through the call list as used, so later
 * passes skip the rest.
 */
namespace n_Opti
{
using System;
using n_Config;
using n_ET;
using n_FunctionList;
using n_CallList;
public static class Opti
{
  public static void Init()
  {
	}
  public static void Reset()
  {
	}
  /// <summary>
  /// One pass over the list suffices because SetSubUsed already walks callees recursively.
  /// </summary>
  public static void Run()
  {
	  int StartFunction = Config.GetStartFunction();
	  FunctionList.Get(StartFunction).isUsed = true;
	  for(int j = 0; j < FunctionList.length; j++)
	  {
		  if(FunctionList.Get(j).isUsed == true)
		  {
			  SetSubUsed(j);
		  }
	  }
  }
    /// <summary>
    /// Dealed is the visited flag and is not reset here, so later calls walk only functions not yet
    /// visited.
    /// </summary>
    public static void SetSubUsed(int FuncIndex)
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
          for(int i = 0; (i < FuncIndexArray.Length); i++)
          {
            int j = Int32.Parse(FuncIndexArray[i]);
            FunctionList.Get(j).isUsed = true;
            SetSubUsed(j);
          }
        }
    }
}
}
