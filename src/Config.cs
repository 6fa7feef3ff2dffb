/// <summary>
/// The game's tuning numbers: speeds in degrees a second, levels in laps.
/// </summary>
public static class Config {
	public static float startSpeed = 90f;
	public static float stepSpeed = 3f;
	public static float maxSpeed = 200f;

	public static int startCircleRotLvl = 10;
	public static float startCircleSpeed = 12f;
	public static float stepCircleSpeed = 2f;
	public static float maxCircleSpeed = 40f;
	public static int reverseCircleDirLvl = 5;

	// Coins a lap rise by coinsPerLvl every increaseCoinsLvl laps.
	public static int increaseCoinsLvl = 10;
	public static int coinsPerLvl = 5;

	public static float slowCof = 0.5f;
	public static float timeForRetriveSpeed = 1f;

	public static int rewardVideoCoins = 50;
}
