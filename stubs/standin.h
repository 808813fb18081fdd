/* Stand-in for the engine's native side: helpers that host.c shares with kinect.c and console.c. */
#ifndef STANDIN_H
#define STANDIN_H

#include <stdint.h>
#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

typedef uint8_t Bool;
typedef struct { float x, y, z; } Vec3;

/* Calls the private static method NAME of UnityEngine.KLASS with ARGS (pointers to values, objects as they are). */
void standin_trigger(const char *klass, const char *name, void **args);
/* Marks *busy and runs fn(arg) on a stand-in thread about 50 ms later, in the caller's domain; *busy is cleared just
   before fn, which frees nothing: arg is freed afterwards. Returns 0 when *busy is already set. */
int standin_later(volatile int *busy, void (*fn)(void *), void *arg);
/* Prints the one line of a UI call; user < 0 leaves the user out. */
Bool standin_ui(const char *name, int user);
/* The handle kept in OBJ's field FIELD (m_session, m_stream, ...). */
intptr_t standin_handle(MonoObject *obj, const char *field);
/* A class of the managed library, found in the loaded assemblies. */
MonoClass *standin_class(const char *klass);
/* Handle tables: a free slot's index + 1, handed out round-robin so that a released handle is not soon reused. */
intptr_t standin_alloc(char *used, int size, int *next);
/* The slot of a handle still in use, or -1. */
int standin_slot(const char *used, int size, intptr_t handle);
/* Milliseconds of the monotonic clock. */
uint64_t standin_ms(void);

#endif
