/// <summary>
/// Generic self-expanding Singleton implementation for Unity framework.
/// </summary>
public class Singleton<T>  : SelriRixBehavior where T : SelriRixBehavior {

	/// <summary>
	/// This is important because the properties and methods are static
	/// but need to refer to the same "instance" field
	/// </summary>
	protected static T m_instance;

	/// <summary>
	/// Returns a reference to the only instance of this class. Looks up the instance
    /// in the scene if it's not known already.
	/// </summary>
	public static T Instance {
		get {
			// The scene is searched only while nothing is cached, and the error is logged on every
			// access that still finds no instance.
			FindInstance();
            if (m_instance == null)
			{
				Logger.Error("An instance of " + typeof(T) + " is needed in the scene, but there is none." );
			}
			return m_instance;
		}
	}
	
	/// <summary>
	/// Indicates if a singleton instance already exists in the scene.
	/// </summary>
	public static bool Exists {
		get {
			FindInstance();
			return (m_instance != null);
		}
	}
	
	/// <summary>
	/// A destroyed instance compares equal to null under Unity's equality operator, so the next
	/// access searches the scene again.
	/// </summary>
	private static void FindInstance() {
		if (m_instance == null) {
			m_instance = (T)FindObjectOfType(typeof(T));
		}
	}
}
