using static Analitico.Helpers.Maui;
using Analitico.Constants;
using Analitico.Models;

namespace Analitico.Views.Site
{
    /// <summary>
    /// Página principal.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Null whenever the timer is stopped. A later start then builds a new timer instead of
        /// reusing one.
        /// </summary>
        private IDispatcherTimer? refreshKeysTimer;

        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Always consumes the hardware back button, so this page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // carga inicial de las claves
            await RefreshKeyData(false);
            // Keys are loaded before the timer exists, so this first refresh never pauses or
            // restarts a timer.
            StartKeysTimer();
            await SetRender(false, render, content);
        }

        protected override void OnDisappearing()
        {
            StopKeysTimer();
            base.OnDisappearing();
        }

        /// <summary>
        /// Inicia el timer para refrescar las claves
        /// </summary>
        private void StartKeysTimer()
        {
            // un timer que quedo de antes se para, para no sumarle otro Tick
            StopKeysTimer();

            // iniciar refresh android
            refreshKeysTimer ??= App.GetMain().Dispatcher.CreateTimer();

            // agenda el timer para refrescar cada 10 minutos
            refreshKeysTimer.Interval = TimeSpan.FromMinutes(AppConstants.app_keys_timer_minutes);
            // Each start builds a fresh timer, so only one Tick handler is ever attached to a
            // timer.
            refreshKeysTimer.Tick += async (sender, e) =>
            {
                // volver a empezar después de refrescar las claves
                await RefreshKeyData(false);

            };
            refreshKeysTimer.Start();
        }

        /// <summary>
        /// Para el timer de refresh
        /// </summary>
        private void StopKeysTimer()
        {
            if (refreshKeysTimer == null)
                return;
            refreshKeysTimer.Stop();
            // Dropping the reference makes the next StartKeysTimer create a new timer rather than
            // add a second handler to this one.
            refreshKeysTimer = null;
        }

        /// <summary>
        /// Refrescar los datos de la clave actual desde [APPS] o desde la base de datos interna.
        /// </summary>
        private async Task RefreshKeyData(bool forcesRefresh)
        {
            // frenar el timer
            if (this.refreshKeysTimer != null)
                this.refreshKeysTimer.Stop();

            // The timer is paused while the three keys load in turn, so a tick cannot start an
            // overlapping refresh.
            string keyApps = await Helpers.Keys.GetKeyAsync(Platforms.Apps, forcesRefresh);
            string keyICheck = await Helpers.Keys.GetKeyAsync(Platforms.iCheck, forcesRefresh);
            string keyIGestion = await Helpers.Keys.GetKeyAsync(Platforms.iGestion, forcesRefresh);

            // The fields are written only after all three lookups return.
            this.txtApps.Value = keyApps;
            this.txtICheck.Value = keyICheck;
            this.txtIGestion.Value = keyIGestion;

            // reiniciar el timer
            if (this.refreshKeysTimer != null)
                this.refreshKeysTimer.Start();

        }

        /// <summary>
        /// Recargar por pull-to-refresh.
        /// </summary>
        private async void RefreshKeys(object? sender, EventArgs e)
        {
            await SetRender(true, render, content);
            // Only pull-to-refresh passes true. The timer and the first load pass false.
            await RefreshKeyData(true);
            await SetRender(false, render, content);
        }

    }
}
