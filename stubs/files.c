/* Stand-in for the native half's local file layer (onmLocal*, onmOpen, onmClose), its error
   objects (Error*, onmGetLastError), memory and string helpers, and the file request messages'
   constructors. Files are this machine's POSIX files; open flags and modes are this host's.
   Part of libamsnative.so; see the README. */
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum { onmErrorNone, onmErrorSystem, onmErrorReplication };
enum { onmDoesNotExist, onmExists };

typedef struct { int type; int code; } onmError;
typedef struct { int fd; } onmFile;                   /* an onmFileDesc and an onmFileBase */
typedef struct { char *path; } onmAmsRemoveRequest;   /* 12 bytes in the message */
typedef struct { char *old_path; char *new_path; } onmAmsRenameRequest;
typedef struct { char *path; } onmAmsExistsRequest;

/* The error of the thread's last failed file call. */
static __thread int last_errno;

static int failed(void)
{
    last_errno = errno;
    return -1;
}

void *AllocateMemory(unsigned size) { return malloc(size); }
void FreeMemory(void *memory) { free(memory); }
void FreeString(void *string) { free(string); }
char *oo_strdup(const char *string) { return string ? strdup(string) : NULL; }

void ErrorClear(onmError *error)
{
    error->type = onmErrorNone;
    error->code = 0;
}

onmError *ErrorConstruct(onmError *error)
{
    ErrorClear(error);
    return error;
}

void ErrorSet(onmError *error, int type, int code)
{
    error->type = type;
    error->code = code;
}

int ErrorGetType(onmError *error) { return error->type; }
int ErrorGetCode(onmError *error) { return error->code; }

void onmGetLastError(onmError *error)
{
    ErrorSet(error, onmErrorSystem, last_errno);
}

int onmLocalRemove(const char *path)
{
    return remove(path) == 0 ? 0 : failed();
}

int onmLocalRename(const char *old_path, const char *new_path)
{
    return rename(old_path, new_path) == 0 ? 0 : failed();
}

int onmLocalExists(const char *path)
{
    struct stat status;
    if (stat(path, &status) == 0)
        return onmExists;
    failed();
    return onmDoesNotExist;
}

static onmFile *open_file(const char *path, int flags, unsigned mode)
{
    int fd = open(path, flags, mode);
    if (fd < 0) {
        failed();
        return NULL;
    }
    onmFile *file = malloc(sizeof *file);
    file->fd = fd;
    return file;
}

onmFile *onmLocalFileOpen(const char *path, int flags, unsigned mode, onmError *error)
{
    onmFile *file = open_file(path, flags, mode);
    if (file == NULL)
        onmGetLastError(error);
    else
        ErrorClear(error);
    return file;
}

void *onmLocalOpenDir(const char *path)
{
    DIR *dir = opendir(path);
    if (dir == NULL)
        failed();
    return dir;
}

/* Only this host is served: a remote data server is not stood in for. */
static int is_this_host(const char *host)
{
    char name[256];
    if (host == NULL || host[0] == '\0' || strcmp(host, "localhost") == 0)
        return 1;
    return gethostname(name, sizeof name) == 0 && strcmp(host, name) == 0;
}

onmFile *onmOpen(const char *host, const char *path, int flags, unsigned mode)
{
    if (!is_this_host(host)) {
        last_errno = EHOSTUNREACH;
        return NULL;
    }
    return open_file(path, flags, mode);
}

int onmClose(onmFile *file, unsigned char option)
{
    int result = close(file->fd) == 0 ? 0 : failed();
    free(file);
    return result;
}

onmAmsRemoveRequest *RemoveRequestConstruct(onmAmsRemoveRequest *request)
{
    request->path = NULL;
    return request;
}

void RemoveRequestDestruct(onmAmsRemoveRequest *request)
{
    free(request->path);
    request->path = NULL;
}

onmAmsRenameRequest *RenameRequestConstruct(onmAmsRenameRequest *request)
{
    request->old_path = NULL;
    request->new_path = NULL;
    return request;
}

void RenameRequestDestruct(onmAmsRenameRequest *request)
{
    free(request->old_path);
    free(request->new_path);
    RenameRequestConstruct(request);
}

onmAmsExistsRequest *ExistsRequestConstruct(onmAmsExistsRequest *request)
{
    request->path = NULL;
    return request;
}

void ExistsRequestDestruct(onmAmsExistsRequest *request)
{
    free(request->path);
    request->path = NULL;
}
