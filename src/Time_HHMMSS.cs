public struct Time_HHMMSS
{
	public string formattedTime;

	public int hour;

	public int minute;

	public int seconds;

	/// <summary>
	/// Works in milliseconds, so inputs above about 2,147,483 s overflow int. 3725 gives "01:02:05"
	/// and 125 gives "02:05". Zero hours omits the hour field.
	/// </summary>
	public Time_HHMMSS(int _timeInSeconds, bool nohours = false)
	{
		_timeInSeconds *= 1000;
		hour = _timeInSeconds / 3600000;
		_timeInSeconds %= 3600000;
		minute = _timeInSeconds / 60000;
		_timeInSeconds %= 60000;
		seconds = _timeInSeconds / 1000;
		// A negative remainder zeroes all three fields.
		if (_timeInSeconds < 0)
		{
			hour = 0;
			minute = 0;
			seconds = 0;
		}
		string text = hour.ToString();
		if (text.Length == 1)
		{
			text = "0" + text;
		}
		string text2 = minute.ToString();
		if (text2.Length == 1)
		{
			text2 = "0" + text2;
		}
		string text3 = seconds.ToString();
		if (text3.Length == 1)
		{
			text3 = "0" + text3;
		}
		if (hour < 1)
		{
			formattedTime = text2 + ":" + text3;
		}
		else
		{
			formattedTime = text + ":" + text2 + ":" + text3;
		}
	}
}
