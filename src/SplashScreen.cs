using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour 
	{

    public tk2dSprite Fade;
	public static bool isNormalLevel = true;
	public static int InterstitialIndex = 3;
	// Use this for initialization
	void Start () 
	{
        this.Fade.gameObject.SetActive(true);
        StartCoroutine("FadingScreen");
        GameConstants.IsTutorialOn = false;

		// GameplayCount is only incremented at the end of Start, so these defaults are written
		// only on the first launch.
		if (GameConstants.GameplayCount == 0) 
		{
            GameConstants.LevelCounter = 4; // This is the starting level for each user, it is not compulsary play complete 4 level sequentially
			GameConstants.IsFreshGame = true;		//a flag for user's first gameplay.
            GameConstants.IsAnytimeTutorialOn = true;
            GameConstants.IsVideoAdUnlockable = 4;
            GameConstants.TotalFreezePowerUps = 3;
            // The remaining power-up count starts equal to the total.
            GameConstants.RemainingFreezePowerUps = GameConstants.TotalFreezePowerUps;
            GameConstants.TotalInvinciblePowerUps = 3;
            GameConstants.RemainingInvinciblePowerUps = GameConstants.TotalInvinciblePowerUps;
			GameConstants.CameraIndex = 3; // this is the variable which sets the jump angle and period
			//This variables sets no of vehicles available for the user by default to 5, that does not required any coin for purchases
			GameConstants.OwnedVehicles = 5;
            GameConstants.CurrentFuelLevel = 20;
            GameConstants.TimeTillNextFuelFill = 0;
            GameConstants.SetPurchaseStatus("Lifeguard S3", true);
            GameConstants.SetPurchaseStatus("Omni Coach", true);
            GameConstants.SetPurchaseStatus("Mini Zeal", true);
            GameConstants.SetPurchaseStatus("Freightranger 230", true);
            GameConstants.SetPurchaseStatus("Razor Load XL", true);
    
            // There are 34 non-decreasing thresholds, starting at 0, so the first row needs no
            // stars.
            GameConstants.SetLevelRowStarsReq(new int[] {0, 10, 20, 35, 50, 65, 80, 100, 110, 125, 140, 150, 165, 185, 200, 215, 230, 245, 260, 270, 285, 300, 320, 335, 350, 360, 380, 395, 410, 420, 440, 455, 470, 480});
		
			GameConstants.LastSeasonSelected = "Day";
			GameConstants.IsSoundEnabled = true;	//enable the bg sound	
			GameConstants.IsSteeringsOnLeft = true;	//Steering is placed to left bottom corner by default
			GameConstants.TopGearVehicle = "Mini Zeal";// Top gear vehicle, which become locked after the user has finished undelyled mission with any other vehicle
            GameConstants.IsRemoveAdsPurchased = false;
            GameConstants.InterstitialCounter = 2;

            // Set the Language Based on System Language
            if (Application.systemLanguage == SystemLanguage.French)
            {
                GameConstants.CurrentLanguage = "fr-FR";
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                GameConstants.CurrentLanguage = "ru-RU";
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                GameConstants.CurrentLanguage = "es-ES";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese)
            {
                GameConstants.CurrentLanguage = "pt-BR";
            }
            else
            {
                GameConstants.CurrentLanguage = "en-US";
            }
            
        }
        // These prices sit outside the first-launch block, so they are rewritten on every launch.
        GameConstants.SetVehiclePrice("Vagabond", 2000);
        GameConstants.SetVehiclePrice("Renegade X7", 5000);
        GameConstants.SetVehiclePrice("QuickSilver 5", 10000);
        GameConstants.SetVehiclePrice("Crush 3500", 2000);
        GameConstants.SetVehiclePrice("Militia Claw", 5000);
        GameConstants.SetVehiclePrice("Oxirush", 2000);
        GameConstants.SetVehiclePrice("WW2 Impulse", 5000);
        GameConstants.SetVehiclePrice("Air Master", 2000);
        GameConstants.SetVehiclePrice("School Transit", 5000);
        GameConstants.SetVehiclePrice("Steel Blizzard", 2000);
        GameConstants.SetVehiclePrice("Prime Fueler", 5000);
        GameConstants.SetVehiclePrice("Chiron 1", 12000);
        GameConstants.SetVehiclePrice("Wild Eagle", 10000);
        GameConstants.SetVehiclePrice("Limo", 13000);
        GameConstants.SetVehiclePrice("LifeGuard S4", 8000);
        GameConstants.SetVehiclePrice("Blue Slinger", 9000);


        GameConstants.GameplayCount++; // Total number of times user opened the game so far

  
	}
    IEnumerator FadingScreen()
    {
        float i = 1.0f;
        // The fade-in steps alpha down from 1 by 0.01 per wait, which takes about 100 waits of at
        // least 0.01s each. The loop ends once float drift takes alpha to 0 or below.
        while (i > 0.0f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
            i -= 0.01f;
        }
        // After the fade-in, the splash is held fully visible for 3 seconds.
        yield return new WaitForSeconds(3.0f);
        i = 0.0f;
        // The fade-out uses bigger steps of 0.025, so it takes about 40 waits before the title
        // scene loads.
        while (i < 1.0f)
        {
            Fade.color = new Color(0, 0, 0, i);
            yield return new WaitForSeconds(0.01f);
            i += 0.025f;
        }

        SceneManager.LoadScene("2_TitleScreen");
    }
}
