/*
 * Checks a MAUI permission and requests it only when it is not already granted, returning the
 * final status.
 */
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;

namespace Analitico.Helpers
{
    public static class Permission
    {
        /// <summary>
        /// Any exception is logged and reported as Unknown rather than thrown, so callers receive a
        /// status in every case.
        /// </summary>
        internal static async Task<PermissionStatus> CheckPermission<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<TPermission>();
                }
                return status;
            }
            catch (Exception e)
            {
                Log.WriteLog("CheckPermission: '" + e.Message + "'", true, true);
                return PermissionStatus.Unknown;
            }
        }
    }
}
