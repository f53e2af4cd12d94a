/*
 * Typed access to saved state through PlayerPrefs. Each settable property reads its key with a
 * default of 0, false, empty text or 0f, and writes straight back to the same key. Values for one
 * vehicle, level or row use a fixed prefix followed by the vehicle name or the number. The two
 * star totals have no setter and are summed from the per-level keys on every read.
 */
using UnityEngine;

/// <summary>
/// The game's saved state. Every member is kept in PlayerPrefs under its own name; bools are stored as 0/1.
/// </summary>
public static class GameConstants {
	/// <summary>
	/// Only a stored 1 reads as true. A missing key, 0 or any other number such as 2 reads as
	/// false.
	/// </summary>
	static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
	/// <summary>
	/// True is stored as 1 and false as 0, matching what GetBool accepts.
	/// </summary>
	static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	/// <summary>
	/// An unset key reads 0 until the property is first assigned.
	/// </summary>
	public static int CameraIndex { get { return PlayerPrefs.GetInt("CameraIndex", 0); } set { PlayerPrefs.SetInt("CameraIndex", value); } }
	public static int CurrentFuelLevel { get { return PlayerPrefs.GetInt("CurrentFuelLevel", 0); } set { PlayerPrefs.SetInt("CurrentFuelLevel", value); } }
	public static int GameTotalCoins { get { return PlayerPrefs.GetInt("GameTotalCoins", 0); } set { PlayerPrefs.SetInt("GameTotalCoins", value); } }
	public static int GameplayCount { get { return PlayerPrefs.GetInt("GameplayCount", 0); } set { PlayerPrefs.SetInt("GameplayCount", value); } }
	public static int InterstitialCounter { get { return PlayerPrefs.GetInt("InterstitialCounter", 0); } set { PlayerPrefs.SetInt("InterstitialCounter", value); } }
	public static int IsVideoAdUnlockable { get { return PlayerPrefs.GetInt("IsVideoAdUnlockable", 0); } set { PlayerPrefs.SetInt("IsVideoAdUnlockable", value); } }
	public static int LevelCounter { get { return PlayerPrefs.GetInt("LevelCounter", 0); } set { PlayerPrefs.SetInt("LevelCounter", value); } }
	public static int OwnedVehicles { get { return PlayerPrefs.GetInt("OwnedVehicles", 0); } set { PlayerPrefs.SetInt("OwnedVehicles", value); } }
	public static int RemainingFreezePowerUps { get { return PlayerPrefs.GetInt("RemainingFreezePowerUps", 0); } set { PlayerPrefs.SetInt("RemainingFreezePowerUps", value); } }
	public static int RemainingInvinciblePowerUps { get { return PlayerPrefs.GetInt("RemainingInvinciblePowerUps", 0); } set { PlayerPrefs.SetInt("RemainingInvinciblePowerUps", value); } }
	public static int TimeTillNextFuelFill { get { return PlayerPrefs.GetInt("TimeTillNextFuelFill", 0); } set { PlayerPrefs.SetInt("TimeTillNextFuelFill", value); } }
	public static int TotalFreezePowerUps { get { return PlayerPrefs.GetInt("TotalFreezePowerUps", 0); } set { PlayerPrefs.SetInt("TotalFreezePowerUps", value); } }
	public static int TotalInvinciblePowerUps { get { return PlayerPrefs.GetInt("TotalInvinciblePowerUps", 0); } set { PlayerPrefs.SetInt("TotalInvinciblePowerUps", value); } }

	/// <summary>
	/// On a fresh install each of these reads false. IsSoundEnabled is false until something sets
	/// it.
	/// </summary>
	public static bool IsAnytimeTutorialOn { get { return GetBool("IsAnytimeTutorialOn"); } set { SetBool("IsAnytimeTutorialOn", value); } }
	public static bool IsAppInstalled { get { return GetBool("IsAppInstalled"); } set { SetBool("IsAppInstalled", value); } }
	public static bool IsFirstGameStarted { get { return GetBool("IsFirstGameStarted"); } set { SetBool("IsFirstGameStarted", value); } }
	public static bool IsFreshGame { get { return GetBool("IsFreshGame"); } set { SetBool("IsFreshGame", value); } }
	public static bool IsFuelTutorialShown { get { return GetBool("IsFuelTutorialShown"); } set { SetBool("IsFuelTutorialShown", value); } }
	public static bool IsLevelUnlockPurchased { get { return GetBool("IsLevelUnlockPurchased"); } set { SetBool("IsLevelUnlockPurchased", value); } }
	public static bool IsNightUnlocked { get { return GetBool("IsNightUnlocked"); } set { SetBool("IsNightUnlocked", value); } }
	public static bool IsRainUnlocked { get { return GetBool("IsRainUnlocked"); } set { SetBool("IsRainUnlocked", value); } }
	public static bool IsRemoveAdsPurchased { get { return GetBool("IsRemoveAdsPurchased"); } set { SetBool("IsRemoveAdsPurchased", value); } }
	public static bool IsSnowUnlocked { get { return GetBool("IsSnowUnlocked"); } set { SetBool("IsSnowUnlocked", value); } }
	public static bool IsSoundEnabled { get { return GetBool("IsSoundEnabled"); } set { SetBool("IsSoundEnabled", value); } }
	public static bool IsSteeringsOnLeft { get { return GetBool("IsSteeringsOnLeft"); } set { SetBool("IsSteeringsOnLeft", value); } }
	public static bool IsTutorialOn { get { return GetBool("IsTutorialOn"); } set { SetBool("IsTutorialOn", value); } }

	/// <summary>
	/// Unset strings read as empty text.
	/// </summary>
	public static string CurrentLanguage { get { return PlayerPrefs.GetString("CurrentLanguage", ""); } set { PlayerPrefs.SetString("CurrentLanguage", value); } }
	public static string LastSeasonSelected { get { return PlayerPrefs.GetString("LastSeasonSelected", ""); } set { PlayerPrefs.SetString("LastSeasonSelected", value); } }
	public static string TopGearVehicle { get { return PlayerPrefs.GetString("TopGearVehicle", ""); } set { PlayerPrefs.SetString("TopGearVehicle", value); } }

	/// <summary>
	/// An unset best speed reads 0f.
	/// </summary>
	public static float GameBestHighSpeed { get { return PlayerPrefs.GetFloat("GameBestHighSpeed", 0f); } set { PlayerPrefs.SetFloat("GameBestHighSpeed", value); } }

	// Stars earned across normal levels 1-100, and across precision levels 1-30.
	public static int GameTotalStars { get { return SumOfLevels(GetLevelStars, 100); } }
	/// <summary>
	/// Each read makes 30 PlayerPrefs lookups, and the normal total makes 100.
	/// </summary>
	public static int GameTotalStarsPrecision { get { return SumOfLevels(GetLevelStarsPrecision, 30); } }

	/// <summary>
	/// Calls starsOf for levels 1 to levels and adds the results. Stars 3, 2 and 0 for levels 1 to
	/// 3 give 5. A count of 0 gives 0.
	/// </summary>
	static int SumOfLevels(System.Func<int, int> starsOf, int levels) {
		int total = 0;
		for (int level = 1; level <= levels; level++) {
			total += starsOf(level);
		}
		return total;
	}

	/// <summary>
	/// The key is the prefix plus the vehicle name, for example "PurchaseStatusLimo". Setter and
	/// getter must use the same text.
	/// </summary>
	public static void SetPurchaseStatus(string vehicle, bool status) { SetBool("PurchaseStatus" + vehicle, status); }
	public static bool GetPurchaseStatus(string vehicle) { return GetBool("PurchaseStatus" + vehicle); }

	/// <summary>
	/// An unset price reads 0.
	/// </summary>
	public static void SetVehiclePrice(string vehicle, int price) { PlayerPrefs.SetInt("VehiclePrice" + vehicle, price); }
	public static int GetVehiclePrice(string vehicle) { return PlayerPrefs.GetInt("VehiclePrice" + vehicle, 0); }

	// req[i] is the star requirement of row i; row 0 is levels 1-3, row r is levels 3r+1 to 3r+3.
	public static void SetLevelRowStarsReq(int[] req) {
		// Writes LevelRowStarsReq0 up to LevelRowStarsReq(n-1). Rows past the array's end keep
		// their old values, and an empty array writes nothing.
		for (int i = 0; i < req.Length; i++) {
			PlayerPrefs.SetInt("LevelRowStarsReq" + i, req[i]);
		}
	}
	/// <summary>
	/// A row with no saved requirement reads 0, the same as a row bought with coins.
	/// </summary>
	public static int GetLevelRowStarsReq(int row) { return PlayerPrefs.GetInt("LevelRowStarsReq" + row, 0); }

	// A row bought with coins counts as unlocked, so it needs no stars from then on.
	public static void ChangeLevelRowStarReq(int row) { PlayerPrefs.SetInt("LevelRowStarsReq" + row, 0); }

	/// <summary>
	/// Levels and rows use separate prefixes, so level 3 and row 3 never share a key.
	/// </summary>
	public static bool GetVideoUnlockedLevel(int level) { return GetBool("VideoUnlockedLevel" + level); }
	public static void SetVideoUnlockedLevel(int level, bool status) { SetBool("VideoUnlockedLevel" + level, status); }
	public static bool GetVideoUnlockedRow(int row) { return GetBool("VideoUnlockedRow" + row); }
	public static void SetVideoUnlockedRow(int row, bool status) { SetBool("VideoUnlockedRow" + row, status); }

	/// <summary>
	/// These are read-only here. Normal keys look like "LevelScore12" and precision keys like
	/// "LevelScorePrecision12"; unset entries read 0.
	/// </summary>
	public static int GetLevelScore(int level) { return PlayerPrefs.GetInt("LevelScore" + level, 0); }
	/// <summary>
	/// GameTotalStars sums this getter over levels 1 to 100.
	/// </summary>
	public static int GetLevelStars(int level) { return PlayerPrefs.GetInt("LevelStars" + level, 0); }
	public static int GetLevelScorePrecision(int level) { return PlayerPrefs.GetInt("LevelScorePrecision" + level, 0); }
	public static int GetLevelStarsPrecision(int level) { return PlayerPrefs.GetInt("LevelStarsPrecision" + level, 0); }
}
