/*
 * Holds one string per registered function, reset to empty by Clear and read back by index.
 */
using System;

namespace n_PyCallList
{
	public static class CallList
	{
		private static string[] FunctionCallList;
		
		public static void Clear()
		{
			// The array is sized from FunctionList.length when Clear runs, so functions added
			// later get no slot.
			FunctionCallList = new string[n_PyFunctionList.FunctionList.length];
			for(int index = 0;index < FunctionCallList.Length;index++)
			{
				FunctionCallList[index] = "";
			}
		}
		
		public static string GetSubFunction(int Index)
		{
			return FunctionCallList[Index];
		}
	}
}
