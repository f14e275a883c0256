/*
 * Forwards game calls to Java methods on the current Unity Android activity. The constructor caps
 * the frame rate at 60 and looks up the UnityPlayer class and its currentActivity once, keeping
 * the activity's configuration as well. Each platform override then goes through one of the Call
 * helpers, which pass the named method and arguments to that stored activity.
 */
using UnityEngine;



public class AndroidPlatformTools : PlatformTools { 
	
	private AndroidJavaObject currentConfig;
	private AndroidJavaClass player;
	/// <summary>
	/// Every Call helper checks this for null, so if the constructor could not get the activity,
	/// every later call only logs a message and returns a default.
	/// </summary>
	private AndroidJavaObject activity;


	public AndroidPlatformTools()
	{ 
		Application.targetFrameRate = 60;
		Logger.Log("Created Android Platform Tools.");

		player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		if (player != null)
		{
			activity = player.GetStatic<AndroidJavaObject>("currentActivity");

			if (activity != null)
			{
				//This is how you get the current configuration
				currentConfig = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");

				Logger.Log(SystemInfo.deviceModel + " : " + SystemInfo.operatingSystem);
			}
			else
				Logger.Log("Activity is null!");
		}
		else
			Logger.Log("Player is null!");
	}

	public void CallVoid(string functionName, params object[] args) { 
		if (activity != null)
		{
			activity.Call(functionName, args);
		}
		else
		{
			Logger.Log("Tried to call " + functionName + ", but activity was NULL!");
		}
	}

	/// <summary>
	/// Returns null when there is no activity, so GetLocale can give null to its caller.
	/// </summary>
	public string CallReturnString(string functionName, params object[] args) { 
		string retVar = null;
		if (activity != null)
		{
			retVar = activity.Call<string>(functionName, args);
		}
		else
		{
			Logger.Log("Tried to call " + functionName + ", but activity was NULL!");
		}
		return retVar;
	}

	/// <summary>
	/// The false returned when there is no activity looks the same to callers as a real false, such
	/// as "not signed in".
	/// </summary>
	public bool CallReturnBool(string functionName, params object[] args) { 
		bool retVar = false;
		if (activity != null)
		{
			retVar = activity.Call<bool>(functionName, args);
		}
		else
		{
			Logger.Log("Tried to call " + functionName + ", but activity was NULL!");
		}
		return retVar;
	}

	public int CallReturnInt(string functionName, params object[] args) { 
		int retVar = 0;
		if (activity != null)
		{
			retVar = activity.Call<int>(functionName, args);
		}
		else
		{
			Logger.Log("Tried to call " + functionName + ", but activity was NULL!");
		}
		return retVar;
	}

	public override void QuitGame()
	{
		CallVoid("quitGame");
	}

	public override string GetLocale()
	{
		return CallReturnString("getLocale");
	}

	public override void SignIn(bool forceUI)
	{
		// Only a forced sign-in reaches Java; with forceUI false this method does nothing.
		if (forceUI)
		{
			CallVoid("signIn");
		}
	}

	public override void SignOut()
	{
		CallVoid("signOut");
	}

	public override bool GetSignedIn()
	{
		return (CallReturnBool("isSignedIn"));
	}

    public override void SubmitLeaderboardScore(int score, string leaderboardID)
	{
        CallVoid("submitLeaderboardScore", score);
	}

    public override void ShowLeaderboard(string leaderboardID)
	{
		CallVoid("showLeaderboard");
	}

	/// <summary>
	/// Both sharing overrides call the same Java method, shareImage, with the text and the image
	/// path.
	/// </summary>
	public override void TwitterSendTweet(string tweet, string imagePath)
	{
		CallVoid("shareImage", tweet, imagePath);
	}

	public override void FacebookSendMessage(string message, string imagePath)
	{
		CallVoid("shareImage", message, imagePath);
	}
}
