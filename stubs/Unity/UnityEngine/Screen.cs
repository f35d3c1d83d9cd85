// Stand-in for UnityEngine.Screen: the phone's screen, 1080 x 1920 pixels held upright, all of it safe to draw on.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1080; } }

		public static int height { get { return 1920; } }

		/// <summary>The whole screen: this phone has no notch.</summary>
		public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
	}
}
