/* Stand-in for the Windows and C++ runtime calls the native half makes: critical sections (a
   recursive pthread mutex), semaphore handles and their waits (a table of small handle numbers,
   of which only the low 32 bits are read), GetLastError, SetCurrentDirectoryW, the thread message
   queue (no windows exist, so nothing is dispatched to a window procedure), operator new and
   delete, and the invalid-parameter handler. Part of libamsnative.so; see the README. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>
#include <unistd.h>

enum {
    ERROR_FILE_NOT_FOUND = 2, ERROR_PATH_NOT_FOUND = 3, ERROR_ACCESS_DENIED = 5, ERROR_INVALID_HANDLE = 6,
    ERROR_INVALID_PARAMETER = 87, ERROR_TOO_MANY_POSTS = 298, ERROR_INVALID_WINDOW_HANDLE = 1400
};
enum { WAIT_OBJECT_0 = 0, WAIT_TIMEOUT = 258, WAIT_FAILED = -1, INFINITE = -1, WM_QUIT = 0x0012 };

static __thread unsigned last_error;

unsigned GetLastError(void) { return last_error; }

void *new(unsigned size) { return malloc(size); }
void delete(void *memory) { free(memory); }

void _invalid_parameter_noinfo(void)
{
    errno = EINVAL;
}

void InitializeCriticalSection(pthread_mutex_t *section)
{
    pthread_mutexattr_t attributes;
    pthread_mutexattr_init(&attributes);
    pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(section, &attributes);
    pthread_mutexattr_destroy(&attributes);
}

void EnterCriticalSection(pthread_mutex_t *section) { pthread_mutex_lock(section); }
void LeaveCriticalSection(pthread_mutex_t *section) { pthread_mutex_unlock(section); }
void DeleteCriticalSection(pthread_mutex_t *section) { pthread_mutex_destroy(section); }

/* Semaphores; handle n*4 is slot n-1. */
enum { MAX_HANDLES = 256 };
static struct { int used; int count; int maximum; } handles[MAX_HANDLES];
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t handles_changed = PTHREAD_COND_INITIALIZER;

static int slot_of(void *handle)
{
    uint32_t value = (uint32_t)(uintptr_t)handle;
    int slot = (int)(value / 4) - 1;
    if (value % 4 != 0 || slot < 0 || slot >= MAX_HANDLES || !handles[slot].used) {
        last_error = ERROR_INVALID_HANDLE;
        return -1;
    }
    return slot;
}

void *CreateSemaphoreW(void *attributes, int initial, int maximum, const uint16_t *name)
{
    if (maximum <= 0 || initial < 0 || initial > maximum) {
        last_error = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    void *handle = NULL;
    pthread_mutex_lock(&handles_lock);
    for (int slot = 0; slot < MAX_HANDLES && handle == NULL; slot++)
        if (!handles[slot].used) {
            handles[slot].used = 1;
            handles[slot].count = initial;
            handles[slot].maximum = maximum;
            handle = (void *)(uintptr_t)((slot + 1) * 4);
        }
    pthread_mutex_unlock(&handles_lock);
    return handle;
}

int ReleaseSemaphore(void *handle, int count, int *previous)
{
    int released = 0;
    pthread_mutex_lock(&handles_lock);
    int slot = slot_of(handle);
    if (slot >= 0 && (count <= 0 || count > handles[slot].maximum - handles[slot].count))
        last_error = count <= 0 ? ERROR_INVALID_PARAMETER : ERROR_TOO_MANY_POSTS;
    else if (slot >= 0) {
        if (previous != NULL)
            *previous = handles[slot].count;
        handles[slot].count += count;
        released = 1;
        pthread_cond_broadcast(&handles_changed);
    }
    pthread_mutex_unlock(&handles_lock);
    return released;
}

unsigned WaitForSingleObject(void *handle, unsigned milliseconds)
{
    struct timespec deadline;
    clock_gettime(CLOCK_REALTIME, &deadline);
    deadline.tv_sec += milliseconds / 1000;
    deadline.tv_nsec += (long)(milliseconds % 1000) * 1000000;
    if (deadline.tv_nsec >= 1000000000) {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000;
    }
    unsigned result = WAIT_TIMEOUT;
    pthread_mutex_lock(&handles_lock);
    for (;;) {
        int slot = slot_of(handle);
        if (slot < 0) {
            result = WAIT_FAILED;
            break;
        }
        if (handles[slot].count > 0) {
            handles[slot].count--;
            result = WAIT_OBJECT_0;
            break;
        }
        if (milliseconds == (unsigned)INFINITE)
            pthread_cond_wait(&handles_changed, &handles_lock);
        else if (pthread_cond_timedwait(&handles_changed, &handles_lock, &deadline) == ETIMEDOUT)
            break;
    }
    pthread_mutex_unlock(&handles_lock);
    return result;
}

int CloseHandle(void *handle)
{
    pthread_mutex_lock(&handles_lock);
    int slot = slot_of(handle);
    if (slot >= 0)
        handles[slot].used = 0;
    pthread_cond_broadcast(&handles_changed);
    pthread_mutex_unlock(&handles_lock);
    return slot >= 0;
}

/* The UTF-16 path is made UTF-8 for chdir. */
int SetCurrentDirectoryW(const uint16_t *path)
{
    size_t length = 0;
    while (path[length] != 0)
        length++;
    char *utf8 = malloc(length * 3 + 1), *out = utf8;
    for (size_t i = 0; i < length; i++) {
        uint32_t c = path[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length && path[i + 1] >= 0xDC00 && path[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (path[++i] - 0xDC00);
        if (c < 0x80)
            *out++ = (char)c;
        else if (c < 0x800) {
            *out++ = (char)(0xC0 | c >> 6);
            *out++ = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            *out++ = (char)(0xE0 | c >> 12);
            *out++ = (char)(0x80 | (c >> 6 & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        } else {
            *out++ = (char)(0xF0 | c >> 18);
            *out++ = (char)(0x80 | (c >> 12 & 0x3F));
            *out++ = (char)(0x80 | (c >> 6 & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *out = '\0';
    int changed = chdir(utf8) == 0;
    if (!changed)
        last_error = errno == ENOENT ? ERROR_FILE_NOT_FOUND : errno == ENOTDIR ? ERROR_PATH_NOT_FOUND : ERROR_ACCESS_DENIED;
    free(utf8);
    return changed;
}

/* The thread's message queue. */
typedef struct { void *hwnd; uint32_t message; uintptr_t wParam; intptr_t lParam; uint32_t time; int32_t x, y; } MSG;
typedef struct queued { MSG msg; struct queued *next; } queued;
static __thread queued *queue_head, *queue_tail;

static void post(uint32_t message, uintptr_t wParam, intptr_t lParam)
{
    queued *item = calloc(1, sizeof *item);
    item->msg.message = message;
    item->msg.wParam = wParam;
    item->msg.lParam = lParam;
    item->msg.time = (uint32_t)(clock() / (CLOCKS_PER_SEC / 1000));
    if (queue_tail != NULL)
        queue_tail->next = item;
    else
        queue_head = item;
    queue_tail = item;
}

/* Only the thread's own queue (a null window) can be posted to: there are no windows. */
int PostMessageW(void *hwnd, unsigned message, unsigned wParam, int lParam)
{
    if (hwnd != NULL) {
        last_error = ERROR_INVALID_WINDOW_HANDLE;
        return 0;
    }
    post(message, wParam, lParam);
    return 1;
}

void PostQuitMessage(int exit_code)
{
    post(WM_QUIT, (uintptr_t)exit_code, 0);
}

/* The first message in the filter's range (all when both bounds are 0); 0 for WM_QUIT. The queue
   is filled by this thread only, so an empty one has nothing to wait for and fails. */
int GetMessageW(MSG *msg, void *hwnd, unsigned filter_min, unsigned filter_max)
{
    queued **link = &queue_head, *previous = NULL;
    while (*link != NULL && (filter_min | filter_max) != 0 && (*link)->msg.message != WM_QUIT
           && ((*link)->msg.message < filter_min || (*link)->msg.message > filter_max)) {
        previous = *link;
        link = &(*link)->next;
    }
    if (hwnd != NULL || *link == NULL) {
        last_error = hwnd != NULL ? ERROR_INVALID_WINDOW_HANDLE : ERROR_INVALID_PARAMETER;
        return -1;
    }
    queued *item = *link;
    *link = item->next;
    if (queue_tail == item)
        queue_tail = previous;
    *msg = item->msg;
    free(item);
    return msg->message == WM_QUIT ? 0 : 1;
}

/* A message for no window reaches no window procedure; the result is 0. */
int DispatchMessageW(const MSG *msg)
{
    return 0;
}
