// Stand-in for the GameAnalytics SDK (analytics service): each event is logged to standard output.
using UnityEngine;

public static class GA
{
	public static GA_API API { get; } = new GA_API();
	public static GA_Settings SettingsGA { get; } = new GA_Settings();
}

public class GA_API
{
	public GA_Design Design { get; } = new GA_Design();
	public GA_Business Business { get; } = new GA_Business();
}

public class GA_Design
{
	public void NewEvent(string eventName) { Debug.Log("GA " + eventName); }
	public void NewEvent(string eventName, float eventValue) { Debug.Log("GA " + eventName + " " + eventValue); }
}

public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount) { Debug.Log("GA " + eventName + " " + amount + " " + currency); }
}

public class GA_Settings
{
	public string Build;
}
