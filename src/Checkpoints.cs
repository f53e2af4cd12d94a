using UnityEngine;

public class Checkpoints : MonoBehaviour
{
	// An ambulance level's checkpoints, in the order they are collected.
	public GameObject[] CheckpointObjects;
}
