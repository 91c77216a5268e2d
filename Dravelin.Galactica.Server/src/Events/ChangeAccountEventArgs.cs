/*
 * Event data carrying a user name and password, set once in the constructor and exposed read-only.
 */
using System;

namespace Dravelin.Galactica.Server.Events
{
	public class ChangeAccountEventArgs : EventArgs
	{
		private string userName;
		private string password;

		public ChangeAccountEventArgs(string userName, string password)
		{
			this.userName = userName;
			this.password = password;
		}

		public string UserName
		{
			get
			{
				return userName;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
		}
	}
}
