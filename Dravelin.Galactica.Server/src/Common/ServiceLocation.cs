#region Using Directives


#endregion

namespace Dravelin.Galactica.Server.Common
{
    /// <summary>
    /// Galactica server lives on two physically different locations. Thus we need ot know from where the application will live.
    /// </summary>
    internal enum ServiceLocation
    {
        /// <summary>
        /// Tells whether the server runs on the local machine or on a remote host.
        /// </summary>
        Local,
        Remote
    }
}
