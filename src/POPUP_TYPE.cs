/// <summary>
/// Popup layouts for PopUp.CreatePopUp(int ...): the value is the button count case.
/// </summary>
public static class POPUP_TYPE
{
	public const int OK = 1;
	public const int YESNO = 2;
}
