/* Stand-in for an Arduino UNO board (ATmega328P with its bootloader), for downloads through avrdude's
 * "arduino" programmer (the STK500 v1 protocol) when no board is connected.
 * It opens a pseudo-terminal and links it under a serial port name (default /dev/ttyACM0: Mono's port list,
 * and so the IDE's port dialog, shows /dev/ttyS*, /dev/ttyUSB* and /dev/ttyACM*), then answers as the
 * bootloader does: sync, parameters, device setup, program mode, signature (1E 95 0F), load address,
 * program page, read page, leave program mode. The flash (32 KiB, erased = FF) keeps what it is sent and
 * read page gives it back; when programming ends (leave program mode) the whole flash is written to the
 * flash file as binary. EEPROM is not kept.
 *   stubs/uno-board [link [flashfile]]    (defaults: /dev/ttyACM0 uno-flash.bin; the link name must be free;
 *   ends on Ctrl-C, which removes the link)
 * Built by 003_part/linkboy.csproj with gcc into stubs/uno-board. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static int fd;
static const char *link_name = "/dev/ttyACM0";
static unsigned char flash[32768];

static int get(void)
{
	unsigned char c;
	if (read(fd, &c, 1) != 1) exit(1);
	return c;
}

static void put(const unsigned char *b, int n)
{
	if (write(fd, b, n) != n) exit(1);
}

static void end(int sig)
{
	unlink(link_name);
	_exit(0);
}

int main(int argc, char **argv)
{
	const char *flash_file = argc > 2 ? argv[2] : "uno-flash.bin";
	unsigned char in[] = { 0x14 }, ok[] = { 0x10 }, nosync[] = { 0x15 }, sig[] = { 0x1E, 0x95, 0x0F }, a[256], v;
	struct termios t;
	int addr = 0, c, n, i;
	FILE *f;

	if (argc > 1) link_name = argv[1];
	memset(flash, 0xFF, sizeof flash);
	fd = posix_openpt(O_RDWR | O_NOCTTY);
	if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0) { perror("pty"); return 1; }
	/* the board keeps its own end of the port open, so avrdude may close and open it again */
	i = open(ptsname(fd), O_RDWR | O_NOCTTY);
	tcgetattr(i, &t);
	cfmakeraw(&t);
	tcsetattr(i, TCSANOW, &t);
	if (symlink(ptsname(fd), link_name) != 0) { perror(link_name); return 1; }
	signal(SIGINT, end);
	signal(SIGTERM, end);
	printf("uno-board: %s -> %s, flash to %s\n", link_name, ptsname(fd), flash_file);
	fflush(stdout);

	for (;;) {
		c = get();
		/* the bytes after the command: get parameter 1, set device 20, set device ext (its first byte) - 1,
		 * universal 4, load address 2 (word address, low byte first), program / read page 3 (size, memory type) */
		n = 0;
		if (c == 0x41) n = 1;
		if (c == 0x42) n = 20;
		if (c == 0x45) n = get() - 1;
		if (c == 0x56) n = 4;
		if (c == 0x55) n = 2;
		if (c == 0x64 || c == 0x74) n = 3;
		for (i = 0; i < n; i++) a[i] = get();
		if (c == 0x55) addr = (a[0] | a[1] << 8) * 2;
		n = a[0] << 8 | a[1];
		if (c == 0x64) for (i = 0; i < n; i++) flash[(addr + i) & 0x7FFF] = get();
		if (get() != 0x20) { put(nosync, 1); continue; }
		put(in, 1);
		if (c == 0x41) { v = a[0] == 0x81 || a[0] == 0x82 ? 4 : 3; put(&v, 1); }
		if (c == 0x56) { v = 0; put(&v, 1); }
		if (c == 0x75) put(sig, 3);
		if (c == 0x74) for (i = 0; i < n; i++) put(&flash[(addr + i) & 0x7FFF], 1);
		put(ok, 1);
		if (c == 0x51) {
			f = fopen(flash_file, "wb");
			if (f == NULL) { perror(flash_file); continue; }
			fwrite(flash, 1, sizeof flash, f);
			fclose(f);
			printf("uno-board: flash written to %s\n", flash_file);
			fflush(stdout);
		}
	}
}
