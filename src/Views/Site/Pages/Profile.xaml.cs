/*
 * Shows the signed-in user's account details and offers a few actions on them. Each time the page
 * appears, it reads the user from AppShell into labelled displayers between calls to
 * Maui.SetRender. Refresh reloads the user first, and tapping a displayer copies its text. The
 * buttons open the password page or the map route.
 */
using Analitico.Extensions;
using Analitico.Helpers;
using Analitico.Models;
using Analitico.Views.Site.Components;
using Analitico.Views.Site.Popups;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;

namespace Analitico.Views.Site.Pages;

public partial class Profile : ContentPage
{
    public Profile()
	{
		InitializeComponent();
	}

	protected override bool OnBackButtonPressed()
	{
		// Returning true marks the back press as handled, so the hardware back button doesn't
		// leave this page.
		return true;
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();

        await SetupUserData();
        // The fields are filled before this call runs.
        await Maui.SetRender(false, render, content, 500);
    }

	private async Task SetupUserData()
	{
		Users user = await AppShell.GetUser();
        lblUsuario.Value = user.User;
        // Only the masked text goes into the displayer, so the real password never appears in it.
        lblClave.Value = user.Password.ReplaceAllChars("*");
        lblTipo.Value = $"{user.Type}";
        lblSerial.Value = user.Serial != null ? user.Serial : "Sin Serial";
        lblDispositivo.Value = user.Device != null ? user.Device : "Sin Data Dispositivo";
        lblCreado.Value = user.Created.ToDisplayString();
        lblActualizado.Value = user.Updated.ToDisplayString();
        // A missing Linked or Checked date shows an empty string, while a missing Serial or Device
        // shows placeholder text.
        lblVinculado.Value = !user.Linked.HasValue ? string.Empty : user.Linked.Value.ToDisplayString();
        lblVerificado.Value = !user.Checked.HasValue ? string.Empty : user.Checked.Value.ToDisplayString();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    private async void RefreshData(object sender, EventArgs e)
    {
        await Maui.SetRender(true, render, content, 500);

        // This reload must finish before SetupUserData so the labels read the updated user.
        await AppShell.RefreshUser();
        await SetupUserData();
        await Maui.SetRender(false, render, content, 500);
    }

	private async void btnUpdate_Clicked(object sender, EventArgs e)
	{
        await Maui.SetRender(true, render, content, 500);

		await Navigation.PushAsync(new CambiarClave());
        await Maui.SetRender(false, render, content, 500);
    }

    private async void CopyToClipboard(object sender, EventArgs e)
    {
		if (sender != null && sender is IconItemDisplayer)
		{
			IconItemDisplayer displayer = sender as IconItemDisplayer;
			// Empty or whitespace-only values are not copied.
			if (displayer != null && !string.IsNullOrEmpty(displayer.Value) && !string.IsNullOrWhiteSpace(displayer.Value))
			{
				await Clipboard.SetTextAsync(displayer.Value);
			}
		}
    }

    private async void btnMap_Clicked(object sender, EventArgs e)
    {
		await AppShell.GetCurrent().GoToAsync("UserMapView", true);
    }
}
