/*
 * Counts frames and, once per updateInterval of real time, shows the average frame rate on the
 * label. Because realtimeSinceStartup ignores timeScale, it keeps counting while the game is
 * paused.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	
	public float updateInterval = 0.5f;
	public UILabel label;
	
	private double lastInterval;
	private int frames;
	private float fps;
	
	// Use this for initialization
	void Start () {
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	// Update is called once per frame
	void Update () {
		++ frames;
		
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval) {
			// For example, 30 frames over 0.5 s shows "60.00".
			fps = frames / (float)(timeNow - lastInterval);
			frames = 0;
			lastInterval = timeNow;
			
			label.text = fps.ToString("f2");
		}
	}
}
