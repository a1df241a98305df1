/* Stand-in for the native half's hash table (ost_*), its socket object (Socket*), its logging
   (syslog, written to stderr) and its check for a running AMS on a host. The AMS port is the
   AMS_PORT setting, 6800 when unset. Part of libamsnative.so; see the README. */
#include <arpa/inet.h>
#include <netdb.h>
#include <netinet/in.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <unistd.h>

typedef int (*ost_compare)(const void *key1, const void *key2);
typedef unsigned (*ost_hash)(const void *key, unsigned modulus);
typedef struct ost_entry { char *key; char *value; struct ost_entry *next; } ost_entry;
typedef struct { unsigned size; ost_compare compare; ost_hash hash; ost_entry *buckets[]; } ost_table;

typedef struct { int fd; } onmAmsSocket;   /* within the 12 bytes before CMyAmsSocket's tag */
enum { HOST_NAME_BUFFER_SIZE = 256 };

/* A table of size buckets; keys are compared and hashed by the functions it is given. */
ost_table *ost_new_table(unsigned size, ost_compare compare, ost_hash hash)
{
    ost_table *table = calloc(1, sizeof *table + size * sizeof(ost_entry *));
    table->size = size;
    table->compare = compare;
    table->hash = hash;
    return table;
}

static ost_entry **slot_of(ost_table *table, const char *key)
{
    ost_entry **slot = &table->buckets[table->hash(key, table->size)];
    while (*slot != NULL && table->compare(key, (*slot)->key) != 0)
        slot = &(*slot)->next;
    return slot;
}

/* 0 once stored; -1 when the key is already there. */
int ost_insert(ost_table *table, char *key, char *value)
{
    ost_entry **slot = slot_of(table, key);
    if (*slot != NULL)
        return -1;
    ost_entry *entry = malloc(sizeof *entry);
    entry->key = key;
    entry->value = value;
    entry->next = NULL;
    *slot = entry;
    return 0;
}

int ost_lookup(ost_table *table, char *key, char **value)
{
    ost_entry *entry = *slot_of(table, key);
    if (entry == NULL)
        return -1;
    *value = entry->value;
    return 0;
}

/* Hands back where the key's value is kept, so it can be replaced. */
int ost_find(ost_table *table, char *key, char ***value)
{
    ost_entry *entry = *slot_of(table, key);
    if (entry == NULL)
        return -1;
    *value = &entry->value;
    return 0;
}

/* Takes out the entry of *key, or any entry when *key is null, and hands back its key and value. */
int ost_delete(ost_table *table, char **key, char **value)
{
    ost_entry **slot = NULL;
    if (*key != NULL)
        slot = slot_of(table, *key);
    else
        for (unsigned i = 0; i < table->size && slot == NULL; i++)
            if (table->buckets[i] != NULL)
                slot = &table->buckets[i];
    if (slot == NULL || *slot == NULL)
        return -1;
    ost_entry *entry = *slot;
    *slot = entry->next;
    *key = entry->key;
    *value = entry->value;
    free(entry);
    return 0;
}

/* Frees the table; the keys and values belong to its user. */
void ost_free_table(ost_table *table)
{
    for (unsigned i = 0; i < table->size; i++)
        while (table->buckets[i] != NULL) {
            ost_entry *entry = table->buckets[i];
            table->buckets[i] = entry->next;
            free(entry);
        }
    free(table);
}

onmAmsSocket *SocketConstruct(onmAmsSocket *ams_socket, unsigned fd)
{
    ams_socket->fd = (int)fd;
    return ams_socket;
}

unsigned SocketGetHandle(onmAmsSocket *ams_socket)
{
    return (unsigned)ams_socket->fd;
}

/* The peer's address, written into the caller's host name buffer; null when there is no peer. */
char *SocketGetPeerInfo(onmAmsSocket *ams_socket, char *host_buf)
{
    struct sockaddr_storage address;
    socklen_t length = sizeof address;
    if (getpeername(ams_socket->fd, (struct sockaddr *)&address, &length) != 0)
        return NULL;
    if (getnameinfo((struct sockaddr *)&address, length, host_buf, HOST_NAME_BUFFER_SIZE, NULL, 0, NI_NUMERICHOST) != 0)
        return NULL;
    return host_buf;
}

void syslog(int priority, const char *message)
{
    fprintf(stderr, "amsDLL[%d]: %s\n", priority, message);
}

/* True when something accepts connections on the host's AMS port. */
int onmAmsIsCurrentlyRunning(const char *host)
{
    const char *port = getenv("AMS_PORT");
    struct addrinfo hints = { .ai_socktype = SOCK_STREAM }, *addresses, *a;
    int running = 0;
    if (getaddrinfo(host, port != NULL ? port : "6800", &hints, &addresses) != 0)
        return 0;
    for (a = addresses; a != NULL && !running; a = a->ai_next) {
        int fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd < 0)
            continue;
        running = connect(fd, a->ai_addr, a->ai_addrlen) == 0;
        close(fd);
    }
    freeaddrinfo(addresses);
    return running;
}
