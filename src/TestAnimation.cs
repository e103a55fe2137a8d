using UnityEngine;

/// <summary>
/// Empty component with no behaviour beyond what MonoBehaviour provides.
/// </summary>
public class TestAnimation : MonoBehaviour
{
	public TestAnimation()
	{
	}
}
