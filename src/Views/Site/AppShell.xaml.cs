using Analitico.Constants;
using Analitico.Helpers;
using Analitico.Models;
using Microsoft.Maui.Dispatching;

namespace Analitico.Views.Site;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AppShell : Shell
{
    private IDispatcherTimer refreshUserTimer;

    public AppShell()
    {
        InitializeComponent();
        Routes.Register();
    }

    /// <summary>
    /// Runs as async void, so an exception after the await is not observed by any caller. A null
    /// user hides the admin item and has already queued a redirect to login.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        var user = await GetUser();

        btnAdmin.IsVisible = user?.Type == UsersTypes.Admin;
        lblTitle.Text = AppConstants.appName;
        lblSubTitle.Text = Maui.GetAppVersion();

        // Inicia el timer para mantener sesión 
        StartUserTimer();

    }


    protected override void OnDisappearing()
    {
        StopUserTimer();
        base.OnDisappearing();
    }

    #region Statics - 
    internal static AppShell GetCurrent()
    {
        return (AppShell)Current;
    }


    /// <summary>
    /// Returns null after scheduling the redirect. Callers must still check for null because the
    /// redirect runs later on the main thread.
    /// </summary>
    internal static async Task<Models.Users> GetUser()
    {
        var localUser = await DBInternal.GetLoggedUserAsync();
        if (localUser == null)
        {
            GetCurrent().RedirectToLogin();
        }
        return localUser;
    }
    #endregion


    #region RefreshUser() - Refrescar estado del usuario
    /// <summary>
    /// Inicia timer de mantenimiento del app 
    /// </summary>
    private void StartUserTimer()
    {
        // The timer is created once and then reused until StopUserTimer clears it.
        if (refreshUserTimer == null)
        {
            refreshUserTimer = App.GetMain().Dispatcher.CreateTimer();
        }
        // The session is refreshed every 5 minutes, so with no errors a login check runs 12 times
        // an hour.
        refreshUserTimer.Interval = TimeSpan.FromMinutes(AppConstants.app_user_timer_minutes);
        refreshUserTimer.Tick += (sender, e) => UserTimerAction();
        refreshUserTimer.Start();
    }


    /// <summary>
    /// Interrumpe timer de mantenimiento
    /// </summary>
    private void StopUserTimer()
    {
        if (refreshUserTimer == null)
        {
            return;
        }
        refreshUserTimer.Stop();
        // Cleared so the next OnAppearing creates a fresh timer.
        refreshUserTimer = null;
    }


    /// <summary>
    /// Check sesion del usuario en el ciclo del user timer
    /// </summary>
    private async void UserTimerAction()
    {
        await RefreshUser();
    }
    #endregion

    #region Sesiones de Usuario en local / server - Login
    /// <summary>
    /// Retorna ir hasta la pagina de login.
    /// </summary>
    private void RedirectToLogin()
    {
        Log.WriteLog("RedirectToLogin: Iniciando redireccionamiento");
        // Redirect can be triggered from timer ticks or background awaits, so the work is
        // marshalled to the UI thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            var redirectTask = new TaskCompletionSource<bool>();
            Log.WriteLog("RedirectToLogin: Iniciando redirectTask");

            // Dispatch the UI operations for safety
            App.GetMain().Dispatcher.Dispatch(async () =>
            {
                try
                {
                    // Stored keys and users are removed before the page switch, so the login page
                    // starts with no saved session.
                    await DBInternal.DeleteKeysAsync(null, true);

                    // Delete all users
                    await DBInternal.DeleteUsersAsync();

                    // Set the main page after updating the database
                    App.ChangeMainPage(true);
                    redirectTask.SetResult(true);
                }
                catch (Exception ex)
                {
                    Log.WriteLog($"RedirectToLogin: '{ex.Message}'", true);
                    redirectTask.SetResult(false);
                }
            });
        });
    }


    /// <summary>
    /// Mantenimiento de sesion:
    /// - Mantiene auth actualizado (refresh token)
    /// - Borra sesión si el usuario no esta autorizado / habilitado
    /// - Redirecciona hasta login si es que no hay auth en curso
    /// </summary>
    internal static async Task RefreshUser()
    {
        // Stopped while the refresh awaits the network, so a slow login cannot overlap the next
        // tick. On the redirect paths it stays stopped.
        var timer = GetCurrent().refreshUserTimer;
        timer?.Stop();

        Log.WriteLog($"Mantenimiento sesion", true, true);
        var localUser = await DBInternal.GetLoggedUserAsync();
        if (localUser == null)
        {
            Log.WriteLog($"Sin usuario en database local", true, true);
            GetCurrent().RedirectToLogin();
            return;
        }

        // Vuelve a autenticar al usuario
        var (user, message, isOutdated) = await App.Login(localUser.User, localUser.Password);

        // Desactualizado - la página no sigue activa
        if (isOutdated)
        {
            Log.WriteLog($"Mantenimiento sesion incorrecto", true, true);
            GetCurrent().RedirectToLogin();
            return;
        }

        if (user != null)
        {
            Log.WriteLog($"Mantenimiento sesion, actualizando usuario", false, true);
            await DBInternal.SetUserAsync(user);
        }

        // Read again because the shell may have disappeared during the awaits and nulled the
        // timer.
        timer = GetCurrent().refreshUserTimer;
        timer?.Start();
        Log.WriteLog($"Mantenimiento sesion correcto", false, true);
    }


    /// <summary>
    /// Cierra la sesión del usuario, previa confirmación
    /// </summary>
    private async void Logout(object sender, TappedEventArgs e)
    {
        var option = await DisplayAlert("Logout", "Desea cerrar la sesion?", "Si", "No");
        // The flyout closes whichever option the user picks.
        FlyoutIsPresented = false;
        if (option)
        {
            var user = await GetUser();
            if (user == null)
            {
                return;
            }
            // The remote logout is awaited before local data is wiped, so the user id is still
            // available.
            await GetCurrent().LogoutRemote(user.Id);
            GetCurrent().RedirectToLogin();
        }
    }


    /// <summary>
    /// Postea un logout del usuario en la DB remota
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private async Task LogoutRemote(int id)
    {
        Log.WriteLog("LogoutRemote: 'Iniciando proceso'", true);
        var loggedOut = await DBExternal.ExecuteCommand(DBQuery.External.Logout(id));
        Log.WriteLog($"{nameof(LogoutRemote)}: 'Al desloguear en external db: {loggedOut}'");
    }

    /// <summary>
    /// Retorna la empresa a utilizar.
    /// Retorna la empresa del usuario de la tabla company + verificación que en la db este cargada y esa su información ES la que se esta recibiendo en el arreglo
    /// </summary>
    /// <returns></returns>
    internal static async Task<Models.Companies?> GetEmpresa(bool force)
    {
        // The cached company is returned unless force is set.
        Companies? localCompany = await DBInternal.GetCompanyAsync();
        if (localCompany != null && !force)
        {
            return localCompany;
        }

        // A null, empty or multi-row result falls back to the cached company, which may itself be
        // null.
        var listOfCompanies = await DBExternal.ExecuteReader<List<Companies>?>(DBQuery.External.SelectEmpresa());
        if (listOfCompanies == null)
        {
            Log.WriteLog($"Login: 'listOfCompanies es null'");
            return localCompany;
        }

        if (listOfCompanies.Count == 0)
        {
            Log.WriteLog($"Login: 'listOfCompanies no tiene registros'");
            return localCompany;
        }

        // Exactly one company row is accepted. For example, 2 rows are logged and ignored.
        if (listOfCompanies.Count != 1)
        {
            Log.WriteLog($"Login: 'listOfCompanies tiene {listOfCompanies.Count} registros'");
            return localCompany;
        }

        Companies company = listOfCompanies.First();

        // Persisted so that later calls without force skip the remote query.
        await DBInternal.SetCompanyAsync(company);

        return company;
    }
    #endregion
}
