using UnityEngine;

/// <summary>
/// The ambulance's emergency lights, on the "AmbLights" child: on while the run lasts.
/// </summary>
public class AmbulanceLights : MonoBehaviour
{
    public Light[] Lights;

    void StartAmbulance()
    {
        foreach (Light light in Lights)
            light.enabled = true;
    }

    void StopAmbulance()
    {
        foreach (Light light in Lights)
            light.enabled = false;
    }
}
