/*
 * Loads a gesture database and binds it to a managed gesture class found by reflection. Load
 * derives the class name from the database file name, searches the loaded assemblies for that
 * class, and hands its DIGEST array to the runtime, storing the outcome in isLoaded. Start
 * requires that flag and re-resolves the class from the stored names. It then runs the class's
 * INITIALIZE_NUI_GESTURE_FRAME method and passes the class's SIGNATURE and the unmanaged size of
 * its nested FRAME type to the runtime. Stop clears the flag, runs TERM_NUI_GESTURE_FRAME and
 * stops the runtime side.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed class KinectGesture
	{
		public delegate void GestureResult(IntPtr data);

		/// <summary>
		/// Set by Load and reused by Start and Stop to rebuild the assembly-qualified name.
		/// lastAssemblyName ends as the matching assembly, or as the last one scanned if none
		/// matched.
		/// </summary>
		static string lastClassName;
		static string lastAssemblyName;

		static bool isLoaded;

		internal KinectGesture()
		{
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static bool Load_INTERNAL(string visualDbPath, UInt32[] digest);

		static public bool Load(string visualDbPath)
		{
			// Cleared first so that a missing file, a missing class or a failed runtime load
			// leaves Start refusing to run.
			isLoaded = false;

			if (!File.Exists(visualDbPath))
			{
                throw new FileNotFoundException(visualDbPath + " : Could not be found.");
			}

            // For example, a path ending in Punch.vdb gives the class name Punch. It is then
            // looked up as "Punch,<assembly name>" in each loaded assembly, and the first match
            // wins.
            lastClassName = Path.GetFileNameWithoutExtension(visualDbPath);

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
				lastAssemblyName = assembly.GetName().Name;
                Type gestureType = Type.GetType(lastClassName + "," + lastAssemblyName);

                if (gestureType != null)
                {
					// The class must expose a public static UInt32[] field named DIGEST, and
					// GetValue(null) reads it as a static field.
					UInt32[] digest = (UInt32[])gestureType.GetField("DIGEST").GetValue(null);

					isLoaded = Load_INTERNAL(visualDbPath, digest);

					return isLoaded;
                }
            }

			throw new ArgumentException(lastClassName + " missing or not found in any assembly.");
		}



		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static void Start_INTERNAL(UInt32 signature, UInt32 dataSize);

		static public void Start()
		{
			if (!isLoaded)
			{
				throw new System.Exception("KinectGesture::Start() called before KinectGesture::Load(string visualDbPath)");
			}

            Type gestureType = Type.GetType(lastClassName + "," + lastAssemblyName);

			if (gestureType != null)
			{
				UInt32 signature = (UInt32)gestureType.GetField("SIGNATURE").GetValue(null);

				gestureType.InvokeMember("INITIALIZE_NUI_GESTURE_FRAME", BindingFlags.InvokeMethod, null, gestureType, new System.Object[] { } );
				// The nested type is named with '+', for example Punch+FRAME. Marshal.SizeOf gives
				// its unmanaged size in bytes, which is passed as dataSize.
				Type gestureFrameType = Type.GetType(lastClassName + "+FRAME," + lastAssemblyName);
				UInt32 dataSize = (UInt32)Marshal.SizeOf(gestureFrameType);

				Start_INTERNAL(signature, dataSize);
			}
			else
			{
				throw new ArgumentException(lastClassName + " missing or not found.");
			}
		}



		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static bool Enable(UInt32 gestureId, bool enabled);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void SetActiveSkeletons(UInt32 trackingId1, UInt32 trackindId2);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void SetPreprocessFlags(KinectGesturePreprocess flag);

		public static GestureResult OnGestureResult;
		static void TriggerOnGestureResult(IntPtr data)
		{
			GestureResult handler = OnGestureResult;
			if (handler != null)
				handler(data);
		}



		static public void Stop()
		{
			isLoaded = false;

            Type gestureType = Type.GetType(lastClassName + "," + lastAssemblyName);
            if (gestureType != null)
            {
				gestureType.InvokeMember("TERM_NUI_GESTURE_FRAME", BindingFlags.InvokeMethod, null, gestureType, new System.Object[] { } );
            }

			// Runs even when the class no longer resolves, so the runtime side is stopped either
			// way.
			Stop_INTERNAL();
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static void Stop_INTERNAL();
	}

	[Flags]
	public enum KinectGesturePreprocess
	{
		None = 0,
		Mirror = 1
	}
}
