/*
 * Subclass of PlatformTools that overrides nothing, so it keeps every base default.
 */
using UnityEngine;

public class iOSPlatformTools : PlatformTools {

	public iOSPlatformTools() {
	}

}
