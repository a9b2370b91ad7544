// Stand-in for the AdBuddiz ads plug-in, which can't be had here: no network and no ads; ShowAd
// says where the game asks for one.
using System;

public static class AdBuddizBinding {
	public static void SetAndroidPublisherKey (string publisherKey) {
	}

	public static void SetIOSPublisherKey (string publisherKey) {
	}

	public static void CacheAds () {
	}

	public static void ShowAd () {
		Console.WriteLine ("[ad] an AdBuddiz ad would show here");
	}
}
