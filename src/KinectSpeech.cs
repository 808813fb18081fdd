/*
 * Controls speech recognition through static internal calls. These enable and start it, choose one
 * of seven languages, load grammar files under numeric IDs, emulate input text, and set a minimum
 * confidence level. Results reach managed code through two public delegate fields.
 * RecognitionEventResult raises one with an event ID, and RecognitionPhraseResult raises the other
 * with a phrase and its confidence.
 */
using System;

namespace UnityEngine
{
	public sealed class KinectSpeech
	{
		internal KinectSpeech()
		{
		}

		public delegate void RecognitionEvent(UInt32 eventID);
		public delegate void RecognitionPhrase(String phrase, Single confidence);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetEnabled(Boolean enabled);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetStarted(Boolean start);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean SetLanguage(KinectSpeechLanguage lang);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static Boolean LoadGrammarFile(String grammarFile, UInt32 grammarID);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void Emulate(String text, UInt32 options);

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[WrapperlessIcall]
		extern public static void SetMinimumConfidenceLevel(Single level);

		public static RecognitionEvent OnRecognitionEvent;
		static void RecognitionEventResult(UInt32 eventID)
		{
			// These two methods read the field twice, once for the null check and once for the
			// call, rather than copying it to a local first as the Trigger methods in the other
			// files do.
			if (OnRecognitionEvent != null)
				OnRecognitionEvent(eventID);
		}

		public static RecognitionPhrase OnRecognitionPhrase;
		static void RecognitionPhraseResult(System.String phrase, Single confidence)
		{
			if (OnRecognitionPhrase != null)
				OnRecognitionPhrase(phrase, confidence);
		}
	}

	public enum KinectSpeechLanguage
	{
		EnglishUS,
		EnglishGB,
		French,
		German,
		Spanish,
		Italian,
		Japanese
	}
}
