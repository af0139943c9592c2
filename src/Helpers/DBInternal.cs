/*
 * Keeps the app's local SQLite state (a signed-in user, a device serial, per-platform keys and a
 * company) and provides read, write and delete operations over it. InitLocalDB opens the
 * connection and creates the four tables. The other methods take their connection from
 * App.GetLocalDB and rely on those tables existing. Each internal method hands a private worker to
 * a RetryHandler's ExecuteTask, building a default handler when the caller passes none. Users and
 * companies are kept to one row on read: finding several deletes them all and yields null. Several
 * serials are replaced by one new row.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Analitico.Constants;
using Analitico.Models;

namespace Analitico.Helpers;

internal static class DBInternal
{
    /// <summary>
    /// Opens the local database and creates its tables
    /// </summary>
    /// <returns></returns>
    internal static async Task<SQLiteAsyncConnection> InitLocalDB()
    {
        Log.WriteLog("InitLocalDB: 'Iniciando Database'");
        var databasePath = AppConstants.internal_db_path;
        var flags = AppConstants.internal_db_flags;
        // The third argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime columns are
        // stored as tick counts; this connection object is what the method returns to its caller.
        SQLiteAsyncConnection database = new(databasePath, flags, true);
        Log.WriteLog("InitLocalDB: 'Conecto Database'");
        Log.WriteLog("InitLocalDB: 'Creando Database'");
        // CreateTableAsync creates the table when it is missing, or adds new columns when it
        // already exists; its Created or Migrated result is only logged, never checked.
        var usersResult = await database.CreateTableAsync<Users>();
        Log.WriteLog($"{nameof(InitLocalDB)}: 'Al crear \"{nameof(Users)}\", resultado \"{usersResult}\"'");
        var serialResult = await database.CreateTableAsync<Serial>();
        Log.WriteLog($"{nameof(InitLocalDB)}: 'Al crear \"{nameof(Serial)}\", resultado \"{serialResult}\"'");
        var keysResult = await database.CreateTableAsync<Models.Keys>();
        Log.WriteLog($"{nameof(InitLocalDB)}: 'Al crear \"{nameof(Keys)}\", resultado \"{keysResult}\"'");
        var companiesResult = await database.CreateTableAsync<Companies>();
        Log.WriteLog($"{nameof(InitLocalDB)}: 'Al crear \"{nameof(Companies)}\", resultado \"{companiesResult}\"'");
        Log.WriteLog("InitLocalDB: 'Creo Database'");
        return database;
    }



    /// <summary>
    /// Returns local users
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    private static async Task<List<Users>> GetUsersAsync(RetryHandler retryHandler = null)
    {
        // The lambda defers GetUsers, so the handler rather than this method starts the read.
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetUsers();
        });
    }

    private static async Task<List<Users>> GetUsers()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("GetUsers: 'Buscando Usuarios'");
        // Reads the whole Users table; sqlite-net returns an empty list, not null, when there are
        // no rows.
        var lstUsers = await database.Table<Users>().ToListAsync();
        Log.WriteLog($"GetUsers: 'Trajo {lstUsers.Count} Usuarios'");
        return lstUsers;
    }

    /// <summary>
    /// Returns the locally logged user
    /// and returns only Users objects, if not, returns null
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<Users> GetLoggedUserAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetLoggedUser();
        });
    }

    /// <summary>
    /// Returns the locally logged user
    /// and returns only Users objects, if not, returns null
    /// </summary>
    /// <returns></returns>
    private static async Task<Users> GetLoggedUser()
    {
        // Goes through GetUsersAsync, which builds its own default RetryHandler, so the read runs
        // under a second handler inside the one from GetLoggedUserAsync.
        var users = await GetUsersAsync();
        if (users == null || users.Count == 0)
        {
            Log.WriteLog($"GetLoggedUser: 'No hay usuario logeado'", true);
            return null;
        }

        // More than one stored user is treated as an invalid state: all rows are deleted and null
        // is returned, the same result as when no user is saved. Example: two rows found,
        // DeleteUsersAsync removes both, and the caller gets null.
        if (users.Count > 1)
        {
            Log.WriteLog("GetLoggedUser: 'Limpiando Usuario por multiples ingresos'", true);
            var deleteConf = await DeleteUsersAsync();
            Log.WriteLog($"GetLoggedUser: 'Al limpiar Usuarios: {deleteConf}'", true);
            return null;
        }

        var user = users.First();

        // Shifts each timestamp back three hours on the returned object only; nothing is written
        // back, so the stored row keeps its values and each call shifts a freshly read copy once.
        // Example: Created read as 15:00 is returned as 12:00.
        user.Created = user.Created.AddHours(-3);
        user.Updated = user.Updated.AddHours(-3);

        // Linked and Checked are nullable; the null-conditional call leaves a null value null
        // instead of throwing.
        user.Linked = user.Linked?.AddHours(-3);
        user.Checked = user.Checked?.AddHours(-3);

        Log.WriteLog($"GetLoggedUser: 'Tiene un usuario logeado: \"{user.User}\"'", true);
        return user;
    }

    /// <summary>
    /// Sets the new user
    /// after erasing the old ones
    /// </summary>
    /// <param name="item"></param>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> SetUserAsync(Users item, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return SetUser(item);
        });
    }

    private static async Task<bool> SetUser(Users item)
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        // Clearing first keeps the table at a single user, so GetLoggedUser will not discard the
        // new row; the delete result is ignored, so the insert runs even if some delete affected
        // no row.
        await DeleteUsersAsync();
        Log.WriteLog($"SetUser: 'Creando \"{item.User}\"'");
        int conf = await database.InsertAsync(item);
        Log.WriteLog($"SetUser: 'Creo {conf} registros'");
        // True only when exactly one row was inserted.
        return conf == 1;
    }

    /// <summary>
    /// Deletes all saved users
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> DeleteUsersAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return DeleteUsers();
        });
    }

    private static async Task<bool> DeleteUsers()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("DeleteUsers: 'Eliminando Usuarios'");
        // Lists the rows through GetUsersAsync, adding another default RetryHandler, and then
        // deletes them one at a time by primary key.
        List<Users> lstUsers = await GetUsersAsync();
        // GetUsers returns an empty list rather than null, so an empty table falls through to the
        // loop and returns true from the end.
        if (lstUsers == null) { Log.WriteLog("DeleteUsers: 'No hay usuarios para eliminar'"); return true; }

        int qErrores = 0;
        foreach (Users item in lstUsers)
        {
            Log.WriteLog($"DeleteUsers: 'Eliminando \"{item.User}\"'");
            int conf = await database.DeleteAsync(item);
            Log.WriteLog($"DeleteUsers: 'Elimino {conf} registros'");
            // Counts each delete that affected no row. Example: three users where one DeleteAsync
            // returns 0 leave qErrores at 1.
            qErrores += conf == 0 ? 1 : 0;
        }

        // The result is true when every row was removed, and false when at least one delete
        // affected no rows.
        bool ret = qErrores == 0;
        if (!ret) Log.WriteLog($"DeleteUsers: 'Hubo {qErrores} errores al eliminar'", true);

        return ret;
    }

    /// <summary>
    /// Returns the local device serial
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<string> GetDeviceSerialAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetDeviceSerial();
        });
    }

    private static async Task<string> GetDeviceSerial()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("GetDeviceSerial: 'Buscando Serial'");
        // Reads every stored serial; only an exact count of one is taken as valid and returned
        // unchanged.
        List<Serial> lstSerialNumber = await database.Table<Serial>().ToListAsync();
        Log.WriteLog($"GetDeviceSerial: 'Trajo {lstSerialNumber.Count} Seriales'");
        if (lstSerialNumber.Count == 1)
        {
            string deviceSerial = lstSerialNumber.First().DeviceSerial;
            Log.WriteLog($"GetDeviceSerial: 'Devolviendo Serial \"{deviceSerial}\"'");
            return deviceSerial;
        }

        // Reached with zero rows or with several. DeleteDeviceSerialAsync removes rows only when
        // more than one exists. With zero rows nothing is deleted; with two rows both are removed
        // before the single new row below is inserted.
        await DeleteDeviceSerialAsync();

        // The new row takes its serial from Platform.GetDeviceSerial and its creation time from
        // DateTimeConstants.currentArgentinianDateTime; Id is set to 0 explicitly.
        Serial serialObject = new()
        {
            Id = 0,
            DeviceSerial = Platform.GetDeviceSerial(),
            Created = DateTimeConstants.currentArgentinianDateTime()
        };

        Log.WriteLog($"GetDeviceSerial: 'Creando \"{serialObject}\"'");
        int conf = await database.InsertAsync(serialObject);
        Log.WriteLog($"GetDeviceSerial: 'Creo {conf} registros'");

        // The serial is returned whatever the insert count, since conf is only logged.
        return serialObject.DeviceSerial;
    }

    /// <summary>
    /// Deletes saved device serials when there is more than one
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> DeleteDeviceSerialAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return DeleteDeviceSerial();
        });
    }

    private static async Task<bool> DeleteDeviceSerial()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("DeleteDeviceSerial: 'Eliminando Seriales'");
        var lstDeviceSerials = await database.Table<Serial>().ToListAsync();

        // Zero or one row returns true without touching the table, so a lone serial is never
        // removed here. Two or more rows are all deleted, not all but one; GetDeviceSerial then
        // inserts the replacement.
        if (lstDeviceSerials.Count > 1)
        {
            Log.WriteLog($"DeleteDeviceSerial: 'Hay {lstDeviceSerials.Count} seriales para eliminar'", true);
            int qErrores = 0;
            foreach (Serial item in lstDeviceSerials)
            {
                Log.WriteLog($"DeleteDeviceSerial: 'Eliminando \"{item}\"'");
                int conf = await database.DeleteAsync(item);
                Log.WriteLog($"DeleteDeviceSerial: 'Elimino {conf} registros'");
                qErrores += conf == 0 ? 1 : 0;
            }
            // True when every delete removed a row; any zero result makes it false.
            bool ret = qErrores == 0;
            if (!ret) Log.WriteLog($"DeleteDeviceSerial: 'Hubo {qErrores} errores al eliminar'", true);
            return ret;
        }
        return true;
    }

    /// <summary>
    /// Returns the local key of a platform
    /// </summary>
    /// <param name="platform"></param>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<string> GetKeyAsync(Platforms platform, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetKey(platform);
        });
    }

    /// <summary>
    /// Returns the local key of a platform
    /// </summary>
    /// <param name="platform"></param>
    /// <returns></returns>
    private static async Task<string> GetKey(Platforms platform)
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog($"GetKey: 'Buscando Keys para {platform}'");
        // sqlite-net translates the Where into SQL, so only rows for the requested platform are
        // loaded.
        var lstKeys = await database.Table<Models.Keys>().Where(key => key.Platforms == platform).ToListAsync();
        Log.WriteLog($"GetKey: 'Trajo {lstKeys.Count} Keys'");
        // With several keys for one platform, the first row returned wins, as the query has no
        // ordering; no match yields null.
        if (lstKeys.Any())
        {
            var key = lstKeys.First().Key;
            Log.WriteLog("GetKey: 'Devolviendo Key'");
            return key;
        }
        else return null;
    }

    /// <summary>
    /// Sets the new key
    /// </summary>
    /// <param name="item"></param>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> SetKeyAsync(Models.Keys item, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return SetKey(item);
        });
    }

    private static async Task<bool> SetKey(Models.Keys item)
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog($"SetKey: 'Creando key para \"{item.Platforms}\"'");
        // Inserts without removing earlier keys for the same platform, so several can build up;
        // removing them is left to DeleteKeysAsync.
        int conf = await database.InsertAsync(item);
        Log.WriteLog($"SetKey: 'Creo {conf} registros'");
        // True only when exactly one row was inserted.
        return conf == 1;
    }

    /// <summary>
    /// Deletes local keys
    /// </summary>
    /// <param name="platform">If null it deletes all keys.</param>
    /// <param name="forcesRefresh"></param>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> DeleteKeysAsync(Platforms? platform, bool forcesRefresh, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return DeleteKeys(platform, forcesRefresh);
        });
    }

    private static async Task<bool> DeleteKeys(Platforms? platform, bool forcesRefresh)
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("DeleteKeys: 'Eliminando claves'");
        // Starts from the whole Keys table; each condition below narrows the query before it runs.
        var query = database.Table<Models.Keys>();
        // A null platform skips this filter, so keys of every platform are candidates.
        if (platform != null)
            query = query.Where(key => key.Platforms == platform);
        // Without a forced refresh only expired keys go. Example: a key valid until 10:00 is
        // deleted at 11:00, while one valid until 12:00 is kept. With forcesRefresh true, every
        // key matching the platform filter is deleted whatever its Valid.
        if (!forcesRefresh)
        {
            // Taken into a local before the lambda, so the translated query compares against one
            // fixed time.
            DateTime currentDateTime = DateTimeConstants.currentArgentinianDateTime();
            query = query.Where(key => key.Valid < currentDateTime);
        }
        var lstKeys = await query.ToListAsync();

        // When nothing matches, the loop is empty and the method returns true.
        int qErrores = 0;
        foreach (Models.Keys item in lstKeys)
        {
            Log.WriteLog($"DeleteKeys: 'Eliminando \"{item.Platforms}\"'");
            int conf = await database.DeleteAsync(item);
            Log.WriteLog($"DeleteKeys: 'Elimino {conf} registros'");
            qErrores += conf == 0 ? 1 : 0;
        }

        bool ret = qErrores == 0;
        if (!ret) Log.WriteLog($"DeleteKeys: 'Hubo {qErrores} errores al eliminar'", true);

        return ret;
    }

    /// <summary>
    /// Returns local companies
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    private static async Task<List<Companies>> GetCompaniesAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetCompanies();
        });
    }

    private static async Task<List<Companies>> GetCompanies()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("GetCompanies: 'Buscando Empresas'");
        // As with users, an empty table yields an empty list rather than null.
        var lstCompanies = await database.Table<Companies>().ToListAsync();
        Log.WriteLog($"GetCompanies: 'Trajo {lstCompanies.Count} Empresas'");
        return lstCompanies;
    }

    /// <summary>
    /// Returns local company
    /// and returns only Companies objects, if not, returns null
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<Companies> GetCompanyAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return GetCompany();
        });
    }

    /// <summary>
    /// Returns local company
    /// and returns only Companies objects, if not, returns null
    /// </summary>
    /// <returns></returns> 
    private static async Task<Companies> GetCompany()
    {
        // Goes through GetCompaniesAsync, which adds another default RetryHandler inside the one
        // from GetCompanyAsync.
        var lstCompanies = await GetCompaniesAsync();
        if (lstCompanies == null || lstCompanies.Count == 0)
        {
            Log.WriteLog($"GetCompany: 'No hay empresa guardada'", true);
            return null;
        }

        // Several stored companies are all deleted and null is returned, as in GetLoggedUser;
        // unlike users, no timestamps are shifted for companies.
        if (lstCompanies.Count > 1)
        {
            Log.WriteLog("GetCompany: 'Limpiando Empresa por multiples ingresos'", true);
            var deleteConf = await DeleteCompaniesAsync();
            Log.WriteLog($"GetCompany: 'Al limpiar Empresas: {deleteConf}'", true);
            return null;
        }
        var company = lstCompanies.First();
        Log.WriteLog($"GetCompany: 'Tiene una empresa guardada: \"{company.Company}\"'", true);
        return company;
    }

    /// <summary>
    /// Sets the new company
    /// after erasing the old one
    /// </summary>
    /// <param name="item"></param>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> SetCompanyAsync(Companies item, RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return SetCompany(item);
        });
    }

    private static async Task<bool> SetCompany(Companies item)
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        // As in SetUser, the table is cleared first to keep a single row, and the delete result is
        // ignored.
        await DeleteCompaniesAsync();
        Log.WriteLog($"SetCompany: 'Creando \"{item.Company}\"'");
        int conf = await database.InsertAsync(item);
        Log.WriteLog($"SetCompany: 'Creo {conf} registros'");
        // True only when exactly one row was inserted.
        return conf == 1;
    }

    /// <summary>
    /// Deletes all saved companies
    /// </summary>
    /// <param name="retryHandler"></param>
    /// <returns></returns>
    internal static async Task<bool> DeleteCompaniesAsync(RetryHandler retryHandler = null)
    {
        retryHandler ??= new RetryHandler();
        return await retryHandler.ExecuteTask(() =>
        {
            return DeleteCompanies();
        });
    }

    private static async Task<bool> DeleteCompanies()
    {
        SQLiteAsyncConnection database = App.GetLocalDB();
        Log.WriteLog("DeleteCompanies: 'Eliminando Empresas'");
        var lstCompanies = await GetCompaniesAsync();
        // This branch is not reached when GetCompanies returns an empty list; the empty loop
        // returns true as well.
        if(lstCompanies == null) { Log.WriteLog("DeleteCompanies: 'No hay empresas para eliminar'"); return true; }
        int qErrores = 0;
        foreach (Companies item in lstCompanies)
        {
            Log.WriteLog($"DeleteCompanies: 'Eliminando \"{item.Company}\"'");
            // Deletes by primary key; each zero result adds one error and makes the method return
            // false.
            int conf = await database.DeleteAsync(item);
            Log.WriteLog($"DeleteCompanies: 'Elimino {conf} registros'");
            qErrores += conf == 0 ? 1 : 0;
        }

        bool ret = qErrores == 0;
        if (!ret) Log.WriteLog($"DeleteCompanies: 'Hubo {qErrores} errores al eliminar'", true);

        return ret;
    }
}
