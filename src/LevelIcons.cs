/*
 * Sets up one level-select icon from its GameObject name. It parses the level number, picks a
 * vehicle sprite from the first LevelSelectScreen list that contains it, and decides the lock
 * icon, video button and tag from GameConstants purchase, star, video-unlock and fresh-game state.
 * Update re-reads the number every frame and keeps levels 2 and 3 locked while the game is fresh.
 * The static EnableVideoAdUnlocking flag is shared by every icon and is cleared once an icon shows
 * its video button from it.
 */
using UnityEngine;

public class LevelIcons : MonoBehaviour {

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
	public bool IsLocked;

	// Use this for initialization
	void Start () {

		LevelIcon = transform.Find("BG").GetComponent<tk2dSprite>();

		// The level number is whatever follows the first six characters of the object name, and
		// int.Parse throws if that text is not an integer.
		LevelNumber = int.Parse(gameObject.name.Substring(6));
		// Both branches equal (n-1)/3, so levels come in rows of three: levels 1–3 give row 0, and
		// levels 4, 5 and 6 give row 1 (for example 4/3=1 and (6-1)/3=1).
		StarsToUnlock =  GameConstants.GetLevelRowStarsReq((LevelNumber%3==0)? ((LevelNumber - 1)/3): (LevelNumber/3));

		// The lists are checked in order, and FoundAlready skips the later ones, so the first
		// match wins. A level in no list keeps its default sprite.
		foreach(int level in LevelSelectScreen.AmbulanceLevel)
		{
			if(level == LevelNumber)
			{
				LevelIcon.SetSprite("Level_Ambulance");
				FoundAlready = true;
				break;
			}
		}

		if(!FoundAlready)
		{
			foreach(int level in LevelSelectScreen.BusLevel)
			{

				if(level == LevelNumber)
				{
					LevelIcon.SetSprite("Level_Bus");
					FoundAlready = true;
					break;
				}
			}
		}

		if (!FoundAlready) 
		{
			foreach(int level in LevelSelectScreen.CarsLevel)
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
			foreach(int level in LevelSelectScreen.TrailersLevel)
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
			foreach(int level in LevelSelectScreen.TrucksLevel)
			{

				if(level == LevelNumber)

				{
					LevelIcon.SetSprite("Level_Truck");
					FoundAlready = true;
					break;

				}

			}
		}
			
		// Levels above 3 open through a purchase, a total star count at the row's requirement, or
		// a per-level video unlock. Otherwise they are tagged LevelLocked, and the lock icon keeps
		// its scene state.
		if(LevelNumber > 3)
		{
			if(GameConstants.IsLevelUnlockPurchased || GameConstants.GameTotalStars >= StarsToUnlock || GameConstants.GetVideoUnlockedLevel(LevelNumber))
			{
				LockIcon.SetActive(false);
			}
			else
			{
				// Only the first locked icon that matches the unlockable level while the flag is
				// set consumes the flag. After that, the button appears only outside a fresh game.
				if(EnableVideoAdUnlocking && LevelNumber == GameConstants.IsVideoAdUnlockable)
				{
					VedioBtn.gameObject.SetActive(true);
					EnableVideoAdUnlocking = false;
				}
				else if(LevelNumber == GameConstants.IsVideoAdUnlockable && !GameConstants.IsFreshGame)
				{
					VedioBtn.gameObject.SetActive(true);
				}
					
				gameObject.tag = "LevelLocked";
			}
		}
		else if(LevelNumber <= 3 && LevelNumber > 1)
		{
			if(GameConstants.IsFreshGame)
			{
				Debug.Log("fresh game it is ");
				LockIcon.SetActive(true);
				gameObject.tag = "LevelLocked";
			}
			else
			{
				Debug.Log("not a fresh game");
				LockIcon.SetActive(false);
				gameObject.tag = "LevelIcon";
			}
		}
			
		LevelScoreTxt.text = GameConstants.GetLevelScore(LevelNumber).ToString();
		LevelNumberTxt.text = LevelNumber.ToString();

		// Activates the first N star objects, so LevelStars needs at least as many entries as the
		// stored star count.
		for(int a = 0; a < GameConstants.GetLevelStars(LevelNumber); a++)
		{
			LevelStars[a].SetActive(true);
		}


		if(LevelNumber == 1 && !GameConstants.IsFirstGameStarted )
		{
			LockIcon.SetActive(false);
		}

	}
	/// <summary>
	/// Repeats the name parse and row lookup every frame. When the game is not fresh, only the tag
	/// changes and the lock icon stays as Start left it.
	/// </summary>
	void Update ()
	{
		LevelIcon = transform.Find("BG").GetComponent<tk2dSprite>();
		LevelNumber = int.Parse(gameObject.name.Substring(6));
		StarsToUnlock =  GameConstants.GetLevelRowStarsReq((LevelNumber%3==0)? ((LevelNumber - 1)/3): (LevelNumber/3));


		if(LevelNumber <= 3 && LevelNumber > 1)
		{
			if(GameConstants.IsFreshGame)
			{
				LockIcon.SetActive(true);
				gameObject.tag = "LevelLocked";
			}
			else
			{
				gameObject.tag = "LevelIcon";
			}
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

	void UnlockStartRowLevels()
	{
		if(!GameConstants.IsFreshGame)
		{
		}
	}
}
