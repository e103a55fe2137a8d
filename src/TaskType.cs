/// <summary>
/// Layout of the interaction popup (passed as int): DUAL_TASK loads "InitiatePanel Single",
/// SINGLE_TASK "InitiatePanel New" (see PopUp); one-action objects pass 1, two-action 2.
/// </summary>
public enum TaskType
{
	DUAL_TASK = 1,
	SINGLE_TASK = 2
}
