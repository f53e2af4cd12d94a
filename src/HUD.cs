using UnityEngine;

/// <summary>
/// The driving HUD on the HUD camera. It shows the controls once a vehicle is chosen, hands the
/// steering wheel's input to that vehicle and marks the level's parking as complete.
/// </summary>
public class HUD : MonoBehaviour
{
    public GameObject Controls, ParkText;

    public static int TutorialObjectCounter;
    public static bool ParkingComplete, ChoosingCar;
    public static Level LevelInstance;

    EVP.VehicleController Vehicle;

    void Start()
    {
        ParkingComplete = false;
    }

    void Update()
    {
        if (Vehicle != null)
            Vehicle.steerInput = SteeringWheel.SteeringRotation;

        if (ParkingSpot.IsParked)
            ParkingComplete = true;
    }

    void ShowControls(GameObject vehicle)
    {
        ChoosingCar = false;
        Vehicle = vehicle.GetComponent<EVP.VehicleController>();
        Controls.SetActive(true);
    }

    void BlinkParkText(bool status)
    {
        ParkText.SetActive(status);
    }

    void ResumeGameplayAfterCameraChange()
    {
        TutorialObjectCounter++;
    }

    void CheckLBTopGearScore()
    {
        // The leaderboard keeps the time at top speed in milliseconds.
        Social.ReportScore((long)(CameraFollow.VehicleTotalTimeOnTopSpeed * 1000), "TopGear", success => { });
    }
}
