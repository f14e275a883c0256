/*
 * Updates the score label and spawns a collectible every collectibleTimer seconds at a random x
 * and z within fixed bounds, at height 1. A player death reloads the current level.
 */
using UnityEngine;

public class UfoManager : Singleton<UfoManager> {
	
	public GameObject player;
	public UILabel scoreLabel;
	private int score;
	
	public GameObject collectible;
	public float collectibleTimer;
	private float currentCollectTimer;
	
	void Start() {
		scoreLabel.text = "0";
		currentCollectTimer = collectibleTimer + Time.time;
	}
	
	void Update() {
		if(currentCollectTimer < Time.time) {
			
			Vector3 position;
			float xCoord = Random.Range(-20, 20);
			float zCoord = Random.Range(10, -15);
			position = new Vector3(xCoord, 1f,zCoord);
			
			Instantiate(collectible, position, Quaternion.identity);
			currentCollectTimer = collectibleTimer + Time.time;
		}
	}
	
	public void IncrementScore() {
		score++;
		// The "#,#" format groups thousands; for example, 1234 shows as "1,234".
		scoreLabel.text = score.ToString( "#,#" );
	}
	
	public void PlayerDied() {
		Application.LoadLevel(Application.loadedLevel);	
	}
}
