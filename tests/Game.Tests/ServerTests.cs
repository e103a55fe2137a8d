using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// What the game takes from the game server at its start, read back by its own calls: the HUD's
/// country (users/getUserCountry.json) and the offer-wall network that the session keeps
/// (latest-version's ad_id, else the count users/setAdId.json answers for the player).
/// </summary>
public class ServerTests
{
	// What went wrong on the way, for a failed wait.
	static string Logged() =>
		TestWorld.Logged() + ", country " + Hud.Instance()?.countryCode + ", ad count " + MainDriver.Instance()?.adsOWtype;

	[Fact]
	public void At_the_start_the_game_takes_the_machines_country_and_the_ad_count_kept_on_the_players_record()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-GB");   // this machine's region (the server runs on it too)
			string folder = TestWorld.Fresh();
			TestWorld.StartServer();
			// The server keeps a count of 2 for this device's player (latest-version answers ad_id 0).
			string user = SystemInfo.deviceUniqueIdentifier;
			Directory.CreateDirectory(Path.Combine(folder, "server", "users", user));
			File.WriteAllText(Path.Combine(folder, "server", "users", user, "user.json"),
				new JsonObject { ["username"] = user, ["ad_id"] = "2" }.ToJsonString());
			TestWorld.Boot();

			Assert.True(TestWorld.RunUntil(() => Hud.Instance() != null && Hud.Instance().countryCode != null
				&& MainDriver.Instance().adsOWtype != 0, 900), Logged());
			Assert.Equal("GB", Hud.Instance().countryCode);
			Assert.Equal(2, MainDriver.Instance().adsOWtype);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
