// Part of the platform stand-in: the device services the app reads through MAUI Essentials.
// The app data folder is Analitico under this user's local application data folder; the clipboard
// and the location are the phone's own, set by the user's commands.
using System.Runtime.InteropServices;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;

namespace Analitico.Host;

sealed class Services : IAppInfo, IDeviceInfo, IFileSystem, IClipboard, IGeolocation, IFontNamedSizeService
{
    static readonly Version version = typeof(MauiProgram).Assembly.GetName().Version;

    public string PackageName => "com.analitico.app";
    public string Name => "Analitico";
    public string VersionString => version.ToString(3);
    public Version Version => version;
    public string BuildString => $"{version.Revision}";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() { }

    public string Model => RuntimeInformation.OSArchitecture.ToString();
    public string Manufacturer => "Host";
    string IDeviceInfo.Name => Environment.MachineName;
    string IDeviceInfo.VersionString => Environment.OSVersion.Version.ToString();
    Version IDeviceInfo.Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.Create("Host");
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;

    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Analitico")).FullName;
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    /// <summary>
    /// Every package file is missing here, and opening one throws. MAUI on a device opens the files
    /// bundled with the app.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);

    public bool HasText => !string.IsNullOrEmpty(Phone.Current.ClipboardText);
    public event EventHandler<EventArgs> ClipboardContentChanged;
    public Task SetTextAsync(string text)
    {
        Phone.Current.ClipboardText = text;
        ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }
    public Task<string> GetTextAsync() => Task.FromResult(Phone.Current.ClipboardText);

    public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Phone.Current.Location);
    public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Phone.Current.Location);
    /// <summary>
    /// No location updates ever start here: this returns false and LocationChanged never fires.
    /// MAUI on a device listens and reports each new fix.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small or NamedSize.Caption => 12,
        NamedSize.Medium => 16,
        NamedSize.Large => 20,
        NamedSize.Title => 22,
        NamedSize.Header => 24,
        _ => 14,
    };
}
