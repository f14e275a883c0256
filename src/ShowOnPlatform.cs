using UnityEngine;

public class ShowOnPlatform : MonoBehaviour
{	
	public bool iOS;
	public bool android;
	
	void Start ()
	{
		bool show = false;

		#if UNITY_ANDROID
			show = android;
		#else
			show = iOS;
		#endif
		
		gameObject.SetActive( show );
	}
	
}
