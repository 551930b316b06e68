// Stand-in for the Flurry analytics plug-in: nothing is sent; each call is printed.
using UnityEngine;

public class FlurryAgent
{
	public void onStartSession(string apiKey) { Debug.Log("[Flurry] onStartSession"); }
	public void onEndSession() { Debug.Log("[Flurry] onEndSession"); }
	public void onPageView() { Debug.Log("[Flurry] onPageView"); }
	public void logEvent(string eventId) { Debug.Log("[Flurry] logEvent: " + eventId); }
}
