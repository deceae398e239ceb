using UnityEngine;

// GameManager.Init calls this on every start and restart. The game keeps no country table of
// its own: the player's code lives in Common.userCountryCode and the GDPR list in
// GDPRController, so there is nothing to load.
public static class CountryCodeDatabase
{
	public static void Initialize()
	{
	}
}
