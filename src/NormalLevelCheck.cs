/*
 * Switches the level select between the normal and precision tabs. Start picks the tab from
 * SplashScreen.isNormalLevel. LoadThisTab swaps the button sprites, shows the matching star total,
 * slides both panels over 0.25 s and writes the choice back to SplashScreen.isNormalLevel.
 */
using Holoville.HOTween;
using UnityEngine;

public class NormalLevelCheck : MonoBehaviour
{
    public GameObject normalLevelTab, precisionLevelTab;
    public tk2dTextMesh levelTxt, precisionText,StarsText;
    public tk2dSprite NormalLevelBG, PrecisionLevelBG;

    void Start()
    {
        if (SplashScreen.isNormalLevel == true)
        {
            LoadThisTab("LevelSelect");
        }
        else
        {
            LoadThisTab("PrecisionSelect");
        }
    }

    public void LoadThisTab(string tabname)
    {
        // Ignores requests while the normal tab is still sliding, so a second switch can't start
        // mid-move.
        if (HOTween.IsTweening(normalLevelTab.transform)) return;
        switch (tabname)
        {
            case "LevelSelect":
                NormalLevelBG.SetSprite("Btn_Car2");
                PrecisionLevelBG.SetSprite("Btn_Car1");

                StarsText.text = GameConstants.GameTotalStars.ToString("000") + "/500";
                // The active panel always ends at x -5.09. The other panel is pushed to 0.42 on
                // the right or -12.21 on the left.
                HOTween.To(normalLevelTab.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(-5.09f, 1.01f, -0.1f)).Ease(EaseType.Linear));
                HOTween.To(precisionLevelTab.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(0.42f, 1.01f, -0.1f)).Ease(EaseType.Linear));
                SplashScreen.isNormalLevel = true;
                break;
            case "PrecisionSelect":
                NormalLevelBG.SetSprite("Btn_Car1");
                PrecisionLevelBG.SetSprite("Btn_Car2");
                // Precision progress is shown out of 150, normal progress out of 500.
                StarsText.text = GameConstants.GameTotalStarsPrecision.ToString("000") + "/150";
                HOTween.To(normalLevelTab.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(-12.21f, 1.01f, -0.1f)).Ease(EaseType.Linear));
                HOTween.To(precisionLevelTab.transform, 0.25f, new TweenParms().Prop("localPosition", new Vector3(-5.09f, 1.01f, -0.1f)).Ease(EaseType.Linear));
                SplashScreen.isNormalLevel = false;
                break;
        }//end of switch

    }
}//end of class
