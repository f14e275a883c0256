/*
 * Wraps Unity's Debug log so it writes only in debug builds, and only for messages whose User tag
 * passes the logUser filter. Errors and failed asserts log and then, while the application is
 * playing, throw a plain Exception, which stops the caller at that point.
 */
using UnityEngine;

public class Logger {

	public enum User {
		All,
		NonUser,
		Jalrano,
		Zentetix,
		None
	}

	public static User logUser = User.NonUser;

	private static bool ShouldLog(User user) {
        // All lets every message through and None blocks every message; any other setting passes
        // only messages with exactly that tag. The default NonUser passes Log, Error and Assert.
        return logUser == User.All || (logUser != User.None && user == logUser);
    }

	public static void UserLog(User user, object args){
		if(Debug.isDebugBuild && ShouldLog(user)) {
            Debug.Log(args);
        }
	}

	public static void Log(object args) {
        UserLog(User.NonUser, args);
    }

	public static void UserError(User user, object args){
		if(Debug.isDebugBuild && ShouldLog(user)) {
			Debug.LogError(args);
			
            // Outside play mode the error is only logged; when not a debug build nothing is logged
            // or thrown.
            if(Application.isPlaying) {
				throw new System.Exception();
			}
        }
	}

	public static void Error(object args) {
        UserError(User.NonUser, args);
    }

	public static void UserAssert(User user, bool condition, object args) {
		// Logs and throws only when the condition is false.
		if(Debug.isDebugBuild && !condition && ShouldLog(user)) {
			Debug.LogError(args);
			
            if(Application.isPlaying) {
				throw new System.Exception();
			}
        }
	}

	public static void Assert(bool condition, object args) {
        UserAssert(User.NonUser, condition, args);
    }
}
