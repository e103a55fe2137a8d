/// <summary>
/// Listener told by LocalizationManager when the language changes.
/// </summary>
public interface ILocalizable
{
	void Refresh();
}
