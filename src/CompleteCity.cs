using UnityEngine;

/// <summary>
/// The city around every level: its parking and bridge colliders, night lights, sun, road and lines,
/// and one look per season (day, night, snow, rain).
/// </summary>
public class CompleteCity : MonoBehaviour
{
    public BoxCollider ParkingCollider, BridgeCollider;
    public GameObject NightModeLights, Road;
    public tk2dSprite Sun;
    public tk2dSprite[] CityLines;
    public GameObject[] SeasonLooks;

    /// <summary>
    /// 1 is day, 2 night, 3 snow and 4 rain; only that season's look stays active.
    /// </summary>
    void ChangeSeason(int season)
    {
        for (int i = 0; i < SeasonLooks.Length; i++)
        {
            SeasonLooks[i].SetActive(i == season - 1);
        }
    }
}
