namespace Dravelin.Galactica.Server.Common.Computer
{
    /// <summary>
    /// Operating systems which are handled by Galactica server
    /// </summary>
    internal enum OsVersion
    {
        Unknown = 0,
        /// <summary>
        /// Win2K and WinXP take the implicit values 1 and 2; Win2K3 is explicitly 4.
        /// </summary>
        [LatestSp(4)]
        Win2K,
        [LatestSp(2)]
        WinXP,
        [LatestSp(1)]
        Win2K3 = 4
    }
}
