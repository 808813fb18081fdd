/*
 * Stand-in for the engine's native side of the console: avatars and their animations and poses, sessions, stats and
 * in-memory leaderboards, save storage (each user's device is the folder X360_STORAGE/userN) and the security switch.
 * Requests complete on a stand-in thread about 50 ms after the call, as the console's own do.
 */
#include <dirent.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include "standin.h"

#define USERS 4
#define VALUE 32   /* room for one X360UserData record */
#define COLUMNS 16

/* ---- avatars ---- */

#define MODELS 32
#define ANIMATIONS 64
#define POSES 64

typedef struct { uint32_t user; int32_t bodyType; int look, colorCount; char *assets; uint8_t color[COLUMNS][4]; } Model;
typedef struct { Bool local; Model model; } AvatarRequest;

static Model models[MODELS];
static int modelNext, animationNext, poseNext;
static char *userAssets[USERS], animationUsed[ANIMATIONS], poseUsed[POSES];
static float animationLength[ANIMATIONS];
static volatile int avatarBusy, avatarDelivered = 1;
static Bool securityBypass;

static void avatar_done(void *arg)
{
	AvatarRequest *request = arg;
	uint32_t user = request->model.user;
	intptr_t model = modelNext++ % MODELS + 1, assets;
	free(models[model - 1].assets);
	models[model - 1] = request->model;
	assets = (intptr_t)request->model.assets;
	standin_trigger("X360Avatars", "TriggerOnAvatarLoaded", (void *[]){ &model, &assets });
	if (request->local && request->model.assets && (!userAssets[user] || strcmp(userAssets[user], request->model.assets))) {
		free(userAssets[user]);
		userAssets[user] = strdup(request->model.assets);
		standin_trigger("X360Avatars", "TriggerOnAvatarChanged", (void *[]){ &user });
	}
	avatarDelivered = 1;
}

static Bool avatar_request(Bool local, uint32_t user, int32_t bodyType, MonoString *assets, MonoArray *colors)
{
	if (avatarBusy)
		return 0;
	AvatarRequest *request = calloc(1, sizeof *request);
	*request = (AvatarRequest){ local, { user, bodyType, rand(), 0, assets ? mono_string_to_utf8(assets) : NULL, { { 0 } } } };
	for (int i = 0; colors && i < (int)mono_array_length(colors) && i < COLUMNS; i++, request->model.colorCount++)
		memcpy(request->model.color[i], mono_array_addr_with_size(colors, 4, i), 4);
	avatarDelivered = 0;
	return standin_later(&avatarBusy, avatar_done, request);
}

Bool X360Avatars_IsIdle(void) { return !avatarBusy; }

Bool X360Avatars_RequestLocalUserAvatar_INTERNAL(uint32_t user, MonoString *assets, MonoArray *colors)
{
	return user < USERS && avatar_request(1, user, 0, assets, colors);
}

Bool X360Avatars_RequestRandomAvatar_INTERNAL(int32_t bodyType, MonoString *assets, MonoArray *colors)
{
	return avatar_request(0, 0, bodyType, assets, colors);
}

Bool X360Avatars_RequestCustomAvatar_INTERNAL(intptr_t metaData)
{
	return metaData && avatar_request(0, 0, 0, NULL, NULL);
}

void X360Avatars_DebugWaitForRequestToComplete(void)
{
	while (!avatarDelivered)
		usleep(1000);
}

static intptr_t animation_new(float length)
{
	intptr_t animation = standin_alloc(animationUsed, ANIMATIONS, &animationNext);
	if (animation)
		animationLength[animation - 1] = length;
	return animation;
}

/* A buffer clip: at least 4 bytes, its length in seconds the float in the first 4. */
static intptr_t animation_buffer(intptr_t buffer, uint32_t size)
{
	float length;
	if (!buffer || size < 4)
		return 0;
	memcpy(&length, (void *)buffer, sizeof length);
	return animation_new(length);
}

void X360Avatars_INTERNAL_CALL_LoadAnimationFromBuffer(intptr_t buffer, uint32_t size, intptr_t *value) { *value = animation_buffer(buffer, size); }
void X360AvatarAnimation_INTERNAL_CALL_LoadBuffer_INTERNAL(intptr_t buffer, uint32_t size, intptr_t *value) { *value = animation_buffer(buffer, size); }
void X360AvatarAnimation_INTERNAL_CALL_LoadStock_INTERNAL(int32_t stock, intptr_t *value) { *value = animation_new(0); }

static int animation_of(MonoObject *self) { return standin_slot(animationUsed, ANIMATIONS, standin_handle(self, "m_anim")); }

int32_t X360AvatarAnimation_GetStatus(MonoObject *self) { return animation_of(self) >= 0 ? 1 : 2; }

float X360AvatarAnimation_Duration(MonoObject *self)
{
	int i = animation_of(self);
	return i >= 0 ? animationLength[i] : 0;
}

void X360AvatarAnimation_Dispose(MonoObject *self)
{
	int i = animation_of(self);
	if (i >= 0)
		animationUsed[i] = 0;
}

void X360AvatarPose_INTERNAL_CALL_CreatePose_INTERNAL(intptr_t *value) { *value = standin_alloc(poseUsed, POSES, &poseNext); }

void X360AvatarPose_Dispose_INTERNAL(intptr_t pose)
{
	if (standin_slot(poseUsed, POSES, pose) >= 0)
		poseUsed[pose - 1] = 0;
}

void X360Auth_EnableSecurityBypass(Bool enable) { securityBypass = enable; }

/* ---- sessions and leaderboards ---- */

#define SESSIONS 16
#define PLAYERS 16
#define ENTRIES 256
enum { CREATED, STARTED, ENDED, DELETED };
enum { INT32, INT64, DOUBLE, FLOAT, STRING, BINARY };

/* One player's values in one view. */
typedef struct { uint64_t player; uint32_t view; int count; uint16_t id[COLUMNS]; uint8_t value[COLUMNS][VALUE]; } Entry;

static struct {
	int state, players, pendings;
	uint32_t publicSlots, privateSlots;
	uint64_t busyUntil, player[PLAYERS];
	Bool failed, privateSlot[PLAYERS];
	Entry pending[32];
} sessions[SESSIONS];
static char sessionUsed[SESSIONS];
static int sessionNext, boardCount;
static Entry board[ENTRIES];

/* Puts ENTRY in place of the one of the same view and player in LIST, or after the others. */
static void entry_put(Entry *list, int *count, int size, const Entry *entry)
{
	int i = 0;
	while (i < *count && (list[i].view != entry->view || list[i].player != entry->player))
		i++;
	if (i < size) {
		list[i] = *entry;
		*count += i == *count;
	}
}

/* Copies one X360UserData record; a string or binary value gets a copy of its own data. */
static void value_copy(uint8_t *to, const uint8_t *from, size_t size)
{
	int32_t type, length;
	void *address, *copy;
	memcpy(to, from, size);
	memcpy(&type, from, 4);
	memcpy(&length, from + 8, 4);
	memcpy(&address, from + 12, sizeof address);
	if ((type != STRING && type != BINARY) || !address)
		return;
	size_t n = type == STRING ? strlen(address) + 1 : (size_t)length;
	copy = memcpy(malloc(n + 1), address, n);
	memcpy(to + 12, &copy, sizeof copy);
}

/* The rating: the value of the first property. */
static int64_t rating(const Entry *entry)
{
	int32_t type, i32;
	int64_t i64;
	double d;
	float f;
	if (!entry->count)
		return 0;
	const uint8_t *v = entry->value[0];
	memcpy(&type, v, 4);
	switch (type) {
	case INT32: return memcpy(&i32, v + 8, 4), i32;
	case INT64: return memcpy(&i64, v + 8, 8), i64;
	case DOUBLE: return memcpy(&d, v + 8, 8), (int64_t)d;
	case FLOAT: return memcpy(&f, v + 8, 4), (int64_t)f;
	}
	return 0;
}

static int session_of(MonoObject *self) { return standin_slot(sessionUsed, SESSIONS, standin_handle(self, "m_session")); }

/* The session's slot when an operation may start on it (which leaves it busy), else -1 with the failure noted. */
static int session_op(MonoObject *self)
{
	int i = session_of(self);
	if (i >= 0 && (standin_ms() < sessions[i].busyUntil || sessions[i].state == DELETED))
		sessions[i].failed = 1, i = -1;
	if (i >= 0)
		sessions[i].busyUntil = standin_ms() + 50;
	return i;
}

static Bool session_done(int i, Bool ok)
{
	if (i >= 0)
		sessions[i].failed = !ok;
	return i >= 0 && ok;
}

static int player_of(int i, uint64_t player)
{
	for (int p = 0; p < sessions[i].players; p++)
		if (sessions[i].player[p] == player)
			return p;
	return -1;
}

void X360Session_INTERNAL_CALL_CreateSinglePlayerSessionWithStats_INTERNAL(uint32_t user, uint32_t publicSlots, uint32_t privateSlots, intptr_t *value)
{
	*value = user < USERS ? standin_alloc(sessionUsed, SESSIONS, &sessionNext) : 0;
	if (*value) {
		memset(&sessions[*value - 1], 0, sizeof sessions[0]);
		sessions[*value - 1].publicSlots = publicSlots, sessions[*value - 1].privateSlots = privateSlots;
		sessions[*value - 1].busyUntil = standin_ms() + 50;
	}
}

void X360Session_Dispose(MonoObject *self)
{
	int i = session_of(self);
	if (i >= 0)
		sessionUsed[i] = 0;
}

Bool X360Session_Join_INTERNAL(MonoObject *self, uint64_t player, Bool privateSlot)
{
	int i = session_op(self), taken = 0;
	if (i < 0 || player_of(i, player) >= 0 || sessions[i].players >= PLAYERS)
		return session_done(i, 0);
	for (int p = 0; p < sessions[i].players; p++)
		taken += sessions[i].privateSlot[p] == privateSlot;
	if (taken >= (int)(privateSlot ? sessions[i].privateSlots : sessions[i].publicSlots))
		return session_done(i, 0);
	sessions[i].player[sessions[i].players] = player;
	sessions[i].privateSlot[sessions[i].players++] = privateSlot;
	return session_done(i, 1);
}

void X360Session_Leave_INTERNAL(MonoObject *self, uint64_t player)
{
	int i = session_op(self), p = i >= 0 ? player_of(i, player) : -1;
	if (p >= 0) {
		sessions[i].players--;
		sessions[i].player[p] = sessions[i].player[sessions[i].players];
		sessions[i].privateSlot[p] = sessions[i].privateSlot[sessions[i].players];
	}
	session_done(i, p >= 0);
}

/* Moves a session from one of two states to another. */
static void session_state(MonoObject *self, int from1, int from2, int to)
{
	int i = session_op(self);
	Bool ok = i >= 0 && (sessions[i].state == from1 || sessions[i].state == from2);
	if (ok)
		sessions[i].state = to;
	session_done(i, ok);
}

void X360Session_Start(MonoObject *self) { session_state(self, CREATED, ENDED, STARTED); }
void X360Session_End(MonoObject *self) { session_state(self, STARTED, STARTED, ENDED); }
void X360Session_Delete(MonoObject *self)
{
	int i = session_op(self);
	if (i >= 0)
		sessions[i].state = DELETED;
	session_done(i, i >= 0);
}

Bool X360Session_IsIdle(MonoObject *self)
{
	int i = session_of(self);
	return i < 0 || standin_ms() >= sessions[i].busyUntil;
}

Bool X360Session_IsDead(MonoObject *self)
{
	int i = session_of(self);
	return i < 0 || sessions[i].state == DELETED;
}

Bool X360Session_LastFunctionFailed(MonoObject *self)
{
	int i = session_of(self);
	return i < 0 || sessions[i].failed;
}

/* X360StatsViewProperties */
typedef struct { uint32_t view; MonoArray *ids, *values; } ViewProperties;

Bool X360Session_WriteStats_INTERNAL(MonoObject *self, uint64_t player, MonoArray *views)
{
	int i = session_op(self);
	if (i < 0 || player_of(i, player) < 0 || !views)
		return session_done(i, 0);
	size_t size = mono_array_element_size(mono_object_get_class((MonoObject *)views));
	for (uintptr_t v = 0; v < mono_array_length(views); v++) {
		ViewProperties *view = (ViewProperties *)mono_array_addr_with_size(views, size, v);
		Entry entry = { player, view->view, 0, { 0 }, { { 0 } } };
		size_t valueSize = view->values ? mono_array_element_size(mono_object_get_class((MonoObject *)view->values)) : 0;
		for (uintptr_t p = 0; view->ids && view->values && p < mono_array_length(view->ids) && p < mono_array_length(view->values) && p < COLUMNS; p++, entry.count++) {
			entry.id[p] = mono_array_get(view->ids, uint16_t, p);
			value_copy(entry.value[p], (uint8_t *)mono_array_addr_with_size(view->values, valueSize, p), valueSize);
		}
		entry_put(sessions[i].pending, &sessions[i].pendings, 32, &entry);
	}
	return session_done(i, 1);
}

void X360Session_FlushStats(MonoObject *self)
{
	int i = session_op(self);
	for (int e = 0; i >= 0 && e < sessions[i].pendings; e++)
		entry_put(board, &boardCount, ENTRIES, &sessions[i].pending[e]);
	if (i >= 0)
		sessions[i].pendings = 0;
	session_done(i, 1);
}

/* ---- stats reads ---- */

enum { BY_INDEX, PIVOT, PLAYER_LIST };
typedef struct { int kind, columns, players; uint32_t view, start, max; uint16_t column[COLUMNS]; uint64_t player[64]; } StatsRead;
/* X360StatsRow */
typedef struct { uint64_t player; uint32_t rank; int64_t rating; MonoArray *columns; } Row;

static volatile int statsBusy;

static void stats_done(void *arg)
{
	StatsRead *read = arg;
	int rank[ENTRIES], ranked = 0, pick[ENTRIES], picks = 0, from = 0;
	for (int e = 0; e < boardCount; e++) {   /* highest rating first; ties keep their order */
		if (board[e].view != read->view)
			continue;
		int at = ranked++;
		while (at > 0 && rating(&board[rank[at - 1]]) < rating(&board[e]))
			rank[at] = rank[at - 1], at--;
		rank[at] = e;
	}
	if (read->kind == PIVOT) {
		while (from < ranked && board[rank[from]].player != read->player[0])
			from++;
		if (from < ranked) {
			from -= (int)read->max / 2;
			from = from + (int)read->max > ranked ? ranked - (int)read->max : from;
			from = from < 0 ? 0 : from;
		}
	} else
		from = (int)read->start - 1;
	for (int r = from; read->kind != PLAYER_LIST && r < ranked && picks < (int)read->max; r++)
		pick[picks++] = r;
	for (int p = 0; read->kind == PLAYER_LIST && p < read->players; p++)
		for (int r = 0; r < ranked; r++)
			if (board[rank[r]].player == read->player[p]) {
				pick[picks++] = r;
				break;
			}
	MonoDomain *domain = mono_domain_get();
	MonoClass *valueClass = standin_class("X360UserData");
	size_t valueSize = mono_class_value_size(valueClass, NULL);
	MonoArray *rows = mono_array_new(domain, standin_class("X360StatsRow"), picks);
	for (int p = 0; p < picks; p++) {
		Entry *entry = &board[rank[pick[p]]];
		Row *row = (Row *)mono_array_addr_with_size(rows, sizeof(Row), p);
		MonoArray *columns = mono_array_new(domain, valueClass, read->columns);
		for (int c = 0; c < read->columns; c++)
			for (int v = 0; v < entry->count; v++)
				if (entry->id[v] == read->column[c])
					memcpy(mono_array_addr_with_size(columns, valueSize, c), entry->value[v], valueSize);
		row->player = entry->player, row->rank = (uint32_t)pick[p] + 1, row->rating = rating(entry);
		mono_gc_wbarrier_generic_store(&row->columns, (MonoObject *)columns);
	}
	uint32_t total = (uint32_t)ranked;
	standin_trigger("X360Stats", "TriggerOnLeaderboardsRead", (void *[]){ &read->view, &total, rows });
}

static Bool stats_read(int kind, uint32_t view, MonoArray *columns, uint32_t start, uint32_t max, MonoArray *players, uint64_t pivot)
{
	if (statsBusy)
		return 0;
	StatsRead *read = calloc(1, sizeof *read);
	*read = (StatsRead){ kind, 0, 0, view, start, max, { 0 }, { pivot } };
	for (uintptr_t c = 0; columns && c < mono_array_length(columns) && c < COLUMNS; c++)
		read->column[read->columns++] = mono_array_get(columns, uint16_t, c);
	for (uintptr_t p = 0, n = players ? mono_array_length(players) : 0; p < n && p < 64; p++)
		read->player[p] = mono_array_get(players, uint64_t, p), read->players = (int)p + 1;
	return standin_later(&statsBusy, stats_done, read);
}

Bool X360Stats_IsBusy(void) { return statsBusy != 0; }

Bool X360Stats_ReadLeaderboardByIndex_INTERNAL(uint32_t view, MonoArray *columns, uint32_t start, uint32_t max)
{
	return stats_read(BY_INDEX, view, columns, start, max, NULL, 0);
}

Bool X360Stats_ReadLeaderboardPlayerPivot_INTERNAL(uint32_t view, MonoArray *columns, uint64_t player, uint32_t max)
{
	return stats_read(PIVOT, view, columns, 0, max, NULL, player);
}

Bool X360Stats_ReadPlayerStats_INTERNAL(uint32_t view, MonoArray *columns, MonoArray *players)
{
	return stats_read(PLAYER_LIST, view, columns, 0, 0, players, 0);
}

/* ---- save storage ---- */

#define MOUNTS 16
enum { CREATE, READ, WRITE, APPEND, PREFS_READ, PREFS_WRITE };
typedef struct { int kind; uint32_t user; char *mount, *name; uint8_t *data; size_t size; } StorageOp;

static volatile int storageBusy;
static Bool selected[USERS];
static int lastSelected = -1;
static uint32_t saveCount[USERS];
static struct { char *name, *path; } mounts[MOUNTS];

static const char *storage_root(void)
{
	const char *root = getenv("X360_STORAGE");
	return root && *root ? root : "storage";
}

/* The path of the user's device, or NULL when none is selected. */
static char *device_of(uint32_t user, char *path, size_t size)
{
	snprintf(path, size, "%s/user%u", storage_root(), user);
	return user < USERS && selected[user] ? path : NULL;
}

static char *mount_of(const char *name)
{
	for (int m = 0; name && m < MOUNTS; m++)
		if (mounts[m].name && !strcmp(mounts[m].name, name))
			return mounts[m].path;
	return NULL;
}

static int file_read(const char *path, uint8_t **data, size_t *size)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return errno;
	fseek(f, 0, SEEK_END);
	*size = (size_t)ftell(f);
	rewind(f);
	*data = malloc(*size + 1);
	*size = fread(*data, 1, *size, f);
	fclose(f);
	return 0;
}

static int file_write(const char *path, const uint8_t *data, size_t size, const char *mode)
{
	FILE *f = fopen(path, mode);
	if (!f)
		return errno;
	int err = fwrite(data, 1, size, f) == size ? 0 : EIO;
	return fclose(f) ? errno : err;
}

static int file_copy(const char *from, const char *to)
{
	uint8_t *data = NULL;
	size_t size;
	int err = file_read(from, &data, &size);
	if (!err)
		err = file_write(to, data, size, "wb");
	free(data);
	return err;
}

static void storage_done(void *arg)
{
	StorageOp *op = arg;
	char path[4096], prefs[4096], device[4096];
	const char *dir = op->kind == CREATE ? device_of(op->user, device, sizeof device) : mount_of(op->mount);
	MonoArray *buffer = NULL;
	uint8_t *data = NULL;
	size_t size = 0;
	int err = dir ? 0 : ENOENT;
	snprintf(path, sizeof path, "%s/%s", dir ? dir : "", op->name ? op->name : "playerprefs");
	snprintf(prefs, sizeof prefs, "%s/playerprefs", storage_root());
	if (!err && op->kind == CREATE) {
		Bool created = mkdir(path, 0777) == 0;
		err = created || errno == EEXIST ? 0 : errno;
		for (int m = 0; !err && m < MOUNTS; m++)
			if (!mounts[m].name || !strcmp(mounts[m].name, op->mount)) {
				free(mounts[m].name), free(mounts[m].path);
				mounts[m].name = strdup(op->mount), mounts[m].path = strdup(path);
				break;
			}
		if (created)
			standin_trigger("X360Storage", "TriggerOnUserSaveGameContentUpdated", (void *[]){ &op->user });
	} else if (!err && op->kind == READ && !(err = file_read(path, &data, &size))) {
		buffer = mono_array_new(mono_domain_get(), mono_get_byte_class(), size);
		memcpy(mono_array_addr(buffer, uint8_t, 0), data, size);
	} else if (!err && (op->kind == WRITE || op->kind == APPEND))
		err = file_write(path, op->data, op->size, op->kind == WRITE ? "wb" : "ab");
	else if (!err)
		err = op->kind == PREFS_WRITE ? file_copy(prefs, path) : file_copy(path, prefs);
	int32_t result = err != 0;
	uint32_t raw = (uint32_t)err;
	standin_trigger("X360Storage", "TriggerOnStorageOpComplete", (void *[]){ &result, &raw, buffer });
	free(data), free(op->mount), free(op->name), free(op->data);
}

static Bool storage_op(int kind, uint32_t user, MonoString *mount, MonoString *name, MonoArray *data)
{
	if (storageBusy)
		return 0;
	StorageOp *op = calloc(1, sizeof *op);
	*op = (StorageOp){ kind, user, mono_string_to_utf8(mount), name ? mono_string_to_utf8(name) : NULL, NULL, 0 };
	if (data) {
		op->size = mono_array_length(data);
		op->data = memcpy(malloc(op->size + 1), mono_array_addr(data, uint8_t, 0), op->size);
	}
	return standin_later(&storageBusy, storage_done, op);
}

Bool X360Storage_SelectSaveGameStorageDeviceForUser(uint32_t user, Bool forceShow, uint64_t sizeOfSave)
{
	char path[4096];
	struct statvfs fs;
	if (user >= USERS)
		return 0;
	device_of(user, path, sizeof path);
	mkdir(storage_root(), 0777);
	Bool created = mkdir(path, 0777) == 0;
	if (created)
		standin_trigger("X360Storage", "TriggerOnStorageDeviceListChanged", NULL);
	if (statvfs(path, &fs) || (uint64_t)fs.f_bavail * fs.f_frsize < sizeOfSave)
		return 0;
	selected[user] = 1, lastSelected = (int)user;
	return 1;
}

static uint64_t device_space(uint32_t user, Bool total)
{
	char path[4096];
	struct statvfs fs;
	if (!device_of(user, path, sizeof path) || statvfs(path, &fs))
		return 0;
	return (uint64_t)(total ? fs.f_blocks : fs.f_bavail) * fs.f_frsize;
}

Bool X360Storage_IsStorageUIVisible(void) { return 0; }
Bool X360Storage_IsCurrentDeviceCorrupt(uint32_t user) { return 0; }
Bool X360Storage_IsStorageOpActive(void) { return storageBusy != 0; }
int32_t X360Storage_GetUserStorageStatus(uint32_t user) { return user < USERS && selected[user]; }
uint64_t X360Storage_GetUserDeviceFreeSpace(uint32_t user) { return device_space(user, 0); }
uint64_t X360Storage_GetUserDeviceSize(uint32_t user) { return device_space(user, 1); }
uint64_t X360Storage_GetSelectedDeviceId(void) { return (uint64_t)(lastSelected + 1); }
uint32_t X360Storage_GetSaveGameCount(uint32_t user) { return user < USERS ? saveCount[user] : 0; }

Bool X360Storage_ReenumerateSaveGames(uint32_t user)
{
	char path[4096], entry[8192];
	struct stat st;
	DIR *dir = device_of(user, path, sizeof path) ? opendir(path) : NULL;
	if (!dir)
		return 0;
	saveCount[user] = 0;
	for (struct dirent *d; (d = readdir(dir));) {
		snprintf(entry, sizeof entry, "%s/%s", path, d->d_name);
		saveCount[user] += d->d_name[0] != '.' && !stat(entry, &st) && S_ISDIR(st.st_mode);
	}
	closedir(dir);
	return 1;
}

Bool X360Storage_Unmount(MonoString *mount)
{
	char *name = mono_string_to_utf8(mount);
	Bool found = 0;
	for (int m = 0; m < MOUNTS; m++)
		if (mounts[m].name && !strcmp(mounts[m].name, name)) {
			free(mounts[m].name), free(mounts[m].path);
			mounts[m].name = mounts[m].path = NULL;
			found = 1;
		}
	mono_free(name);
	return found;
}

uint64_t X360Storage_GetSpaceReqForPlayerPrefs(void)
{
	char path[4096];
	struct stat st;
	snprintf(path, sizeof path, "%s/playerprefs", storage_root());
	return stat(path, &st) ? 0 : (uint64_t)st.st_size;
}

Bool X360Storage_CreateSaveGame_INTERNAL(uint32_t user, MonoString *displayName, MonoString *fileName, MonoString *mount, uint32_t flags)
{
	return storage_op(CREATE, user, mount, fileName, NULL);
}

Bool X360Storage_ReadBuffer_INTERNAL(MonoString *mount, MonoString *name) { return storage_op(READ, 0, mount, name, NULL); }
Bool X360Storage_WriteBuffer_INTERNAL(MonoString *mount, MonoString *name, MonoArray *data) { return storage_op(WRITE, 0, mount, name, data); }
Bool X360Storage_WriteAppendBuffer_INTERNAL(MonoString *mount, MonoString *name, MonoArray *data) { return storage_op(APPEND, 0, mount, name, data); }
Bool X360Storage_ReadPlayerPrefs_INTERNAL(MonoString *mount) { return storage_op(PREFS_READ, 0, mount, NULL, NULL); }
Bool X360Storage_WritePlayerPrefs_INTERNAL(MonoString *mount) { return storage_op(PREFS_WRITE, 0, mount, NULL, NULL); }
