/* Stand-in for the native half's component manager (the ocm* sessions and process state), its
   process start (opiProcessInit), and the C runtime's pointer encoding and exit cleanup
   (_encode_pointer, _decode_pointer, _cexit). Part of libamsnative.so; see the README. */
#include <pthread.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* A session is an opaque block; the managed code reads its onmSessionData* at offset 52. */
enum { SESSION_SIZE = 64, SESSION_DATA_OFFSET = 52, SESSION_DATA_SIZE = 16 };

static pthread_mutex_t process_lock = PTHREAD_MUTEX_INITIALIZER;
static bool process_started, process_terminating;
static __thread void *current_session;

void opiProcessInit(void)
{
    pthread_mutex_lock(&process_lock);
    process_started = true;
    process_terminating = false;
    pthread_mutex_unlock(&process_lock);
}

void ocmProcessTermAll(void)
{
    pthread_mutex_lock(&process_lock);
    process_terminating = true;
    process_started = false;
    pthread_mutex_unlock(&process_lock);
}

bool ocmProcessTerminating(void)
{
    pthread_mutex_lock(&process_lock);
    bool terminating = process_terminating;
    pthread_mutex_unlock(&process_lock);
    return terminating;
}

void ocmThreadInit(void)
{
    /* A thread's only state here is its current session, which starts out empty. */
}

void *ocmSessionCreate(int component)
{
    pthread_mutex_lock(&process_lock);
    bool open = process_started && !process_terminating;
    pthread_mutex_unlock(&process_lock);
    if (!open)
        return NULL;
    char *session = calloc(1, SESSION_SIZE);
    void *data = calloc(1, SESSION_DATA_SIZE);
    if (session == NULL || data == NULL) {
        free(session);
        free(data);
        return NULL;
    }
    memcpy(session, &component, sizeof component);
    memcpy(session + SESSION_DATA_OFFSET, &data, sizeof data);
    return session;
}

void ocmSessionCurrentSet(void *session)
{
    current_session = session;
}

void *ocmSessionCurrentGetFunction(void)
{
    return current_session;
}

void ocmSessionDestroy(void *session)
{
    void *data;
    memcpy(&data, (char *)session + SESSION_DATA_OFFSET, sizeof data);
    if (current_session == session)
        current_session = NULL;
    free(data);
    free(session);
}

static uintptr_t pointer_cookie;
static pthread_once_t cookie_once = PTHREAD_ONCE_INIT;

static void make_cookie(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    pointer_cookie = ((uintptr_t)now.tv_nsec << 16) ^ (uintptr_t)now.tv_sec ^ (uintptr_t)&now;
}

void *_encode_pointer(void *pointer)
{
    pthread_once(&cookie_once, make_cookie);
    return (void *)((uintptr_t)pointer ^ pointer_cookie);
}

void *_decode_pointer(void *pointer)
{
    return _encode_pointer(pointer);
}

void _cexit(void)
{
    fflush(NULL);
}
