// Stand-ins for the plug-ins the scripts call, and a replacement for one:
// - AdinCube, AdinCubeRewardedEventManager: the ad SDK; ads are printed, a rewarded ad completes at once.
// - Facebook.Unity.FB: the Facebook SDK; it initialises at once and keeps the overlay's hide callback.
// - UnbiasedTime: the clock plug-in, replaced: the machine's clock plus the time the host has let pass.
using System;

public static class AdinCube {
	public static string iosAppKey;
	public static string androidAppKey;

	public static void SetIOSAppKey(string key) {
		iosAppKey = key;
	}

	public static void SetAndroidAppKey(string key) {
		androidAppKey = key;
	}

	public static class Interstitial {
		static bool ready;

		public static void Init() {
			ready = true;
		}

		public static bool IsReady() {
			return ready;
		}

		public static void Show() {
			Console.WriteLine("AdinCube: interstitial shows");
		}
	}

	public static class Banner {
		public enum Size { W320H50 }
		public enum Position { BOTTOM }

		public static bool shown;

		public static void Show(Size size, Position position) {
			shown = true;
			Console.WriteLine("AdinCube: banner shows");
		}

		public static void Hide() {
			shown = false;
			Console.WriteLine("AdinCube: banner hidden");
		}
	}

	public static class Rewarded {
		static bool ready;

		public static void Fetch() {
			ready = true;
		}

		public static bool IsReady() {
			return ready;
		}

		public static void Show() {
			ready = false;
			Console.WriteLine("AdinCube: rewarded ad played");
			AdinCubeRewardedEventManager.Complete();
		}
	}
}

public static class AdinCubeRewardedEventManager {
	public static event Action OnAdCompleted;

	internal static void Complete() {
		if (OnAdCompleted != null) {
			OnAdCompleted();
		}
	}
}

public class UnbiasedTime {
	public static UnbiasedTime Instance = new UnbiasedTime();

	public DateTime Now() {
		return DateTime.Now.AddSeconds(UnityEngine.Engine.realtime);
	}
}

namespace Facebook.Unity {

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB {
		public static bool IsInitialized;
		/// <summary>
		/// Called with false when the SDK's overlay covers the game, and with true when it is gone.
		/// </summary>
		public static HideUnityDelegate onHideUnity;

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnityDelegate) {
			IsInitialized = true;
			onHideUnity = onHideUnityDelegate;
			onInitComplete();
		}

		public static void ActivateApp() {
			Console.WriteLine("Facebook: app activation sent");
		}
	}
}
