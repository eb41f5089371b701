/*
 * Listens for one keyboard key chosen by command 16 and reports that key's state changes back over
 * the link as event flags. Decode turns the received text into a key code with SetKeyValue and
 * registers KeyEvent with KeyBoard as the callback for that code. Later Open, Close and max-tick
 * writes act on whatever KeyValue was last set. KeyEvent turns a key status into a flag byte and
 * sends it under this control's ID. Draw only shows a green block with the key being listened for.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using n_Common;
using n_SG;
using static n_SG.SG;
using n_KeyBoard;

using n_SG_MyControl;
using n_Linker;

namespace n_SG_MyKeyBoard
{
    public class MyKeyBoard : MyControl
    {
        /// <summary>
        /// Extension address; a write to it through ExWrite sets the max tick of the current key
        /// via KeyBoard.SetKeyMaxTick.
        /// </summary>
        private const int v_MaxTick = 32;

        /// <summary>
        /// Command codes that make Decode open or close listening for the current KeyValue.
        /// </summary>
        private const int CMD_Open = 34;
        private const int CMD_Close = 35;

        //====================================================================
        //
        //      构造函数和变量
        //

        public int KeyValue;
        /// <summary>
        /// Raw text last received with command 16; Draw shows it as is, and Decode splits it into a
        /// number and a key name.
        /// </summary>
        public string KeyList;
        public int KIgnore;

        /// <summary>
        /// Starts with zero size and no key; KeyValue stays 0 until a command 16 arrives.
        /// </summary>
        public MyKeyBoard()
            : base(0, 0, 0, 0)
        {
            KeyValue = 0;
            KeyList = "";
            KIgnore = 0;
        }
        /// <summary>
        /// 绘图
        /// </summary>
        public override void Draw()
        {
            if (isHidenModule)
            {
                //如果隐藏了，那么就直接退出了
                return;
            }

            int X = this.GetAbsoluteStaX();
            int Y = this.GetAbsoluteStaY();

            // A fixed green block with a centered caption; the key text is drawn 5 pixels to the
            // right of the block, level with its top edge.
            MRectangle.Fill(Color.Green, X, Y, DL_Width, DL_Height);
            MString.DrawAtCenter("按键监听", Color.WhiteSmoke, 11, X + DL_Width / 2, Y + DL_Height / 2);

            // Before any command 16 the list is empty, so a placeholder saying no key is listened
            // for is shown instead.
            if ( KeyList == "")
            {
                MString.DrawAtLeft("无监听按键", Color.WhiteSmoke, 11, X + DL_Width + 5, Y);
            }
            else
            {
                MString.DrawAtLeft("监听按键: "+KeyList, Color.WhiteSmoke, 11, X + DL_Width + 5, Y);
            }
        }
        /// <summary>
        /// 触屏下降沿
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>触屏是否有效</returns>
        public override bool TouchDown(int x, int y)
        {
            // This control takes no touch input and always reports the touch as not accepted.
            return false;
        }
        /// <summary>
        /// 触屏上升沿
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        public override void TouchUp(int x, int y)
        {
        }
        /// <summary>
        /// 触屏移动
        /// </summary>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        /// <returns>触屏是否有效，横坐标纵坐标是否在范围内</returns>
        public override bool TouchMove(int x, int y)
        {
            return false;
        }
        /// <summary>
        /// 通信处理，这个函数一般是识别指令码并做出相应的规定
        /// </summary>
        /// <param name="Command">指令</param>
        /// <param name="Buffer">收到的字节数组</param>
        public override void Decode(int Command, byte[] Buffer)
        {
            if (Command == 16)
            {
                // The text must have the form "<number> <key name>", e.g. "3 ENTER": temp[0] "3"
                // is parsed as the third argument to SetKeyEvent and temp[1] "ENTER" becomes
                // KeyValue 13.
                KeyList = MyControl.DecodeGBK(Buffer);

                if (Command == 16)
                {
                    string[] temp = KeyList.Split(' ');
                    this.SetKeyValue(temp[1]);

                    // Registers KeyEvent as the callback for this key code, so state changes for
                    // the key come back through KeyEvent.
                    KeyBoard.SetKeyEvent(KeyValue, new KeyBoard.temp(this.KeyEvent), int.Parse(temp[0]));
                }else
                {

                }
            }
            else
                if (Command == CMD_Open)
                {
                    // Open and Close use the KeyValue set by the last command 16, or 0 if none has
                    // arrived yet.
                    KeyBoard.Open(KeyValue);
                }
                else
                    if (Command == CMD_Close)
                    {
                        KeyBoard.Close(KeyValue);
                    }
                    else
                    {
                            //如果上面什么都找不到就执行父类的这个函数
                            V_Decode(Command, Buffer);
                    }
        }

        /// <summary>
        /// 扩展写操作
        /// </summary>
        /// <param name="Addr">地址</param>
        /// <param name="Data">写入的值</param>
        protected override void ExWrite(int Addr, int Data)
        {
            // Only address 32 is handled; any other address is reported through VCodeWriteError.
            if (Addr == v_MaxTick)
            {
                KeyBoard.SetKeyMaxTick(KeyValue, Data);
            }
            else
                VCodeWriteError(Addr);
        }

        /// <summary>
        /// Maps a key name to a key code. Named keys get fixed codes (ENTER 13, space 32, Ctrl 17,
        /// Alt 18, arrows 37 to 40), and any other name uses the character code of its first
        /// character, so "A" gives 65 and "a" gives 97.
        /// </summary>
        private void SetKeyValue(string KeyName)
        {
            if (KeyName == "ENTER")
            {
                KeyValue = 13;
            }else
                if (KeyName == "空格")
                {
                    KeyValue = 32;
                }else
                    if (KeyName == "Ctrl")
                    {
                        KeyValue = 17;
                    }else
                        if (KeyName == "Alt")
                        {
                            KeyValue = 18;
                        }
                        else
                            if (KeyName == "↑")
                            {
                                KeyValue = 38;
                            }
                            else
                                if (KeyName == "↓")
                                {
                                    KeyValue = 40;
                                }
                                else
                                    if (KeyName == "←")
                                    {
                                        KeyValue = 37;
                                    }
                                    else
                                        if (KeyName == "→")
                                        {
                                            KeyValue = 39;
                                        }
                                        else
                                        {
                                            KeyValue = KeyName[0];
                                        }
                
        }

        /// <summary>
        /// Called back by KeyBoard with a key status, which it turns into a flag byte: 0 gives
        /// 0x04, 1 gives 0x01, 2 gives 0x02, and any other status returns without sending anything.
        /// </summary>
        private void KeyEvent(int status)
        {
            byte temp = 0;

            if (status == 0)
            {
                temp = 0X04;
            }
            else
                if (status == 1)
                {
                    temp = 0X01;
                }
                else
                    if (status == 2)
                    {
                        temp = 0X02;
                    }
                    else
                    {
                        return;
                    }

            // The flag is sent under this control's ID, so the receiver can tell which key
            // listener raised it.
            int ka = this.ID;

            Linker.SendEventFlag(ka, temp);
        }

    }
}
