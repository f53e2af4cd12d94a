/*
 * Swings the barrier over 2 s between 0 and 80 degrees around z: first after 5 to 9 s, then every
 * 7 to 14 s. localRotation.z is a quaternion component, positive at 80 degrees, so it picks the
 * other end.
 */
using Holoville.HOTween;
using UnityEngine;

public class PoleBarrier : MonoBehaviour
{

    void Start()
    {
        Invoke("OpenCloseGate", Random.Range(5, 10));
    }

    void OpenCloseGate()
    {
        HOTween.To(transform, 2, new TweenParms().Prop("localRotation", Quaternion.Euler(0, 0, transform.localRotation.z > 0 ? 0 : 80)).Ease(EaseType.Linear));
        Invoke("OpenCloseGate", Random.Range(7, 15));
    }
}//end of class
