/*
 * Runs the function-and-frame setup on Init, and tells whether an instruction name is one of five
 * jump or loop-setup opcodes.
 */
namespace n_ASM
{
    public static partial class ASM
    {
        public static void Init()
        {
            FunctionAndFrame_Init();
        }
        private static bool ExistJump(string ins)
        {
            if (ins == "POP_JUMP_IF_FALSE" || ins == "JUMP_IF_ERROR" || ins == "JUMP_FORWARD"
                || ins == "SETUP_LOOP" || ins == "JUMP_ABSOLUTE")
                return true;
            else
                return false;
        }



    }



}
