/*
 * Keeps a flat table of label name and address pairs: Init allocates room for 10000 rows, AddNode
 * appends, and GetValue looks a name up. Clear resets only the count, so later additions overwrite
 * old rows.
 */
namespace n_ASMLabel {
    using System;
    public static class ASMLabel {
        public static string[][] NodeSet;
        private static Int32 Length;
        public static void Init(){
            NodeSet=new string[10000][];
        }
        public static void Clear(){
            Length=0;
        }
        public static string Show(){
            string result="";
            for(int t=0;t<Length;t++){
                result= result + t + ":\t" + string.Join(" ",NodeSet[t] ) + "\n";
            }
            return result.Trim('\n');
        }
        public static void AddNode(string Name,string Address){
            NodeSet[Length]=new string[2];
            
            NodeSet[Length][0]=Name;
            NodeSet[Length][1]=Address;
            
            Length++;
        }
        /// <summary>
        /// Linear search that returns the first matching row's address parsed as decimal, or -1
        /// when the name is absent.
        /// </summary>
        public static Int32 GetValue(string Name){
            for(int t=0;t<Length;t++){
                if(NodeSet[t][0]==Name){
                    return Int32.Parse(NodeSet[t][1]);
                }
            }
            return -1;
        }
    }
}
