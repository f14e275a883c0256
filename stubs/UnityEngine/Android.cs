/*
 * Stand-in for the Unity engine's bridge to Android classes. The Android activity and the Google
 * services behind it are a device and a sign-in service, so UnityPlayer's currentActivity is a plain
 * stand-in: it prints each call with its arguments, answers getLocale with this machine's language
 * and isSignedIn with whether signIn came after the last signOut.
 */
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static bool signedIn;
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object result = Invoke(methodName, args);
			return result is ReturnType ? (ReturnType)result : default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			object value = className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
				? new AndroidJavaObject("currentActivity") : null;
			return value is FieldType ? (FieldType)value : default(FieldType);
		}

		object Invoke(string methodName, object[] args)
		{
			Console.WriteLine("Android: " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => a ?? "null")) + ")");
			if (className != "currentActivity")
				return null;
			switch (methodName) {
				case "getResources":
					return new AndroidJavaObject("resources");
				case "getLocale":
					return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				case "signIn":
					signedIn = true;
					break;
				case "signOut":
					signedIn = false;
					break;
				case "isSignedIn":
					return signedIn;
			}
			return null;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
