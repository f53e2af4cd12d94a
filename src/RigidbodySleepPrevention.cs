/*
 * Each physics step copies every wheel collider's world position and rotation onto the matching
 * wheel transform. Wheels needs at least as many entries as WheelCollider.
 */
using UnityEngine;

public class RigidbodySleepPrevention : MonoBehaviour
{

    public Transform[] ObjectsToBreak, Wheels;
    public WheelCollider[] WheelCollider;

    void Start()
    {
    }

    void FixedUpdate()
    {
        Vector3 wheelpos;
        Quaternion wheelrot;

        for (int i = 0; i < WheelCollider.Length; i++)
        {
            WheelCollider[i].GetWorldPose(out wheelpos, out wheelrot);
            Wheels[i].transform.position = wheelpos;
            Wheels[i].transform.rotation = wheelrot;
        }
    }
}//end of class
