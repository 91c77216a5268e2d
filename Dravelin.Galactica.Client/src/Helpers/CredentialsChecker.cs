#region Using Directives

using System;
using System.Runtime.InteropServices;
using Dravelin.Shared.Utils;

#endregion

namespace Dravelin.Galactica.Client.Helpers
{
    #region Classes

    /// <summary>
    /// Checks a Windows account and its password by logging it on through advapi32, before the
    /// server's service is switched to that account.
    /// </summary>
    internal static class CredentialsChecker
    {
        #region Native

        private const int LogonNetwork = 3;
        private const int LogonProviderDefault = 0;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LogonUser(string userName, string domain, string password,
            int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        #endregion Native

        #region Methods

        /// <summary>
        /// True when the account ("DOMAIN\user", "user@domain" or a local "user") logs on with the
        /// password. Where the system has no such logon (no advapi32), the account cannot be
        /// checked and the answer is false.
        /// </summary>
        public static bool UserExist(string account, string password)
        {
            if (string.IsNullOrEmpty(account))
            {
                return false;
            }

            string domain = ".";
            string userName = account;
            int slash = account.IndexOf('\\');
            if (slash >= 0)
            {
                domain = account.Substring(0, slash);
                userName = account.Substring(slash + 1);
            }
            else if (account.IndexOf('@') >= 0)
            {
                domain = null;
            }

            IntPtr token;
            try
            {
                if (!LogonUser(userName, domain, password, LogonNetwork, LogonProviderDefault, out token))
                {
                    Log.InfoFormat("The account \"{0}\" failed to log on, error {1}", account, Marshal.GetLastWin32Error());
                    return false;
                }
            }
            catch (Exception exc) when (exc is DllNotFoundException || exc is EntryPointNotFoundException)
            {
                Log.Error("Accounts can't be checked on this system", exc);
                return false;
            }

            CloseHandle(token);
            return true;
        }

        #endregion Methods
    }

    #endregion Classes
}
