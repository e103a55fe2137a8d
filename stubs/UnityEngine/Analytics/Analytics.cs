// Stand-in for the Unity engine: UnityEngine.Analytics.Analytics (Unity Analytics). Events are recorded
// in memory (Analytics.StandInEvents, for tests) and dropped: nothing leaves the machine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Stand-in only: the recorded events, newest last (name, parameters).</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> StandInEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static bool enabled { get; set; } = true;

        /// <summary>
        /// Always records the event and gives Ok, even when enabled is false. The engine sends
        /// nothing and gives a result other than Ok while analytics is disabled or not initialized.
        /// </summary>
        private static AnalyticsResult Record(string name, IDictionary<string, object> data)
        {
            lock (StandInEvents)
            {
                StandInEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(name, data == null ? null : new Dictionary<string, object>(data)));
                if (StandInEvents.Count > 1000) StandInEvents.RemoveAt(0);
            }
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName) => Record(customEventName, null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => Record(customEventName, eventData);

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) => Transaction(productId, amount, currency, null, null, false);
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) => Transaction(productId, amount, currency, receiptPurchaseData, signature, false);
        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature, bool usingIAPService)
            => Record("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency }, { "receipt", receiptPurchaseData }, { "signature", signature }, { "usingIAPService", usingIAPService } });
    }
}
