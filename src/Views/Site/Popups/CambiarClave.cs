using Analitico.Helpers;
using static Analitico.Helpers.Maui;

namespace Analitico.Views.Site.Popups
{
    /// <summary>
    /// Popup para cambiar contraseña.
    /// </summary>
    public partial class CambiarClave : ContentPage
    {
        public CambiarClave()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This text is display only. Password.ValidatePassword is what enforces the rules, so the
        /// two must be kept in step.
        /// </summary>
        private static string GetRequirementsText()
        {
            return "La clave debe tener entre 6 y 15 caracteres." +
                "\nNo puede empezar ni terminar con un espacio." +
                "\nDebe tener al menos una mayuscula, una minuscula, un numero y algun caracter especial valido" +
                "\n(@!?#$%&*+-=_:;)";
        }

        protected override bool OnBackButtonPressed()
        {
            // Back never leaves the page. While the render overlay is hidden, it only clears the
            // three fields and drops focus.
            if (!this.render.IsVisible)
            {
                // limpiar los campos y quitar el focus
                this.txtOriginal.Text = "";
                this.txtNew.Text = "";
                this.txtConfirm.Text = "";

                this.txtOriginal.TxtUnfocus();
                this.txtNew.TxtUnfocus();
                this.txtConfirm.TxtUnfocus();
                this.btnUpdate.Unfocus();
            }
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            this.lblDetail.Text = GetRequirementsText();
            await SetRender(false, this.render, this.content);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void ValidateFields(object? sender, EventArgs e)
        {
            // The current password is checked against this user's stored Password before any
            // external call is made.
            var user = await AppShell.GetUser();

            // ORIGINAL
            if (string.IsNullOrEmpty(this.txtOriginal.Text))
            {
                this.txtOriginal.TxtFocus();
                return;
            }
            else
            {
                if (this.txtOriginal.Text != user.Password)
                {
                    await DisplayAlert("Error al validar la clave", "La clave actual es invalida", "OK");
                    // limpia los contenidos y agarra el focus original
                    this.txtOriginal.Text = "";
                    this.txtNew.Text = "";
                    this.txtConfirm.Text = "";
                    this.txtOriginal.TxtFocus();

                    return;
                }
            }

            // NUEVA
            if (string.IsNullOrEmpty(this.txtNew.Text))
            {
                this.txtNew.TxtFocus();
                return;
            }
            else
            {
                // The "same as before" check runs before the complexity rules, so reusing the old
                // password gets its own message.
                if (this.txtOriginal.Text == this.txtNew.Text)
                {
                    await DisplayAlert("Error al validar la clave", $"La nueva clave no puede ser la misma que la anterior", "OK");
                    // limpia el pwconfirm y agarra el focus en el campo de ingreso de pwnew
                    this.txtNew.Text = "";
                    this.txtConfirm.Text = "";
                    this.txtNew.TxtFocus();
                    return;
                }
                var validated = Password.ValidatePassword(this.txtNew.Text);
                // Item1 tells whether the password passed. Item2 is the message shown to the user.
                if (!validated.Item1)
                {
                    await DisplayAlert("Error al validar la clave", validated.Item2, "OK");
                    // limpia el pwconfirm y agarra el focus en el campo de ingreso de pwnew
                    this.txtNew.Text = "";
                    this.txtConfirm.Text = "";
                    this.txtNew.TxtFocus();
                    return;
                }
            }

            // CONFIRMAR
            if (string.IsNullOrEmpty(this.txtConfirm.Text))
            {
                this.txtConfirm.TxtFocus();
                return;
            }
            else
            {
                if (this.txtNew.Text != this.txtConfirm.Text)
                {
                    await DisplayAlert("Error al validar la clave", $"Las claves no coinciden", "OK");
                    // limpia el pwconfirm y agarra el focus en el campo de ingreso de confirmacion de clave
                    this.txtConfirm.Text = "";
                    this.txtConfirm.TxtFocus();
                    return;
                }
            }

            // las contraseñas validaron, cerrar teclado y dropear focus
            this.txtOriginal.TxtUnfocus();
            this.txtNew.TxtUnfocus();
            this.txtConfirm.TxtUnfocus();
            this.btnUpdate.Unfocus();

            // llamar API para cambiar clave

            // activar render
            await SetRender(true, this.render, this.content);

            // actualizar password en el back-end
            bool executeExternalUpdate = await Helpers.DBExternal.ExecuteCommand(DBQuery.External.UpdatePassword(user.Id, txtNew.Text), null);
            Log.WriteLog($"Login: 'Al updatear password en db externa: {executeExternalUpdate}'");

            // recuperar usuario para reflejar datos actualizados en back-end a front-end
            List<Models.Users>? users = await Helpers.DBExternal.ExecuteReader<List<Models.Users>>(DBQuery.External.SelectUsuario(user.Id), null);
            Log.WriteLog($"Login: 'Al recuperar cambios de db externa: {(users != null ? users.Count : 0)} usuarios'");

            // aplicar cambios recuperados a db interna
            bool applyChanges = false;
            // Exactly one user row must come back. Zero rows or several rows leave applyChanges
            // false, and the change is reported as failed.
            if (users != null && users.Count == 1)
            {
                applyChanges = await Helpers.DBInternal.SetUserAsync(users.First(), null);
                Log.WriteLog($"Login: 'Al updatear password en db interna: {applyChanges}'");
            }

            // si no se pudo actualizar, avisar y volver al formulario
            if (!executeExternalUpdate || !applyChanges)
            {
                // This also runs when the external update succeeded but the internal copy was not
                // written.
                await DisplayAlert("Error al cambiar la clave", "No se pudo actualizar la clave", "OK");
                // The overlay is hidden so the form can be used again. The fields keep what was
                // typed.
                await SetRender(false, this.render, this.content);
                return;
            }

            // Devolverse a la página anterior...
            await Navigation.PopAsync(true);
        }
    }
}
