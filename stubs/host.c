/*
 * Stand-in for the engine's native side: boots Debian's Mono, registers an implementation for each internal call of
 * the managed library (UnityEngine.Class::Method answered by the C function Class_Method in kinect.c or console.c),
 * runs a managed program and exits with its exit code. The helpers below are shared by kinect.c and console.c.
 */
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/mono-config.h>
#include "standin.h"

/* Each class, then its internal calls, then NULL. */
static const char *calls[] = {
	"KinectAudio", "Start", "Stop", NULL,
	"KinectCamera", "SynchronizePropertyChangesBegin", "SynchronizePropertyChangesEnd", "SetPropertyF", "GetPropertyF",
	"SetProperty", "GetProperty", "INTERNAL_CALL_SetExposureRegionOfInterest", "GetExposureRegionOfInterest",
	"GetColorImageViewArea", "SetColorImageViewArea", "GetElevationAngle", "SetElevationAngle", "StopElevationMovement",
	"IsTiltBusy", "GetTiltObjects_INTERNAL", "AdjustTilt_INTERNAL", "GetColorPixelCoordinatesFromDepthPixel",
	"GetColorPixelCoordinatesFromDepthPixelEx", NULL,
	"KinectCore", "GetSensorStatus", "Start", "IsInitialized", "ShowTroubleshooterUI",
	"GetMillisecondsPassedSinceLastSkeletonUpdate", "DelayPauseGesture", NULL,
	"KinectFitness", "Start", "Stop", "GetFitnessLevels", "GetOverallSummary_INTERNAL", "GetCurrentTitleSummary_INTERNAL",
	"GetBodyProfileRecord", "SetBodyProfileRecord", "ShowBodyProfileUI", "ShowPrivacySettingsUI", NULL,
	"KinectGesture", "Load_INTERNAL", "Start_INTERNAL", "Enable", "SetActiveSkeletons", "SetPreprocessFlags",
	"Stop_INTERNAL", NULL,
	"KinectHandles", "Start", "SetSkeletonIndex", "INTERNAL_CALL_GetArmsPtr", "GlobalGetDefaultTuningParam",
	"GlobalGetTuningParams", "GlobalSetTuningParams", NULL,
	"KinectHeadOrientation", "GetHeadOrientationData_INTERNAL", NULL,
	"KinectIdentity", "DetectedIntentToPlay", "GetQualityFlags", "GetPlayerState", "SetPaused", "IsPaused", NULL,
	"KinectImageStream", "Dispose", "GetTexture_INTERNAL", "get_Resolution", "INTERNAL_CALL_Create_INTERNAL", NULL,
	"KinectSkeleton", "IsSmoothingSkeleton", "SetSmoothingSkeleton", "IsTiltCorrecting", "SetTiltCorrection",
	"IsSensorOffsetCorrecting", "SetSensorOffsetCorrection", "SetSmoothingParams", "GetHandRefinement",
	"SetHandRefinement", "SetHandRefinementPatchHands", "GetHandSpecificData", "INTERNAL_CALL_GetFloorClipPlane_INTERNAL",
	"INTERNAL_CALL_GetNormalToGravity_INTERNAL", "GetSkeletonData_INTERNAL", "INTERNAL_CALL_TransformDepthImageToSkeleton",
	"INTERNAL_CALL_TransformSkeletonToDepthImage", "INTERNAL_CALL_TransformSkeletonToDepthImageValue",
	"SetTrackedSkeletons", NULL,
	"KinectSpeech", "SetEnabled", "SetStarted", "SetLanguage", "LoadGrammarFile", "Emulate", "SetMinimumConfidenceLevel",
	NULL,
	"KinectWave", "SetEnabled", "GetState", "GetGestureOwnerProgress", NULL,
	"X360AvatarAnimation", "Dispose", "INTERNAL_CALL_LoadStock_INTERNAL", "INTERNAL_CALL_LoadBuffer_INTERNAL", "GetStatus",
	"Duration", NULL,
	"X360AvatarPose", "Dispose_INTERNAL", "INTERNAL_CALL_CreatePose_INTERNAL", NULL,
	"X360Avatars", "IsIdle", "RequestLocalUserAvatar_INTERNAL", "RequestRandomAvatar_INTERNAL",
	"RequestCustomAvatar_INTERNAL", "INTERNAL_CALL_LoadAnimationFromBuffer", "DebugWaitForRequestToComplete", NULL,
	"X360Auth", "EnableSecurityBypass", NULL,
	"X360Session", "Dispose", "INTERNAL_CALL_CreateSinglePlayerSessionWithStats_INTERNAL", "Join_INTERNAL",
	"Leave_INTERNAL", "Start", "End", "Delete", "FlushStats", "WriteStats_INTERNAL", "IsIdle", "IsDead",
	"LastFunctionFailed", NULL,
	"X360Stats", "ReadLeaderboardByIndex_INTERNAL", "ReadLeaderboardPlayerPivot_INTERNAL", "ReadPlayerStats_INTERNAL",
	"IsBusy", NULL,
	"X360Storage", "SelectSaveGameStorageDeviceForUser", "IsStorageUIVisible", "IsCurrentDeviceCorrupt",
	"GetUserStorageStatus", "GetUserDeviceFreeSpace", "GetUserDeviceSize", "CreateSaveGame_INTERNAL",
	"ReenumerateSaveGames", "GetSaveGameCount", "Unmount", "ReadBuffer_INTERNAL", "WriteBuffer_INTERNAL",
	"WriteAppendBuffer_INTERNAL", "ReadPlayerPrefs_INTERNAL", "WritePlayerPrefs_INTERNAL", "IsStorageOpActive",
	"GetSpaceReqForPlayerPrefs", "GetSelectedDeviceId", NULL,
	NULL
};

struct look { const char *name; MonoClass *found; };

static void look_in(void *assembly, void *data)
{
	struct look *look = data;
	if (!look->found)
		look->found = mono_class_from_name(mono_assembly_get_image(assembly), "UnityEngine", look->name);
}

MonoClass *standin_class(const char *klass)
{
	struct look look = { klass, NULL };
	mono_assembly_foreach(look_in, &look);
	return look.found;
}

void standin_trigger(const char *klass, const char *name, void **args)
{
	MonoObject *exc = NULL;
	MonoClass *c = standin_class(klass);
	MonoMethod *m = c ? mono_class_get_method_from_name(c, name, -1) : NULL;
	if (!m) {
		fprintf(stderr, "stand-in: no UnityEngine.%s::%s\n", klass, name);
		return;
	}
	mono_runtime_invoke(m, NULL, args, &exc);
	if (exc)
		mono_print_unhandled_exception(exc);
}

struct later { MonoDomain *domain; volatile int *busy; void (*fn)(void *); void *arg; };

static void *later_run(void *p)
{
	struct later *l = p;
	usleep(50000);
	MonoThread *thread = mono_thread_attach(l->domain);
	*l->busy = 0;
	l->fn(l->arg);
	mono_thread_detach(thread);
	free(l->arg);
	free(l);
	return NULL;
}

int standin_later(volatile int *busy, void (*fn)(void *), void *arg)
{
	pthread_t thread;
	struct later *l = malloc(sizeof *l);
	if (*busy) {
		free(arg);
		free(l);
		return 0;
	}
	*busy = 1;
	*l = (struct later){ mono_domain_get(), busy, fn, arg };
	pthread_create(&thread, NULL, later_run, l);
	pthread_detach(thread);
	return 1;
}

Bool standin_ui(const char *name, int user)
{
	if (user < 0)
		printf("stand-in: %s shown\n", name);
	else
		printf("stand-in: %s shown for user %d\n", name, user);
	fflush(stdout);
	return 1;
}

intptr_t standin_handle(MonoObject *obj, const char *field)
{
	intptr_t handle = 0;
	mono_field_get_value(obj, mono_class_get_field_from_name(mono_object_get_class(obj), field), &handle);
	return handle;
}

intptr_t standin_alloc(char *used, int size, int *next)
{
	for (int n = 0; n < size; n++) {
		int i = (*next + n) % size;
		if (!used[i]) {
			used[i] = 1;
			*next = i + 1;
			return i + 1;
		}
	}
	return 0;
}

int standin_slot(const char *used, int size, intptr_t handle)
{
	return handle > 0 && handle <= size && used[handle - 1] ? (int)handle - 1 : -1;
}

uint64_t standin_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (uint64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

int main(int argc, char **argv)
{
	char name[256], path[4096];
	if (argc < 2) {
		fprintf(stderr, "usage: %s PROGRAM.exe [ARGS]\n", argv[0]);
		return 2;
	}
	mono_config_parse(NULL);
	MonoDomain *domain = mono_jit_init_version("host", "v4.0.30319");
	for (const char **c = calls; *c; c++)
		for (const char *klass = *c++; *c; c++) {
			snprintf(name, sizeof name, "%s_%s", klass, *c);
			void *fn = dlsym(RTLD_DEFAULT, name);
			if (!fn) {
				fprintf(stderr, "stand-in: %s is missing\n", name);
				return 2;
			}
			snprintf(name, sizeof name, "UnityEngine.%s::%s", klass, *c);
			mono_add_internal_call(name, fn);
		}
	snprintf(path, sizeof path, "%s", argv[1]);
	snprintf(name, sizeof name, "%s.config", basename(argv[1]));
	mono_domain_set_config(domain, dirname(path), name);
	MonoAssembly *assembly = mono_domain_assembly_open(domain, argv[1]);
	if (!assembly) {
		fprintf(stderr, "stand-in: cannot open %s\n", argv[1]);
		return 2;
	}
	int rc = mono_jit_exec(domain, assembly, argc - 1, argv + 1);
	mono_jit_cleanup(domain);
	return rc;
}
