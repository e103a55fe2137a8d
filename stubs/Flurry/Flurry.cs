// Stands in for the Flurry analytics plugin (namespace AnalyticsFlurry): Flurry.Instance.StartSession
// / LogEvent and FlurryAndroid.SetLogEnabled. Events are recorded in Flurry.Instance.Events and dropped.
using System.Collections.Generic;

namespace AnalyticsFlurry
{
	public class Flurry
	{
		private static readonly Flurry instance = new Flurry();
		public static Flurry Instance { get { return instance; } }

		/// <summary>Names of the events logged, in order (stand-in only).</summary>
		public readonly List<string> Events = new List<string>();
		public bool SessionStarted { get; private set; }

		public void StartSession(string androidApiKey, string iosApiKey) { SessionStarted = true; }

		public void LogEvent(string eventName, Dictionary<string, string> parameters) { Events.Add(eventName); }
	}

	public static class FlurryAndroid
	{
		public static bool LogEnabled { get; private set; }
		public static void SetLogEnabled(bool enabled) { LogEnabled = enabled; }
	}
}
