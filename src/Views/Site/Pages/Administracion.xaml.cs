/*
 * Page code-behind that blocks the back button and passes its render and content elements to
 * Helpers.Maui.SetRender: with false when shown, and with true then false on refresh.
 */
using System;
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Pages;

public partial class Administracion : ContentPage
{
    public Administracion()
    {
		InitializeComponent();
	}

    protected override bool OnBackButtonPressed()
    {
        // Returning true tells MAUI the back press was handled, so no navigation happens.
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
        await Helpers.Maui.SetRender(true, render, content, 500);
        await Helpers.Maui.SetRender(false, render, content, 500);
    }
}
