/*
 * Base class for platform services, reached through a lazily created shared instance. Sign-in,
 * leaderboards, sharing and banner ads do nothing here, while link opening, ad setup and
 * interstitial playback have working defaults. The Instance getter uses double-checked locking on
 * a lock object made in the static constructor, and it always creates an AndroidPlatformTools.
 */
using UnityEngine;

public class PlatformTools {
	/// <summary>
	/// volatile makes the write of a fully built instance visible to threads that read it outside
	/// the lock.
	/// </summary>
	static volatile PlatformTools _instance;
	static object _lock;
	
	static PlatformTools() {
	   PlatformTools._lock = new object();
	}  // static constructor

	public static PlatformTools Instance
	{
		get
		{
			if ( _instance == null )
			{
				lock (_lock) {
				    // Checked again inside the lock so two threads that both saw null still create
				    // only one instance.
				    if (_instance == null) {
						Logger.Log("Created PlatformTools.");

						_instance = new AndroidPlatformTools();
				    }
				}			 
			}
			
			return _instance;
		}
	}     
	
	public virtual void QuitGame() {}
	public virtual string GetLocale()
	{
		return "en";	
	}

	public virtual void SignIn( bool forceUI )
	{
		
	}
	
	public virtual void SignOut()
	{
		
	}
	
	public virtual bool GetSignedIn()
	{
		return false;
	}
	
	public virtual void SubmitLeaderboardScore( int score, string leaderboardID )
	{
		
	}
	
	public virtual void ShowLeaderboard( string leaderboardID )
	{
		
	}
	
	public virtual void TwitterSendTweet( string tweet, string imagePath )
	{
		
	}
	
	public virtual void FacebookSendMessage( string message, string imagePath )
	{
	
	}
	
	public virtual void TwitterFollow()
	{
		Application.OpenURL("https://twitter.com/examplestudio");			
	}
	
	public virtual void GooglePlus1()
	{
		Application.OpenURL("https://plus.google.com/000000000000000000000");			
	}
	
	public virtual void FacebookLike()
	{
		Application.OpenURL("https://www.facebook.com/pages/Example-Game/000000000000000");		
	}
	
		
	public virtual void StartAds()
	{
		AdColony.Configure("version:1.0,store:google", "YOUR_ADCOLONY_APP_ID", new string[]{"YOUR_ADCOLONY_ZONE_ID"});
	}
	
	public virtual void ShowBannerAd()
	{
	}

	public virtual void HideBannerAd()
	{
	}
	
	public virtual void ShowInterstitialAd()
	{
		// A video is shown only if the zone reports one available; otherwise the call does
		// nothing.
		if(AdColony.IsVideoAvailable("YOUR_ADCOLONY_ZONE_ID")) {
			AdColony.ShowVideoAd("YOUR_ADCOLONY_ZONE_ID");
		}		
	}
}
