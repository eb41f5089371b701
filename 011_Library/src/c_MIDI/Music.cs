/*
 * Plays notes on a MIDI output device through winmm short messages. Open must be called first,
 * because it fills the shared handle hMidi that every other method sends through, and Close
 * releases that handle when it is nonzero. Each message packs the status byte plus the channel
 * into the low byte, the first data byte into bits 8–15 and the second into bits 16–23. Result
 * codes are read but change nothing.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;

namespace c_MIDI
{
    public static class Music
    {
        [DllImport("winmm.dll")]
        static extern Int32 midiOutOpen(out Int32 lphMidiOut, Int32 uDeviceID, Int32 dwCallback, Int32 dwInstance, Int32 dwFlags);
        [DllImport("winmm.dll")]
        static extern Int32 midiOutClose(Int32 hMidiOut);
        [DllImport("winmm.dll")]
        static extern Int32 midiOutShortMsg(Int32 hMidiOut, Int32 dwMsg);
        /// <summary>
        /// Stays 0 until Open succeeds; Close treats 0 as "nothing to close".
        /// </summary>
        static int hMidi;

        public static void Open()
        {
            int Result;

            // Device ID -1 selects the winmm MIDI mapper instead of a numbered device.
            Result = midiOutOpen(out hMidi, -1, 0, 0, 0);
            if (Result != 0)
            {
            }
        }
        public static void Close()
        {
            if(hMidi != 0)
            {
                midiOutClose(hMidi);
            }
            
        }
        public static void PlaySound(int Channel, int Scale, int Volume)
        {
            // 0x90 is a MIDI note-on. For example, channel 0, Scale 60 and Volume 100 pack to 0x90
            // + 0x3C00 + 0x640000 = 0x643C90. Channel must be 0–15, otherwise it spills into the
            // status nibble.
            int Result = midiOutShortMsg(hMidi, 0x90 + Channel + (Scale << 8) + (Volume << 16));
            if (Result != 0)
            {
            }
        }
        public static void CloseSound(int Channel, int Scale)
        {
            // 0x80 is a note-off for the same channel and note number, with velocity 0.
            int Result = midiOutShortMsg(hMidi, 0x80 + Channel + (Scale << 8));
            if (Result != 0)
            {
            }
        }
        /// <summary>
        /// Select Musical Instrument to use 
        /// </summary>
        /// <param name="Channel">Channels 0-15</param>
        /// <param name="Timbre">Instrument number</param>
        public static void SetTimbre(int Channel, int Timbre)
        {
            int Result;
            Result = midiOutShortMsg(hMidi, 0xB0 + Channel + (Timbre << 16));
            if (Result != 0)
            {
            }

            // 0xC0 is a program change, so Timbre is sent as the instrument number in the first
            // data byte.
            Result = midiOutShortMsg(hMidi, 0xC0 + Channel + (Timbre << 8));
            if (Result != 0)
            {
            }
        }
    }
}
