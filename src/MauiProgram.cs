using Microsoft.Maui.LifecycleEvents;
namespace Analitico;

/// <summary>
/// MauiProgram
/// </summary>
public static class MauiProgram {

	/// <summary>
	/// Both bars are only recoloured when the activity already has a window; otherwise nothing
	/// changes.
	/// </summary>
	internal static void SetSystemBarsColor(Android.App.Activity activity) {

		if (activity.Window != null) {
			activity.Window.SetNavigationBarColor(Android.Graphics.Color.ParseColor("#000000"));
			activity.Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#000000"));
		}
	}
}
