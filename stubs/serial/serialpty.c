/*
 * RS-232C ポート（COMn）の代わり: socat の pty を COMn として使うための LD_PRELOAD ライブラリ。
 *
 * Mono の SerialPort（libMonoPosixHelper）が pty に対して困ることを二つだけ補う。
 *  1. モデム制御線の ioctl（TIOCMGET / TIOCMSET / TIOCMBIS / TIOCMBIC）は pty では ENOTTY になり、
 *     SerialPort.Open が例外になる。pty のスレーブに限り、線の状態を手元に持って成功させる。
 *  2. 本来の COM ポートは、別のスレッドがハンドルを閉じると待っている読込みが失敗で戻る
 *     （ClsUart.SetCancelRegistration のタイムアウトはこれに頼る）。Mono の読込みは poll で待つので、
 *     pty のスレーブを待つ poll に eventfd を足しておき、その fd の close で起こして POLLNVAL を返す。
 * pty のスレーブ以外の fd には何もしないので、ほかのプロセス（dotnet, gcc, socat, bash）には影響しない。
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <sys/eventfd.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>

#define MAX_FD 1024

/* poll で pty を待っているスレッド */
struct waiter
{
	int fd;
	int efd;
	int closed;
	struct waiter *next;
};

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static struct waiter *g_waiters;
static int g_modem[MAX_FD];	/* fd ごとのモデム制御線（TIOCM_*） */

/* fork の間はロックを持ち、子では待ち合わせの一覧を空にする（子の close がロックで止まらないように） */
static void fork_prepare(void) { pthread_mutex_lock(&g_lock); }
static void fork_parent(void) { pthread_mutex_unlock(&g_lock); }
static void fork_child(void)
{
	pthread_mutex_init(&g_lock, NULL);
	g_waiters = NULL;
}

__attribute__((constructor)) static void serialpty_init(void)
{
	pthread_atfork(fork_prepare, fork_parent, fork_child);
}

/* UNIX98 pty のスレーブ（/dev/pts/N、メジャー番号 136〜143）か */
static int is_pty_slave(int fd)
{
	struct stat st;
	if (fd < 0 || fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
	{
		return 0;
	}
	return major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int ret;
	int err;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
	{
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	}
	ret = real_ioctl(fd, request, arg);
	err = errno;
	if (ret == -1 && (err == ENOTTY || err == EINVAL) && fd < MAX_FD && arg != NULL
		&& (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
		&& is_pty_slave(fd))
	{
		int *bits = (int *)arg;
		pthread_mutex_lock(&g_lock);
		if (request == TIOCMGET) *bits = g_modem[fd];
		else if (request == TIOCMSET) g_modem[fd] = *bits;
		else if (request == TIOCMBIS) g_modem[fd] |= *bits;
		else g_modem[fd] &= ~*bits;
		pthread_mutex_unlock(&g_lock);
		return 0;
	}
	errno = err;
	return ret;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
	static int (*real_poll)(struct pollfd *, nfds_t, int);
	struct waiter w;
	struct waiter **pp;
	int ret;
	int err;

	if (!real_poll)
	{
		real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
	}
	/* Mono の poll_serial は1個の fd で待つ。それ以外はそのまま */
	if (nfds != 1 || !is_pty_slave(fds[0].fd))
	{
		return real_poll(fds, nfds, timeout);
	}
	w.fd = fds[0].fd;
	w.efd = eventfd(0, EFD_CLOEXEC);
	w.closed = 0;
	if (w.efd < 0)
	{
		return real_poll(fds, nfds, timeout);
	}
	pthread_mutex_lock(&g_lock);
	w.next = g_waiters;
	g_waiters = &w;
	pthread_mutex_unlock(&g_lock);

	{
		struct pollfd pf[2];
		pf[0] = fds[0];
		pf[1].fd = w.efd;
		pf[1].events = POLLIN;
		pf[1].revents = 0;
		ret = real_poll(pf, 2, timeout);
		err = errno;
		fds[0].revents = pf[0].revents;
	}

	pthread_mutex_lock(&g_lock);
	for (pp = &g_waiters; *pp; pp = &(*pp)->next)
	{
		if (*pp == &w)
		{
			*pp = w.next;
			break;
		}
	}
	pthread_mutex_unlock(&g_lock);
	close(w.efd);

	if (w.closed)
	{
		/* 待っている間に別のスレッドが閉じた */
		fds[0].revents = POLLNVAL;
		return 1;
	}
	if (ret > 0)
	{
		ret = fds[0].revents ? 1 : 0;
	}
	errno = err;
	return ret;
}

int close(int fd)
{
	static int (*real_close)(int);
	struct waiter *w;

	if (!real_close)
	{
		real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
	}
	pthread_mutex_lock(&g_lock);
	for (w = g_waiters; w; w = w->next)
	{
		if (w->fd == fd && !w->closed)
		{
			w->closed = 1;
			eventfd_write(w->efd, 1);
		}
	}
	pthread_mutex_unlock(&g_lock);
	return real_close(fd);
}
