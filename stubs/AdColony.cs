/*
 * Stand-in for the AdColony video-ad service: no ad network is reached. Configure remembers its
 * zones, a configured zone has a video available, and showing one prints the zone.
 */
using System;
using System.Collections.Generic;

public static class AdColony
{
	static readonly List<string> zones = new List<string>();

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		zones.AddRange(zoneIds);
		Console.WriteLine("Ads: configured " + appId + " with zones " + string.Join(", ", zoneIds));
	}

	public static bool IsVideoAvailable(string zoneId) { return zones.Contains(zoneId); }

	public static void ShowVideoAd(string zoneId) { Console.WriteLine("Ads: video ad shown in zone " + zoneId); }

	internal static void Reset() { zones.Clear(); }
}
