// Stand-in for the Unity engine: ScriptableObject (a data asset; not part of any scene).
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
