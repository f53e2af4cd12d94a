using UnityEngine;

/// <summary>
/// Values handed to the store scene: which tab to open, which scene to return to and which vehicle to show.
/// </summary>
public class Store : MonoBehaviour {
	public static string OpenThisTab, PreviousScreen, GoToThisVehicle;
}
