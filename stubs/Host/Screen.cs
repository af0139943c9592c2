// Part of the platform stand-in: prints what the screen shows, in place of drawing it.
using System.Text;
using Analitico.Views.Site.Components;
using Microsoft.Maui.Controls.Maps;

namespace Analitico.Host;

public sealed partial class Phone
{
    /// <summary>
    /// The page's title and the text of its views, and the alert over it.
    /// </summary>
    public string Screen() => Ui.Invoke(() =>
    {
        var text = new StringBuilder();
        var page = Page;
        text.AppendLine($"== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"")}");
        Describe(page, text);
        if (Alert != null)
            text.AppendLine($"!! alert \"{Alert.Title}\": {Alert.Message} [{string.Join("] [", new[] { Alert.Accept, Alert.Cancel }.Where(b => b != null))}]");
        return text.ToString();
    });

    /// <summary>
    /// The flyout: its header, its visible items and its footer.
    /// </summary>
    string Menu()
    {
        var text = new StringBuilder("== Menu\n");
        var shell = (IShellController)Shell;
        Describe(shell.FlyoutHeader, text);
        foreach (var item in FlyoutItems())
            text.AppendLine($"item: {item.Title}");
        Describe(shell.FlyoutFooter, text);
        Shell.FlyoutIsPresented = true;
        return text.ToString();
    }

    static void Describe(Element element, StringBuilder text)
    {
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            if (child is VisualElement { IsVisible: false })
                continue;
            string line = child switch
            {
                ActivityIndicator { IsRunning: true } => "(loading)",
                Label label => string.IsNullOrEmpty(label.Text) ? null : $"label: {label.Text}",
                BorderEntry entry => $"entry {entry.Title}: {Shown(entry.Text, entry.IsPassword)}{(Descendants(entry).OfType<Entry>().First().IsFocused ? "  [focus]" : "")}",
                KeyDisplayer key => $"key {key.Title}: {key.Value}",
                IconItemDisplayer item => $"item {item.Title} {item.Value}",
                Entry entry => $"entry: {Shown(entry.Text, entry.IsPassword)}",
                Button button => $"button: {button.Text}",
                RefreshView { IsRefreshing: true } => "(refreshing)",
                WebView webView => $"web: {(webView.Handler as Handler)?.Address} (loaded {(webView.Handler as Handler)?.Loads} times)",
                Microsoft.Maui.Controls.Maps.Map map => DescribeMap(map),
                _ => null,
            };
            if (line != null)
                text.AppendLine(line);
            if (child is not (BorderEntry or KeyDisplayer or IconItemDisplayer))
                Describe(child, text);
        }
    }

    static string Shown(string value, bool isPassword) => isPassword ? new string('*', value?.Length ?? 0) : value;

    static string DescribeMap(Microsoft.Maui.Controls.Maps.Map map)
    {
        var text = new StringBuilder("map:");
        if (map.VisibleRegion is { } region)
            text.Append($" region {Point(region.Center)} span {region.LatitudeDegrees:0.####} x {region.LongitudeDegrees:0.####} degrees");
        foreach (var pin in map.Pins)
            text.Append($"\n  pin {pin.Type} \"{pin.Label}\" {Point(pin.Location)}");
        foreach (var element in map.MapElements)
            text.Append(element switch
            {
                Circle circle => $"\n  circle {Point(circle.Center)} radius {circle.Radius.Meters} m",
                Polyline line => $"\n  line {string.Join(" - ", line.Geopath.Select(Point))}",
                _ => "",
            });
        return text.ToString();
    }

    static string Point(Location location) => FormattableString.Invariant($"({location.Latitude:0.#####}, {location.Longitude:0.#####})");
}
