/*
 * An empty component with no start-up or per-frame behaviour.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;

public class ShipController : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
