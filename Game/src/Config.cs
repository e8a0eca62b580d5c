using UnityEngine;

public static class Config {
	// IsDevelopment
	public static bool IsDevelopment {
		get {
#if DEVELOPMENT_BUILD
			return true;
#else
			return false;
#endif
		}
	}
	
	public const string BUNDLE_ID = "com.prirelio.platinum";
}
