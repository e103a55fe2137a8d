// Stands in for X-UniTMX's X_UniTMX.Utils.SortingOrderAutoCalculator: a Behaviour that keeps a
// renderer's sorting order in step with its height on the map. Nothing is drawn here, so src only
// switches it on and off (`enabled`).
using UnityEngine;

namespace X_UniTMX.Utils
{
	public class SortingOrderAutoCalculator : MonoBehaviour
	{
	}
}
