using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Tips;

namespace Dravelin.Galactica.Client.Gui
{
    /// <summary>
    /// A page of the main window. The main window tells the page when it becomes current or stops
    /// being current, hands it the Save and Run commands, and asks it before the window closes.
    /// </summary>
    public class MainTabPage : InvUserControl
    {
        /// <summary>
        /// The page's hint, built when the page is translated; the main window shows it the first
        /// time the page becomes current.
        /// </summary>
        protected BalloonTip baloon;

        internal BalloonTip Baloon
        {
            get { return baloon; }
        }

        /// <summary>
        /// The page becomes current.
        /// </summary>
        public virtual void OnActivated()
        {
        }

        /// <summary>
        /// The page stops being current.
        /// </summary>
        public virtual void OnDeactivating()
        {
        }

        /// <summary>
        /// False keeps the page current, or the window open, e.g. when the user cancels saving
        /// changes.
        /// </summary>
        public virtual bool CanClose()
        {
            return true;
        }

        public virtual void OnSave()
        {
        }

        public virtual void OnRun()
        {
        }

        /// <summary>
        /// The main window has closed.
        /// </summary>
        public virtual void OnClosed()
        {
        }
    }
}
