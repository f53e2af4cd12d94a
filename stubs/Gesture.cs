// Stand-in for the Input.Touches gesture library: a TapDetector in the scene raises Gesture.onShortTapE for a
// touch that begins and ends within 0.3 s without moving far.
using System;
using UnityEngine;

public static class Gesture
{
    public static event Action<Vector2> onShortTapE;

    internal static void ShortTap(Vector2 position) => onShortTapE?.Invoke(position);
}

public class TapDetector : MonoBehaviour
{
    bool touching, moved;
    float began;
    Vector2 start, last;

    void Update()
    {
        if (Input.touchCount > 0)
        {
            last = Input.GetTouch(0).position;
            if (!touching)
            {
                touching = true;
                moved = false;
                began = Time.time;
                start = last;
            }
            moved |= (last - start).magnitude > 20;
        }
        else if (touching)
        {
            touching = false;
            if (Time.time - began <= 0.3f && !moved)
                Gesture.ShortTap(last);
        }
    }
}
