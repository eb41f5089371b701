/*
 * Converts a hexadecimal digit string to an int, accepting upper or lower case letters.
 */
namespace n_HEXToDEC {
    using System;
    public static class HEXToDEC {
        public static int GetDecValue(string Const){
            int order=1;
            int result=0;
            // Walks the digits from right to left, multiplying the weight by 16 each step, so "1F"
            // gives 15*1 + 1*16 = 31 and an empty string gives 0.
            for(int t=Const.Length-1;t>=0;t--){
                result+=HexToInteger(Const[t])*order;
                order=order*16;
            }
            return result;
        }
        private static bool isDecNumber(char c){
            if(c>='0' && c<='9'){
                return true;
            }
            else{
                return false;
            }
        }
        private static int HexToInteger(char c){
            if(isDecNumber(c)){
                return Int32.Parse(c.ToString());
            }
            else if(c>='A' && c<='F'){
                return (c-'A'+10);
            }
            else if(c>='a' && c<='f'){
                return (c-'a'+10);
            }
            else return -1;
        }
    }
}
