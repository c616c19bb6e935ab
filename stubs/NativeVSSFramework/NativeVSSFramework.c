/* Stand-in of the native VSS sound engine (NativeVSSFramework). It plays no sound: it keeps the engine's state for
 * real (user parameters, banks, contexts, actors, listeners, variables, exposed parameters, the live link) and
 * reports each call it receives, with its arguments and result, through the registered log callback (tag "VSS",
 * Debug level; failures at Error level). */
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define INVALID_ID 0xFFFFFFFFFFFFFFFFULL
#define INVALID_BANK 0xFFFFFFFFu
#define ELAPSED_PLAYBACK_DURATION 1ULL

enum { LOG_DEBUG = 0, LOG_INFO, LOG_WARNING, LOG_ERROR, LOG_FATAL };
enum { KIND_BANK, KIND_CONTEXT, KIND_ACTOR, KIND_LISTENER };
static const char *const s_kindNames[] = { "bank", "context", "actor", "listener" };

typedef void (*LogFunc)(const char *tag, int level, const char *message);
typedef void *(*OpenFileFunc)(const char *name, int mode);
typedef void (*HandleFunc)(void *handle);
typedef int (*IoFunc)(void *handle, void *buffer, uint32_t size);
typedef int (*SeekFunc)(void *file, int offset, int mode);
typedef int (*QueryFunc)(void *file);
typedef void *(*CreateFunc)(void);
typedef int32_t (*ListenFunc)(void *listener, const char *host, int port);
typedef void *(*AcceptFunc)(void *listener);
typedef int32_t (*IsConnectedFunc)(void *client);

typedef struct Entry
{
    char name[128];
    char value[128];
    uint64_t mask;
    struct Entry *next;
} Entry;

typedef struct Object
{
    uint64_t id;
    int kind;
    uint64_t context;
    char label[256];
    float position[3];
    float direction[3];
    float up[3];
    float velocity[3];
    double actionStartMs;
    Entry *variables;
    Entry *exposed;
    struct Object *next;
} Object;

typedef struct Parameter
{
    int definition;
    int type;
    char value[256];
} Parameter;

/* The user parameters: definitions and types as VssUserParameterDefinition and VssUserParameterType. */
static Parameter s_parameters[] =
{
    { 1, 0, "" },      /* setup bank path */
    { 2, 0, "" },      /* platform profile */
    { 3, 1, "0.343" }, /* speed of sound, m/ms */
    { 4, 2, "20" },    /* driver output buffer, ms */
    { 5, 2, "10" },    /* update thread period, ms */
    { 6, 2, "48000" }, /* mixing sample rate, Hz */
    { 7, 3, "true" },  /* enabled */
};
#define PARAMETER_COUNT ((int)(sizeof(s_parameters) / sizeof(s_parameters[0])))

static LogFunc s_log;
static OpenFileFunc s_fileOpen;
static HandleFunc s_fileClose;
static IoFunc s_fileRead;
static IoFunc s_fileWrite;
static SeekFunc s_fileSeek;
static QueryFunc s_fileTell;
static QueryFunc s_fileSize;
static CreateFunc s_tcpListenerCreate;
static HandleFunc s_tcpListenerDestroy;
static ListenFunc s_tcpListenerListen;
static AcceptFunc s_tcpListenerAccept;
static HandleFunc s_tcpClientClose;
static IsConnectedFunc s_tcpClientIsConnected;
static IoFunc s_tcpClientRead;
static IoFunc s_tcpClientWrite;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static Object *s_objects;
static uint64_t s_nextId = 1;
static uint64_t s_nextPlayingId = 1;
static uint32_t s_nextBankId = 1;
static uint64_t s_frame;
static int s_enabled = 1;
static int s_suspended;

static void *s_liveListener;
static void *s_liveClient;
static volatile int s_liveRunning;
static pthread_t s_liveThread;

static void report(int level, const char *format, ...)
{
    char message[1024];
    va_list args;
    va_start(args, format);
    vsnprintf(message, sizeof(message), format, args);
    va_end(args);
    if (s_log)
    {
        s_log("VSS", level, message);
    }
}

static double now_ms(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return now.tv_sec * 1000.0 + now.tv_nsec / 1000000.0;
}

static const char *text(const char *value)
{
    return value ? value : "(null)";
}

static Object *find(uint64_t id, int kind)
{
    for (Object *object = s_objects; object; object = object->next)
    {
        if (object->id == id && object->kind == kind)
        {
            return object;
        }
    }
    return NULL;
}

static Object *add(uint64_t id, int kind, uint64_t context, const char *label)
{
    Object *object = calloc(1, sizeof(Object));
    object->id = id;
    object->kind = kind;
    object->context = context;
    object->actionStartMs = -1;
    snprintf(object->label, sizeof(object->label), "%s", text(label));
    object->next = s_objects;
    s_objects = object;
    return object;
}

static void free_entries(Entry *entry)
{
    while (entry)
    {
        Entry *next = entry->next;
        free(entry);
        entry = next;
    }
}

/* Forgets the object, and with a context every object in it; an unknown one is reported as a failure. */
static void forget(const char *call, uint64_t id, int kind)
{
    int found = 0;
    for (Object **link = &s_objects; *link;)
    {
        Object *object = *link;
        if ((object->id == id && object->kind == kind) || (kind == KIND_CONTEXT && object->context == id))
        {
            found |= object->id == id;
            *link = object->next;
            free_entries(object->variables);
            free_entries(object->exposed);
            free(object);
        }
        else
        {
            link = &object->next;
        }
    }
    if (found)
    {
        report(LOG_DEBUG, "%s(%llu)", call, (unsigned long long)id);
    }
    else
    {
        report(LOG_ERROR, "%s(%llu): unknown %s", call, (unsigned long long)id, s_kindNames[kind]);
    }
}

static Entry *entry(Entry **list, const char *name, int create)
{
    for (Entry *item = *list; item; item = item->next)
    {
        if (strcmp(item->name, name) == 0)
        {
            return item;
        }
    }
    if (!create)
    {
        return NULL;
    }
    Entry *item = calloc(1, sizeof(Entry));
    snprintf(item->name, sizeof(item->name), "%s", name);
    item->next = *list;
    *list = item;
    return item;
}

/* The object of that id and kind; an unknown one is reported as a failure of the call. */
static Object *known(const char *call, uint64_t id, int kind)
{
    Object *object = find(id, kind);
    if (!object)
    {
        report(LOG_ERROR, "%s: unknown %s %llu", call, s_kindNames[kind], (unsigned long long)id);
    }
    return object;
}

static void set_vector(float *vector, float x, float y, float z)
{
    vector[0] = x;
    vector[1] = y;
    vector[2] = z;
}

static uint32_t load_bank(const char *path)
{
    void *file = s_fileOpen ? s_fileOpen(path, 0) : NULL;
    if (!file)
    {
        report(LOG_ERROR, "LoadDataBank(%s): can't open the file", text(path));
        return INVALID_BANK;
    }

    int size = s_fileSize(file);
    char *data = malloc(size > 0 ? size : 1);
    int read = size > 0 ? s_fileRead(file, data, (uint32_t)size) : 0;
    int position = s_fileTell(file);
    s_fileClose(file);
    free(data);
    if (read != size || position != size)
    {
        report(LOG_ERROR, "LoadDataBank(%s): read %d of %d bytes", path, read, size);
        return INVALID_BANK;
    }

    /* A bank loaded already is reloaded in place and keeps its id. */
    for (Object *object = s_objects; object; object = object->next)
    {
        if (object->kind == KIND_BANK && strcmp(object->label, path) == 0)
        {
            report(LOG_DEBUG, "LoadDataBank(%s) read %d bytes -> %llu (reloaded)", path, size,
                (unsigned long long)object->id);
            return (uint32_t)object->id;
        }
    }

    uint32_t bank = s_nextBankId++;
    add(bank, KIND_BANK, 0, path);
    report(LOG_DEBUG, "LoadDataBank(%s) read %d bytes -> %u", path, size, bank);
    return bank;
}

/* The live link: echoes what a client of the authoring tool's connection sends, until shutdown. */
static void *live_link(void *unused)
{
    char buffer[4096];
    (void)unused;
    while (s_liveRunning)
    {
        void *client = s_liveClient;
        if (!client)
        {
            client = s_tcpListenerAccept(s_liveListener);
            if (!client)
            {
                usleep(10000);
                continue;
            }
            pthread_mutex_lock(&s_lock);
            if (s_liveRunning)
            {
                s_liveClient = client;
                report(LOG_DEBUG, "Live link: client connected");
            }
            else
            {
                s_tcpClientClose(client);
            }
            pthread_mutex_unlock(&s_lock);
            continue;
        }

        int count = s_tcpClientIsConnected(client) ? s_tcpClientRead(client, buffer, sizeof(buffer)) : -1;
        if (count > 0)
        {
            int written = s_tcpClientWrite(client, buffer, (uint32_t)count);
            report(LOG_DEBUG, "Live link: read %d bytes, wrote %d", count, written);
            continue;
        }

        pthread_mutex_lock(&s_lock);
        if (s_liveRunning)
        {
            s_tcpClientClose(client);
            report(LOG_DEBUG, "Live link: client gone, closed");
        }
        s_liveClient = NULL;
        pthread_mutex_unlock(&s_lock);
    }
    return NULL;
}

static void start_live_link(void)
{
    const char *port = getenv("VSS_STUB_LIVE_PORT");
    const char *host = getenv("VSS_STUB_LIVE_HOST");
    if (!port || !*port)
    {
        return;
    }
    if (!host || !*host)
    {
        host = "localhost";
    }
    if (!s_tcpListenerCreate)
    {
        report(LOG_ERROR, "Live link: no TCP callbacks");
        return;
    }

    s_liveListener = s_tcpListenerCreate();
    if (!s_tcpListenerListen(s_liveListener, host, atoi(port)))
    {
        report(LOG_ERROR, "Live link: can't listen on %s:%s", host, port);
        s_tcpListenerDestroy(s_liveListener);
        s_liveListener = NULL;
        return;
    }
    s_liveRunning = 1;
    pthread_create(&s_liveThread, NULL, live_link, NULL);
    report(LOG_DEBUG, "Live link: listening on %s:%s", host, port);
}

static void stop_live_link(void)
{
    if (!s_liveListener)
    {
        return;
    }
    pthread_mutex_lock(&s_lock);
    s_liveRunning = 0;
    if (s_liveClient)
    {
        s_tcpClientClose(s_liveClient);
        s_liveClient = NULL;
    }
    pthread_mutex_unlock(&s_lock);
    pthread_join(s_liveThread, NULL);
    s_tcpListenerDestroy(s_liveListener);
    s_liveListener = NULL;
    report(LOG_DEBUG, "Live link: closed");
}

static int start_engine(const char *call)
{
    report(LOG_DEBUG, "%s() -> 0 (enabled %d)", call, s_enabled);
    if (s_parameters[0].value[0])
    {
        load_bank(s_parameters[0].value);
    }
    start_live_link();
    return 0;
}

EXPORT void VoxSoundSystemFramework_Destruct(void *self)
{
    report(LOG_DEBUG, "Destruct(%p)", self);
}

EXPORT void VoxSoundSystemFramework_Commit(void)
{
    s_frame++;
    report(LOG_DEBUG, "Commit() frame %llu%s", (unsigned long long)s_frame, s_suspended ? " (suspended)" : "");
}

EXPORT uint8_t VoxSoundSystemFramework_RegisterLogCallbacks(LogFunc log)
{
    s_log = log;
    report(LOG_DEBUG, "RegisterLogCallbacks() -> 1");
    return 1;
}

EXPORT uint8_t VoxSoundSystemFramework_RegisterFileSystemCallbacks(OpenFileFunc open, HandleFunc close, IoFunc read,
    IoFunc write, SeekFunc seek, QueryFunc tell, QueryFunc size)
{
    s_fileOpen = open;
    s_fileClose = close;
    s_fileRead = read;
    s_fileWrite = write;
    s_fileSeek = seek;
    s_fileTell = tell;
    s_fileSize = size;
    report(LOG_DEBUG, "RegisterFileSystemCallbacks() -> 1");
    return 1;
}

EXPORT uint8_t VoxSoundSystemFramework_RegisterTcpSocketCallbacks(CreateFunc create, HandleFunc destroy,
    ListenFunc listen, AcceptFunc accept, HandleFunc close, IsConnectedFunc isConnected, IoFunc read, IoFunc write)
{
    s_tcpListenerCreate = create;
    s_tcpListenerDestroy = destroy;
    s_tcpListenerListen = listen;
    s_tcpListenerAccept = accept;
    s_tcpClientClose = close;
    s_tcpClientIsConnected = isConnected;
    s_tcpClientRead = read;
    s_tcpClientWrite = write;
    report(LOG_DEBUG, "RegisterTcpSocketCallbacks() -> 1");
    return 1;
}

EXPORT void VoxSoundSystemFramework_SetEnabled(uint8_t enabled)
{
    s_enabled = enabled != 0;
    report(LOG_DEBUG, "SetEnabled(%d)", s_enabled);
}

EXPORT void VoxSoundSystemFramework_Initialize(void)
{
    start_engine("Initialize");
}

EXPORT int VoxSoundSystemFramework_InitializeVss(void)
{
    return start_engine("InitializeVss");
}

EXPORT void VoxSoundSystemFramework_Shutdown(void)
{
    stop_live_link();
    report(LOG_DEBUG, "Shutdown()");
}

EXPORT uint32_t VoxSoundSystemFramework_LoadDataBank(const char *path)
{
    return load_bank(path);
}

EXPORT void VoxSoundSystemFramework_UnloadDataBank(uint32_t bank)
{
    forget("UnloadDataBank", bank, KIND_BANK);
}

EXPORT int VoxSoundSystemFramework_CreateContext_private(uint64_t *outContext, uint64_t *outGlobalActor)
{
    uint64_t context = s_nextId++;
    uint64_t globalActor = s_nextId++;
    add(context, KIND_CONTEXT, 0, "context");
    add(globalActor, KIND_ACTOR, context, "global actor");
    *outContext = context;
    *outGlobalActor = globalActor;
    report(LOG_DEBUG, "CreateContext() -> 0 (context %llu, global actor %llu)",
        (unsigned long long)context, (unsigned long long)globalActor);
    return 0;
}

EXPORT void VoxSoundSystemFramework_DestroyContext_private(uint64_t context)
{
    forget("DestroyContext", context, KIND_CONTEXT);
}

static uint64_t create_actor(const char *call, const char *templateGuid, uint64_t context)
{
    if (!find(context, KIND_CONTEXT))
    {
        report(LOG_ERROR, "%s(%s, context %llu): unknown context", call, text(templateGuid), (unsigned long long)context);
        return INVALID_ID;
    }
    uint64_t id = s_nextId++;
    add(id, KIND_ACTOR, context, templateGuid);
    report(LOG_DEBUG, "%s(template %s, context %llu) -> %llu", call, text(templateGuid),
        (unsigned long long)context, (unsigned long long)id);
    return id;
}

EXPORT uint64_t VoxSoundSystemFramework_CreateActor(uint64_t context)
{
    return create_actor("CreateActor", NULL, context);
}

EXPORT uint64_t VoxSoundSystemFramework_CreateActor0(const char *templateGuid, uint64_t context)
{
    return create_actor("CreateActor0", templateGuid, context);
}

EXPORT void VoxSoundSystemFramework_DestroyActor(uint64_t id)
{
    forget("DestroyActor", id, KIND_ACTOR);
}

/* Stores a position (0), direction (1) or velocity (2) on an actor or listener. */
static void set_object_vector(const char *call, uint64_t id, int kind, int which, float x, float y, float z)
{
    Object *object = known(call, id, kind);
    if (object)
    {
        set_vector(which == 0 ? object->position : which == 1 ? object->direction : object->velocity, x, y, z);
        report(LOG_DEBUG, "%s(%llu, %g, %g, %g)", call, (unsigned long long)id, x, y, z);
    }
}

EXPORT void VoxSoundSystemFramework_SetActorPosition(uint64_t id, float x, float y, float z)
{
    set_object_vector("SetActorPosition", id, KIND_ACTOR, 0, x, y, z);
}

EXPORT void VoxSoundSystemFramework_SetActorDirection(uint64_t id, float x, float y, float z)
{
    set_object_vector("SetActorDirection", id, KIND_ACTOR, 1, x, y, z);
}

EXPORT void VoxSoundSystemFramework_SetActorVelocity(uint64_t id, float x, float y, float z)
{
    set_object_vector("SetActorVelocity", id, KIND_ACTOR, 2, x, y, z);
}

EXPORT int VoxSoundSystemFramework_CreateListener_private(uint64_t *outListener, uint64_t context)
{
    if (!find(context, KIND_CONTEXT))
    {
        report(LOG_ERROR, "CreateListener(context %llu): unknown context", (unsigned long long)context);
        return 1;
    }
    *outListener = s_nextId++;
    add(*outListener, KIND_LISTENER, context, "listener");
    report(LOG_DEBUG, "CreateListener(context %llu) -> 0 (listener %llu)", (unsigned long long)context,
        (unsigned long long)*outListener);
    return 0;
}

EXPORT void VoxSoundSystemFramework_DestroyListener_private(uint64_t id)
{
    forget("DestroyListener", id, KIND_LISTENER);
}

EXPORT void VoxSoundSystemFramework_SetListenerPosition(uint64_t id, float x, float y, float z)
{
    set_object_vector("SetListenerPosition", id, KIND_LISTENER, 0, x, y, z);
}

EXPORT void VoxSoundSystemFramework_SetListenerOrientation(uint64_t id, float frontX, float frontY, float frontZ,
    float upX, float upY, float upZ)
{
    Object *object = known("SetListenerOrientation", id, KIND_LISTENER);
    if (object)
    {
        set_vector(object->direction, frontX, frontY, frontZ);
        set_vector(object->up, upX, upY, upZ);
        report(LOG_DEBUG, "SetListenerOrientation(%llu, front %g, %g, %g, up %g, %g, %g)", (unsigned long long)id,
            frontX, frontY, frontZ, upX, upY, upZ);
    }
}

EXPORT void VoxSoundSystemFramework_SetListenerVelocity(uint64_t id, float x, float y, float z)
{
    set_object_vector("SetListenerVelocity", id, KIND_LISTENER, 2, x, y, z);
}

static uint64_t start_action(const char *call, const char *guid, Object *object, float x, float y, float z)
{
    if (!object || !guid)
    {
        report(LOG_ERROR, "%s(%s): no such object or action", call, text(guid));
        return INVALID_ID;
    }
    uint64_t playing = s_nextPlayingId++;
    object->actionStartMs = now_ms();
    report(LOG_DEBUG, "%s(%s, object %llu, at %g, %g, %g) -> %llu", call, guid, (unsigned long long)object->id,
        x, y, z, (unsigned long long)playing);
    return playing;
}

EXPORT uint64_t VoxSoundSystemFramework_StartAction(const char *guid, uint64_t id)
{
    Object *object = known("StartAction", id, KIND_ACTOR);
    return start_action("StartAction", guid, object, object ? object->position[0] : 0,
        object ? object->position[1] : 0, object ? object->position[2] : 0);
}

EXPORT uint64_t VoxSoundSystemFramework_StartAction0(const char *guid, float x, float y, float z, uint64_t context)
{
    return start_action("StartAction0", guid, find(context, KIND_CONTEXT), x, y, z);
}

static void set_variable(const char *call, const char *name, const char *value, uint64_t id)
{
    Object *object = known(call, id, KIND_ACTOR);
    if (object && name)
    {
        snprintf(entry(&object->variables, name, 1)->value, sizeof(((Entry *)0)->value), "%s", text(value));
        report(LOG_DEBUG, "%s(%s = %s, object %llu)", call, name, text(value), (unsigned long long)id);
    }
}

static void set_numbered_variable(const char *call, uint32_t variable, const char *value, uint64_t id)
{
    char name[32];
    snprintf(name, sizeof(name), "#%u", variable);
    set_variable(call, name, value, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable(uint32_t variable, int value, uint64_t id)
{
    char number[32];
    snprintf(number, sizeof(number), "%d", value);
    set_numbered_variable("SetVariable", variable, number, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable0(uint32_t variable, float value, uint64_t id)
{
    char number[32];
    snprintf(number, sizeof(number), "%g", value);
    set_numbered_variable("SetVariable0", variable, number, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable1(uint32_t variable, const char *value, uint64_t id)
{
    set_numbered_variable("SetVariable1", variable, value, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable2(const char *name, int value, uint64_t id)
{
    char number[32];
    snprintf(number, sizeof(number), "%d", value);
    set_variable("SetVariable2", name, number, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable3(const char *name, float value, uint64_t id)
{
    char number[32];
    snprintf(number, sizeof(number), "%g", value);
    set_variable("SetVariable3", name, number, id);
}

EXPORT void VoxSoundSystemFramework_SetVariable4(const char *name, const char *value, uint64_t id)
{
    set_variable("SetVariable4", name, value, id);
}

EXPORT uint8_t VoxSoundSystemFramework_AddExposedInternalParameters(uint64_t id, const char *guid, uint64_t mask)
{
    Object *object = known("AddExposedInternalParameters", id, KIND_ACTOR);
    if (!object || !guid)
    {
        return 0;
    }
    entry(&object->exposed, guid, 1)->mask |= mask;
    report(LOG_DEBUG, "AddExposedInternalParameters(%llu, %s, %llu) -> 1", (unsigned long long)id, guid,
        (unsigned long long)mask);
    return 1;
}

EXPORT uint8_t VoxSoundSystemFramework_RemoveExposedInternalParameters(uint64_t id, const char *guid, uint64_t mask)
{
    Object *object = known("RemoveExposedInternalParameters", id, KIND_ACTOR);
    Entry *exposed = object && guid ? entry(&object->exposed, guid, 0) : NULL;
    if (exposed)
    {
        exposed->mask &= ~mask;
    }
    report(LOG_DEBUG, "RemoveExposedInternalParameters(%llu, %s, %llu) -> %d", (unsigned long long)id, text(guid),
        (unsigned long long)mask, exposed != NULL);
    return exposed != NULL;
}

EXPORT uint8_t VoxSoundSystemFramework_GetExposedInternalParameterValue(uint64_t id, const char *guid,
    uint64_t parameter, float *outValue)
{
    Object *object = known("GetExposedInternalParameterValue", id, KIND_ACTOR);
    Entry *exposed = object && guid ? entry(&object->exposed, guid, 0) : NULL;
    int result = exposed && parameter == ELAPSED_PLAYBACK_DURATION && (exposed->mask & parameter);
    if (result)
    {
        *outValue = object->actionStartMs < 0 ? 0.0f : (float)(now_ms() - object->actionStartMs);
    }
    report(LOG_DEBUG, "GetExposedInternalParameterValue(%llu, %s, %llu) -> %d", (unsigned long long)id, text(guid),
        (unsigned long long)parameter, result);
    return (uint8_t)result;
}

static Parameter *parameter_at(const char *call, int index)
{
    if (index < 0 || index >= PARAMETER_COUNT)
    {
        report(LOG_ERROR, "%s(%d): no such user parameter", call, index);
        return NULL;
    }
    report(LOG_DEBUG, "%s(%d) -> definition %d, type %d, %s", call, index, s_parameters[index].definition,
        s_parameters[index].type, s_parameters[index].value);
    return &s_parameters[index];
}

EXPORT int VoxSoundSystemFramework_GetUserParametersCount(void)
{
    report(LOG_DEBUG, "GetUserParametersCount() -> %d", PARAMETER_COUNT);
    return PARAMETER_COUNT;
}

EXPORT int VoxSoundSystemFramework_GetUserParameterType(int index)
{
    Parameter *parameter = parameter_at("GetUserParameterType", index);
    return parameter ? parameter->type : -1;
}

EXPORT int VoxSoundSystemFramework_GetUserParameterDefinition(int index)
{
    Parameter *parameter = parameter_at("GetUserParameterDefinition", index);
    return parameter ? parameter->definition : -1;
}

EXPORT const char *VoxSoundSystemFramework_GetUserParameterValue(int index)
{
    Parameter *parameter = parameter_at("GetUserParameterValue", index);
    return parameter ? parameter->value : NULL;
}

EXPORT void VoxSoundSystemFramework_SetUserParameter(int definition, int type, const char *value)
{
    for (int index = 0; index < PARAMETER_COUNT; ++index)
    {
        if (s_parameters[index].definition == definition)
        {
            snprintf(s_parameters[index].value, sizeof(s_parameters[index].value), "%s", text(value));
            report(LOG_DEBUG, "SetUserParameter(%d, type %d, %s)", definition, type, text(value));
            return;
        }
    }
    report(LOG_ERROR, "SetUserParameter(%d, type %d, %s): no such user parameter", definition, type, text(value));
}

EXPORT int VoxSoundSystemFramework_SuspendEngine(void)
{
    s_suspended = 1;
    report(LOG_DEBUG, "SuspendEngine() -> 0");
    return 0;
}

EXPORT int VoxSoundSystemFramework_ResumeEngine(void)
{
    s_suspended = 0;
    report(LOG_DEBUG, "ResumeEngine() -> 0");
    return 0;
}
