/*
 * Decides when a vehicle counts as parked. It counts the ParkingPoints-tagged colliders inside
 * this trigger. Once exactly four are in, Update counts down 2 s, and a point still inside after
 * that sets the static IsParked.
 */
using UnityEngine;

public class ParkingSpot : MonoBehaviour
{
    private int ParkingPoints;
    public static bool IsParked;
    private bool isPlayerColliding;

    void Start()
    {
        IsParked = false;
    }

    void Update()
    {
        if (isPlayerColliding)
        {
            timerCountDown -= Time.deltaTime;

            if (timerCountDown < 0)
            {
                timerCountDown = 0f;
            }
        }
    }
    float timerCountDown = 2f;
    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.CompareTag("ParkingPoints"))
        {
            ParkingPoints += 1;
            // Only reaching exactly 4 starts the countdown. Later entries only raise the count.
            if (ParkingPoints == 4)
            {
                isPlayerColliding = true;
            }
        }
    }

    void OnTriggerStay(Collider coll)
    {

        if (coll.gameObject.CompareTag("ParkingPoints") && isPlayerColliding)
        {
            if (timerCountDown <= 0)
            {
                IsParked = true;
            }
        }
    }

    void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.CompareTag("ParkingPoints"))
        {
            ParkingPoints -= 1;
            // Losing any one point clears the countdown flag and the parked state and restarts the countdown.
            isPlayerColliding = false;
            timerCountDown = 2f;
            IsParked = false;
            // Sends BlinkParkText with false to the tk2d camera object.
            tk2dCamera.Instance.SendMessage("BlinkParkText", false);
        }
    }//end of OnTriggerExit()

}//end of classs
