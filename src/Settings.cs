/*
 * Global volume levels, both starting at 1; SoundManager scales effects by effectsVolume.
 */
using UnityEngine;

public static class Settings {
	public static float musicVolume = 1.0f;
	public static float effectsVolume = 1.0f;
}
