/*
 * Holds a debug switch for extra message boxes and maps command strings onto it or onto
 * Param.isSafe. Any other command goes to ET.ShowError, which also marks the build as failed.
 */
using n_ET;
using n_Param;

namespace n_CDebug
{
    public static class Debug
    {
        //是否运行时额外显示消息MessageBox
        public static bool ShowMessage = false;
        public static void Clear()
        {
            ShowMessage = false;
        }
        public static void Deal(string Command)
        {
            if (Command == "message_on")
                ShowMessage = true;
            else if (Command == "message_off")
                ShowMessage = false;
            else if (Command == Param.Safe)
                Param.isSafe = true;
            else if (Command == Param.Unsafe)
                Param.isSafe = false;
            else
                ET.ShowError("<Debug> 未知的命令: " + Command);
        }
    }
}
