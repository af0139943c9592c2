/*
 * A footer grid whose tap handlers each send the current Shell to one fixed route, animated.
 */
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Components;

public partial class Footer : Grid
{
    public Footer()
    {
        // Loads the layout declared in the paired XAML for this partial class.
        InitializeComponent();
    }

    // Manejar la navegación al hacer clic en Veldadex
    private async void Veldadex(object sender, TappedEventArgs e)
    {
        // A bare route name is resolved against registered Shell routes and pushed onto the
        // navigation stack; true animates the transition.
        await AppShell.GetCurrent().GoToAsync($"OSNavigator", true);
    }

    private async void iGestion(object sender, TappedEventArgs e)
    {
        await AppShell.GetCurrent().GoToAsync($"iGNavigator", true);
    }

    private async void iCheck(object sender, TappedEventArgs e)
    {
        await AppShell.GetCurrent().GoToAsync($"iCNavigator", true);
    }
    private async void AppiCheck(object sender, TappedEventArgs e)
    {
        await AppShell.GetCurrent().GoToAsync($"AppICNavigator", true);
    }
    private async void iSign(object sender, TappedEventArgs e)
    {
        await AppShell.GetCurrent().GoToAsync($"iSNavigator", true);
    }
}
