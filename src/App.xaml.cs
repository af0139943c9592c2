using Analitico.Constants;
using Analitico.Extensions;
using Analitico.Helpers;
using Analitico.Models;
using Analitico.Views.Login;
using Analitico.Views.Site;
using SQLite;
using ValueTuple = System.ValueTuple;

namespace Analitico;

/// <summary>
/// Application
/// </summary>
public partial class App : Application
{
	/// <summary>
	/// Constructs a new managemnet app.
	/// </summary>
	public App()
	{
		// init
		InitializeComponent();

		// set main page, this is the app's entry page
		MainPage = new LoginPage();

		// app culture etc.
		SetupRegionalSettings();
	}

	/// <summary>
	/// Sets tip and language
	/// https://github.com/xamarin/Microsoft.Maui.Essentials/issues/838
	/// </summary>
	private static void SetupRegionalSettings()
	{
		// A culture failure is logged and swallowed so app startup continues with the default
		// culture.
		try
		{
			var ci = AppConstants.GetCultureInfo();
			System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;


		}
		catch (Exception e)
		{
			Log.WriteLog($"{nameof(SetupRegionalSettings)}: '{e.Message}'", shouldWriteLocal: true, shouldWriteIO: true);
		}
	}

	/// <summary>
	/// Get app's current instance.
	/// </summary>
	/// <returns>App</returns>
	internal static App GetMain() => (App)Current;

	/// <summary>
	/// Instancia de la db local que guarda solo info del dispositivo (push tokens, etc.).
	/// </summary>
	private SQLiteAsyncConnection localDatabase;
	internal static SQLiteAsyncConnection GetLocalDB() => App.GetMain().localDatabase;

	/// <summary>
	/// Inicializamos la base de datos local de android
	/// </summary>
	internal static async Task InitLocalDB()
	{
		// Until this finishes, GetLocalDB returns null, so it must run before anything reads the
		// local database.
		var connection = await DBInternal.InitLocalDB();
		App.GetMain().localDatabase = connection;
	}

	/// <summary>
	/// Sets up the current page to the logInPage.
	/// Setups the current page to AppShell.
	/// </summary>
	/// <param name="toLogin">True, to go to login page. False, to go to app.</param>
	internal static void ChangeMainPage(bool toLogin)
	{
		// Each switch builds a new page, so state in the previous LoginPage or AppShell is not
		// kept.
		if (toLogin)
			GetMain().MainPage = new LoginPage();
		else
			GetMain().MainPage = new AppShell();
	}

	/// <summary>
	/// Logs a user in (password and client already encrypted)
	/// </summary>
	/// <param name="user">User</param>
	/// <param name="password">Password</param>
	/// <returns>Tuple indicating if log in and if not , why not and a boolean indicating if the error is about the server connection or not</returns>
	internal static async Task<(Users usuario, string returnedMessage, bool serverSaidConnectionWorked)> Login(string user, string password)
	{

		//
		// Validation
		//

		if (string.IsNullOrEmpty(user))
		{
			Log.WriteLog($"{nameof(Login)}: 'user vacio'", shouldWriteLocal: false, shouldWriteIO: true);
			return (usuario: null, returnedMessage: "Debe proporcionar un usuario", serverSaidConnectionWorked: true);
		}
		if (string.IsNullOrEmpty(password))
		{
			Log.WriteLog($"{nameof(Login)}: 'password vacia'", shouldWriteLocal: false, shouldWriteIO: true);
			return (usuario: null, returnedMessage: "Debe proporcionar una clave", serverSaidConnectionWorked: true);
		}

		// Both values go to the remote query as given; the caller is expected to have encrypted
		// them already, so plain text here would never match a row.
		var listOfUsuarios = await DBExternal.ExecuteReader<List<Users>>(DBQuery.External.SelectUsuario(user, password));

		// A null list means the query itself failed, so this is the only validation branch that
		// reports the connection as not working.
		if (listOfUsuarios == null)
		{
			Log.WriteLog($"{nameof(Login)}: 'listOfUsuarios es null'", shouldWriteLocal: false, shouldWriteIO: true);
			return (usuario: null, returnedMessage: "No se pudo conectar con la api", serverSaidConnectionWorked: false);
		}
		if (listOfUsuarios.Count == 0)
		{
			Log.WriteLog($"{nameof(Login)}: 'listOfUsuarios no tiene registros'", shouldWriteLocal: false, shouldWriteIO: true);
			return (usuario: null, returnedMessage: "Datos invalidos", serverSaidConnectionWorked: true);
		}
		// More than one row for the same credentials is treated as ambiguous identity and rejected
		// rather than picking one.
		if (listOfUsuarios.Count != 1)
		{
			Log.WriteLog($"{nameof(Login)}: 'listOfUsuarios tiene {listOfUsuarios.Count} registros'", shouldWriteLocal: false, shouldWriteIO: true);
			return (usuario: null, returnedMessage: "No se pudo validar la identidad", serverSaidConnectionWorked: true);
		}
		var retrievedUser = listOfUsuarios.First();

		var serialDb = await DBInternal.GetDeviceSerialAsync();
		// Without a stored serial, a fresh token is built from the current date and time; it only
		// matches a bound account if it is saved before the next login.
		var currentSerial = serialDb ?? DateTimeConstants.currentArgentinianDateTime().ToTokenString();

		// An empty serial on the account means no device is bound yet, so this device claims it.
		if (string.IsNullOrEmpty(retrievedUser.Serial))
		{
			Log.WriteLog($"{nameof(Login)}: 'Va a vincular serial'", shouldWriteLocal: false, shouldWriteIO: true);
			//tenemos que vincular serial
			var currentDateTime = DateTimeConstants.currentArgentinianDateTime();
			var thisDevice = Maui.GetDeviceName();
			var deviceManufacturer = Maui.GetDeviceManufacturer();
			var deviceModel = Maui.GetDeviceModel();
			var deviceVersion = Maui.GetDeviceVersion();
			var deviceType = Maui.GetDeviceType();

			// Example: name "Pixel", manufacturer "Google", type "Physical", model "P7", version
			// "14" gives "Pixel.Google.Physical.P7.14".
			var device = thisDevice + "." + deviceManufacturer + "." + deviceType + "." + deviceModel + "." + deviceVersion;
			// If the remote update fails, login is refused so the account stays unbound instead of
			// trusting a serial the server never stored.
			var update = await DBExternal.ExecuteCommand(DBQuery.External.UpdateSerial(retrievedUser.Id, currentSerial, device));
			if (update == false)
			{
				Log.WriteLog($"{nameof(Login)}: 'No vinculo serial'", shouldWriteLocal: false, shouldWriteIO: true);
				return (usuario: null, returnedMessage: "No pudimos vincular el dispositivo", serverSaidConnectionWorked: false);
			}
			Log.WriteLog($"{nameof(Login)}: 'Vinculo serial'", shouldWriteLocal: false, shouldWriteIO: true);
			//en angular esta error handling, pero aca interno dejamos asi nomás.

			retrievedUser.Serial = currentSerial;
			retrievedUser.Device = device;
			retrievedUser.Updated = currentDateTime;
			retrievedUser.Linked = currentDateTime;
			retrievedUser.Checked = currentDateTime;
		}
		else
		{
			//compara serial
			if (retrievedUser.Serial != currentSerial)
			{
				Log.WriteLog($"{nameof(Login)}: 'Serial invalido, en db es [{retrievedUser.Serial}], local es [{currentSerial}]'", shouldWriteLocal: false, shouldWriteIO: true);
				return (usuario: null, returnedMessage: "Serial Invalido", serverSaidConnectionWorked: true);
			}
			var currentDateTime = DateTimeConstants.currentArgentinianDateTime();
			// The result of this update is only logged; a failure here does not block login.
			var update = await DBExternal.ExecuteCommand(DBQuery.External.UpdateChecked(retrievedUser.Id));
			Log.WriteLog($"{nameof(Login)}: 'Al updatear checked en db: {update}'", shouldWriteLocal: false, shouldWriteIO: true);
			//en angular esta error handling, pero aca interno dejamos asi nomás.
		}


		// On success the flag is false, so callers must check the user first and read the flag
		// only when the user is null.
		return (usuario: retrievedUser, returnedMessage: null, serverSaidConnectionWorked: false);
	}
}
