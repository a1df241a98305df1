/* Stand-in for the native half's message parts (ids, buffers, replication ids, open requests),
   its view protocol's id and argument objects and view check (ovp*), and the C++ library pieces
   the managed code calls (NativeString, NativeBuffer assignment). Layouts fit the offsets the
   managed code uses: a buffer in 8 bytes, an id in 16, an open request in 28, a view id in 20.
   Part of libamsnative.so; see the README. */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef struct { size_t length; char bytes[]; } buffer_block;
typedef struct { buffer_block *block; } onmAmsBuffer;
typedef struct { char *host; int pid; int port; } onmAmsId;
typedef struct { char *path; int flags; unsigned mode; } onmAmsOpenRequest;

/* A view of a replicated file: the file's three-word id, the view's number (0: none) and how many
   servers it holds. */
typedef struct { unsigned file[3]; unsigned number; unsigned members; } ovpViewId;
typedef struct { ovpViewId view; } ovpViewArg;
typedef struct { ovpViewId view; } onmAmsReplId;

typedef struct { char *data; } NativeString;
typedef struct { char *data; size_t size; } NativeBuffer;

onmAmsBuffer *BufferConstruct(onmAmsBuffer *buffer)
{
    buffer->block = NULL;
    return buffer;
}

void BufferClear(onmAmsBuffer *buffer)
{
    free(buffer->block);
    buffer->block = NULL;
}

void BufferDestruct(onmAmsBuffer *buffer) { BufferClear(buffer); }

onmAmsId *IdConstruct(onmAmsId *id)
{
    memset(id, 0, sizeof *id);
    return id;
}

void IdClear(onmAmsId *id)
{
    free(id->host);
    IdConstruct(id);
}

void IdDestruct(onmAmsId *id) { IdClear(id); }

void ovpInitId(ovpViewId *id) { memset(id, 0, sizeof *id); }
void ovpDtorId(ovpViewId *id) { ovpInitId(id); }

int ovpCopyId(ovpViewId *target, const ovpViewId *source)
{
    *target = *source;
    return 0;
}

void ovpInitArg(ovpViewArg *arg) { ovpInitId(&arg->view); }
void ovpDtorArg(ovpViewArg *arg) { ovpDtorId(&arg->view); }
int ovpCopyArg(ovpViewArg *target, const ovpViewArg *source) { return ovpCopyId(&target->view, &source->view); }

onmAmsReplId *ReplIdConstruct(onmAmsReplId *id)
{
    ovpInitId(&id->view);
    return id;
}

void ReplIdClear(onmAmsReplId *id) { ovpInitId(&id->view); }
void ReplIdDestruct(onmAmsReplId *id) { ovpDtorId(&id->view); }

onmAmsOpenRequest *OpenRequestConstruct(onmAmsOpenRequest *request)
{
    memset(request, 0, sizeof *request);
    return request;
}

void OpenRequestClear(onmAmsOpenRequest *request)
{
    free(request->path);
    OpenRequestConstruct(request);
}

void OpenRequestDestruct(onmAmsOpenRequest *request) { OpenRequestClear(request); }

/* The current view of each replicated file this server knows. */
enum { MAX_FILES = 64, ovpCheckViewIdCurrent = 0, ovpCheckViewIdNoView = 1 };
static struct { unsigned file[3]; unsigned number; } views[MAX_FILES];
static int view_count;
static pthread_mutex_t views_lock = PTHREAD_MUTEX_INITIALIZER;

static int find_view(const unsigned file[3])
{
    for (int i = 0; i < view_count; i++)
        if (memcmp(views[i].file, file, sizeof views[i].file) == 0)
            return i;
    return -1;
}

/* Gives the file's current view, starting its first view if it has none. */
int ovpGetViewInternal(unsigned file0, unsigned file1, unsigned file2, ovpViewArg *arg)
{
    unsigned file[3] = { file0, file1, file2 };
    pthread_mutex_lock(&views_lock);
    int i = find_view(file);
    if (i < 0 && view_count < MAX_FILES) {
        i = view_count++;
        memcpy(views[i].file, file, sizeof file);
        views[i].number = 1;
    }
    if (i >= 0) {
        memcpy(arg->view.file, file, sizeof file);
        arg->view.number = views[i].number;
        arg->view.members = 1;
    }
    pthread_mutex_unlock(&views_lock);
    return i < 0 ? -1 : 0;
}

/* 0 when the id names its file's current view. No flags are defined. */
int ovpCheckViewId(const ovpViewId *id, unsigned flags)
{
    pthread_mutex_lock(&views_lock);
    int i = find_view(id->file);
    int result = i >= 0 && id->number == views[i].number ? ovpCheckViewIdCurrent : ovpCheckViewIdNoView;
    pthread_mutex_unlock(&views_lock);
    return result;
}

NativeString *StringConstruct(NativeString *string, const char *text)
{
    string->data = strdup(text);
    return string;
}

void StringDestruct(NativeString *string)
{
    free(string->data);
    string->data = NULL;
}

const char *StringCStr(NativeString *string)
{
    return string->data != NULL ? string->data : "";
}

NativeBuffer *NativeBufferAssign(NativeBuffer *target, const NativeBuffer *source)
{
    if (target != source) {
        char *copy = malloc(source->size ? source->size : 1);
        memcpy(copy, source->data, source->size);
        free(target->data);
        target->data = copy;
        target->size = source->size;
    }
    return target;
}
