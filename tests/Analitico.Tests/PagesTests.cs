/*
 * Walks the Shell's pages through phone commands and checks what each shows, what a pull refreshes
 * and what ends up in the server's employees and company tables and the local database. Server
 * rows are read or changed with TestApp.Sql, and failures are forced with
 * TestApp.WithoutExternalDb. Most steps that raise an alert must be answered before the next
 * command.
 */
using Analitico.Helpers;

namespace Analitico.Tests;

/// <summary>
/// The Shell's pages: profile, change of password, information, flyout, footer and logout (jobs
/// 4 to 10, maps aside).
/// </summary>
public class PagesTests
{
    [Fact]
    public void ProfileShowsTheUserRefreshesByLoggingInAgainAndCopiesTheSerial()
    {
        var phone = TestApp.SignedIn();
        string screen = phone.Do("open Perfil");
        Assert.Contains("item Usuario: admin", screen);
        // Seven asterisks, one per character of Admin1!.
        Assert.Contains("item Clave: *******", screen);
        Assert.Contains("item Tipo: Admin", screen);
        string serial = Helpers.Platform.GetDeviceSerial();
        Assert.Contains($"item Serial: {serial}", screen);

        // The profile shows the stored creation time three hours earlier.
        var created = (DateTime)TestApp.Sql("SELECT created FROM employees WHERE \"user\" = 'admin'");
        Assert.Contains($"item Creado: {created.AddHours(-3):dd/MM/yyyy HH:mm:ss}", screen);

        // Clearing checked and then pulling shows the refresh logs in again, because the column is
        // set once more.
        TestApp.Sql("UPDATE employees SET checked = NULL WHERE \"user\" = 'admin'");
        phone.Do("pull");
        Assert.NotEqual(DBNull.Value, TestApp.Sql("SELECT checked FROM employees WHERE \"user\" = 'admin'"));

        phone.Do("doubletap Serial:");
        Assert.Equal($"clipboard: {serial}", phone.Do("clipboard"));
    }

    [Fact]
    public void ChangePasswordAlertsEachCheckAndAFailedUpdateThenUpdatesBothUsersAndGoesBack()
    {
        var phone = TestApp.SignedIn();
        phone.Do("open Perfil");
        Assert.Contains("== CambiarClave", phone.Do("press Cambiar Clave"));

        // Each wrong step raises an alert that must be answered with OK. The steps check the
        // current password, then reuse, then the password rules, then the confirmation.
        phone.Do("type txtOriginal Wrong1!");
        Assert.Contains("La clave actual es invalida", phone.Do("press Confirmar"));
        phone.Do("answer OK");
        phone.Do("type txtOriginal Admin1!");
        phone.Do("type txtNew Admin1!");
        Assert.Contains("La nueva clave no puede ser la misma que la anterior", phone.Do("press Confirmar"));
        phone.Do("answer OK");
        phone.Do("type txtNew nueva1!");
        Assert.Contains("La Clave debe contener al menos una letra mayuscula", phone.Do("press Confirmar"));
        phone.Do("answer OK");
        phone.Do("type txtNew Nueva1!");
        phone.Do("type txtConfirm Nueva2!");
        Assert.Contains("Las claves no coinciden", phone.Do("press Confirmar"));
        phone.Do("answer OK");

        phone.Do("type txtConfirm Nueva1!");
        // With the external database away, the update fails: the page stays on CambiarClave and
        // the stored password is unchanged. Once the database is back, the same press updates both
        // the employees row and the local user and returns to Profile.
        Assert.Contains("!! alert \"Error al cambiar la clave\": No se pudo actualizar la clave [OK]", TestApp.WithoutExternalDb(() => phone.Do("press Confirmar")));
        Assert.Contains("== CambiarClave", phone.Do("answer OK"));
        Assert.Equal("Admin1!", TestApp.Sql("SELECT password FROM employees WHERE \"user\" = 'admin'"));

        Assert.Contains("== Profile", phone.Do("press Confirmar"));
        Assert.Equal("Nueva1!", TestApp.Sql("SELECT password FROM employees WHERE \"user\" = 'admin'"));
        Assert.Equal("Nueva1!", TestApp.OnUi(() => DBInternal.GetLoggedUserAsync()).Password);
    }

    [Fact]
    public void InformationShowsTheCachedCompanyFetchesItOnRefreshAndCopiesAnItem()
    {
        var phone = TestApp.SignedIn();
        Assert.Contains("item Empresa: Analitico S.A.", phone.Do("open Informacion"));

        // The company changes on the server only. Reopening the page keeps the cached name until a
        // pull fetches the new one and stores it locally.
        TestApp.Sql("UPDATE company SET company = 'Otra S.A.'");
        phone.Do("open Perfil");
        Assert.Contains("item Empresa: Analitico S.A.", phone.Do("open Informacion"));
        Assert.Contains("item Empresa: Otra S.A.", phone.Do("pull"));
        Assert.Equal("Otra S.A.", TestApp.OnUi(() => DBInternal.GetCompanyAsync()).Company);

        phone.Do("doubletap CUIT:");
        Assert.Equal("clipboard: 30-71234567-8", phone.Do("clipboard"));
    }

    [Fact]
    public void FlyoutShowsTitleAndVersionAndAdministracionOnlyToAnAdmin()
    {
        var phone = TestApp.SignedIn();
        string menu = phone.Do("menu");
        Assert.Contains("label: Analitico\nlabel: v.1.0.0\n", menu);
        Assert.Contains("item: Administracion", menu);
        // The admin pages must finish loading on a pull. A plain user never sees Administracion in
        // the menu.
        Assert.Contains("== Administracion", phone.Do("open Administracion"));
        Assert.DoesNotContain("(loading)", phone.Do("pull"));
        Assert.Contains("== Configuration", phone.Do("open Configuracion"));
        Assert.DoesNotContain("(loading)", phone.Do("pull"));

        phone = TestApp.SignedIn("usuario", "Usuario1!");
        Assert.DoesNotContain("Administracion", phone.Do("menu"));
    }

    [Fact]
    public void FooterOpensTheFiveSitesAndBackAndPullActOnTheWebView()
    {
        var phone = TestApp.SignedIn();
        var sites = new Dictionary<string, string>
        {
            ["Veldadex"] = "https://vendor.example",
            ["iGestion"] = "https://management.example",
            ["iCheck"] = "https://attendance.example",
            ["App iCheck"] = "https://app.attendance.example",
            ["iSign"] = "https://people.attendance.example",
        };
        // Each tile opens its site exactly once; up leaves the web view before the next tile.
        foreach (var (tile, address) in sites)
        {
            Assert.Contains($"web: {address} (loaded 1 times)", phone.Do($"tap {tile}"));
            phone.Do("up");
        }

        // The expected counts fix what back and pull do. With no page behind, back reloads the
        // first site. After a visit, two backs show each address once. A pull reloads the page in
        // view.
        phone.Do("tap iSign");
        Assert.Contains("web: https://people.attendance.example (loaded 2 times)", phone.Do("back"));
        phone.Do("visit https://people.attendance.example/page");
        Assert.Contains("web: https://people.attendance.example (loaded 1 times)", phone.Do("back"));
        Assert.Contains("web: https://people.attendance.example/page (loaded 1 times)", phone.Do("back"));
        Assert.Contains("web: https://people.attendance.example/page (loaded 2 times)", phone.Do("pull"));
    }

    [Fact]
    public void LogoutAsksThenUnbindsTheSerialAndClearsTheLocalSession()
    {
        var phone = TestApp.SignedIn();
        phone.Do("menu");
        // No keeps the session on MainPage. Si clears the serial in employees, removes the local
        // user and Apps key, and shows LoginPage.
        Assert.Contains("!! alert \"Logout\": Desea cerrar la sesion? [Si] [No]", phone.Do("tap Cerrar sesion"));
        Assert.Contains("== MainPage", phone.Do("answer No"));

        phone.Do("menu");
        phone.Do("tap Cerrar sesion");
        Assert.Contains("== LoginPage", phone.Do("answer Si"));
        Assert.Equal(DBNull.Value, TestApp.Sql("SELECT serial FROM employees WHERE \"user\" = 'admin'"));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetLoggedUserAsync()));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetKeyAsync(Models.Platforms.Apps)));
    }
}
