/*
 * Starts the app fresh or with its stored data and checks the login page, the rules of App.Login,
 * the five-minute session upkeep, the log file and the local database's one-row rules. Screens are
 * driven with phone commands. Server rows are read or changed through TestApp.Sql, and app helpers
 * are called through TestApp.OnUi.
 */
using Analitico.Helpers;

namespace Analitico.Tests;

/// <summary>
/// Start, login and session upkeep (jobs 1, 2 and 11), and the rules of App.Login.
/// </summary>
public class StartTests
{
    [Fact]
    public void StartShowsLoginAndWithAStoredUserGoesStraightToTheShell()
    {
        var phone = TestApp.Start();
        string screen = phone.Screen();
        Assert.Contains("== LoginPage", screen);
        Assert.Contains("entry Usuario:", screen);

        TestApp.SignedIn();
        // A start with fresh set to false keeps the stored user, so the app skips login.
        Assert.Contains("== MainPage", TestApp.Start(fresh: false).Screen());
    }

    [Fact]
    public void LoginRefocusesEmptyFieldsAlertsInvalidDataAndFirstLoginBindsTheSerial()
    {
        var phone = TestApp.Start();
        // An empty field gets the focus back instead of an alert. Enter on the user field moves
        // the focus to the password.
        Assert.Contains("entry Usuario:   [focus]", phone.Do("press Ingresar"));
        phone.Do("type txtUser admin");
        Assert.Contains("entry Clave:   [focus]", phone.Do("enter txtUser"));

        phone.Do("type txtPassword wrong");
        Assert.Contains("!! alert \"Al validar login\": Datos invalidos [OK]", phone.Do("press Ingresar"));
        Assert.Contains("button: Ingresar", phone.Do("answer OK"));

        phone.Do("type txtPassword Admin1!");
        // The first successful login writes the device serial, and a device name starting with the
        // machine name, into the employee row, and keeps the user locally.
        Assert.Contains("== MainPage", phone.Do("press Ingresar"));
        string serial = Helpers.Platform.GetDeviceSerial();
        Assert.Equal(serial, TestApp.Sql("SELECT serial FROM employees WHERE \"user\" = 'admin'"));
        Assert.StartsWith(Environment.MachineName + ".Host.", (string)TestApp.Sql("SELECT device FROM employees WHERE \"user\" = 'admin'"));
        Assert.Equal("admin", TestApp.OnUi(() => DBInternal.GetLoggedUserAsync()).User);
    }

    [Fact]
    public void LoginAlertsWhenTheSerialDoesNotMatchOrTheDatabaseIsDown()
    {
        var phone = TestApp.Start();
        // A serial bound to another device blocks the login. With the external database away, the
        // login reports that the API is unreachable.
        TestApp.Sql("UPDATE employees SET serial = 'another-device' WHERE \"user\" = 'admin'");
        phone.Do("type txtUser admin");
        phone.Do("type txtPassword Admin1!");
        Assert.Contains("Serial Invalido", phone.Do("press Ingresar"));
        phone.Do("answer OK");

        Assert.Contains("No se pudo conectar con la api", TestApp.WithoutExternalDb(() => phone.Do("press Ingresar")));
        Assert.Contains("button: Ingresar", phone.Do("answer OK"));
    }

    [Fact]
    public void LoginRefusesEmptyValuesAndAmbiguousRows()
    {
        TestApp.Start();
        Assert.Equal("Debe proporcionar un usuario", TestApp.OnUi(() => App.Login("", "x")).returnedMessage);
        Assert.Equal("Debe proporcionar una clave", TestApp.OnUi(() => App.Login("admin", null)).returnedMessage);

        // An uppercase copy of admin with the same password makes two rows match, and the login
        // returns no user instead of picking one.
        TestApp.Sql("INSERT INTO employees (\"user\", password, type) VALUES ('ADMIN', 'Admin1!', 1)");
        var (user, message, _) = TestApp.OnUi(() => App.Login("admin", "Admin1!"));
        Assert.Null(user);
        Assert.Equal("No se pudo validar la identidad", message);
    }

    [Fact]
    public void SessionUpkeepLogsInAgainEveryFiveMinutesAndReturnsToLoginWhenRefused()
    {
        var phone = TestApp.SignedIn();
        TestApp.Sql("UPDATE employees SET checked = NULL WHERE \"user\" = 'admin'");
        // Each wait of five runs the upkeep login. The first sets checked again and stays on
        // MainPage. After the serial changes, the login is refused, the local user is cleared and
        // LoginPage returns.
        Assert.Contains("== MainPage", phone.Do("wait 5"));
        Assert.NotEqual(DBNull.Value, TestApp.Sql("SELECT checked FROM employees WHERE \"user\" = 'admin'"));

        TestApp.Sql("UPDATE employees SET serial = 'another-device' WHERE \"user\" = 'admin'");
        Assert.Contains("== LoginPage", phone.Do("wait 5"));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetLoggedUserAsync()));
    }

    [Fact]
    public void LogsAreWrittenUnderTheLocalApplicationDataFolder()
    {
        TestApp.Start();
        var now = Constants.DateTimeConstants.currentArgentinianDateTime();
        // The path comes from the current time: one folder per day and one file per hour.
        string file = Path.Combine(TestApp.DataHome, "LDE", now.ToString("yyyyMMdd"), $"LDE_{now:yyyyMMddHH}.mlde");
        Assert.Contains("InitLocalDB: 'Conecto Database'", System.IO.File.ReadAllText(file));
    }
}

/// <summary>
/// The local database keeps one signed-in user, one company and one serial: duplicates are wiped,
/// and a wipe that removes every row reports success.
/// </summary>
public class LocalDatabaseTests
{
    [Fact]
    public void OneUserAndOneCompanyAreKeptDuplicatesAreWipedAndWipesReportSuccess()
    {
        TestApp.Start();
        // A second SetUserAsync replaces the first, and the stored time comes back three hours
        // earlier.
        var created = new DateTime(2026, 1, 1, 15, 0, 0);
        TestApp.OnUi(() => DBInternal.SetUserAsync(new Models.Users { Id = 1, User = "uno", Created = created, Updated = created }));
        TestApp.OnUi(() => DBInternal.SetUserAsync(new Models.Users { Id = 2, User = "dos", Created = created, Updated = created }));
        var user = TestApp.OnUi(() => DBInternal.GetLoggedUserAsync());
        Assert.Equal("dos", user.User);
        Assert.Equal(created.AddHours(-3), user.Created);

        // Inserting a row past the helper leaves two users. The next read returns null and empties
        // the table, and companies follow the same rule.
        TestApp.OnUi(() => App.GetLocalDB().InsertAsync(new Models.Users { Id = 3, User = "tres" }));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetLoggedUserAsync()));
        Assert.Empty(TestApp.OnUi(() => App.GetLocalDB().Table<Models.Users>().ToListAsync()));

        TestApp.OnUi(() => DBInternal.SetCompanyAsync(new Models.Companies { Id = 1, Company = "Una" }));
        Assert.Equal("Una", TestApp.OnUi(() => DBInternal.GetCompanyAsync()).Company);
        TestApp.OnUi(() => App.GetLocalDB().InsertAsync(new Models.Companies { Id = 2, Company = "Otra" }));
        Assert.Null(TestApp.OnUi(() => DBInternal.GetCompanyAsync()));
        Assert.Empty(TestApp.OnUi(() => App.GetLocalDB().Table<Models.Companies>().ToListAsync()));

        // Each delete helper reports true once every row is gone, even when it removes two serial
        // rows at once.
        TestApp.OnUi(() => DBInternal.SetUserAsync(new Models.Users { Id = 4, User = "cuatro" }));
        Assert.True(TestApp.OnUi(() => DBInternal.DeleteUsersAsync()));
        TestApp.OnUi(() => DBInternal.SetCompanyAsync(new Models.Companies { Id = 3, Company = "Tercera" }));
        Assert.True(TestApp.OnUi(() => DBInternal.DeleteCompaniesAsync()));
        TestApp.OnUi(() => App.GetLocalDB().InsertAllAsync(new[] { new Models.Serial { Id = 1 }, new Models.Serial { Id = 2 } }));
        Assert.True(TestApp.OnUi(() => DBInternal.DeleteDeviceSerialAsync()));
        Assert.Empty(TestApp.OnUi(() => App.GetLocalDB().Table<Models.Serial>().ToListAsync()));
    }
}
