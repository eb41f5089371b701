/*
 * Plays MIDI notes on channels 1 and 2 in response to commands, with no drawing or touch behavior.
 * It remembers the last tone started on each channel, so starting a new tone first closes the
 * previous one, and a stop command closes the remembered tone. Payload bytes are read from Buffer
 * starting at offset 4.
 */
using System;
using System.Windows.Forms;

using n_SG;
using n_Common;

using n_SG_MyControl;

using c_MIDI;

namespace n_SG_MyMIDI
{
    public class MyMIDI : MyControl
    {
        private const int CMD_SetTimbre = 1;
        private const int CMD_PlayTone = 2;
        private const int CMD_StopTone = 3;

        /// <summary>
        /// Last tone started on channel 1 (last0) and channel 2 (last1); -1 means no tone has been
        /// played on that channel yet.
        /// </summary>
        private int last0, last1;

        public MyMIDI()
            : base(0, 0, 0, 0)
        {
            last0 = -1;
            last1 = -1;
        }

        public override void Draw()
        {
            if (this.isHidenModule)
            {
                //如果隐藏了，那么就直接退出了
                return;
            }
        }

        public override bool TouchDown(int x, int y)
        {
            return false;
        }
        public override void TouchUp(int x, int y)
        {
        }
        public override bool TouchMove(int x, int y)
        {
            return false;
        }

        public override void Decode(int Command, byte[] Buffer)
        {
            // Command 0 is accepted and does nothing.
            if (Command == 0)
            {
            }
            else
                if (Command == CMD_SetTimbre)
                {
                    // Payload layout: Buffer[4] is the channel, Buffer[5] the timbre or tone, and
                    // Buffer[6] the velocity for a play command.
                    int channel = Buffer[4];
                    int timbre = Buffer[5];
                    Music.SetTimbre(channel, timbre);
                }
                else
                    if (Command == CMD_PlayTone)
                    {
                        int channel = Buffer[4];
                        int tone = Buffer[5];
                        int velocity = Buffer[6];

                        // Only channels 1 and 2 are tracked, and a play on any other channel does
                        // nothing. For example, playing 60 and then 64 on channel 1 closes 60
                        // before 64 starts.
                        if (channel == 1)
                        {
                            if (last0 != -1)
                            {
                                Music.CloseSound(channel, last0);
                            }
                            Music.PlaySound(channel, tone, velocity);
                            last0 = tone;
                        }
                        if (channel == 2)
                        {
                            if (last1 != -1)
                            {
                                Music.CloseSound(channel, last1);
                            }
                            Music.PlaySound(channel, tone, velocity);
                            last1 = tone;
                        }
                    }
                    else
                        if (Command == CMD_StopTone)
                        {
                            int channel = Buffer[4];
                            int tone = Buffer[5];
                            // A stop closes the tone remembered for the channel, not the tone
                            // given in Buffer[5].
                            if (channel == 1)
                            {
                                if (last0 != -1)
                                {
                                    Music.CloseSound(channel, last0);
                                }
                            }
                            if (channel == 2)
                            {
                                if (last1 != -1)
                                {
                                    Music.CloseSound(channel, last1);
                                }
                            }

                        }

        }
    }
}
