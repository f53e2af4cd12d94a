using UnityEngine;

/// <summary>
/// An ambulance level's checkpoints, in the order they are collected.
/// </summary>
public class Checkpoints : MonoBehaviour {
	public GameObject[] CheckpointObjects;
}
