// Stand-in for the AppsFlyer SDK: no tracking here; each call does nothing.
public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { }

	public static void setIsDebug(bool shouldEnable) { }

	public static void setAppID(string appleAppId) { }

	public static void init(string devKey, string callbackObject) { }
}
