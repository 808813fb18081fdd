/*
 * Exposes save-game storage through static methods over native runtime code. Device and save-count
 * queries are direct internal calls. Creating saves, reading, writing and appending buffers, and
 * reading or writing player prefs are asynchronous. Each of these checks IsStorageOpActive and
 * returns false if an operation is running. Otherwise it stores onComplete in the shared
 * m_OnStorageOpComplete and starts the internal call. The private TriggerOnStorageOpComplete
 * passes the result, raw error code and buffer to the callback stored last. Two public delegate
 * fields report save-content and device-list changes through their own trigger methods.
 */
namespace UnityEngine
{
	using System.Runtime.CompilerServices;

	public sealed class X360Storage
	{
		/// <summary>
		/// These are public fields, so callers assign or combine handlers directly; each trigger
		/// does nothing when its field is null.
		/// </summary>
		public static BasicDelegateIndex OnUserSaveGameContentUpdated;
		public static BasicDelegate OnStorageDeviceListChanged;
		/// <summary>
		/// One slot serves every asynchronous operation kind. A new operation overwrites it, so
		/// only the IsStorageOpActive check keeps a pending operation's callback from being
		/// replaced.
		/// </summary>
		internal static DelegateResult m_OnStorageOpComplete;

		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool SelectSaveGameStorageDeviceForUser(uint userIndex, bool forceShow, ulong sizeOfSave);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsStorageUIVisible();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsCurrentDeviceCorrupt(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern X360UserStorageStatus GetUserStorageStatus(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern ulong GetUserDeviceFreeSpace(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern ulong GetUserDeviceSize(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool CreateSaveGame_INTERNAL(uint userIndex, string displayName, string fileName, string mountName, uint flags);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool ReenumerateSaveGames(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern uint GetSaveGameCount(uint userIndex);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool Unmount(string mountName);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool ReadBuffer_INTERNAL(string mountName, string bufferName);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool WriteBuffer_INTERNAL(string mountName, string bufferName, byte[] buffer);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool WriteAppendBuffer_INTERNAL(string mountName, string bufferName, byte[] buffer);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool ReadPlayerPrefs_INTERNAL(string mountName);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		private static extern bool WritePlayerPrefs_INTERNAL(string mountName);
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern bool IsStorageOpActive();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern ulong GetSpaceReqForPlayerPrefs();
		[MethodImpl(MethodImplOptions.InternalCall), WrapperlessIcall]
		public static extern ulong GetSelectedDeviceId();

		internal X360Storage()
		{
		}

		/// <summary>
		/// Copying the field to a local before the null check means the call cannot hit null if the
		/// field is cleared between the check and the call.
		/// </summary>
		private static void TriggerOnUserSaveGameContentUpdated(uint userIndex)
		{
			BasicDelegateIndex handler = OnUserSaveGameContentUpdated;
			if (handler != null)
			{
				handler(userIndex);
			}
		}

		private static void TriggerOnStorageDeviceListChanged()
		{
			if (OnStorageDeviceListChanged != null)
			{
				OnStorageDeviceListChanged();
			}
		}

		private static void TriggerOnStorageOpComplete(X360StorageOpResult result, uint rawErrorCode, byte[] buffer)
		{
			if (m_OnStorageOpComplete != null)
			{
				m_OnStorageOpComplete(result, rawErrorCode, buffer);
			}
		}

		/// <summary>
		/// Same as CreateSaveGameEx with flags 0.
		/// </summary>
		public static bool CreateSaveGame(uint userIndex, string displayName, string fileName, string mountName, DelegateResult onComplete)
		{
			return CreateSaveGameEx(userIndex, displayName, fileName, mountName, 0, onComplete);
		}

		public static bool CreateSaveGameEx(uint userIndex, string displayName, string fileName, string mountName, uint flags, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			m_OnStorageOpComplete = onComplete;
			return CreateSaveGame_INTERNAL(userIndex, displayName, fileName, mountName, flags);
		}

		/// <summary>
		/// Returns null unless saveIndex &lt; GetSaveGameCount(userIndex). For example, with 3
		/// saves, indices 0 to 2 give descriptors and 3 gives null. The descriptor only records the
		/// two indices and reads no save data.
		/// </summary>
		public static X360SaveGame GetSaveGameDesc(uint userIndex, uint saveIndex)
		{
			if (saveIndex < GetSaveGameCount(userIndex))
			{
				return new X360SaveGame(userIndex, saveIndex);
			}
			return null;
		}

		/// <summary>
		/// ReadBuffer, WriteBuffer and WriteAppendBuffer all default the buffer name to unity.buf,
		/// so they act on the same buffer unless an Ex overload names another.
		/// </summary>
		public static bool ReadBuffer(string mountName, DelegateResult onComplete)
		{
			return ReadBufferEx(mountName, "unity.buf", onComplete);
		}

		public static bool ReadBufferEx(string mountName, string bufferName, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			// The bool is the internal call's result; read data can reach the caller only through
			// the callback's buffer parameter.
			m_OnStorageOpComplete = onComplete;
			return ReadBuffer_INTERNAL(mountName, bufferName);
		}

		public static bool WriteBuffer(string mountName, byte[] buffer, DelegateResult onComplete)
		{
			return WriteBufferEx(mountName, "unity.buf", buffer, onComplete);
		}

		public static bool WriteBufferEx(string mountName, string bufferName, byte[] buffer, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			m_OnStorageOpComplete = onComplete;
			// buffer goes to native code as given, under the chosen buffer name.
			return WriteBuffer_INTERNAL(mountName, bufferName, buffer);
		}

		public static bool WriteAppendBuffer(string mountName, byte[] buffer, DelegateResult onComplete)
		{
			return WriteAppendBufferEx(mountName, "unity.buf", buffer, onComplete);
		}

		public static bool WriteAppendBufferEx(string mountName, string bufferName, byte[] buffer, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			m_OnStorageOpComplete = onComplete;
			// Same checks and callback handling as WriteBufferEx, but it calls the append variant
			// of the internal write.
			return WriteAppendBuffer_INTERNAL(mountName, bufferName, buffer);
		}

		public static bool ReadPlayerPrefs(string mountName, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			m_OnStorageOpComplete = onComplete;
			// Player prefs use only the mount name, with no buffer name or data argument.
			return ReadPlayerPrefs_INTERNAL(mountName);
		}

		public static bool WritePlayerPrefs(string mountName, DelegateResult onComplete)
		{
			if (IsStorageOpActive())
			{
				return false;
			}
			m_OnStorageOpComplete = onComplete;
			return WritePlayerPrefs_INTERNAL(mountName);
		}

		public delegate void BasicDelegate();

		public delegate void BasicDelegateIndex(uint userIndex);

		/// <summary>
		/// Every asynchronous storage operation reports through this one signature; result,
		/// rawErrorCode and buffer come from the trigger's arguments.
		/// </summary>
		public delegate void DelegateResult(X360StorageOpResult result, uint rawErrorCode, byte[] buffer);
	}

	/// <summary>
	/// NoDevice is 0, so a default X360UserStorageStatus reads as no device.
	/// </summary>
	public enum X360UserStorageStatus
	{
		NoDevice,
		Ready
	}

	/// <summary>
	/// Success is 0, so a default X360StorageOpResult reads as Success.
	/// </summary>
	public enum X360StorageOpResult
	{
		Success,
		Failure
	}

	/// <summary>
	/// Names one save game of a user's device by its index in the last enumeration.
	/// </summary>
	public sealed class X360SaveGame
	{
		/// <summary>
		/// The constructor is internal, so outside code gets instances only from GetSaveGameDesc.
		/// </summary>
		internal X360SaveGame(uint userIndex, uint saveIndex)
		{
			m_userIndex = userIndex;
			m_saveIndex = saveIndex;
		}

		internal uint m_userIndex;
		internal uint m_saveIndex;
	}
}
