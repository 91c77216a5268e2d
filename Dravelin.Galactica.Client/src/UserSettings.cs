/*
 * Exposes the user's notification, mail and account settings through one shared instance. Each
 * property passes its own string key and a default to the inherited GetValue and SetValue, then
 * casts the result back to the property's type.
 */
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client
{
	/// <summary>
	/// Control all the user selected settings: notifications, mail, account
	/// </summary>
	internal sealed class UserSettings : UserSettingsBase
	{
		/// <summary>
		/// The getter and setter of each property must use the same key.
		/// </summary>
		private static readonly string KeySuccessNotifications = "KeySuccessNotifications";
		private static readonly string KeyFailedNotifications = "KeyFailedNotifications";
		private static readonly string KeySuccessSubject = "KeySuccessSubject";
		private static readonly string KeyFailedSubject = "KeyFailedSubject";
		private static readonly string KeyEMailTo = "KeyEMailTo";
		private static readonly string KeyAccountName = "KeyAccountName";
		/// <summary>
		/// Private, so Current is the only instance.
		/// </summary>
		private UserSettings()
		{ }
		/// <summary>
		/// Created when the class is first initialized and shared by every caller.
		/// </summary>
		static UserSettings current = new UserSettings();
		
		public static UserSettings Current
		{
			get { return current; }
		}
		public string EMailTo
		{
			get { return (string)(GetValue(KeyEMailTo, "")); }
			set { SetValue(KeyEMailTo, value, ""); }
		}
		public bool FailedNotifications
		{
			get { return (bool)(GetValue(KeyFailedNotifications, false)); }
			set { SetValue(KeyFailedNotifications, value, false); }
		}
		public string FailedSubject
		{
			// The default subject comes from a Translator lookup on this type and
			// "FailureSubject", made again on every get and set.
			get { return (string)(GetValue(KeyFailedSubject, Translator.GetString(GetType(), "FailureSubject"))); }
			set { SetValue(KeyFailedSubject, value, Translator.GetString(GetType(), "FailureSubject")); }
		}
		public bool SuccessNotifications
		{
			get { return (bool)(GetValue(KeySuccessNotifications, false)); }
			set { SetValue(KeySuccessNotifications, value, false); }
		}
		public string SuccessSubject
		{
			// Same pattern as FailedSubject, using the "SuccessSubject" entry.
			get { return (string)(GetValue(KeySuccessSubject, Translator.GetString(GetType(), "SuccessSubject"))); }
			set { SetValue(KeySuccessSubject, value, Translator.GetString(GetType(), "SuccessSubject")); }
		}
		public string AccountName
		{
			get { return (string)(GetValue(KeyAccountName, null)); }
			set { SetValue(KeyAccountName, value, ""); }
		}	
	} // class UserSettings
} // namespace Dravelin.Galactica.Client
