/*
 * Precision-mode counterpart of LevelIcons. Here the level number follows the first ten characters
 * of the name, sprites come from the precision lists (no ambulance list), and score, stars and the
 * star total use the precision getters. Level 1 is always shown unlocked, and there is no
 * per-frame update.
 */
using UnityEngine;

public class LevelIconsPrecision : MonoBehaviour {

	public GameObject LockIcon;
	public GameObject[] LevelStars;
	public tk2dSprite LevelIcon;
	public tk2dSprite VedioBtn;
	public tk2dTextMesh LevelScoreTxt;
	public tk2dTextMesh LevelNumberTxt;
	public static bool EnableVideoAdUnlocking;
	public int StarsToUnlock;
	int LevelNumber;
	bool FoundAlready;
	public NormalLevelCheck levelCheck;
	public bool IsLocked;

	// Use this for initialization
	void Start () 
	{

		LevelIcon = transform.Find("BG").GetComponent<tk2dSprite>();
		LevelNumber = int.Parse(gameObject.name.Substring(10));
		StarsToUnlock =  GameConstants.GetLevelRowStarsReq((LevelNumber%3==0)? ((LevelNumber - 1)/3): (LevelNumber/3));

		LevelNumberTxt.text = LevelNumber.ToString();

		foreach(int level in LevelSelectScreen.BusPrecision)
		{

			if(level == LevelNumber)
			{
				LevelIcon.SetSprite("Level_Bus");
				FoundAlready = true;
				break;
			}
		}

		if (!FoundAlready) 
		{
			foreach(int level in LevelSelectScreen.CarsPrecision)
			{
				if(level == LevelNumber)
				{
					LevelIcon.SetSprite("Level_Car");
					FoundAlready = true;
					break;
				}

			}
		}

		if (!FoundAlready) 
		{
			foreach(int level in LevelSelectScreen.TrailersPrecision)
			{

				if(level == LevelNumber)
				{
					LevelIcon.SetSprite("Level_FuelTruck");
					FoundAlready = true;
					break;

				}

			}
		}

		if (!FoundAlready) 
		{
			foreach(int level in LevelSelectScreen.TrucksPrecision)
			{

				if(level == LevelNumber)

				{
					LevelIcon.SetSprite("Level_Truck");
					FoundAlready = true;
					break;

				}

			}
		}
			

		LevelScoreTxt.text = GameConstants.GetLevelScorePrecision(LevelNumber).ToString();

		LevelNumberTxt.text = LevelNumber.ToString();

		for(int a = 0; a < GameConstants.GetLevelStarsPrecision(LevelNumber); a++)
		{
			LevelStars[a].SetActive(true);
		}

		if(LevelNumber == 1)
		{
			LockIcon.SetActive(false);
		}
		else if(GameConstants.IsLevelUnlockPurchased || LevelNumber > 1 && GameConstants.GameTotalStarsPrecision >= StarsToUnlock)
		{
			LockIcon.SetActive(false);
		}
		else
		{
			// The lock icon is set explicitly here, unlike LevelIcons, so a reused icon also gets
			// re-locked.
			LockIcon.SetActive(true);
			gameObject.tag = "LevelLocked";
		}
	}
	void ShowFirstVideoIcon()
	{
		VedioBtn.gameObject.SetActive(true);
		EnableVideoAdUnlocking = false;
	}
	void ShowVideoAdIcon()
	{
		VedioBtn.gameObject.SetActive(true);
		print("videoo ad icon");
	}

	/// <summary>
	/// The tag depends only on level 1's precision score: a score of zero or less keeps this icon
	/// tagged LevelLocked.
	/// </summary>
	void UnlockStartRowLevels()
	{
		if(GameConstants.GetLevelScorePrecision(1) <= 0)
		{
			gameObject.tag = "LevelLocked";
		}
		else
		{
			gameObject.tag = "LevelIcon";
		}

	}
}
