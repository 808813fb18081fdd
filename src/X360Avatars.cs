/*
 * Requests avatars from the runtime one at a time. Every Request method checks IsIdle, stores its
 * callback in the single slot m_onAvatarLoaded, and starts the matching internal call. When the
 * runtime is not idle, it returns false and leaves the stored callback alone.
 * TriggerOnAvatarLoaded wraps the model pointer in an X360AvatarModel and passes it, with the raw
 * assets pointer, to that callback. Avatar changes per player index go to the public
 * OnAvatarChanged field instead.
 */
using System;

namespace UnityEngine
{
	public sealed class X360Avatars
	{
		public delegate void BasicDelegateAvatar(X360AvatarModel model, IntPtr assets);
		public delegate void DelegateAvatarChanged(UInt32 playerIndex);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static Boolean IsIdle();

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static Boolean RequestLocalUserAvatar_INTERNAL(UInt32 userIndex, String customAssetPath, Color32[] customColors);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static Boolean RequestRandomAvatar_INTERNAL(X360AvatarBodyType bodyType, String customAssetPath, Color32[] customColors);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern private static Boolean RequestCustomAvatar_INTERNAL(IntPtr metaData);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern static private void INTERNAL_CALL_LoadAnimationFromBuffer(IntPtr buffer, UInt32 size, out IntPtr value);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void DebugWaitForRequestToComplete();

		internal X360Avatars()
		{
		}

		/// <summary>
		/// Private, so it changes only through a Request method after the idle check. A later
		/// accepted request replaces the earlier callback.
		/// </summary>
		static BasicDelegateAvatar m_onAvatarLoaded = null;
		static void TriggerOnAvatarLoaded(IntPtr model, IntPtr assets)
		{
			// The wrapper is built before the null check, so one is created even when no callback
			// is stored.
			X360AvatarModel avatarModel = new X360AvatarModel(model);
			if (m_onAvatarLoaded != null)
				m_onAvatarLoaded( avatarModel, assets );
		}

		public static DelegateAvatarChanged OnAvatarChanged;
		static void TriggerOnAvatarChanged(UInt32 playerIndex)
		{
			DelegateAvatarChanged handler = OnAvatarChanged;
			if (handler != null)
				handler(playerIndex);
		}

		// internal access is through the helper functions in order to handle delegate busy state

		static public Boolean RequestLocalUserAvatar(UInt32 userIndex, BasicDelegateAvatar onAvatarLoaded)
		{
			if (IsIdle())
			{
				m_onAvatarLoaded = onAvatarLoaded;
				// The plain forms pass null for customAssetPath and customColors, while the Ex
				// forms forward the caller's values unchanged.
				return RequestLocalUserAvatar_INTERNAL(userIndex, null, null);
			}

			return false;
		}

		static public Boolean RequestLocalUserAvatarEx(UInt32 userIndex, BasicDelegateAvatar onAvatarLoaded, String customAssetPath, Color32[] customColors)
		{
			if (IsIdle())
			{
				m_onAvatarLoaded = onAvatarLoaded;
				return RequestLocalUserAvatar_INTERNAL(userIndex, customAssetPath, customColors);
			}

			return false;
		}

		static public Boolean RequestRandomAvatar(X360AvatarBodyType bodyType, BasicDelegateAvatar onAvatarLoaded)
		{
			if (IsIdle())
			{
				m_onAvatarLoaded = onAvatarLoaded;
				return RequestRandomAvatar_INTERNAL(bodyType, null, null);
			}

			return false;
		}

		static public Boolean RequestRandomAvatarEx(X360AvatarBodyType bodyType, BasicDelegateAvatar onAvatarLoaded, String customAssetPath, Color32[] customColors)
		{
			if (IsIdle())
			{
				m_onAvatarLoaded = onAvatarLoaded;
				return RequestRandomAvatar_INTERNAL(bodyType, customAssetPath, customColors);
			}

			return false;
		}

		static public Boolean RequestCustomAvatar(IntPtr metaData, BasicDelegateAvatar onAvatarLoaded)
		{
			if (IsIdle())
			{
				m_onAvatarLoaded = onAvatarLoaded;
				// Only the metadata pointer is forwarded, because this request has no form taking
				// custom assets or colors.
				return RequestCustomAvatar_INTERNAL(metaData);
			}

			return false;
		}

		/// <summary>
		/// Unlike X360AvatarAnimation.LoadBuffer, this returns the raw pointer with no null check
		/// and no wrapper, so the caller must test for IntPtr.Zero itself.
		/// </summary>
		static public IntPtr LoadAnimationFromBuffer(IntPtr buffer, UInt32 size)
		{
			IntPtr value;
			INTERNAL_CALL_LoadAnimationFromBuffer( buffer, size, out value );
			return value;
		}
	}

	public enum X360AvatarBodyType
	{
		Male,
		Female
	}

	/// <summary>
	/// Wraps the native model handle that a finished avatar request hands over.
	/// </summary>
	public sealed class X360AvatarModel
	{
		/// <summary>
		/// Stores the handle exactly as given. TriggerOnAvatarLoaded creates one of these for each
		/// loaded avatar.
		/// </summary>
		internal X360AvatarModel(IntPtr model)
		{
			m_model = model;
		}

		internal IntPtr m_model;
	}
}
