/*
 * Android application entry object: its constructor appends an Entry handler mapping that gives
 * the native view a transparent background tint, and CreateMauiApp builds the app through
 * MauiProgram.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using Analitico.Helpers;
using Analitico.Views.Login;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Analitico;

/// <summary>
/// Main Android application
/// References: 
/// https://github.com/dotnet/maui/issues/1979#issuecomment-1877663096
/// </summary>
[Application]
public class MainApplication : MauiApplication
{
	/// <summary>
	/// Main constructor
	/// </summary>
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
		// Appended to the shared EntryHandler mapper, so the action runs for every Entry handler
		// after the existing mapping, not just one page.
		Microsoft.Maui.PropertyMapperExtensions.AppendToMapping(
				Microsoft.Maui.Handlers.EntryHandler.Mapper, "Entry", (handler, view) =>
		{
			if (view is Entry)
			{
				// A transparent tint list leaves the native input background without its tint
				// colour.
				handler.PlatformView.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
			}
		});
	}

	/// <summary>
	/// Constructs the MauiApp
	/// </summary>
	/// <returns></returns>
	protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
	{
		// All fonts and lifecycle hooks come from MauiProgram.
		var Maui = MauiProgram.CreateMauiApp();
		return Maui;
	}
}
