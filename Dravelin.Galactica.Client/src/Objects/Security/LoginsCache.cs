using System.Collections.Generic;

namespace Dravelin.Galactica.Client.Objects.Security
{
    using Computer = Dravelin.Galactica.Client.Objects.Net.Computer;

    /// <summary>
    /// The logins of hosts known to this client while it runs. A host is found by
    /// Computer.Equals (its address), so the hosts are compared one by one rather than hashed.
    /// </summary>
    internal class LoginsCache
    {
        private static readonly LoginsCache current = new LoginsCache();

        private readonly List<KeyValuePair<Computer, Login>> logins = new List<KeyValuePair<Computer, Login>>();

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
                lock (logins)
                {
                    int index = logins.FindIndex(delegate(KeyValuePair<Computer, Login> entry) { return entry.Key.Equals(computer); });
                    return index == -1 ? null : logins[index].Value;
                }
            }
            set
            {
                lock (logins)
                {
                    logins.RemoveAll(delegate(KeyValuePair<Computer, Login> entry) { return entry.Key.Equals(computer); });
                    logins.Add(new KeyValuePair<Computer, Login>(computer, value));
                }
            }
        }
    }
}
