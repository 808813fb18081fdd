/*
 * Stand-in for the engine's native side of the depth sensor: skeletons, head orientation, identity, wave, hand cursors,
 * fitness, microphone, gestures, camera, tilt motor, image streams and speech. KinectCore.Start plays the scene file
 * that KINECT_SCENE names, frame by frame, on the calling thread; every answer comes from that scene or from what the
 * caller set.
 */
#include <ctype.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include "standin.h"

#define SLOTS 6
#define JOINTS 20
#define RECORDS 8
#define FOCAL 285.63f
#define USERS 4

typedef struct { uint32_t id, user, enroll; Vec3 position, joint[JOINTS]; Bool tracked[JOINTS]; } Skeleton;
typedef struct { uint32_t id, quality; Vec3 orientation; } Head;
typedef struct { uint32_t id, intent, quality, state; } Identity;
/* KinectWavePlayerState */
typedef struct { float left; int32_t leftToLeft; float right; int32_t rightToLeft; uint32_t id; } WaveState;

typedef struct {
	Skeleton skeleton[SLOTS];
	Head head[SLOTS];
	Identity identity[RECORDS];
	WaveState wave[RECORDS];
	uint32_t pause[RECORDS], binding[RECORDS];
	int identities, waves, pauses, bindings, mics, gestures;
	float mic[4096];
	uint8_t gesture[1024];
} Frame;

static Frame last, next;
static Bool initialized;
static uint32_t frameNumber, pauseDelay, chosen[2];
static Bool skeletonSeen, chosenSet, settings[5]; /* smoothing, tilt correction, sensor offset, hand refinement, patch hands */
static float floorPlane[4], smoothing[5];
static Vec3 gravity;
static struct { uint32_t id; float met; } mets[RECORDS];
static int metCount;
static uint64_t lastSkeletonAt;

static Bool audioStarted, gestureStarted, gestureEnabled[32], identityPaused, waveEnabled, handlesStarted;
static uint32_t gestureSize, gestureSignature, gestureSkeletons[2], handlesSlot;
static int32_t gestureFlags;

/* ---- the scene ---- */

static void play_frame(void)
{
	last = next;
	memset(&next, 0, sizeof next);
	frameNumber++;
	for (int s = 0; s < SLOTS; s++)
		if (last.skeleton[s].id)
			lastSkeletonAt = standin_ms(), skeletonSeen = 1;
	for (int i = 0; i < last.pauses; i++)
		if (frameNumber * 33 >= pauseDelay)
			standin_trigger("KinectCore", "TriggerOnPauseGesture", (void *[]){ &last.pause[i] });
	for (int i = 0; i < last.bindings; i++)
		standin_trigger("KinectCore", "TriggerOnNuiBindingChanged", (void *[]){ &last.binding[i] });
	if (audioStarted && last.mics) {
		MonoArray *samples = mono_array_new(mono_domain_get(), mono_get_single_class(), last.mics);
		memcpy(mono_array_addr(samples, float, 0), last.mic, last.mics * sizeof(float));
		standin_trigger("KinectAudio", "TriggerOnMicData", (void *[]){ samples });
	}
	if (gestureStarted && last.gestures) {
		uint8_t *buffer = calloc(1, gestureSize + 1);
		memcpy(buffer, last.gesture, (uint32_t)last.gestures < gestureSize ? (uint32_t)last.gestures : gestureSize);
		standin_trigger("KinectGesture", "TriggerOnGestureResult", (void *[]){ &buffer });
		free(buffer);
	}
	standin_trigger("KinectCore", "TriggerOnNewFrameEvent", NULL);
}

static void scene_line(char *line)
{
	float v[8] = { 0 };
	int n = 0;
	char *hash = strchr(line, '#'), *word, *tok;
	if (hash)
		*hash = 0;
	if (!(word = strtok(line, " \t\r\n")))
		return;
	while ((tok = strtok(NULL, " \t\r\n"))) {
		if (!strcmp(word, "mic") && next.mics < 4096)
			next.mic[next.mics++] = strtof(tok, NULL);
		else if (!strcmp(word, "gesture"))
			for (char *h = tok; isxdigit(h[0]) && isxdigit(h[1]) && next.gestures < 1024; h += 2)
				next.gesture[next.gestures++] = (uint8_t)strtol((char[]){ h[0], h[1], 0 }, NULL, 16);
		else if (n < 8)
			v[n++] = strtof(tok, NULL);
	}
	uint32_t slot = (uint32_t)v[0];
	if (!strcmp(word, "frame"))
		play_frame();
	else if (!strcmp(word, "skeleton") && slot < SLOTS) {
		Skeleton *s = &next.skeleton[slot];
		s->id = (uint32_t)v[1], s->user = (uint32_t)v[2], s->enroll = (uint32_t)v[3];
		s->position = (Vec3){ v[4], v[5], v[6] };
	} else if (!strcmp(word, "joint") && slot < SLOTS && (uint32_t)v[1] < JOINTS) {
		next.skeleton[slot].joint[(int)v[1]] = (Vec3){ v[2], v[3], v[4] };
		next.skeleton[slot].tracked[(int)v[1]] = 1;
	} else if (!strcmp(word, "head") && slot < SLOTS)
		next.head[slot] = (Head){ (uint32_t)v[1], (uint32_t)v[2], { v[3], v[4], v[5] } };
	else if (!strcmp(word, "identity") && next.identities < RECORDS)
		next.identity[next.identities++] = (Identity){ (uint32_t)v[0], (uint32_t)v[1], (uint32_t)v[2], (uint32_t)v[3] };
	else if (!strcmp(word, "wave") && next.waves < RECORDS)
		next.wave[next.waves++] = (WaveState){ v[1], v[2] != 0, v[3], v[4] != 0, (uint32_t)v[0] };
	else if (!strcmp(word, "floor"))
		memcpy(floorPlane, v, sizeof floorPlane);
	else if (!strcmp(word, "gravity"))
		gravity = (Vec3){ v[0], v[1], v[2] };
	else if (!strcmp(word, "met")) {
		int i = 0;
		while (i < metCount && mets[i].id != slot)
			i++;
		if (i < RECORDS) {
			mets[i].id = slot, mets[i].met = v[1];
			metCount += i == metCount;
		}
	} else if (!strcmp(word, "pause") && next.pauses < RECORDS)
		next.pause[next.pauses++] = slot;
	else if (!strcmp(word, "binding") && next.bindings < RECORDS)
		next.binding[next.bindings++] = slot;
}

static int slot_of(uint32_t id)
{
	for (int s = 0; id && s < SLOTS; s++)
		if (last.skeleton[s].id == id)
			return s;
	return -1;
}

/* ---- KinectCore ---- */

uint32_t KinectCore_GetSensorStatus(void) { return initialized ? 0 : 1; }
Bool KinectCore_IsInitialized(void) { return initialized; }
Bool KinectCore_ShowTroubleshooterUI(void) { return standin_ui("TroubleshooterUI", -1); }
void KinectCore_DelayPauseGesture(uint32_t milliseconds) { pauseDelay = milliseconds; }

uint32_t KinectCore_GetMillisecondsPassedSinceLastSkeletonUpdate(void)
{
	return skeletonSeen ? (uint32_t)(standin_ms() - lastSkeletonAt) : UINT32_MAX;
}

void KinectCore_Start(int32_t syncMode)
{
	char *line = NULL;
	size_t size = 0;
	const char *path = getenv("KINECT_SCENE");
	FILE *scene = path ? fopen(path, "r") : NULL;
	initialized = 1;
	memset(&last, 0, sizeof last);
	memset(&next, 0, sizeof next);
	frameNumber = chosenSet = 0;
	if (!scene)
		return;
	while (getline(&line, &size, scene) > 0)
		scene_line(line);
	free(line);
	fclose(scene);
}

/* ---- KinectSkeleton ---- */

/* KinectSkeletonData */
typedef struct {
	int32_t state;
	uint32_t trackingId, enrollmentIndex, userIndex;
	Vec3 position;
	uint32_t qualityFlags;
	MonoArray *positions, *positionStates;
} SkeletonData;

SkeletonData KinectSkeleton_GetSkeletonData_INTERNAL(uint32_t slot)
{
	SkeletonData data = { 0 };
	MonoDomain *domain = mono_domain_get();
	data.positions = mono_array_new(domain, standin_class("Vector3"), JOINTS);
	data.positionStates = mono_array_new(domain, standin_class("KinectSkeletonPositionTrackingState"), JOINTS);
	if (slot >= SLOTS || !last.skeleton[slot].id)
		return data;
	Skeleton *s = &last.skeleton[slot];
	int before = 0; /* skeletons in the slots before this one */
	for (uint32_t i = 0; i < slot; i++)
		before += last.skeleton[i].id != 0;
	Bool tracked = chosenSet ? s->id == chosen[0] || s->id == chosen[1] : before < 2;
	data.state = tracked ? 2 : 1;
	data.trackingId = s->id, data.enrollmentIndex = s->enroll, data.userIndex = s->user;
	data.position = s->position;
	for (int j = 0; j < JOINTS; j++) {
		mono_array_set(data.positions, Vec3, j, s->joint[j]);
		mono_array_set(data.positionStates, int32_t, j, s->tracked[j] ? 2 : 0);
	}
	return data;
}

Bool KinectSkeleton_SetTrackedSkeletons(uint32_t trackingId1, uint32_t trackingId2)
{
	if ((trackingId1 && slot_of(trackingId1) < 0) || (trackingId2 && slot_of(trackingId2) < 0))
		return 0;
	chosen[0] = trackingId1, chosen[1] = trackingId2, chosenSet = 1;
	return 1;
}

/* KinectHandSpecificData */
typedef struct { Vec3 position; int32_t trackingState; } HandData;

HandData KinectSkeleton_GetHandSpecificData(uint32_t slot, int32_t hand)
{
	HandData data = { { 0, 0, 0 }, 0 };
	int joint = hand ? 11 : 7;
	if (slot < SLOTS && last.skeleton[slot].id)
		data = (HandData){ last.skeleton[slot].joint[joint], last.skeleton[slot].tracked[joint] ? 2 : 0 };
	return data;
}

void KinectSkeleton_INTERNAL_CALL_GetFloorClipPlane_INTERNAL(float *plane) { memcpy(plane, floorPlane, sizeof floorPlane); }
void KinectSkeleton_INTERNAL_CALL_GetNormalToGravity_INTERNAL(Vec3 *normal) { *normal = gravity; }

void KinectSkeleton_INTERNAL_CALL_TransformDepthImageToSkeleton(int64_t depthX, int64_t depthY, uint16_t depth, Vec3 *point)
{
	float z = depth / 1000.0f;
	*point = (Vec3){ (depthX - 160) * z / FOCAL, (120 - depthY) * z / FOCAL, z };
}

void KinectSkeleton_INTERNAL_CALL_TransformSkeletonToDepthImage(Vec3 *point, float *depthX, float *depthY)
{
	*depthX = point->z > 0 ? 160 + point->x * FOCAL / point->z : 0;
	*depthY = point->z > 0 ? 120 - point->y * FOCAL / point->z : 0;
}

void KinectSkeleton_INTERNAL_CALL_TransformSkeletonToDepthImageValue(Vec3 *point, int32_t *depthX, int32_t *depthY, uint16_t *depth)
{
	float x, y;
	KinectSkeleton_INTERNAL_CALL_TransformSkeletonToDepthImage(point, &x, &y);
	*depthX = (int32_t)lroundf(x), *depthY = (int32_t)lroundf(y);
	*depth = point->z > 0 ? (uint16_t)lroundf(point->z * 1000) : 0;
}

Bool KinectSkeleton_IsSmoothingSkeleton(void) { return settings[0]; }
void KinectSkeleton_SetSmoothingSkeleton(Bool on) { settings[0] = on; }
Bool KinectSkeleton_IsTiltCorrecting(void) { return settings[1]; }
void KinectSkeleton_SetTiltCorrection(Bool on) { settings[1] = on; }
Bool KinectSkeleton_IsSensorOffsetCorrecting(void) { return settings[2]; }
void KinectSkeleton_SetSensorOffsetCorrection(Bool on) { settings[2] = on; }
Bool KinectSkeleton_GetHandRefinement(void) { return settings[3]; }
void KinectSkeleton_SetHandRefinement(Bool on) { settings[3] = on; }
void KinectSkeleton_SetHandRefinementPatchHands(Bool on) { settings[4] = on; }

void KinectSkeleton_SetSmoothingParams(float smooth, float correction, float prediction, float jitter, float deviation)
{
	memcpy(smoothing, (float[]){ smooth, correction, prediction, jitter, deviation }, sizeof smoothing);
}

/* ---- head orientation, identity, wave, hand cursors ---- */

/* KinectHeadOrientationData */
typedef struct { uint32_t trackingId, qualityFlags, reserved0, reserved1; Vec3 orientation; } HeadData;

HeadData KinectHeadOrientation_GetHeadOrientationData_INTERNAL(uint32_t index)
{
	HeadData data = { 0 };
	if (index < SLOTS)
		data = (HeadData){ last.head[index].id, last.head[index].quality, 0, 0, last.head[index].orientation };
	return data;
}

static Identity *identity_of(uint32_t id)
{
	for (int i = 0; i < last.identities; i++)
		if (last.identity[i].id == id)
			return &last.identity[i];
	return NULL;
}

Bool KinectIdentity_DetectedIntentToPlay(uint32_t id)
{
	Identity *identity = identity_of(id);
	return identity && identity->intent;
}

void KinectIdentity_SetPaused(Bool paused) { identityPaused = paused; }
Bool KinectIdentity_IsPaused(void) { return identityPaused; }

Bool KinectIdentity_GetQualityFlags(uint32_t id, uint32_t *flags)
{
	Identity *identity = identity_of(id);
	*flags = identity ? identity->quality : 0;
	return identity != NULL;
}

Bool KinectIdentity_GetPlayerState(uint32_t id, int32_t *state)
{
	Identity *identity = identity_of(id);
	*state = identity ? (int32_t)identity->state : 0;
	return identity != NULL;
}

Bool KinectWave_SetEnabled(Bool enabled)
{
	waveEnabled = enabled;
	return 1;
}

Bool KinectWave_GetState(WaveState *tracked1, WaveState *tracked2)
{
	memset(tracked1, 0, sizeof *tracked1);
	memset(tracked2, 0, sizeof *tracked2);
	if (waveEnabled && last.waves > 0)
		*tracked1 = last.wave[0];
	if (waveEnabled && last.waves > 1)
		*tracked2 = last.wave[1];
	return waveEnabled;
}

Bool KinectWave_GetGestureOwnerProgress(uint32_t *id, float *progress)
{
	*id = 0, *progress = 0;
	for (int i = 0; i < last.waves; i++) {
		float p = fmaxf(last.wave[i].left, last.wave[i].right);
		if (p > *progress)
			*id = last.wave[i].id, *progress = p;
	}
	return *progress > 0;
}

typedef struct { float smoothing, sensitivity; } Tuning;
static const Tuning tuningDefault = { 0.5f, 1.0f };
static Tuning tuning = { 0.5f, 1.0f };
static Vec3 arms[2];

Bool KinectHandles_Start(void) { return handlesStarted = initialized; }
void KinectHandles_SetSkeletonIndex(uint32_t index) { handlesSlot = index; }
Bool KinectHandles_GlobalGetDefaultTuningParam(Tuning *params) { *params = tuningDefault; return 1; }
Bool KinectHandles_GlobalGetTuningParams(Tuning *params) { *params = tuning; return 1; }
Bool KinectHandles_GlobalSetTuningParams(Tuning params) { tuning = params; return 1; }

void KinectHandles_INTERNAL_CALL_GetArmsPtr(intptr_t *value)
{
	*value = 0;
	if (!handlesStarted)
		return;
	if (handlesSlot < SLOTS)
		arms[0] = last.skeleton[handlesSlot].joint[7], arms[1] = last.skeleton[handlesSlot].joint[11];
	*value = (intptr_t)arms;
}

/* ---- fitness and body profile ---- */

static struct { Bool on; uint32_t id, user; uint64_t start; } fitness[RECORDS];
static struct { Bool set; float height, weight; uint16_t year; int32_t gender; } profiles[USERS];
static struct { uint64_t time, ms; double metMs, joules; } summaries[USERS];

static int fitness_of(uint32_t id)
{
	for (int i = 0; i < RECORDS; i++)
		if (fitness[i].on && fitness[i].id == id)
			return i;
	return -1;
}

Bool KinectFitness_Start(uint32_t id, uint32_t user)
{
	int i = fitness_of(id);
	if (user >= USERS || slot_of(id) < 0)
		return 0;
	for (int f = 0; i < 0 && f < RECORDS; f++)
		if (!fitness[f].on)
			i = f;
	if (i < 0)
		return 0;
	fitness[i].on = 1, fitness[i].id = id, fitness[i].user = user, fitness[i].start = standin_ms();
	return 1;
}

Bool KinectFitness_GetFitnessLevels(uint32_t id, float *met, uint32_t *durationMs, uint32_t *joules)
{
	int i = fitness_of(id);
	*met = 0, *durationMs = *joules = 0;
	if (i < 0)
		return 0;
	for (int m = 0; m < metCount; m++)
		if (mets[m].id == id)
			*met = mets[m].met;
	*durationMs = (uint32_t)(standin_ms() - fitness[i].start);
	float weight = profiles[fitness[i].user].set ? profiles[fitness[i].user].weight : 0;
	*joules = (uint32_t)lround(*met * weight * (*durationMs / 3600000.0) * 4184);
	return 1;
}

Bool KinectFitness_Stop(uint32_t id)
{
	float met;
	uint32_t ms, joules;
	struct timespec now;
	int i = fitness_of(id);
	if (!KinectFitness_GetFitnessLevels(id, &met, &ms, &joules))
		return 0;
	clock_gettime(CLOCK_REALTIME, &now);
	uint32_t user = fitness[i].user;
	fitness[i].on = 0;
	summaries[user].time = ((uint64_t)now.tv_sec + 11644473600ULL) * 10000000 + now.tv_nsec / 100;
	summaries[user].ms += ms, summaries[user].metMs += (double)met * ms, summaries[user].joules += joules;
	return 1;
}

static Bool summary(uint32_t user, uint64_t *time, float *met, uint32_t *seconds, uint32_t *joules)
{
	*time = 0, *met = 0, *seconds = *joules = 0;
	if (user >= USERS || !summaries[user].time)
		return 0;
	*time = summaries[user].time;
	*met = summaries[user].ms ? (float)(summaries[user].metMs / summaries[user].ms) : 0;
	*seconds = (uint32_t)(summaries[user].ms / 1000), *joules = (uint32_t)summaries[user].joules;
	return 1;
}

Bool KinectFitness_GetOverallSummary_INTERNAL(uint32_t user, uint64_t *time, float *met, uint32_t *seconds, uint32_t *joules)
{
	return summary(user, time, met, seconds, joules);
}

Bool KinectFitness_GetCurrentTitleSummary_INTERNAL(uint32_t user, uint64_t *time, float *met, uint32_t *seconds, uint32_t *joules)
{
	return summary(user, time, met, seconds, joules);
}

Bool KinectFitness_GetBodyProfileRecord(uint32_t user, float *height, float *weight, uint16_t *year, int32_t *gender)
{
	Bool set = user < USERS && profiles[user].set;
	*height = set ? profiles[user].height : 0, *weight = set ? profiles[user].weight : 0;
	*year = set ? profiles[user].year : 0, *gender = set ? profiles[user].gender : 0;
	return set;
}

Bool KinectFitness_SetBodyProfileRecord(uint32_t user, float height, float weight, uint16_t year, int32_t gender)
{
	if (user >= USERS)
		return 0;
	profiles[user].set = 1, profiles[user].height = height, profiles[user].weight = weight;
	profiles[user].year = year, profiles[user].gender = gender;
	return 1;
}

void KinectFitness_ShowBodyProfileUI(uint32_t user) { standin_ui("BodyProfileUI", (int)user); }
void KinectFitness_ShowPrivacySettingsUI(uint32_t user) { standin_ui("PrivacySettingsUI", (int)user); }

/* ---- microphone and gestures ---- */

Bool KinectAudio_Start(int32_t audioType)
{
	if (audioStarted)
		return 0;
	return audioStarted = 1;
}

void KinectAudio_Stop(void) { audioStarted = 0; }

Bool KinectGesture_Load_INTERNAL(MonoString *path, MonoArray *digest)
{
	char *name = mono_string_to_utf8(path);
	FILE *file = fopen(name, "rb");
	mono_free(name);
	if (file)
		fclose(file);
	return file && digest && mono_array_length(digest) > 0;
}

void KinectGesture_Start_INTERNAL(uint32_t signature, uint32_t dataSize)
{
	gestureSignature = signature, gestureSize = dataSize, gestureStarted = 1;
}

void KinectGesture_Stop_INTERNAL(void) { gestureStarted = 0; }
void KinectGesture_SetActiveSkeletons(uint32_t id1, uint32_t id2) { gestureSkeletons[0] = id1, gestureSkeletons[1] = id2; }
void KinectGesture_SetPreprocessFlags(int32_t flags) { gestureFlags = flags; }

Bool KinectGesture_Enable(uint32_t gestureId, Bool enabled)
{
	if (gestureId >= 32)
		return 0;
	gestureEnabled[gestureId] = enabled;
	return 1;
}

/* ---- camera and tilt motor ---- */

typedef struct { int32_t zoom, centerX, centerY; } ViewArea;
/* KinectTiltObjects */
typedef struct { uint32_t count; int32_t angle; } TiltObjects;

static Bool syncOpen, propertySet[2][2], propertyFSet[2][2], regionSet[2];
static int32_t property[2][2], elevation;
static float propertyF[2][2], region[2][4];
static ViewArea viewArea;
static volatile int tiltBusy;

Bool KinectCamera_SynchronizePropertyChangesBegin(void)
{
	if (syncOpen)
		return 0;
	return syncOpen = 1;
}

Bool KinectCamera_SynchronizePropertyChangesEnd(void)
{
	if (!syncOpen)
		return 0;
	syncOpen = 0;
	return 1;
}

Bool KinectCamera_SetProperty(uint32_t type, uint32_t which, int32_t value)
{
	if (type > 1 || which > 1)
		return 0;
	property[type][which] = value, propertySet[type][which] = 1;
	return 1;
}

Bool KinectCamera_GetProperty(uint32_t type, uint32_t which, int32_t *value)
{
	Bool set = type < 2 && which < 2 && propertySet[type][which];
	*value = set ? property[type][which] : 0;
	return set;
}

Bool KinectCamera_SetPropertyF(uint32_t type, uint32_t which, float value)
{
	if (type > 1 || which > 1)
		return 0;
	propertyF[type][which] = value, propertyFSet[type][which] = 1;
	return 1;
}

Bool KinectCamera_GetPropertyF(uint32_t type, uint32_t which, float *value)
{
	Bool set = type < 2 && which < 2 && propertyFSet[type][which];
	*value = set ? propertyF[type][which] : 0;
	return set;
}

Bool KinectCamera_INTERNAL_CALL_SetExposureRegionOfInterest(uint32_t type, float *roi)
{
	if (type > 1)
		return 0;
	memcpy(region[type], roi, sizeof region[type]);
	return regionSet[type] = 1;
}

Bool KinectCamera_GetExposureRegionOfInterest(uint32_t type, float *roi)
{
	Bool set = type < 2 && regionSet[type];
	memset(roi, 0, sizeof region[0]);
	if (set)
		memcpy(roi, region[type], sizeof region[type]);
	return set;
}

Bool KinectCamera_GetColorImageViewArea(ViewArea *area) { *area = viewArea; return 1; }
Bool KinectCamera_SetColorImageViewArea(ViewArea area) { viewArea = area; return 1; }
Bool KinectCamera_IsTiltBusy(void) { return tiltBusy != 0; }
Bool KinectCamera_StopElevationMovement(void) { return 1; }

Bool KinectCamera_SetElevationAngle(int32_t angle)
{
	if (angle < -27 || angle > 27)
		return 0;
	elevation = angle;
	return 1;
}

Bool KinectCamera_GetElevationAngle(int32_t *angle, uint32_t *moving)
{
	*angle = elevation, *moving = tiltBusy != 0;
	return 1;
}

static void tilt_done(void *unused)
{
	TiltObjects objects = { 0, elevation };
	for (int s = 0; s < SLOTS; s++)
		objects.count += last.skeleton[s].id != 0;
	standin_trigger("KinectCamera", "TriggerOnTiltResult", (void *[]){ &objects });
}

Bool KinectCamera_GetTiltObjects_INTERNAL(void) { return standin_later(&tiltBusy, tilt_done, NULL); }

Bool KinectCamera_AdjustTilt_INTERNAL(uint32_t flags, float headSpace, float farSpace, float playspace, TiltObjects *objects)
{
	if (headSpace < -0.15f || headSpace > 0.5f)
		return 0;
	return standin_later(&tiltBusy, tilt_done, NULL);
}

Bool KinectCamera_GetColorPixelCoordinatesFromDepthPixel(int32_t depthX, int32_t depthY, uint16_t depth, int32_t *colorX, int32_t *colorY)
{
	*colorX = depthX * 2, *colorY = depthY * 2;
	return depth != 0;
}

Bool KinectCamera_GetColorPixelCoordinatesFromDepthPixelEx(ViewArea area, int32_t depthX, int32_t depthY, uint16_t depth, int32_t *colorX, int32_t *colorY)
{
	Bool ok = KinectCamera_GetColorPixelCoordinatesFromDepthPixel(depthX, depthY, depth, colorX, colorY);
	*colorX = (*colorX - area.centerX) * (1 + area.zoom), *colorY = (*colorY - area.centerY) * (1 + area.zoom);
	return ok;
}

/* ---- image streams ---- */

#define STREAMS 16
static char streamUsed[STREAMS];
static int streamNext;
static int32_t streamType[STREAMS];
static uint32_t streamTexture[STREAMS];

void KinectImageStream_INTERNAL_CALL_Create_INTERNAL(int32_t type, intptr_t *stream)
{
	*stream = initialized ? standin_alloc(streamUsed, STREAMS, &streamNext) : 0;
	if (*stream)
		streamType[*stream - 1] = type, streamTexture[*stream - 1] = 0;
}

int32_t KinectImageStream_get_Resolution(MonoObject *self)
{
	int i = standin_slot(streamUsed, STREAMS, standin_handle(self, "m_stream"));
	return i >= 0 && (streamType[i] == 0 || streamType[i] == 3); /* Color, DepthInColorSpace: 640x480 */
}

MonoObject *KinectImageStream_GetTexture_INTERNAL(MonoObject *self)
{
	int i = standin_slot(streamUsed, STREAMS, standin_handle(self, "m_stream"));
	if (i < 0)
		return NULL;
	if (!streamTexture[i]) {
		MonoObject *texture = mono_object_new(mono_domain_get(), standin_class("Texture"));
		mono_runtime_object_init(texture);
		streamTexture[i] = mono_gchandle_new(texture, 0);
	}
	return mono_gchandle_get_target(streamTexture[i]);
}

void KinectImageStream_Dispose(MonoObject *self)
{
	int i = standin_slot(streamUsed, STREAMS, standin_handle(self, "m_stream"));
	if (i < 0)
		return;
	if (streamTexture[i])
		mono_gchandle_free(streamTexture[i]);
	streamUsed[i] = 0;
}

/* ---- speech ---- */

static Bool speechEnabled, speechStarted;
static int32_t language;
static float minimumConfidence;
static struct { uint32_t grammar; char *phrase; } phrases[256];
static int phraseCount;

Bool KinectSpeech_SetEnabled(Bool enabled)
{
	speechEnabled = enabled;
	speechStarted &= enabled;
	return 1;
}

Bool KinectSpeech_SetStarted(Bool start)
{
	if (!speechEnabled)
		return 0;
	speechStarted = start;
	return 1;
}

Bool KinectSpeech_SetLanguage(int32_t lang) { language = lang; return 1; }
void KinectSpeech_SetMinimumConfidenceLevel(float level) { minimumConfidence = level; }

Bool KinectSpeech_LoadGrammarFile(MonoString *file, uint32_t grammar)
{
	char *name = mono_string_to_utf8(file), *line = NULL;
	size_t size = 0;
	FILE *f = fopen(name, "r");
	mono_free(name);
	if (!f)
		return 0;
	while (getline(&line, &size, f) > 0 && phraseCount < 256) {
		line[strcspn(line, "\r\n")] = 0;
		if (*line)
			phrases[phraseCount].grammar = grammar, phrases[phraseCount++].phrase = strdup(line);
	}
	free(line);
	fclose(f);
	return 1;
}

/* The words of S (changed in place), at most max. */
static int words(char *s, char **word, int max)
{
	int n = 0;
	for (char *w = strtok(s, " \t,.!?"); w && n < max; w = strtok(NULL, " \t,.!?"))
		word[n++] = w;
	return n;
}

void KinectSpeech_Emulate(MonoString *text, uint32_t options)
{
	char *said = mono_string_to_utf8(text), *heard[64], *wanted[64];
	int best = -1, bestMatched = 0, bestWords = 1;
	int heardCount = speechStarted ? words(said, heard, 64) : 0;
	for (int p = 0; heardCount && p < phraseCount; p++) {
		char *phrase = strdup(phrases[p].phrase);
		int count = words(phrase, wanted, 64), matched = 0;
		for (int w = 0; w < count; w++)
			for (int h = 0; h < heardCount; h++)
				if (!strcasecmp(wanted[w], heard[h])) {
					matched++;
					break;
				}
		if (matched > bestMatched)
			best = p, bestMatched = matched, bestWords = count;
		free(phrase);
	}
	float confidence = (float)bestMatched / bestWords;
	if (best >= 0 && confidence >= minimumConfidence) {
		standin_trigger("KinectSpeech", "RecognitionEventResult", (void *[]){ &phrases[best].grammar });
		MonoString *phrase = mono_string_new(mono_domain_get(), phrases[best].phrase);
		standin_trigger("KinectSpeech", "RecognitionPhraseResult", (void *[]){ phrase, &confidence });
	}
	mono_free(said);
}
