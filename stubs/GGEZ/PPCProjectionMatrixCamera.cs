// Stands in for GGEZ Perfect Pixel Camera's PPCProjectionMatrixCamera: a Behaviour on the camera that
// src only finds and switches on and off (Zoom.cs). Nothing is drawn, so it only keeps `enabled`.
using UnityEngine;

namespace GGEZ
{
	public class PPCProjectionMatrixCamera : MonoBehaviour
	{
	}
}
