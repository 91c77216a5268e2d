using System;

namespace Dravelin.Galactica.Server.Common.Security
{
    /// <summary>
    /// Represent the credential of user machine for authorization.
    /// </summary>
    [Serializable]
    class Login
    {
        private string username;        
        private string password;

        /// <summary>
        /// Creates new item
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        public Login(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        public Login()
            : this(null, null)
        {
        }

        /// <summary>
        /// Username
        /// </summary>
        public string Username
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// Password
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
