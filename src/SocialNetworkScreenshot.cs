/*
 * Shares the score to Twitter or Facebook through PlatformTools, with or without a screenshot.
 * OnClick formats the score into messageFormatString, then either opens the Kamcord view, posts
 * text only, or calls CaptureScreenshot. CaptureScreenshot hides the hideForShot objects and
 * deletes any old file. LateUpdate then requests the shot and polls each frame until the file
 * exists, after which ShareImage posts it and shows the hidden objects again. saveInProgress and
 * saveStarted block a second capture while one is pending.
 */
using UnityEngine;

public class SocialNetworkScreenshot : MonoBehaviour
{
	private static readonly string FILE_NAME = "cybergon.png";
	
	public enum socialPlatform
	{
		Twitter,
		Facebook
	}

	public socialPlatform platform;
	
	public GameObject[] hideForShot;
	
	private string message = string.Empty;
	
	public bool includeScreenshot = true;

	public bool respondToClick;
	public string messageFormatString;

	private bool saveInProgress;
	private bool saveStarted;

	public void CaptureScreenshot( string withMessage ) {
	    if ( saveInProgress || saveStarted) {
	        return;
	    }
	
	    saveInProgress = true;
	    saveStarted = false;
	    
	    string path = GetPathToFile();
	
	    // The old file is removed because SaveComplete only checks whether the file exists, so a
	    // leftover file would be taken for the new shot.
	    if ( System.IO.File.Exists( path ) )
	        System.IO.File.Delete( path );

		for( int i = 0; i < hideForShot.Length; i++ )
		{
			hideForShot[i].SetActive( false );
		}
	    
	    message = withMessage;
	    
	    Logger.Log( "Saving screenshot to " + path );
	}
	
	private string GetPathToFile()
	{
		return Application.persistentDataPath + "/" + FILE_NAME;
	}
	
	private bool SaveComplete()
	{
		return System.IO.File.Exists( GetPathToFile() );
	}
	
	private void ShareImage( string path )
	{
		Logger.Log( "Image saved to " + path );
		
		if( platform == socialPlatform.Twitter )
			PlatformTools.Instance.TwitterSendTweet( message, path );
		else if( platform == socialPlatform.Facebook )
			PlatformTools.Instance.FacebookSendMessage( message, path );
		
		for( int i = 0; i < hideForShot.Length; i++ )
		{
			hideForShot[i].SetActive( true );
		}
	}
	
	void LateUpdate()
	{
	    // This runs in two phases: the first pass requests the screenshot, and later passes wait
	    // until the file exists.
	    if ( saveInProgress ) {
	        if (!saveStarted) {
	            saveStarted = true;
	            Application.CaptureScreenshot( FILE_NAME );    
	        } else if ( SaveComplete() ) {
	            saveInProgress = false;
	            saveStarted = false;
	            ShareImage( GetPathToFile() );
	        }
	    }	
	}
	
	void OnClick()
	{
		if( respondToClick )
		{
			// The "#,0" format groups thousands and writes 0 for a zero score; for example, 12345
			// becomes "12,345" in a culture that uses commas.
			string scoreString = Singleton<CyberManager>.Instance.Score.ToString( "#,0" );
	
			string msgToSend = string.Format( messageFormatString, scoreString );

			if( Kamcord.IsEnabled() )
			{
				Kamcord.ShowView();
			}
			else if( !includeScreenshot )
			{
				if( platform == socialPlatform.Twitter )
					PlatformTools.Instance.TwitterSendTweet( msgToSend, null );
				else if( platform == socialPlatform.Facebook )
					PlatformTools.Instance.FacebookSendMessage( msgToSend, null );
			}
			else
				CaptureScreenshot( msgToSend );	
		}
		
	}
}
