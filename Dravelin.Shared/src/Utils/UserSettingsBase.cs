/*
 * Keeps each user setting as an entry of one Hashtable under a fixed string key, filled from
 * user.settings when the object is built. Properties read through GetValue, which falls back to
 * the property's default when the key is absent. They write through SetValue, which drops the key
 * instead of storing a default, so the file holds only changed settings. Nothing reaches disk
 * until Save writes the whole table with BinaryFormatter, and calling Load again discards unsaved
 * changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Dravelin.Shared.License;

namespace Dravelin.Shared.Utils
{
    /// <summary>
    /// User settings kept as named values in a settings file in the application's data folder.
    /// A value equal to its default is not stored.
    /// </summary>
    public abstract class UserSettingsBase
    {
        /// <summary>
        /// These strings are the keys inside the saved file; changing one leaves an existing file's
        /// entry unread, so the property falls back to its default.
        /// </summary>
        private static readonly string KeyActivationProxySettings = "KeyActivationProxySettings";
        private static readonly string KeyActivationServiceLocation = "KeyActivationServiceLocation";
        private static readonly string KeyShowTips = "KeyShowTips";
        private static readonly string KeyShowBalloonTips = "KeyShowBalloonTips";
        private static readonly string KeyInvisibleTips = "KeyInvisibleTips";
        private static readonly string KeyMainWindowLocation = "KeyMainWindowLocation";
        private static readonly string KeyMainWindowSize = "KeyMainWindowSize";
        private static readonly string KeyMainWindowState = "KeyMainWindowState";

        private Hashtable values = new Hashtable();

        protected UserSettingsBase()
        {
            Load();
        }

        private static string FileName
        {
            get { return Path.Combine(InvApplication.LocalApplicationDataPath, "user.settings"); }
        }

        protected object GetValue(string key, object defaultValue)
        {
            lock (values)
            {
                return values.ContainsKey(key) ? values[key] : defaultValue;
            }
        }

        protected void SetValue(string key, object value, object defaultValue)
        {
            lock (values)
            {
                // Equals compares boxed values by value, so setting ShowTips to true removes
                // KeyShowTips, and setting a property whose default is null to null removes its
                // key.
                if (Equals(value, defaultValue))
                    values.Remove(key);
                else
                    values[key] = value;
            }
        }

        /// <summary>
        /// Reads the stored values again; a missing or unreadable file gives the defaults.
        /// </summary>
        public void Load()
        {
            Hashtable loaded = new Hashtable();
            try
            {
                if (File.Exists(FileName))
                {
                    // A file whose content is not a Hashtable fails the cast inside the try, so it
                    // is logged like an unreadable file and the defaults are used.
                    using (FileStream stream = File.OpenRead(FileName))
                        loaded = (Hashtable)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception exception)
            {
                Log.Error("Failed to load user settings", exception);
            }
            // If reading throws, loaded is still the empty table created above, so the settings
            // fall back to all defaults rather than keeping part of a file.
            lock (values)
                values = loaded;
        }

        public void Save()
        {
            lock (values)
            {
                // Unlike Load, nothing here is caught, so an unwritable folder, or a stored value
                // whose type BinaryFormatter cannot serialize, throws to the caller.
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                using (FileStream stream = File.Create(FileName))
                    new BinaryFormatter().Serialize(stream, values);
            }
        }

        /// <summary>
        /// Proxy of the activation service; null when none is used.
        /// </summary>
        public ProxySettings ActivationProxySettings
        {
            get { return (ProxySettings)GetValue(KeyActivationProxySettings, null); }
            set { SetValue(KeyActivationProxySettings, value, null); }
        }

        /// <summary>
        /// Computer of the licence service; null for this computer.
        /// </summary>
        public string ActivationServiceLocation
        {
            get { return (string)GetValue(KeyActivationServiceLocation, null); }
            set { SetValue(KeyActivationServiceLocation, value, null); }
        }

        public bool ShowTips
        {
            // The getters cast to the expected type; an entry of another type in the file makes
            // the getter throw InvalidCastException.
            get { return (bool)GetValue(KeyShowTips, true); }
            set { SetValue(KeyShowTips, value, true); }
        }

        /// <summary>
        /// Whether the hints of the main window's pages are shown.
        /// </summary>
        public bool ShowBalloonTips
        {
            get { return (bool)GetValue(KeyShowBalloonTips, true); }
            set { SetValue(KeyShowBalloonTips, value, true); }
        }

        /// <summary>
        /// Keys of the tips the user turned off.
        /// </summary>
        public ArrayList InvisibleTips
        {
            // Null until a list is set; the table holds the list itself, so adding to the returned
            // list changes what the next Save writes.
            get { return (ArrayList)GetValue(KeyInvisibleTips, null); }
            set { SetValue(KeyInvisibleTips, value, null); }
        }

        public bool MainWindowPropertiesSaved
        {
            // Becomes true once MainWindowLocation is set, because its setter passes null as the
            // default and a Point never equals null, so even Point.Empty is stored.
            get { return GetValue(KeyMainWindowLocation, null) != null; }
        }

        public Point MainWindowLocation
        {
            get { return (Point)GetValue(KeyMainWindowLocation, Point.Empty); }
            set { SetValue(KeyMainWindowLocation, value, null); }
        }

        public Size MainWindowSize
        {
            get { return (Size)GetValue(KeyMainWindowSize, Size.Empty); }
            set { SetValue(KeyMainWindowSize, value, Size.Empty); }
        }

        public FormWindowState MainWindowState
        {
            get { return (FormWindowState)GetValue(KeyMainWindowState, FormWindowState.Normal); }
            set { SetValue(KeyMainWindowState, value, FormWindowState.Normal); }
        }
    }
}
