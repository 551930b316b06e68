// Stand-in for the Facebook sign-in plug-in: no sign-in service is reached. A click on the button
// that carries it answers at once with the token of the setting FB_TOKEN, or "Failed" without one.
using System;
using UnityEngine;

public class FacebookSignIn : MonoBehaviour
{
	public void Update()
	{
		RaycastHit hit;
		if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100)
			&& hit.collider.gameObject == gameObject)
			VarBridge.FBToken = Environment.GetEnvironmentVariable("FB_TOKEN") ?? "Failed";
	}
}
