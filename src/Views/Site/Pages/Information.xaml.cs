/*
 * Shows the company's contact details in labelled displayers, copies a tapped value to the
 * clipboard, and opens two map routes. On appearing, the company is fetched with false and written
 * to the labels, then the render toggle runs; a refresh fetches with true between two render
 * calls.
 */
using Analitico.Helpers;
using Microsoft.Maui.Controls;

namespace Analitico.Views.Site.Pages;

public partial class Information : ContentPage {
    Models.Companies company;
    public Information() {
        InitializeComponent();
    }

    /// <summary>
    /// Returning true marks the back press as handled, so the hardware back button does not leave
    /// this page.
    /// </summary>
    protected override bool OnBackButtonPressed() {
        return true;
    }

    protected async override void OnAppearing() {
        base.OnAppearing();
        company = await AppShell.GetEmpresa(false);
        SetupUserData();
        await Helpers.Maui.SetRender(false, render, content, 500);
    }

    protected override void OnDisappearing() {
        base.OnDisappearing();
    }

    private void SetupUserData() {
        // When the fetch yields null, the labels keep whatever they showed before.
        if (company != null) {
            lblEmpresa.Value = company.Company;
            lblCUIT.Value = company.Identification;
            lblMail.Value = company.Mail;
            lblDireccion.Value = company.Address;
            lblTelefono.Value = company.Phone;
            lblWhatsapp.Value = company.Whatsapp;
            lblWebsite.Value = company.Website;
        }
    }

    async void RefreshData(object sender, EventArgs e) {
        await Helpers.Maui.SetRender(true, render, content, 500);
        company = await AppShell.GetEmpresa(true);
        SetupUserData();
        await Helpers.Maui.SetRender(false, render, content, 500);
    }

    private async void CopyToClipboard(object sender, EventArgs e) {
        if (sender != null && sender is Components.IconItemDisplayer) {
            var icon = sender as Components.IconItemDisplayer;
            // Copies only text with at least one non-whitespace character.
            if (icon != null && !string.IsNullOrEmpty(icon.Value) && !string.IsNullOrWhiteSpace(icon.Value)) {
                await Clipboard.Default.SetTextAsync(icon.Value);
            }
        }
    }

    private async void btnMap_Clicked(object sender, EventArgs e) {
        await AppShell.GetCurrent().GoToAsync("VeldadexMapView", true);
    }

    /// <summary>
    /// Like the map button, this pushes a shell route with animation.
    /// </summary>
    private async void btnGoTo_Clicked(object sender, EventArgs e) {
        await AppShell.GetCurrent().GoToAsync("CombinedMapView", true);
    }
}
