// Stand-in for MAPI33, a wrapper of Windows' Extended MAPI (a mail host that can't be had here).
// It holds the members the product calls. Nothing is sent: each message is written as a text file
// (recipients, subject, body and the names of its attachments) into the outbox folder
// <local application data>/MAPI33/Outbox, with a copy of each attachment beside it.
using System;
using System.IO;
using System.Text;

namespace MAPI33
{
    public enum Error
    {
        SUCCESS = 0,
        NOT_INITIALIZED = 1
    }

    public class MAPIINIT
    {
        [Flags]
        public enum FLAGS
        {
            NO_COINIT = 0x1,
            NT_SERVICE = 0x10000
        }

        public enum VERSIONS
        {
            USES_CURRENT = 0
        }

        public FLAGS Flag;
        public VERSIONS Version;
    }

    public interface IMAPISession : IDisposable
    {
    }

    public static class MAPI
    {
        [Flags]
        public enum FLAGS
        {
            LOGON_UI = 0x1,
            USE_DEFAULT = 0x40,
            NO_MAIL = 0x8000,
            NT_SERVICE = 0x10000,
            EXTENDED = 0x20
        }

        private static int initialized;

        internal static string Outbox
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MAPI33"), "Outbox");
            }
        }

        public static Error Initialize(MAPIINIT init)
        {
            Directory.CreateDirectory(Outbox);
            System.Threading.Interlocked.Increment(ref initialized);
            return Error.SUCCESS;
        }

        public static void Uninitialize()
        {
            if (initialized > 0)
                System.Threading.Interlocked.Decrement(ref initialized);
        }

        public static Error LogonEx(IntPtr uiParam, string profileName, string password, FLAGS flags, out IMAPISession session)
        {
            session = initialized > 0 ? new Session() : null;
            return session != null ? Error.SUCCESS : Error.NOT_INITIALIZED;
        }

        private class Session : IMAPISession
        {
            public void Dispose()
            {
            }
        }
    }
}

namespace MAPI33.Helpers
{
    public static class Message
    {
        /// <summary>
        /// Writes the message into the outbox; errors gets one entry for each recipient that could
        /// not be taken (an empty address).
        /// </summary>
        public static Error Send(int flags, IMAPISession session, string[] to, string[] cc, string[] bcc, string subject,
            string body, string[] attachments, ref string[] errors)
        {
            if (session == null)
                return Error.NOT_INITIALIZED;
            errors = Array.FindAll(to ?? new string[0], string.IsNullOrEmpty);
            string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-") + Guid.NewGuid().ToString("N");
            StringBuilder text = new StringBuilder();
            text.AppendLine("To: " + string.Join("; ", to ?? new string[0]));
            if (cc != null)
                text.AppendLine("Cc: " + string.Join("; ", cc));
            if (bcc != null)
                text.AppendLine("Bcc: " + string.Join("; ", bcc));
            text.AppendLine("Subject: " + subject);
            foreach (string attachment in attachments ?? new string[0])
            {
                string copy = name + "-" + Path.GetFileName(attachment);
                File.Copy(attachment, Path.Combine(MAPI.Outbox, copy));
                text.AppendLine("Attachment: " + copy);
            }
            text.AppendLine();
            text.AppendLine(body);
            File.WriteAllText(Path.Combine(MAPI.Outbox, name + ".txt"), text.ToString());
            return Error.SUCCESS;
        }
    }
}
