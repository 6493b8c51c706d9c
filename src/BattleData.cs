/*
 * Static fields for battle settings and the coin total, readable and writable from any script.
 */
using UnityEngine;

public static class BattleData{

    public static GameObject mapPrefab;
    public static int biome;
    public static float difficulty;
    public static int startCoins;
}

public static class Coins {
    public static int coins;
}
