using System;
using System.Threading;
using System.Windows.Forms;
using Dravelin.Shared.Forms;
using Xunit;

namespace Dravelin.Tests.Shared
{
    /// <summary>
    /// Drives forms from a test: pumps their messages and answers the message boxes they open.
    /// </summary>
    internal static class FormsDriver
    {
        /// <summary>
        /// Runs the test with the forms' synchronization context, so that background work reports
        /// back on the test's thread.
        /// </summary>
        public static void Run(Action test)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                test();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Processes the messages of the test's thread until the condition holds (10 s at most).
        /// </summary>
        public static void PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for the form.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Does the action, answers the message box it opens with the given button and gives back
        /// the box's message; unless the box is expected, an action may open none (null then).
        /// </summary>
        public static string Answer(Action action, DialogResult answer, bool expected = true)
        {
            string message = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is InvMessageBoxForm && form.Visible && message == null)
                    {
                        message = form.Controls.Find("labelMessage", true)[0].Text;
                        ((Button)form.Controls.Find("button" + answer, true)[0]).PerformClick();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
                if (expected)
                    PumpUntil(() => message != null);
            }
            finally
            {
                timer.Dispose();
            }
            return message;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The first control of the type among the parent's controls, depth first; null if none.
        /// </summary>
        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                T found = control as T ?? Find<T>(control);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
