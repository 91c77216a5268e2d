namespace Dravelin.Galactica.Server.Common.Security
{
    using Computer = Dravelin.Galactica.Server.Common.Net.Computer;

    /// <summary>
    /// The logins of hosts, kept in the server settings. A host is found by Computer.Equals (its
    /// address), so the hosts are compared one by one rather than hashed.
    /// </summary>
    internal class LoginsCache
    {
        private static readonly LoginsCache current = new LoginsCache();

        internal static LoginsCache Current
        {
            get { return current; }
        }

        /// <summary>
        /// The login of the computer; null when none is kept.
        /// </summary>
        internal Login this[Computer computer]
        {
            get
            {
                lock (this)
                {
                    int index = IndexOf(computer);
                    return index == -1 ? null : ServerSettings.Current.Logins[index];
                }
            }
            set
            {
                lock (this)
                {
                    ServerSettings settings = ServerSettings.Current;
                    int index = IndexOf(computer);
                    if (index == -1)
                    {
                        settings.LoginHosts.Add(computer.Name);
                        settings.Logins.Add(value);
                    }
                    else
                    {
                        settings.Logins[index] = value;
                    }
                    settings.Save();
                }
            }
        }

        private int IndexOf(Computer computer)
        {
            ServerSettings settings = ServerSettings.Current;
            for (int i = 0; i < settings.LoginHosts.Count; i++)
            {
                try
                {
                    if (new Computer(settings.LoginHosts[i]).Equals(computer))
                        return i;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // A host that no longer resolves is not the one asked for.
                }
            }
            return -1;
        }
    }
}
