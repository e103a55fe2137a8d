// Stands in for the Zendesk support SDK for Unity (namespace ZendeskSDK): ZDKRequestCreationConfig and
// ZDKRequests. There is no support screen here: the calls only log what would have been shown.
using UnityEngine;

namespace ZendeskSDK
{
	public class ZDKRequestCreationConfig
	{
		public string RequestSubject { get; set; }
		public string[] Tags { get; set; }
		public string AdditionalRequestInfo { get; set; }
	}

	public static class ZDKRequests
	{
		public static void ShowRequestCreationWithConfig(ZDKRequestCreationConfig config)
		{
			Debug.Log("[Zendesk stand-in] request creation: " + (config == null ? "" : config.RequestSubject));
		}

		public static void ShowRequestList()
		{
			Debug.Log("[Zendesk stand-in] request list");
		}
	}
}
