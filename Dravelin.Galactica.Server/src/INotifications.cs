/*
 * Interface for configuring e-mail notifications on failed and successful runs, and for changing
 * the service account password.
 */
#region Using Directives

using Dravelin.Galactica.Server.Common;

#endregion

namespace Dravelin.Galactica.Server
{
    public interface INotifications
    {
        void SetSettings(string eMailTo, bool failedNotifications, string failedSubject, bool successNotifications,
                             string successSubject, string accountName);

        bool ChangeServiceAccount(string password);
    }
}
