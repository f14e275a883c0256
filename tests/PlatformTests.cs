/*
 * Checks the platform helper singleton and the generic scene-singleton lookup: locale and sign-in
 * state, ads that only appear after StartAds, social actions that print the URLs they open, and
 * Singleton finding its scene object, finding it again after a level load and failing once none
 * exists.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class PlatformToolsTests : EngineTest
{
	[Fact]
	public void CallsGoThroughTheAndroidActivity()
	{
		PlatformTools tools = PlatformTools.Instance;
		Assert.Equal(CultureInfo.CurrentCulture.TwoLetterISOLanguageName, tools.GetLocale());
		tools.SignOut();
		// SignIn with false leaves the user signed out, while true signs them in.
		tools.SignIn(false);
		Assert.False(tools.GetSignedIn());
		tools.SignIn(true);
		Assert.True(tools.GetSignedIn());
		tools.SignOut();
		Assert.False(tools.GetSignedIn());
	}

	[Fact]
	public void AdsShowOnceConfiguredAndSocialLinksOpen()
	{
		PlatformTools tools = PlatformTools.Instance;
		// Before StartAds, asking for an ad shows nothing.
		tools.ShowInterstitialAd();
		Assert.DoesNotContain("video ad shown", Output);
		tools.StartAds();
		tools.ShowInterstitialAd();
		Assert.Contains("Ads: video ad shown in zone YOUR_ADCOLONY_ZONE_ID", Output);

		tools.TwitterFollow();
		tools.GooglePlus1();
		tools.FacebookLike();
		Assert.Contains("Open URL: https://twitter.com/examplestudio", Output);
		Assert.Contains("Open URL: https://plus.google.com/", Output);
		Assert.Contains("Open URL: https://www.facebook.com/pages/Example-Game/", Output);
	}
}

public class SingletonTests : EngineTest
{
	[Fact]
	public void FindsTheSceneInstanceAndLooksAgainOnceItIsGone()
	{
		Game.Start("cyber");
		CyberSave save = Singleton<CyberSave>.Instance;
		Assert.Same(Game.Find("Save").GetComponent<CyberSave>(), save);
		Assert.True(Singleton<CyberSave>.Exists);

		EngineHost.LoadLevel(0);
		// Loading a level replaces the scene, so Instance returns the new scene's object rather
		// than the earlier one.
		Assert.NotSame(save, Singleton<CyberSave>.Instance);

		Object.Destroy(Game.Find("Save"));
		Frames(1);
		// Once the object is destroyed and a frame has passed, Exists is false. Instance then
		// throws and prints an error.
		Assert.False(Singleton<CyberSave>.Exists);
		Assert.ThrowsAny<System.Exception>(() => Singleton<CyberSave>.Instance);
		Assert.Contains("Error: An instance of CyberSave is needed in the scene, but there is none.", Output);
	}
}
