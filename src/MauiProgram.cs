#if ANDROID
using Microsoft.Maui.LifecycleEvents;
#endif
namespace Analitico;

/// <summary>
/// MauiProgram
/// </summary>
public static class MauiProgram {

	/// <summary>
	/// Builds the app with its FASolid icon font; on Android the system bars are recoloured when
	/// the activity is created.
	/// </summary>
	public static MauiApp CreateMauiApp() {
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.ConfigureFonts(fonts => fonts.AddFont("fa-solid-900.ttf", "FASolid"));
#if ANDROID
		builder.ConfigureLifecycleEvents(events => events.AddAndroid(android => android.OnCreate((activity, bundle) => SetSystemBarsColor(activity))));
#endif
		return builder.Build();
	}

#if ANDROID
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
#endif
}
