/* Stand-in for the Windows winmm.dll: the entry points linkboy imports (c_MIDI.Music: midiOutOpen,
 * midiOutShortMsg, midiOutClose; c_PlaySound.PlaySound: mciSendString). Nothing is played; each call is
 * recorded as one line in the file named by the environment variable WINMM_RECORD (if set), e.g.
 *   midiOutShortMsg 00643C91
 * Built by 003_part/linkboy.csproj into stubs/libwinmm.so (gcc -shared -fPIC) and copied next to linkboy.exe,
 * where Mono finds it for [DllImport("winmm.dll")]. */
#include <stdio.h>
#include <stdlib.h>

static void record(const char *line)
{
	const char *path = getenv("WINMM_RECORD");
	FILE *f;
	if (path == NULL || path[0] == 0) return;
	f = fopen(path, "a");
	if (f == NULL) return;
	fputs(line, f);
	fclose(f);
}

int midiOutOpen(int *lphMidiOut, int uDeviceID, int dwCallback, int dwInstance, int dwFlags)
{
	*lphMidiOut = 1;
	char line[64];
	snprintf(line, sizeof line, "midiOutOpen %d\n", uDeviceID);
	record(line);
	return 0;
}

int midiOutClose(int hMidiOut)
{
	char line[64];
	snprintf(line, sizeof line, "midiOutClose %d\n", hMidiOut);
	record(line);
	return 0;
}

int midiOutShortMsg(int hMidiOut, int dwMsg)
{
	char line[64];
	snprintf(line, sizeof line, "midiOutShortMsg %08X\n", (unsigned int)dwMsg);
	record(line);
	return 0;
}

unsigned int mciSendString(const char *lpstrCommand, char *lpstrReturnString, unsigned int uReturnLength, unsigned int hWndCallback)
{
	char line[1024];
	snprintf(line, sizeof line, "mciSendString %s\n", lpstrCommand != NULL ? lpstrCommand : "");
	record(line);
	return 0;
}
