// Stands in for the Kongregate mobile SDK: KongregateAPI (global namespace, as Settings.cs and
// STAnalytics.cs use it without a using) with its Analytics, Mobile and Mtx parts, and in namespace
// Kongregate: KongregateManager (the receipt-verification event) and Json (MiniJSON-style).
// Analytics calls are recorded and dropped. Receipt verification never answers VALID on its own: a
// verified receipt gets the status in KongregateAPI.StandInReceiptStatus, which is "INVALID" unless a
// test's own code sets it; the result event fires at once, inside VerifyGoogleReceipt.
using System;
using System.Collections.Generic;
using UnityEngine;

public class KongregateAPI
{
	private static readonly KongregateAPI api = new KongregateAPI();

	/// <summary>Status given to every receipt verified from now on (stand-in only; tests may set it).</summary>
	public static string StandInReceiptStatus = "INVALID";

	public static KongregateAPI GetAPI() { return api; }

	public readonly AnalyticsServices Analytics = new AnalyticsServices();
	public readonly MobileServices Mobile = new MobileServices();
	public readonly MtxServices Mtx = new MtxServices();

	public class AnalyticsServices
	{
		/// <summary>Every analytics call made, in order (stand-in only).</summary>
		public readonly List<string> Recorded = new List<string>();

		public void AddEvent(string name, Dictionary<string, object> fields) { Recorded.Add("AddEvent " + name); }
		public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields) { Recorded.Add("StartPurchase " + productId); }
		public void FinishPurchase(string resultCode, string transactionId, Dictionary<string, object> fields, string dataSignature = null) { Recorded.Add("FinishPurchase " + resultCode); }
	}

	public class MobileServices
	{
		private bool buttonHidden;
		public void ButtonHide() { buttonHidden = true; }
		public void ButtonShow() { buttonHidden = false; }
		public bool ButtonIsHidden() { return buttonHidden; }
		public void OpenKongregateWindow() { Debug.Log("[Kongregate stand-in] OpenKongregateWindow"); }
	}

	public class MtxServices
	{
		private readonly Dictionary<string, string> statuses = new Dictionary<string, string>();

		/// <summary>Verifies at once: the order (by the purchase data's orderId) gets
		/// StandInReceiptStatus and the verification-complete event fires.</summary>
		public void VerifyGoogleReceipt(string json, string signature)
		{
			var data = Kongregate.Json.Deserialize(json) as Dictionary<string, object>;
			string orderId = data != null && data.ContainsKey("orderId") ? data["orderId"] as string : string.Empty;
			statuses[orderId ?? string.Empty] = StandInReceiptStatus;
			Kongregate.KongregateManager.RaiseReceiptVerificationComplete();
		}

		/// <summary>"PROCESSING" for an order never verified, else the status it was given.</summary>
		public string ReceiptVerificationStatus(string orderId)
		{
			string status;
			return statuses.TryGetValue(orderId ?? string.Empty, out status) ? status : "PROCESSING";
		}
	}
}

namespace Kongregate
{
	public static class KongregateManager
	{
		public static event Action eventReceiptVerificationComplete;

		internal static void RaiseReceiptVerificationComplete()
		{
			if (eventReceiptVerificationComplete != null) eventReceiptVerificationComplete();
		}
	}

	public static class Json
	{
		public static object Deserialize(string json) { return Facebook.MiniJSON.Json.Deserialize(json); }
		public static string Serialize(object obj) { return Facebook.MiniJSON.Json.Serialize(obj); }
	}
}
