/*
 * Gives the two-letter country code of this machine's region (e.g. "US"), which a new multiplayer
 * room carries so the games list can show where its host is; "?" when the region is unknown.
 */
using UnityEngine;
using System.Globalization;

public class geolocate : MonoBehaviour {
	public string countryCode = "?";

	void Awake () {
		string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		// The invariant culture has the pseudo-region "IV".
		if (code.Length == 2 && code != "IV") {
			countryCode = code;
		}
	}
}
