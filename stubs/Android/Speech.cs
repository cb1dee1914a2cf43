// Stand-in for the Android host: Android.Speech.Tts. The engine is ready at once, and each phrase
// spoken is recorded through Android.App.Host.Record("speech", text).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Error = -1,
        Success = 0,
    }

    public enum QueueMode
    {
        Add = 1,
    }

    public class TextToSpeech : Java.Lang.Object
    {
        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        /// <summary>Calls the listener's OnInit with Success before returning.</summary>
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            if (listener != null) listener.OnInit(OperationResult.Success);
        }

        /// <summary>Says the phrase at once, so nothing stays queued and IsSpeaking is false afterwards.</summary>
        public OperationResult Speak(string text, QueueMode queueMode, IDictionary<string, string> @params)
        {
            if (text == null) return OperationResult.Error;
            Android.App.Host.Record("speech", text);
            return OperationResult.Success;
        }

        public bool IsSpeaking { get { return false; } }
    }
}
