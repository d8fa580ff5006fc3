/* Stand-in for the real THS transmitter (which these machines lack), for testing and trying UI01.
 * LD_PRELOAD shim for pseudo-terminals, which refuse what Mono's SerialPort asks of a real port:
 * the modem-line ioctls (RTS/DTR) succeed on a remembered line state, and a parity setting
 * (refused by the kernel with EINVAL) is accepted and dropped, as a pty has no parity bits.
 * gcc -shared -fPIC -o stubs/ptymodem.so stubs/ptymodem.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;

int ioctl(int fd, unsigned long req, ...)
{
	static int (*real)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, req);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real)
		real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int r = real(fd, req, arg);
	if (r != -1 || errno != ENOTTY)
		return r;
	if (req != TIOCMGET && req != TIOCMSET && req != TIOCMBIS && req != TIOCMBIC)
		return r;
	if (!isatty(fd)) {
		errno = ENOTTY;
		return -1;
	}
	int *v = arg;
	const int in = TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
	if (req == TIOCMGET)
		*v = lines;
	else if (req == TIOCMSET)
		lines = (*v & ~in) | in;
	else if (req == TIOCMBIS)
		lines |= *v & ~in;
	else
		lines &= ~(*v & ~in);
	return 0;
}

int tcsetattr(int fd, int act, const struct termios *t)
{
	static int (*real)(int, int, const struct termios *);
	if (!real)
		real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
	int r = real(fd, act, t);
	if (r != -1 || errno != EINVAL || !(t->c_cflag & PARENB) || !isatty(fd))
		return r;
	struct termios c = *t;
	c.c_cflag &= ~(PARENB | PARODD | CMSPAR);
	return real(fd, act, &c);
}
