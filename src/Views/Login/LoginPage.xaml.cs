/*
 * Login screen. On appearing it opens the local database and skips straight to the main page if a
 * user is already stored. Otherwise it shows the form, and the login button checks the fields and
 * calls App.Login. A successful identity is saved locally before the main page is changed.
 */
using System;
using Analitico.Helpers;
using Analitico.Models;
using Analitico.Views.Site.Components;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;


namespace Analitico.Views.Login
{
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

            lblVersion.Text = Maui.GetAppVersion();

            Application.Current.UserAppTheme = AppTheme.Unspecified;
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the user can't leave the login
        /// screen that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The local database must be ready before the stored user is queried.
            await App.InitLocalDB();

            var _user = await DBInternal.GetLoggedUserAsync();

            // With no stored user, the render state is reset to false so the login form is usable.
            if (_user == null)
            {
                await Maui.SetRender(false, render, content);
            }
            else
            {
                App.ChangeMainPage(false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Each empty or whitespace-only field gets focus and stops the check, so the user is first
        /// taken to the user field, then to the password field.
        /// </summary>
        async void ValidateFields(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtUser.Text) ||
                string.IsNullOrWhiteSpace(txtUser.Text))
            {
                txtUser.TxtFocus();
                return;
            }

            if (string.IsNullOrEmpty(txtPassword.Text) ||
                string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                txtPassword.TxtFocus();
                return;
            }

            txtUser.TxtUnfocus();
            txtPassword.TxtUnfocus();
            btnLogin.Unfocus();

            // Render state is set to true before the network call, and each failure path below
            // sets it back to false.
            await Maui.SetRender(true, render, content);

            var _data = await App.Login(txtUser.Text, txtPassword.Text);

            // A non-empty returnedMessage means the login failed, even though data came back.
            if (!string.IsNullOrEmpty(_data.returnedMessage))
            {
                await DisplayAlert("Al validar login", _data.returnedMessage, "OK");
                await Maui.SetRender(false, render, content);
                return;
            }

            if (_data.usuario == null)
            {
                await DisplayAlert("Al validar login", "No pudimos obtener la identidad", "OK");
                await Maui.SetRender(false, render, content);
                return;
            }

            // The user is saved before the page change, so the next OnAppearing finds a logged
            // user and skips the form.
            await DBInternal.SetUserAsync(_data.usuario);

            App.ChangeMainPage(false);
        }
    }
}
