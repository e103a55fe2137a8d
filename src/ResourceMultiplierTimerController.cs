/*
 * Shows the time left on the resource multiplier and hides itself when the multiplier expires. On
 * enable it reads the reset time from the Hud and the localized days label. Each frame it counts
 * down against the current timestamp.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResourceMultiplierTimerController : MonoBehaviour 
{
	public Text timerText;
	
	private bool isActive;
    private int resetTime;
    private string day = LocalizationManager.Instance.GetText("MULTIPLIER_VALID_DAYS");
	
	void OnEnable()
	{
		resetTime = (Hud.Instance().doubleProductionResetTime);
		day = LocalizationManager.Instance.GetText("MULTIPLIER_VALID_DAYS");
    }
	
	void Update()
	{
		int currentEpochTime = TimerManager.Instance().GetTimeStamp();

		// Seconds left until the reset. The same value is divided down to whole days below.
		int remainingTime = (resetTime - currentEpochTime);

		int remainingDays = remainingTime/ 86400;
		
		if(remainingTime > 0)
		{	

            Time_HHMMSS nextTime = new Time_HHMMSS(remainingTime);
            string timedelta = nextTime.formattedTime;
            // More than one whole day left shows the day count. For example, 200000 seconds gives
            // 2 and the label. With 100000 seconds the day count is 1, so the clock format is used
            // instead.
            if (remainingDays > 1)
            {
                timerText.text = remainingDays.ToString() + " " + day;
            }
            else
            {
                // Keeps only the first three colon-separated fields of the formatted time.
                string[] timing = timedelta.Split(':');
                timerText.text = timing[0] + ":" + timing[1] + ":" + timing[2];
            }

        }
        else
		{
			// Deactivating the object stops Update. The next OnEnable reads a fresh reset time.
			gameObject.SetActive (false);
		}
	}
}
