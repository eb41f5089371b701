/*
 * Names the supported target CPUs as string constants and answers two questions about a CPU name:
 * whether it is supported, and whether it uses short interrupt addresses.
 */
using System;

namespace n_CPUType
{
    public static class CPUType
    {
        public const string MCS_X = "MCS";
        public const string MEGA_X = "MEGA";
        private const String MEGA8 = "MEGA8";
        private const String MEGA16 = "MEGA16";
        private const String MEGA32 = "MEGA32";
        private const String MEGA64 = "MEGA64";
        private const String MEGA128 = "MEGA128";
        private const String MEGA48 = "MEGA48";
        public const String MEGA328 = "MEGA328";
        public const String MEGA644 = "MEGA644";
        public const String MEGA2560 = "MEGA2560";
        public const String SPCE061A = "SPCE061A";
        public const String LPC1114 = "LPC1114";
        public const String PC80X86 = "PC80X86";
        public const String VM = "VM";

        //判断CPU类型是否支持,true有效
        public static bool isExist(string T_CPU)
        {
            // Any name that starts with MEGA or MCS passes, so MEGA8 and MEGA2560 pass, and so
            // does any other MEGA-prefixed name. The remaining four names must match exactly, and
            // the comparison is case-sensitive.
            if (T_CPU.StartsWith(MEGA_X) || 
                T_CPU.StartsWith(MCS_X) ||
                T_CPU == SPCE061A || 
                T_CPU == LPC1114 || 
                T_CPU == PC80X86 || 
                T_CPU == VM)
            return true;
            return false;
        }
        //判断是否交中断为短的类型
        public static bool isShortInterruptAddr(string T_CPU)
        {
            // Only an exact MEGA48 or MEGA8 returns true; MEGA16, MEGA328 and the other names
            // return false.
            if (T_CPU == MEGA48 || T_CPU == MEGA8)
            {
                return true;
            }
            return false;
        }
    }
}
