/*
 * Every 5 to 9 s, tweens the blocker along local y over 1 s: to -0.30 if it is above 0, otherwise
 * up to 0.32.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class RoadBlocker : MonoBehaviour
{

    void Start()
    {
        Invoke("MoveBlocker", Random.Range(5, 10));
    }

    void MoveBlocker()
    {
        HOTween.To(transform, 1, new TweenParms().Prop("localPosition", new PlugVector3Y(transform.localPosition.y > 0 ? -0.30f : 0.32f)).Ease(EaseType.Linear));
        Invoke("MoveBlocker", UnityEngine.Random.Range(5, 10));
    }
}//end of class
