// Stand-in for UnityEngine.Screen and SleepTimeout: screen values the stand-in holds (1280x720 by default), which a test may set.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int s_Width = 1280;
		static int s_Height = 720;
		static float s_Dpi = 320f;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return s_Dpi; } }
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		/// <summary>
		/// Always the whole screen here; Unity's safe area can exclude notches.
		/// </summary>
		public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Takes effect at once here; Unity switches resolution after the current frame ends.
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		// ---- Stand-in only ----
		public static void SetDpi(float dpi) { s_Dpi = dpi; }

		// Called by Engine.Reset: 1280x720 landscape at 320 dpi.
		static void EngineReset()
		{
			s_Width = 1280;
			s_Height = 720;
			s_Dpi = 320f;
			fullScreen = true;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToPortrait = false;
			autorotateToPortraitUpsideDown = false;
			autorotateToLandscapeLeft = true;
			autorotateToLandscapeRight = true;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
