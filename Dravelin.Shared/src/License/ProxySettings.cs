using System;

namespace Dravelin.Shared.License
{
    /// <summary>
    /// Proxy used to reach the activation service; Password is kept encrypted by PasswordCryptographer.
    /// </summary>
    [Serializable]
    public class ProxySettings
    {
        public string Host;
        public int Port;
        public string Username;
        public string Password;
    }

    /// <summary>
    /// Builds the web proxy of the activation request.
    /// </summary>
    public static class ProxyBuider
    {
        /// <summary>
        /// No settings keep the system's default proxy.
        /// </summary>
        public static System.Net.IWebProxy GetProxy(ProxySettings proxySettings)
        {
            if (proxySettings == null)
                return System.Net.WebRequest.DefaultWebProxy;

            System.Net.WebProxy proxy = new System.Net.WebProxy(proxySettings.Host, proxySettings.Port);
            if (!string.IsNullOrEmpty(proxySettings.Username))
            {
                string password = string.IsNullOrEmpty(proxySettings.Password) ? string.Empty :
                    Utils.PasswordCryptographer.DecryptPassword(proxySettings.Password);
                proxy.Credentials = new System.Net.NetworkCredential(proxySettings.Username, password);
            }
            return proxy;
        }
    }

    /// <summary>
    /// Version of the activation protocol spoken with the activation service.
    /// </summary>
    public static class ActivationProtocolVersion
    {
        public const short Current = 2;
    }
}
