/*
 * Loads the CORTEX M0 instruction code table from the compiler's CPU directory into HEXList.
 */
using System;
using System.Collections.Generic;
using n_Config;
using n_ASMLabel;
using i_Compiler;
using n_OS;

namespace n_CORTEX_M0_Assembler {
    public static class CORTEX_M0_Assembler {
        private static string[][] HEXList;
        public static void LoadFile(){
            string file=Compiler.OpenCompileFile(Config.Path_compiler+ "CPU"+ OS.PATH_S +"CORTEX M0" + OS.PATH_S +  "hexcode.lst");
            // Everything from the end marker on is dropped, then each remaining line is cut at
            // "<<<<" and split on backslashes; a missing marker makes Remove throw.
            file=file.Remove(file.IndexOf("\n<end>"));
            string[] array=file.Split('\n');
            HEXList=new string[array.Length][];
            for(int t=0;t<array.Length;t++){
                HEXList[t]=array[t].Remove(array[t].IndexOf("<<<<")).Split('\\');
            }
        }
        public static string Assemble(string Source){
            return "哈哈哈";
        }
    }
}
