/*
 * Inspector references to one leaderboard row's rank, avatar, name and score.
 */
using UnityEngine;

public class LeaderboardRow : MonoBehaviour {

	public tk2dTextMesh rank;
	public Material avatar;
	public tk2dTextMesh playerName;
	public tk2dTextMesh score;
}
