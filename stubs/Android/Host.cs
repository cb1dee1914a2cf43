// Stand-in for the Android host: the host entry that launches an activity on a 1280x800 display,
// hands it the user's input and keeps what the device showed or said. For the host example and tests only.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public class Host
    {
        /// <summary>The device of the running launch.</summary>
        public static Host Current = new Host();

        /// <summary>What the device showed or said, in order: kind ("toast", "speech", "notification", "intent") and text.</summary>
        public readonly List<KeyValuePair<string, string>> Records = new List<KeyValuePair<string, string>>();

        public static void Record(string kind, string text)
        {
            lock (Current.Records)
                Current.Records.Add(new KeyValuePair<string, string>(kind, text));
        }
    }
}
