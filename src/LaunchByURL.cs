/*
 * Maps a launch link to a planet name: a solarwalk-scheme URI, with "select=" removed, yields its
 * host; otherwise it yields null.
 */
using System;

public class LaunchByURL {

	public static string LaunchURLplanetName() {
		string url = null;
		string planetName = null;

		if(!string.IsNullOrEmpty(url)) {
			url = url.Replace("select=", string.Empty);
			var newURL = new Uri(url);
			if(newURL.Scheme == "solarwalk") {
				planetName = newURL.Host;
			}
		}
	
		return planetName;
	}
	
	public static void ResetLaunchURLplanetName() {

	}
}
