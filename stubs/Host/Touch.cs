// Part of the platform stand-in: the user's touches, typed as commands, turned into what the
// controls get from a screen (text typed, a click, a tap, a pull, the back key, a flyout item).
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Analitico.Host;

public sealed partial class Phone
{
    public const string Help =
        "type NAME TEXT | enter NAME | press BUTTON | tap NAME-OR-TEXT | doubletap NAME-OR-TEXT | pull | back | up | " +
        "menu | open ITEM | answer BUTTON | location LAT LNG | location none | visit URL | clipboard | wait MINUTES | screen | quit";

    /// <summary>
    /// Carries out one command, waits until the app has settled, and returns what the screen shows.
    /// </summary>
    public string Do(string line)
    {
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return Screen();
        string argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        string said = null;
        switch (parts[0].ToLowerInvariant())
        {
            case "type":
                var field = argument.Split(' ', 2);
                // The whole text is set at once, so TextChanged fires a single time. A keyboard on
                // a device changes the text keystroke by keystroke.
                Ui.Invoke(() => EntryOf(Find(field[0])).Text = field.Length > 1 ? field[1] : string.Empty);
                break;
            case "enter":
                Ui.Invoke(() => ((IEntryController)EntryOf(Find(argument))).SendCompleted());
                break;
            case "press":
                // Only Clicked, with the button's command, is raised here. A real touch on a
                // device also raises Pressed and Released first.
                Ui.Invoke(() => ((IButtonController)(Visible(Page).OfType<Button>().FirstOrDefault(b => Same(b.Text, argument)) ?? (Button)Find(argument))).SendClicked());
                break;
            case "tap":
                Ui.Invoke(() => Tap(argument, 1));
                break;
            case "doubletap":
                Ui.Invoke(() => Tap(argument, 2));
                break;
            case "pull":
                Ui.Invoke(() =>
                {
                    var refresh = Visible(Page).OfType<RefreshView>().First();
                    if (!refresh.IsRefreshing)
                        refresh.IsRefreshing = true;
                });
                break;
            case "back":
                Ui.Invoke(() => Window.Page.SendBackButtonPressed());
                break;
            case "up":
                Ui.Invoke(() => { _ = Page.Navigation.PopAsync(); });
                break;
            case "menu":
                Settle();
                return Ui.Invoke(Menu);
            case "open":
                Ui.Invoke(() =>
                {
                    var item = FlyoutItems().First(i => Same(i.Title, argument));
                    _ = ((IShellController)Shell).OnFlyoutItemSelectedAsync(item);
                });
                break;
            case "answer":
                Answer(argument);
                break;
            case "location":
                var numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Location = numbers.Length == 2 ? new Location(double.Parse(numbers[0], CultureInfo.InvariantCulture), double.Parse(numbers[1], CultureInfo.InvariantCulture)) : null;
                break;
            case "visit":
                Ui.Invoke(() => ((Handler)Visible(Page).OfType<WebView>().First().Handler).Visit(argument));
                break;
            case "clipboard":
                said = $"clipboard: {ClipboardText}";
                break;
            case "wait":
                Ui.Elapse(TimeSpan.FromMinutes(double.Parse(argument, CultureInfo.InvariantCulture)));
                break;
            case "screen":
                break;
            default:
                return Help;
        }
        Settle();
        return said ?? Screen();
    }

    static bool Same(string text, string wanted) =>
        text != null && string.Equals(Regex.Replace(text.Trim(), @"\s+", " "), wanted, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A named view of the page on the screen, of a component on it, or of the Shell.
    /// </summary>
    Element Find(string name)
    {
        var scopes = new List<Element> { Page };
        if (Shell != null)
            scopes.Add(Shell);
        scopes.AddRange(Visible(Page).Where(e => e is TemplatedView || e.GetType().Assembly == typeof(MauiProgram).Assembly));
        return scopes.Select(scope => scope.FindByName(name) as Element).FirstOrDefault(e => e != null)
            ?? throw new InvalidOperationException($"Nothing named {name} on the screen");
    }

    static Entry EntryOf(Element element) => element as Entry ?? Descendants(element).OfType<Entry>().First();

    static IEnumerable<Element> Visible(Element element) => Descendants(element, visibleOnly: true);

    /// <summary>
    /// Taps the view with a tap gesture of so many taps that is named so, shows that text, or holds
    /// (or stands beside) a view that shows it.
    /// </summary>
    void Tap(string target, int taps)
    {
        var roots = new List<Element> { Page };
        if (Shell is IShellController shell && Shell.FlyoutIsPresented)
            roots.AddRange(new[] { shell.FlyoutHeader, shell.FlyoutFooter }.Where(v => v != null));
        var views = roots.SelectMany(r => new[] { r }.Concat(Visible(r))).OfType<View>().ToList();
        var tappable = views.Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.NumberOfTapsRequired == taps)).ToList();

        Element named = null;
        try { named = Find(target); } catch (InvalidOperationException) { }
        bool Shows(Element e) => e == named || e is Label l && Same(l.Text, target) || e is Entry en && Same(en.Text, target);
        var view = tappable.FirstOrDefault(v => Shows(v) || Visible(v).Any(Shows))
            ?? tappable.FirstOrDefault(v => v.Parent is Element p && Visible(p).Any(Shows))
            ?? throw new InvalidOperationException($"Nothing to tap for {target}");
        var recognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>().First(g => g.NumberOfTapsRequired == taps);
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(recognizer, new object[] { view, null });
    }

    IEnumerable<BaseShellItem> FlyoutItems() =>
        ((IShellController)Shell).GenerateFlyoutGrouping().SelectMany(g => g).OfType<BaseShellItem>();
}
