/*
 * Stores label name and address pairs the same way as the assembler label table, but instead of
 * single lookups it rewrites source text by substituting every pair in insertion order.
 */
namespace n_ATMEGA_Label {
    using System;
    using System.Text;
    public static class ATMEGA_Label {
        private static string[][] NodeSet;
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
        public static string ReplaceLabel(string Source){
            StringBuilder result=new StringBuilder(Source);
            for(int t=0;t<Length;t++){
                // Each occurrence of the name wrapped in underscores becomes the address, so
                // "_loop_" with address "12" becomes "12"; an earlier replacement can produce text
                // that a later pair then matches.
                result=result.Replace("_"+NodeSet[t][0]+"_",NodeSet[t][1]);
            }
            return result.ToString().Trim('\n');
        }
    }
}
