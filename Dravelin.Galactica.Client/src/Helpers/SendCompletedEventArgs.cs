/*
 * Event data reporting whether a send succeeded; the flag is set once by the constructor and only
 * read afterwards.
 */
using System;

namespace Dravelin.Galactica.Client.Helpers
{
    internal class SendCompletedEventArgs : EventArgs
    {
        private bool success = true;

        internal SendCompletedEventArgs(bool success)
        {
            this.success = success;
        }

        internal bool Success
        {
            get { return success; }
        }

    }
}
