// Stand-in for the mobile joystick plug-in: a GUITexture stick. Its position is where a touch on
// it lies from its centre, -1 to 1 each way, and 0 without one.
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public Vector2 position;

	public void Update()
	{
		position = new Vector2(0, 0);
		for (int i = 0; i < Input.touchCount; i++)
		{
			Vector2 p = Input.GetTouch(i).position;
			if (!guiTexture.HitTest(p)) continue;
			Rect r = guiTexture.GetScreenRect();
			position = new Vector2(Mathf.Clamp((p.x - r.x) / r.width * 2 - 1, -1, 1), Mathf.Clamp((p.y - r.y) / r.height * 2 - 1, -1, 1));
			return;
		}
	}
}
