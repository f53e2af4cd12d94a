/*
 * Per-level inspector settings for time limits, star time thresholds and tutorial level objects.
 */
using UnityEngine;

public class Level : MonoBehaviour {

	public int LevelTotalTime;

	public int TimeFor5Star;
	public int TimeFor4Star;
	public int TimeFor3Star;
	public int TimeFor2Star;
	public GameObject[] TutorialLevels;

	// Use this for initialization
	void Start () {
		
		
	}
}
