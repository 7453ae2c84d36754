using UnityEngine;

/// <summary>
/// Effects level: -1 until CheckQuality runs (a mini-game scene started on its own), then 0 for
/// devices with little memory, 1 for middling ones and 2 for the rest.
/// </summary>
public static class QualityConfig {
	public static int levelQuality = -1;

	public static void CheckQuality () {
		int memoria = SystemInfo.systemMemorySize;
		if (memoria < 512)
			levelQuality = 0;
		else if (memoria < 1024)
			levelQuality = 1;
		else
			levelQuality = 2;
	}
}
