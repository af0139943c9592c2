/*
 * Reads app and device details from MAUI's AppInfo and DeviceInfo, prefixing version strings with
 * v., and switches between a loading indicator and a content view.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using System.Threading.Tasks;
using Analitico.Extensions;

namespace Analitico.Helpers
{
    internal static class Maui
    {
        internal static string GetAppName()
        {
            return AppInfo.Current.Name;
        }
        internal static string GetAppVersion()
        {
            return "v." + AppInfo.Current.VersionString;
        }
        internal static string GetAppBuild()
        {
            return "v." + AppInfo.Current.BuildString;
        }
        internal static string GetDeviceName()
        {
            return DeviceInfo.Name;
        }
        internal static string GetDeviceManufacturer()
        {
            return DeviceInfo.Manufacturer;
        }
        internal static string GetDeviceModel()
        {
            return DeviceInfo.Model;
        }
        internal static string GetDeviceVersion()
        {
            return "v." + DeviceInfo.VersionString;
        }
        internal static string GetDeviceType()
        {
            // Interpolation turns Idiom into its text form, for example Phone or Tablet.
            return $"{DeviceInfo.Idiom}";
        }
        /// <summary>
        /// Delays below 500 ms are raised to 500. When enabling, the content is disabled and hidden
        /// and the indicator is shown before the wait, so the indicator stays up for at least delay
        /// ms. When disabling, the wait comes first, then the indicator is hidden and the content
        /// restored through the SetProperty extension.
        /// </summary>
        internal static async Task SetRender(bool enabled, ActivityIndicator render, object content, int delay = 500)
        {
            if (delay < 500)
            {
                delay = 500;
            }
            if (enabled)
            {
                content.SetProperty("IsEnabled", false);
                content.SetProperty("IsVisible", false);
                render.IsRunning = true;
                render.IsEnabled = true;
                render.IsVisible = true;
                await Task.Delay(delay);
            }
            else
            {
                await Task.Delay(delay);
                render.IsRunning = false;
                render.IsEnabled = false;
                render.IsVisible = false;
                content.SetProperty("IsVisible", true);
                content.SetProperty("IsEnabled", true);
            }
        }
    }
}
