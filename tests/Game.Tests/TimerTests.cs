using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's timers (Timer, TimerManager: device clock in whole seconds) and the probe count
/// that regenerates on one (Hud: OnGlobalTimerTickEvent, IncreaseProbeCount, the rewards and the
/// speed-up cost), in a game booted as the player starts it. MainDriver.Update ticks TimerManager each
/// frame and the HUD once a second; the tests tick the same two.
/// </summary>
public class TimerTests
{
	static void Tick()
	{
		TimerManager.Instance().Update();
		Hud.Instance().OnGlobalTimerTickEvent();
	}

	[Fact]
	public void A_timer_counts_down_with_the_clock_stops_while_paused_and_completes()
	{
		TestWorld.Player();
		Timer timer = new Timer(2, 7);
		Assert.Contains(timer, TimerManager.Instance().m_timerList);
		Assert.InRange(timer.getRemainingTime(), 1, 2);
		TimerManager.Instance().Update();
		Assert.False(timer.isTimerCompleted);

		timer.Pause();
		int frozen = timer.getRemainingTime();
		Thread.Sleep(1100);
		TimerManager.Instance().Update();
		Assert.Equal(frozen, timer.getRemainingTime());          // paused: the clock does not count
		Assert.False(timer.isTimerCompleted);
		timer.Resume();
		Assert.InRange(timer.getRemainingTime(), frozen - 1, frozen);

		Stopwatch clock = Stopwatch.StartNew();
		while (!timer.isTimerCompleted && clock.ElapsedMilliseconds < 4000)
		{
			Thread.Sleep(100);
			TimerManager.Instance().Update();
		}
		Assert.True(timer.isTimerCompleted);
		timer.Destroy();
		Assert.DoesNotContain(timer, TimerManager.Instance().m_timerList);
	}

	[Fact]
	public void Time_stamps_count_seconds_since_the_Unix_epoch_on_a_device_in_summer_time()
	{
		// A device whose zone is in daylight time now (Sydney in the southern summer, Berlin in the
		// northern): the stamps the saves keep, the clock's and a timer's finish, are Unix seconds.
		string zone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin").IsDaylightSavingTime(DateTime.UtcNow) ? "Europe/Berlin" : "Australia/Sydney";
		string saved = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", zone);
		TimeZoneInfo.ClearCachedData();
		try
		{
			Hud hud = ProbeHud(5);
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Assert.InRange(TimerManager.Instance().GetTimeStamp(), now - 1, now + 2);
			hud.DecreaseProbeCount();
			Assert.InRange((int)SessionCommon.Instance().GetValue("probeEndTime"), now + hud.probeGenerationTimeInSeconds - 1, now + hud.probeGenerationTimeInSeconds + 2);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", saved);
			TimeZoneInfo.ClearCachedData();
		}
	}

	/// <summary>A returning player's HUD (its probe values from master data: Probetimer minutes) with that many probes.</summary>
	static Hud ProbeHud(int probes)
	{
		TestWorld.Player();
		Hud hud = Hud.Instance();
		hud._probeCount = probes;
		return hud;
	}

	[Fact]
	public void A_spent_probe_regenerates_on_its_timer_up_to_five_and_no_further()
	{
		Hud hud = ProbeHud(5);
		hud.DecreaseProbeCount();
		Assert.Equal(4, hud._probeCount);
		Assert.NotNull(hud.probeTimer);
		Assert.Equal(hud.probeGenerationTimeInSeconds, hud.probeTimer.getRemainingTime(), 1.0);
		Assert.Equal(hud.probeTimer.getFinishTime(), SessionCommon.Instance().GetValue("probeEndTime"));
		hud.probeButtonObject.GetComponent<UnityEngine.UI.Button>().Press();

		Tick();
		Assert.Equal(4, hud._probeCount);                        // still counting
		Assert.Equal(new Time_HHMMSS(hud.probeTimer.getRemainingTime(), true).formattedTime, hud.probeTimerText.text);
		// The purchase popup the probe button opened mirrors it with the speed-up price: TimeToDilithium
		// "60,1,100" is one dilithium a started hour, so the full Probetimer period of 300 minutes costs 5.
		Assert.Equal(hud.probeTimerText.text, hud.probePurchaseTimer.text);
		Assert.Equal("5", hud.updatedProbePurchaseAmount.text);

		hud.probeTimer.updateTimer(hud.probeGenerationTimeInSeconds);   // the period has passed
		Tick();
		Assert.Equal(5, hud._probeCount);
		Assert.Equal("5/5", hud.probeCountText.text);
		Assert.Equal(5, SessionCommon.Instance().GetValue("probeCount"));

		// At the cap the next timer is stopped without adding a probe.
		for (int i = 0; i < 3; i++) Tick();
		Assert.Null(hud.probeTimer);
		Assert.Equal(5, hud._probeCount);
		Assert.Empty(TimerManager.Instance().m_timerList.FindAll(t => t != MainDriver.Instance().globalTimer));
	}

	[Fact]
	public void A_returning_player_gets_the_probes_made_while_away_and_the_next_one_after_the_rest_of_its_period()
	{
		// The player quits with no probes and a probe timer that ended two and a half periods ago, then
		// starts the game again: the ended timer's probe and one for each whole period since are there, and
		// the next is due in the half period left, not whole periods later.
		Hud hud = ProbeHud(0);
		int period = hud.probeGenerationTimeInSeconds;
		hud.probeTimerFinishTime = TimerManager.Instance().GetTimeStamp() - period * 5 / 2;
		SessionCommon.Instance().UpdateProbeCount();
		TestWorld.Restart(EngineSettings.PersistentDataPath);
		ShipJobTests.Stand();

		hud = Hud.Instance();
		Assert.Equal(3, hud._probeCount);
		Assert.Equal("3/5", hud.probeCountText.text);
		Assert.InRange(hud.probeTimer.getRemainingTime(), period / 2 - 5, period / 2);
	}

	[Fact]
	public void Rewards_go_past_the_cap_and_stop_the_timer_filling_stops_at_five()
	{
		Hud hud = ProbeHud(3);
		hud.DecreaseProbeCount();                                // 2, timer running
		hud.IncreaseProbeCountFromReward(4);
		Assert.Equal(6, hud._probeCount);
		Assert.Equal("6/5", hud.probeCountText.text);
		Assert.Null(hud.probeTimer);
		Assert.Equal(0, hud.probeTimerFinishTime);

		hud._probeCount = 1;
		hud.IncreaseProbeCountToFull();
		Assert.Equal(5, hud._probeCount);
		Assert.Equal(5, SessionCommon.Instance().GetValue("probeCount"));
	}

	[Fact]
	public void The_probe_speed_up_costs_a_dilithium_a_whole_minute_left_and_at_least_one()
	{
		Hud hud = ProbeHud(4);
		MethodInfo cost = typeof(Hud).GetMethod("GetSpeedUpCostForProbe", BindingFlags.Instance | BindingFlags.NonPublic);
		hud.totalTimeInterval = 600;
		foreach (var (current, expected) in new[] { (415, 3), (540, 1), (600, 1), (0, 10) })
		{
			hud.probeTimerCurrentTime = current;
			Assert.Equal(expected, (int)cost.Invoke(hud, null));
		}
	}
}
