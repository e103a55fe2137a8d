using UnityEngine;
using Xunit;

public class EngineTests
{
	static ZoomStateMachine NewZoom()
	{
		EngineLoop.Reset();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographic = true;
		return new GameObject("Zoom").AddComponent<ZoomStateMachine>();
	}

	[Fact]
	public void ZoomStateMachine_starts_idle_and_zooms_in_one_step_within_limits()
	{
		ZoomStateMachine zoom = NewZoom();
		EngineLoop.Frame();
		Assert.True(zoom.IsCurrentState<ZoomStateIdle>());
		Assert.Equal(5.9f, Camera.main.orthographicSize, 3);

		zoom.ChangeState<ZoomStateIn>();
		EngineLoop.Frame();
		Assert.Equal(4.9f, Camera.main.orthographicSize, 3);
		Assert.True(zoom.IsCurrentState<ZoomStateIdle>());

		for (int i = 0; i < 5; i++)
		{
			zoom.ChangeState<ZoomStateIn>();
			EngineLoop.Frame();
		}
		Assert.Equal(zoom.MAX_ZOOM_IN, Camera.main.orthographicSize, 3);
	}
}
