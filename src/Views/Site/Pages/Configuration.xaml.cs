/*
 * Follows the same pattern as Administracion: back presses are consumed, appearing calls SetRender
 * with false, and refresh awaits a true call before a false one.
 */
using System;
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Pages;

public partial class Configuration : ContentPage
{
    public Configuration()
    {
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        return true;
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        await Helpers.Maui.SetRender(false, render, content, 500);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private async void RefreshData(object sender, EventArgs e)
    {
        // Awaiting this call means the false call starts only after it finishes, so the two never
        // overlap.
        await Helpers.Maui.SetRender(true, render, content, 500);
        await Helpers.Maui.SetRender(false, render, content, 500);
    }
}
