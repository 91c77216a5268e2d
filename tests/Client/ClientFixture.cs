using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Galactica.Client;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Server.Remoting;
using Dravelin.Tests.Server;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The client's windows on a started server of their own, which the client's RemotingHelper
    /// reaches in this process (the test runner has no entry assembly whose config RemotingHelper
    /// could read, so its instance is made here). The client's settings are the user settings, as
    /// Program sets them after the licence check.
    /// </summary>
    public abstract class ClientFixture : ServerFixture
    {
        protected ClientFixture()
        {
            InvApplication.UserSettings = UserSettings.Current;
            RemotingHelper helper = (RemotingHelper)FormatterServices.GetUninitializedObject(typeof(RemotingHelper));
            typeof(RemotingHelper).GetField("galacticaServer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(helper, Server);
            typeof(RemotingHelper).GetField("helper", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, helper);
        }

        /// <summary>
        /// The main window, shown without blocking, with its pages loaded.
        /// </summary>
        internal MainForm ShowMainForm()
        {
            MainForm form = MainForm.Instance();
            if (!form.Visible)
                form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
