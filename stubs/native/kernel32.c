/*
 * Stand-in for the Windows kernel32.dll functions the project imports (every part maps its
 * kernel32 spellings here with dllmap). Windows is a host this machine lacks; each function does
 * the real work with Linux means:
 *   LoadLibrary/GetProcAddress/FreeLibrary   -> dlopen/dlsym/dlclose; "NAME.DLL" loads libNAME.so
 *                                               from the folder of this library
 *   SystemTimeToFileTime, FileTimeToSystemTime, DosDateTimeToFileTime, FileTimeToDosDateTime
 *                                            -> the calendar conversions (FILETIME = 100 ns ticks
 *                                               since 1601-01-01 UTC; DOS date/time bit fields)
 *   CreateMutex, CreateEvent, OpenEvent, SetEvent, WaitForSingleObject, CloseHandle
 *                                            -> named objects live in files under
 *                                               /tmp/talrivia-kernel32-<uid>/ mapped shared; every
 *                                               process holding a handle keeps a shared flock on the
 *                                               file, so a name exists while some process holds it
 *   GetVersionEx (reports Windows Server 6.1.7601 SP1), GlobalMemoryStatusEx (from sysinfo and
 *   /proc), IsWow64Process (never WOW64)
 * Handles are small positive integers; the low 32 bits of a handle argument are used.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/sysinfo.h>
#include <time.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND   2
#define ERROR_INVALID_HANDLE   6
#define ERROR_ALREADY_EXISTS 183
#define WAIT_OBJECT_0        0u
#define WAIT_TIMEOUT         0x102u
#define WAIT_FAILED          0xFFFFFFFFu
#define INFINITE             0xFFFFFFFFu

/* ---------------------------------------------------------------- libraries */

static void own_folder(char *dir, size_t size)
{
	Dl_info info;
	dir[0] = 0;
	if (dladdr((void *)own_folder, &info) && info.dli_fname) {
		const char *slash = strrchr(info.dli_fname, '/');
		if (slash && (size_t)(slash - info.dli_fname) < size) {
			memcpy(dir, info.dli_fname, slash - info.dli_fname);
			dir[slash - info.dli_fname] = 0;
		}
	}
	if (!dir[0])
		snprintf(dir, size, ".");
}

/* lib<base>.so in dir: the spelling as given, else a file whose name differs only in case */
static void *open_in(const char *dir, const char *so_name)
{
	char path[PATH_MAX + NAME_MAX + 2];
	void *h;
	DIR *d;
	struct dirent *e;

	snprintf(path, sizeof path, "%s/%s", dir, so_name);
	if ((h = dlopen(path, RTLD_NOW)) != NULL)
		return h;
	if ((d = opendir(dir)) == NULL)
		return NULL;
	while ((e = readdir(d)) != NULL) {
		if (strcasecmp(e->d_name, so_name) == 0) {
			snprintf(path, sizeof path, "%s/%s", dir, e->d_name);
			h = dlopen(path, RTLD_NOW);
			break;
		}
	}
	closedir(d);
	return h;
}

void *LoadLibrary(const char *name)
{
	char buf[PATH_MAX], dir[PATH_MAX], so_name[NAME_MAX + 1];
	char *base, *p;
	size_t n;
	void *h;

	if (!name || !*name)
		return NULL;
	snprintf(buf, sizeof buf, "%s", name);
	for (p = buf; *p; p++)
		if (*p == '\\')
			*p = '/';
	base = strrchr(buf, '/');
	if (base) {
		*base++ = 0;
		snprintf(dir, sizeof dir, "%s", buf[0] ? buf : "/");
	} else {
		base = buf;
		own_folder(dir, sizeof dir);
	}
	n = strlen(base);
	if (n > 4 && strcasecmp(base + n - 4, ".dll") == 0)
		base[n - 4] = 0;
	snprintf(so_name, sizeof so_name, "lib%s.so", base);
	if ((h = open_in(dir, so_name)) != NULL)
		return h;
	return dlopen(name, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *proc_name)
{
	if (!module || !proc_name)
		return NULL;
	return dlsym(module, proc_name);
}

int FreeLibrary(void *module)
{
	return module && dlclose(module) == 0;
}

/* ---------------------------------------------------------------- time */

typedef struct {
	uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
	uint32_t dwLowDateTime, dwHighDateTime;
} FILETIME;

#define TICKS_PER_DAY 864000000000ULL
#define DAYS_1601_TO_1970 134774LL

static int is_leap(int y)
{
	return (y % 4 == 0 && y % 100 != 0) || y % 400 == 0;
}

static int days_in_month(int y, int m)
{
	static const int d[] = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
	return m == 2 && is_leap(y) ? 29 : d[m - 1];
}

/* days since 1970-01-01 of a proleptic Gregorian date */
static int64_t days_from_civil(int64_t y, unsigned m, unsigned d)
{
	int64_t era;
	unsigned yoe, doy, doe;
	y -= m <= 2;
	era = (y >= 0 ? y : y - 399) / 400;
	yoe = (unsigned)(y - era * 400);
	doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
	doe = yoe * 365 + yoe / 4 - yoe / 100 + doy;
	return era * 146097 + (int64_t)doe - 719468;
}

static void civil_from_days(int64_t z, int *y, int *m, int *d)
{
	int64_t era;
	unsigned doe, yoe, doy, mp;
	z += 719468;
	era = (z >= 0 ? z : z - 146096) / 146097;
	doe = (unsigned)(z - era * 146097);
	yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
	doy = doe - (365 * yoe + yoe / 4 - yoe / 100);
	mp = (5 * doy + 2) / 153;
	*d = doy - (153 * mp + 2) / 5 + 1;
	*m = mp < 10 ? mp + 3 : mp - 9;
	*y = (int)(yoe + era * 400 + (*m <= 2));
}

static int fields_to_ticks(int y, int mo, int d, int h, int mi, int s, int ms, uint64_t *ticks)
{
	int64_t days;
	if (y < 1601 || y > 30827 || mo < 1 || mo > 12 || d < 1 || d > days_in_month(y, mo) ||
	    h > 23 || mi > 59 || s > 59 || ms > 999 || h < 0 || mi < 0 || s < 0 || ms < 0)
		return 0;
	days = days_from_civil(y, mo, d) + DAYS_1601_TO_1970;
	*ticks = (uint64_t)days * TICKS_PER_DAY +
		 ((uint64_t)h * 3600 + mi * 60 + s) * 10000000ULL + (uint64_t)ms * 10000ULL;
	return 1;
}

static void put_filetime(FILETIME *ft, uint64_t ticks)
{
	ft->dwLowDateTime = (uint32_t)ticks;
	ft->dwHighDateTime = (uint32_t)(ticks >> 32);
}

static uint64_t get_filetime(const FILETIME *ft)
{
	return (uint64_t)ft->dwHighDateTime << 32 | ft->dwLowDateTime;
}

int SystemTimeToFileTime(const SYSTEMTIME *st, FILETIME *ft)
{
	uint64_t ticks;
	if (!st || !ft || !fields_to_ticks(st->wYear, st->wMonth, st->wDay, st->wHour, st->wMinute,
					   st->wSecond, st->wMilliseconds, &ticks))
		return 0;
	put_filetime(ft, ticks);
	return 1;
}

int FileTimeToSystemTime(const FILETIME *ft, SYSTEMTIME *st)
{
	uint64_t ticks, rest;
	int64_t days;
	int y, m, d;
	if (!ft || !st || (ticks = get_filetime(ft)) > 0x7FFFFFFFFFFFFFFFULL)
		return 0;
	days = (int64_t)(ticks / TICKS_PER_DAY);
	rest = ticks % TICKS_PER_DAY;
	civil_from_days(days - DAYS_1601_TO_1970, &y, &m, &d);
	st->wYear = y;
	st->wMonth = m;
	st->wDay = d;
	st->wDayOfWeek = (days + 1) % 7; /* 1601-01-01 was a Monday */
	st->wHour = rest / 36000000000ULL;
	st->wMinute = rest / 600000000ULL % 60;
	st->wSecond = rest / 10000000ULL % 60;
	st->wMilliseconds = rest / 10000ULL % 1000;
	return 1;
}

int DosDateTimeToFileTime(uint16_t date, uint16_t time, FILETIME *ft)
{
	uint64_t ticks;
	if (!ft || !fields_to_ticks((date >> 9) + 1980, (date >> 5) & 15, date & 31, time >> 11,
				    (time >> 5) & 63, (time & 31) * 2, 0, &ticks))
		return 0;
	put_filetime(ft, ticks);
	return 1;
}

int FileTimeToDosDateTime(const FILETIME *ft, uint16_t *date, uint16_t *time)
{
	SYSTEMTIME st;
	if (!date || !time || !FileTimeToSystemTime(ft, &st) || st.wYear < 1980 || st.wYear > 2107)
		return 0;
	*date = (uint16_t)((st.wYear - 1980) << 9 | st.wMonth << 5 | st.wDay);
	*time = (uint16_t)(st.wHour << 11 | st.wMinute << 5 | st.wSecond / 2);
	return 1;
}

/* ---------------------------------------------------------------- handles, mutexes, events */

enum { KIND_MUTEX = 1, KIND_EVENT = 2 };

/* the object itself: in a shared file mapping when named, in process memory when not */
typedef struct {
	int kind;
	int manual_reset;
	int signalled;
	pthread_mutex_t lock;
	pthread_cond_t cond;
} K32_OBJECT;

typedef struct {
	int used;
	int fd;           /* named: the object's file, holding a shared flock; -1 when unnamed */
	char *path;       /* named: that file's path */
	K32_OBJECT *obj;
} K32_HANDLE;

#define MAX_HANDLES 1024
static K32_HANDLE handles[MAX_HANDLES];
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;

static void init_object(K32_OBJECT *o, int kind, int manual_reset, int signalled)
{
	pthread_mutexattr_t ma;
	pthread_condattr_t ca;
	memset(o, 0, sizeof *o);
	o->kind = kind;
	o->manual_reset = manual_reset;
	o->signalled = signalled;
	pthread_mutexattr_init(&ma);
	pthread_mutexattr_setpshared(&ma, PTHREAD_PROCESS_SHARED);
	pthread_mutexattr_setrobust(&ma, PTHREAD_MUTEX_ROBUST);
	pthread_mutex_init(&o->lock, &ma);
	pthread_mutexattr_destroy(&ma);
	pthread_condattr_init(&ca);
	pthread_condattr_setpshared(&ca, PTHREAD_PROCESS_SHARED);
	pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
	pthread_cond_init(&o->cond, &ca);
	pthread_condattr_destroy(&ca);
}

static void lock_object(K32_OBJECT *o)
{
	if (pthread_mutex_lock(&o->lock) == EOWNERDEAD)
		pthread_mutex_consistent(&o->lock);
}

static intptr_t new_handle(int fd, const char *path, K32_OBJECT *o)
{
	int i;
	pthread_mutex_lock(&handles_lock);
	for (i = 0; i < MAX_HANDLES; i++) {
		if (!handles[i].used) {
			handles[i].used = 1;
			handles[i].fd = fd;
			handles[i].path = path ? strdup(path) : NULL;
			handles[i].obj = o;
			pthread_mutex_unlock(&handles_lock);
			return i + 1;
		}
	}
	pthread_mutex_unlock(&handles_lock);
	return 0;
}

static K32_OBJECT *object_of(intptr_t h)
{
	uint32_t i = (uint32_t)h - 1;
	K32_OBJECT *o = NULL;
	pthread_mutex_lock(&handles_lock);
	if (i < MAX_HANDLES && handles[i].used)
		o = handles[i].obj;
	pthread_mutex_unlock(&handles_lock);
	return o;
}

/* path of a named object's file; the folder is created on first use */
static void object_path(const char *name, char *path, size_t size)
{
	char dir[64];
	size_t n;
	char *p;
	snprintf(dir, sizeof dir, "/tmp/talrivia-kernel32-%u", (unsigned)getuid());
	mkdir(dir, 0700);
	n = (size_t)snprintf(path, size, "%s/", dir);
	snprintf(path + n, size - n, "%s", name);
	for (p = path + n; *p; p++)
		if (*p == '/' || *p == '\\')
			*p = '_';
}

/* serialises creating and opening named objects across processes */
static int global_lock(void)
{
	char path[PATH_MAX];
	int fd;
	object_path(".lock", path, sizeof path);
	fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
	if (fd >= 0)
		flock(fd, LOCK_EX);
	return fd;
}

static void global_unlock(int fd)
{
	if (fd >= 0)
		close(fd); /* drops the flock */
}

/*
 * Creates (create != 0) or opens the named object. Sets *existed. Returns a handle or 0 with
 * *error set.
 */
static intptr_t named_object(const char *name, int create, int kind, int manual_reset, int signalled,
			     int *existed, int *error)
{
	char path[PATH_MAX];
	int g, fd;
	K32_OBJECT *o;
	intptr_t h;

	*existed = 0;
	*error = 0;
	object_path(name, path, sizeof path);
	g = global_lock();
	fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
	if (fd < 0) {
		global_unlock(g);
		*error = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (flock(fd, LOCK_EX | LOCK_NB) == 0) {
		/* no process holds the name: the object does not exist (or its file is stale) */
		if (!create || ftruncate(fd, sizeof(K32_OBJECT)) != 0) {
			unlink(path);
			close(fd);
			global_unlock(g);
			*error = ERROR_FILE_NOT_FOUND;
			return 0;
		}
	} else {
		*existed = 1;
	}
	o = mmap(NULL, sizeof(K32_OBJECT), PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
	if (o == MAP_FAILED) {
		close(fd);
		global_unlock(g);
		*error = ERROR_INVALID_HANDLE;
		return 0;
	}
	if (!*existed)
		init_object(o, kind, manual_reset, signalled);
	flock(fd, LOCK_SH);
	global_unlock(g);
	if (o->kind != kind || (h = new_handle(fd, path, o)) == 0) {
		munmap(o, sizeof(K32_OBJECT));
		close(fd);
		*error = ERROR_INVALID_HANDLE;
		return 0;
	}
	return h;
}

static intptr_t create_object(int kind, int manual_reset, int signalled, const char *name)
{
	int existed = 0, error = 0;
	intptr_t h = 0;
	K32_OBJECT *o;

	if (name && *name) {
		h = named_object(name, 1, kind, manual_reset, signalled, &existed, &error);
	} else if ((o = malloc(sizeof *o)) != NULL) {
		init_object(o, kind, manual_reset, signalled);
		if ((h = new_handle(-1, NULL, o)) == 0)
			free(o);
	}
	errno = h == 0 ? (error ? error : ERROR_INVALID_HANDLE) : existed ? ERROR_ALREADY_EXISTS : 0;
	return h;
}

intptr_t CreateMutex(void *attrs, int initial_owner, const char *name)
{
	(void)attrs;
	(void)initial_owner;
	return create_object(KIND_MUTEX, 0, 0, name);
}

intptr_t CreateEvent(void *attrs, int manual_reset, int initial_state, const char *name)
{
	(void)attrs;
	return create_object(KIND_EVENT, manual_reset != 0, initial_state != 0, name);
}

intptr_t OpenEvent(uint32_t access, int inherit, const char *name)
{
	int existed, error;
	intptr_t h;
	(void)access;
	(void)inherit;
	if (!name || !*name) {
		errno = ERROR_FILE_NOT_FOUND;
		return 0;
	}
	h = named_object(name, 0, KIND_EVENT, 0, 0, &existed, &error);
	errno = h ? 0 : error;
	return h;
}

int CloseHandle(intptr_t handle)
{
	uint32_t i = (uint32_t)handle - 1;
	K32_HANDLE e;
	int g;
	pthread_mutex_lock(&handles_lock);
	if (i >= MAX_HANDLES || !handles[i].used) {
		pthread_mutex_unlock(&handles_lock);
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	e = handles[i];
	handles[i].used = 0;
	pthread_mutex_unlock(&handles_lock);
	if (e.fd >= 0) {
		/* the last handle anywhere removes the name's file */
		g = global_lock();
		if (flock(e.fd, LOCK_EX | LOCK_NB) == 0 && e.path)
			unlink(e.path);
		munmap(e.obj, sizeof(K32_OBJECT));
		close(e.fd); /* drops this handle's hold on the name */
		global_unlock(g);
		free(e.path);
	} else {
		pthread_mutex_destroy(&e.obj->lock);
		pthread_cond_destroy(&e.obj->cond);
		free(e.obj);
	}
	return 1;
}

int SetEvent(intptr_t handle)
{
	K32_OBJECT *o = object_of(handle);
	if (!o || o->kind != KIND_EVENT) {
		errno = ERROR_INVALID_HANDLE;
		return 0;
	}
	lock_object(o);
	o->signalled = 1;
	pthread_cond_broadcast(&o->cond);
	pthread_mutex_unlock(&o->lock);
	return 1;
}

uint32_t WaitForSingleObject(intptr_t handle, uint32_t ms)
{
	K32_OBJECT *o = object_of(handle);
	struct timespec until;
	uint32_t result = WAIT_OBJECT_0;
	int rc;

	if (!o || o->kind != KIND_EVENT) {
		errno = ERROR_INVALID_HANDLE;
		return WAIT_FAILED;
	}
	clock_gettime(CLOCK_MONOTONIC, &until);
	until.tv_sec += ms / 1000;
	until.tv_nsec += (long)(ms % 1000) * 1000000L;
	if (until.tv_nsec >= 1000000000L) {
		until.tv_sec++;
		until.tv_nsec -= 1000000000L;
	}
	lock_object(o);
	while (!o->signalled) {
		if (ms == 0) {
			result = WAIT_TIMEOUT;
			break;
		}
		rc = ms == INFINITE ? pthread_cond_wait(&o->cond, &o->lock)
				    : pthread_cond_timedwait(&o->cond, &o->lock, &until);
		if (rc == EOWNERDEAD)
			pthread_mutex_consistent(&o->lock);
		else if (rc == ETIMEDOUT && !o->signalled) {
			result = WAIT_TIMEOUT;
			break;
		}
	}
	if (result == WAIT_OBJECT_0 && !o->manual_reset)
		o->signalled = 0; /* an auto-reset event lets one waiter through */
	pthread_mutex_unlock(&o->lock);
	return result;
}

/* ---------------------------------------------------------------- system information */

/*
 * OSVERSIONINFOEX as the caller's CharSet.Auto marshals here (char szCSDVersion[128]): 156 bytes,
 * which dwOSVersionInfoSize must give.
 */
int GetVersionEx(void *info)
{
	static const char csd[] = "Service Pack 1";
	unsigned char *p = info;
	int32_t v[5];
	uint16_t w[3];

	if (!p || *(int32_t *)p != 156) {
		errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
		return 0;
	}
	v[0] = 156; v[1] = 6; v[2] = 1; v[3] = 7601; v[4] = 2; /* VER_PLATFORM_WIN32_NT */
	memcpy(p, v, sizeof v);
	p += sizeof v;
	memset(p, 0, 128);
	memcpy(p, csd, sizeof csd);
	p += 128;
	w[0] = 1; w[1] = 0; w[2] = 0;  /* service pack 1.0, no suite bits */
	memcpy(p, w, sizeof w);
	p[6] = 3;                      /* VER_NT_SERVER */
	p[7] = 0;
	return 1;
}

typedef struct {
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual,
		ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* a "Name:   N kB" line of a /proc file, in bytes; 0 when absent */
static uint64_t proc_kb(const char *file, const char *key)
{
	char line[256];
	size_t n = strlen(key);
	uint64_t v = 0;
	FILE *f = fopen(file, "r");
	if (!f)
		return 0;
	while (fgets(line, sizeof line, f))
		if (strncmp(line, key, n) == 0 && line[n] == ':') {
			v = strtoull(line + n + 1, NULL, 10) * 1024;
			break;
		}
	fclose(f);
	return v;
}

int GlobalMemoryStatusEx(MEMORYSTATUSEX *m)
{
	struct sysinfo si;
	uint64_t unit, avail, vm_size;
	if (!m || m->dwLength != sizeof(MEMORYSTATUSEX)) {
		errno = 87; /* ERROR_INVALID_PARAMETER */
		return 0;
	}
	if (sysinfo(&si) != 0)
		return 0;
	unit = si.mem_unit ? si.mem_unit : 1;
	m->ullTotalPhys = (uint64_t)si.totalram * unit;
	avail = proc_kb("/proc/meminfo", "MemAvailable");
	m->ullAvailPhys = avail ? avail : ((uint64_t)si.freeram + si.bufferram) * unit;
	m->ullTotalPageFile = m->ullTotalPhys + (uint64_t)si.totalswap * unit;
	m->ullAvailPageFile = m->ullAvailPhys + (uint64_t)si.freeswap * unit;
	m->ullTotalVirtual = sizeof(void *) == 8 ? 0x7FFFFFFE0000ULL : 0x7FFE0000ULL;
	vm_size = proc_kb("/proc/self/status", "VmSize");
	m->ullAvailVirtual = vm_size < m->ullTotalVirtual ? m->ullTotalVirtual - vm_size : 0;
	m->ullAvailExtendedVirtual = 0;
	m->dwMemoryLoad = m->ullTotalPhys ?
		(uint32_t)((m->ullTotalPhys - m->ullAvailPhys) * 100 / m->ullTotalPhys) : 0;
	return 1;
}

int IsWow64Process(intptr_t process, int *wow64)
{
	(void)process;
	if (!wow64)
		return 0;
	*wow64 = 0;
	return 1;
}
