/*
 * Exercises the main window's tool forms against the fixture's server, driving each form on the
 * forms thread through FormsDriver and reaching private controls by name. AddOptimizedMachine
 * gives a project a machine with one recorded optimizing run, which the report forms read. SaveAs
 * and ReadWhenWritten complete file saves: a timer fills the visible save dialog, and the test
 * then pumps messages until the file has content. The settings tests reset UserSettings before use
 * because those settings persist between runs, and the tips test restores ShowTips afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dravelin.Shared;
using Dravelin.Shared.Forms;
using Dravelin.Shared.Forms.Tips;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Gui.Components;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Galactica.Server.Reports;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Tools.Commands;
using Dravelin.Tests.Shared;
using Xunit;

namespace Dravelin.Tests.Client
{
    /// <summary>
    /// The main window's tools: reports, saved statistics, preferences, support, about and tips,
    /// on results made behind the licence check as OptimizationRunTests makes them.
    /// </summary>
    [Collection("Forms")]
    public class ToolsFormsTests : ClientFixture
    {
        /// <summary>
        /// A machine of the first project with one run of the tool, collected as the server does.
        /// </summary>
        private VirtualMachineId AddOptimizedMachine(string name)
        {
            // The first existing project is reused, so two calls put both machines in one project;
            // only an empty server gets a new project.
            IProject project = Server.GetProjects().Count > 0 ? Server.GetProjects()[0] : Server.CreateProject("Office");
            VirtualMachineId id = new VirtualMachineId(project.ID, Server.CreateMachine(project.ID, name, MakeVmx(name, 1)).ID);
            // The concrete Project exposes the machine's config path and the settings file path
            // that the tool's command line needs.
            Project owner = (Project)Server.GetProject(id.ProjectId);
            OptimizeParams args = new OptimizeParams();
            CommandLineBuilder builder = new CommandLineBuilder();
            builder.AppendParam("vm", owner.GetMachine(id.MachineId).ConfigFilePath);
            builder.AppendParam("opt", owner.OptimizationSettingsFilePath);
            // The tool receives one command string carrying the machine config as vm and the
            // project's optimization settings as opt.
            args.AddCommandParam(builder.ToString());
            OptimizeToolEnvironment environment = new OptimizeToolEnvironment();
            environment.SourceServer = new Computer(Environment.MachineName);
            // The session id is derived from the name, as in alpha--serial. It is stored as
            // LastSessionId so that the result lookup and the history update find this run.
            string session = name + "--serial";
            int exitCode = new OptimizeTool(session, environment).RunOptimizing(args);
            ((VirtualMachine)owner.GetMachine(id)).LastSessionId = session;
            // When no result can be fetched for the session, GenerateFakeResult records one from
            // the tool's exit code, so the history update below has a result either way.
            if (!DeploymentManager.GetOptimizationResult(null, id, session))
                DeploymentManager.GenerateFakeResult(id, session, exitCode);
            owner.UpdateOptimizationStatisticsHistory(id);
            return id;
        }

        /// <summary>
        /// Does the action and answers the save dialog it opens with the path and the filter.
        /// </summary>
        private static void SaveAs(Action action, string path, int filterIndex)
        {
            // answered stops a later tick from filling a second dialog, and it ends the PumpUntil
            // wait below.
            bool answered = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    // The save dialog's form is recognised by a private owner field holding a
                    // FileDialog; forms without that field are skipped.
                    FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                    FileDialog dialog = owner == null ? null : owner.GetValue(form) as FileDialog;
                    if (dialog != null && form.Visible && !answered)
                    {
                        // filterIndex is one-based, so 1 selects the first entry of the zero-based
                        // combo box.
                        answered = true;
                        ((ComboBox)DialogField(dialog, "fileTypeComboBox")).SelectedIndex = filterIndex - 1;
                        ((ComboBox)DialogField(dialog, "fileNameComboBox")).Text = path;
                        ((Button)DialogField(dialog, "openSaveButton")).PerformClick();
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                // When the action opens the dialog modally, the timer answers it inside that loop.
                // PumpUntil covers a dialog that opens after the action returns.
                action();
                FormsDriver.PumpUntil(() => answered);
            }
            finally
            {
                // Disposing the timer in finally keeps it from answering dialogs opened later on
                // the same thread.
                timer.Dispose();
            }
        }

        private static object DialogField(FileDialog dialog, string name)
        {
            // A name missing from FileDialog makes GetField return null, and the call then throws
            // a NullReferenceException.
            return typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        }

        /// <summary>
        /// A text of the client's strings table.
        /// </summary>
        private static string ClientString(string key)
        {
            // The resource table is read directly; ResourceManager returns null for a key it
            // lacks.
            return new System.Resources.ResourceManager("Dravelin.Galactica.Client.Properties.Strings", typeof(MainForm).Assembly).GetString(key);
        }

        private static string ReadWhenWritten(string path)
        {
            // The file may exist but still be empty while it is written, so the wait also requires
            // a non-zero length.
            FormsDriver.PumpUntil(() => File.Exists(path) && new FileInfo(path).Length > 0);
            return File.ReadAllText(path);
        }

        [Fact]
        public void AReportOfTheChosenMachinesIsSavedAsHtml()
        {
            AddOptimizedMachine("alpha");
            AddOptimizedMachine("beta");
            string file = Path.Combine(Folder, "report.html");

            FormsDriver.Run(() =>
            {
                using (SelectReportForm form = new SelectReportForm())
                {
                    form.Initialize();
                    form.Show();
                    Button generate = FormsDriver.Find<Button>(form, "buttonGenerate");
                    // Generating stays disabled until a machine is checked.
                    Assert.False(generate.Enabled);

                    // Checking the first tree node takes in alpha and beta, which
                    // AddOptimizedMachine placed in the same project.
                    FormsDriver.Find<ProfilesTreeView>(form).Nodes[0].CheckedState = CheckState.Checked;
                    FormsDriver.Find<InvRadioGroup>(form, "radioGroupTypeOfReportFile").CheckedIndex = 1;
                    // A start entered and unchecked again bounds nothing; the end alone does.
                    FormsDriver.Find<InvCheckBox>(form, "checkBoxStart").Checked = true;
                    // If this start date applied, it would exclude today's runs. It is unchecked
                    // below, so it must not.
                    FormsDriver.Find<InvDateBox>(form, "dateBoxStart").DateTime = DateTime.Today.AddDays(1);
                    FormsDriver.Find<InvCheckBox>(form, "checkBoxStart").Checked = false;
                    FormsDriver.Find<InvCheckBox>(form, "checkBoxEnd").Checked = true;
                    // An end date of tomorrow still includes today's runs.
                    FormsDriver.Find<InvDateBox>(form, "dateBoxEnd").DateTime = DateTime.Today.AddDays(1);
                    // A successful save raises no message box, so Answer returns null.
                    Assert.Null(FormsDriver.Answer(() => SaveAs(() => generate.PerformClick(), file, 1), DialogResult.OK, false));

                    string html = ReadWhenWritten(file);
                    Assert.Contains("<h2>alpha</h2>", html);
                    Assert.Contains("<h2>beta</h2>", html);
                    // Splitting on the tag gives one more part than there are tags, so three parts
                    // mean two h3 headings.
                    Assert.Equal(2, html.Split(new[] { "<h3>" }, StringSplitOptions.None).Length - 1);

                    // A save that fails is shown to the user.
                    Directory.CreateDirectory(Path.Combine(Folder, "failed.html.xml"));
                    // A directory named failed.html.xml occupies that path, so the save fails, and
                    // the message shown must name that path.
                    string error = FormsDriver.Answer(() => SaveAs(() => generate.PerformClick(), Path.Combine(Folder, "failed.html"), 1), DialogResult.OK);
                    Assert.Contains("failed.html.xml", error);
                }
            });
        }

        [Fact]
        public void DoneReportFormSavesTheRunsStatisticsAsText()
        {
            VirtualMachineId id = AddOptimizedMachine("alpha");
            string file = Path.Combine(Folder, "done.txt");

            FormsDriver.Run(() =>
            {
                using (DoneReportForm form = new DoneReportForm())
                {
                    form.Initialize();
                    // The form is fed the machine's last statistics, fetched from the server.
                    form.SetReport(id, Server.GetLastOptimizationStatistics(id));
                    form.Show();
                    // The third filter of the save dialog is chosen for this save.
                    SaveAs(() => FormsDriver.Find<Button>(form, "buttonSaveReport").PerformClick(), file, 3);

                    Assert.Contains("alpha", ReadWhenWritten(file));
                }
            });
        }

        [Fact]
        public void PreferencesKeepMailNoticesOnTheServerAndRefuseTheServiceAccount()
        {
            FormsDriver.Run(() =>
            {
                MainForm.Instance();
                // No service account saved yet (the user's settings outlive each run).
                UserSettings.Current.AccountName = string.Empty;
                UserSettings.Current.Save();
                using (PreferencesForm form = new PreferencesForm())
                {
                    form.Initialize();
                    form.Show();
                    FormsDriver.Find<CheckBox>(form, "checkBoxFailedNotification").Checked = true;
                    FormsDriver.Find<TextBox>(form, "textBoxEmailToSend").Text = string.Empty;
                    // Setting DialogResult to OK before Close sends the close through validation.
                    // With failure notices on and no address, the first check fails.
                    form.DialogResult = DialogResult.OK;
                    Assert.Equal(Translator.GetString(typeof(PreferencesForm), "CheckFields"), FormsDriver.Answer(() => form.Close(), DialogResult.OK));

                    FormsDriver.Find<TextBox>(form, "textBoxEmailToSend").Text = "ops@example.com";
                    FormsDriver.Find<TextBox>(form, "textBoxFailedSubject").Text = "Run failed";
                    FormsDriver.Find<TextBox>(form, "textBoxAccountName").Text = "builder";
                    FormsDriver.Find<TextBox>(form, "textBoxPassword").Text = "secret";
                    // The confirmation differs from the password only in the case of one letter,
                    // which is enough to fail the password check.
                    FormsDriver.Find<TextBox>(form, "textBoxConfirmPassword").Text = "secreT";
                    form.DialogResult = DialogResult.OK;
                    Assert.Equal(Translator.GetString(typeof(PreferencesForm), "CheckPassword"), FormsDriver.Answer(() => form.Close(), DialogResult.OK));
                    // The account change the first OK saved is still made, once the passwords match.
                    FormsDriver.Find<TextBox>(form, "textBoxConfirmPassword").Text = "secret";
                    form.DialogResult = DialogResult.OK;
                    // Once the passwords match, the service account itself is refused with the
                    // client's Credentials_ErrorAccount text.
                    Assert.Equal(ClientString("Credentials_ErrorAccount"), FormsDriver.Answer(() => form.Close(), DialogResult.OK));
                }
                // The mail settings reached the server even though closing the form failed on the
                // account.
                Assert.Equal("ops@example.com", ServerSettings.Current.EMailTo);
                Assert.True(ServerSettings.Current.FailedNotifications);
                Assert.Equal("Run failed", ServerSettings.Current.FailedSubject);

                // A new form shows values read back from the server.
                using (PreferencesForm form = new PreferencesForm())
                {
                    form.Initialize();
                    form.Show();
                    Assert.Equal("ops@example.com", FormsDriver.Find<TextBox>(form, "textBoxEmailToSend").Text);
                    Assert.True(FormsDriver.Find<CheckBox>(form, "checkBoxFailedNotification").Checked);
                }
            });
        }

        [Fact]
        public void SupportArchivesTheLogsAndSendsThemByMail()
        {
            FormsDriver.Run(() =>
            {
                MainForm.Instance();
                // A log is placed in the tool's log folder, so the archive must contain more than
                // the client's own log.
                string toolLogs = Path.Combine(Server.GetLogsDirectory(), "OptimizeTool");
                Directory.CreateDirectory(toolLogs);
                File.WriteAllText(Path.Combine(toolLogs, "support-test.log"), "Finished: Success");
                using (SupportForm form = new SupportForm())
                {
                    form.Initialize();
                    form.Show();
                    Label result = FormsDriver.Find<Label>(form, "linkLabelResult");
                    FormsDriver.Find<Button>(form, "buttonArchive").PerformClick();
                    // Archiving finishes while messages are pumped; the result label shows the
                    // archive path when it is done.
                    FormsDriver.PumpUntil(() => result.Text.Contains(".zip"));
                    // The label text may wrap the path in other words. The text is cut after .zip,
                    // then trimmed to start at the last occurrence of the temp folder path.
                    string zip = result.Text.Substring(0, result.Text.IndexOf(".zip") + 4);
                    zip = zip.Substring(zip.LastIndexOf(Path.GetTempPath()));
                    using (ICSharpCode.SharpZipLib.Zip.ZipFile archive = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
                    {
                        Assert.NotNull(archive.GetEntry(Path.GetFileName(Dravelin.Shared.Utils.Log.File)));
                        Assert.NotNull(archive.GetEntry("support-test.log"));
                    }

                    // Going back one second allows for coarse file time stamps when the outbox
                    // message is matched.
                    DateTime sent = DateTime.Now.AddSeconds(-1);
                    FormsDriver.Find<TextBox>(form, "textBoxMessage").Text = "The run hangs";
                    Assert.Equal(Translator.GetString(typeof(SupportForm), "SuccessfulSend"),
                        FormsDriver.Answer(() => FormsDriver.Find<Button>(form, "buttonSend").PerformClick(), DialogResult.OK));
                    string outbox = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MAPI33"), "Outbox");
                    // Array.Find returns null when no file matches, and the ReadAllText call then
                    // throws, failing the test.
                    string message = Array.Find(Directory.GetFiles(outbox, "*.txt"), f => File.GetLastWriteTime(f) >= sent && File.ReadAllText(f).Contains("The run hangs"));
                    Assert.Contains(".zip", File.ReadAllText(message));
                }
            });
        }

        [Fact]
        public void AboutShowsTheVersionAndThatThereIsNoLicence()
        {
            FormsDriver.Run(() =>
            {
                using (AboutForm form = new AboutForm())
                {
                    form.Initialize();
                    form.Show();
                    // DoEvents runs queued messages so the labels are filled before they are read.
                    Application.DoEvents();
                    Assert.Contains(Application.ProductVersion, FormsDriver.Find<Label>(form, "labelVersion").Text);
                    // What Application.ProductVersion reads when the client runs: the plain version, no source revision.
                    Assert.Equal("1.0.0", typeof(AboutForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
                    // With no licence, the registered-to label shows the client's
                    // LicenseIsNotAvailable text.
                    Assert.Equal(ClientString("ActivationErrorCode_LicenseIsNotAvailable"), FormsDriver.Find<Label>(form, "labelRegisteredToValue").Text);
                }
            });
        }

        [Fact]
        public void TipsTurnedOffInPreferencesStayOff()
        {
            FormsDriver.Run(() =>
            {
                MainForm.Instance();
                // Both notices are off, so closing with OK passes the mail-field check that the
                // preferences test trips.
                UserSettings.Current.FailedNotifications = UserSettings.Current.SuccessNotifications = false;
                UserSettings.Current.ShowTips = true;
                // With no tips hidden one by one, only ShowTips can keep the tip from appearing.
                UserSettings.Current.InvisibleTips = null;
                UserSettings.Current.Save();
                using (PreferencesForm form = new PreferencesForm())
                {
                    form.Initialize();
                    form.Show();
                    FormsDriver.Find<CheckBox>(form, "checkShowTips").Checked = false;
                    form.DialogResult = DialogResult.OK;
                    form.Close();
                }
                try
                {
                    // Reloading proves that the preference was stored and not only kept in memory.
                    UserSettings.Current.Load();
                    Assert.False(UserSettings.Current.ShowTips);
                    // With tips off, Show opens nothing and returns None.
                    Assert.Equal(DialogResult.None, Tip.Show("NetworkBrowser"));
                }
                finally
                {
                    // ShowTips is turned back on even after a failed assertion, because user
                    // settings outlive the test.
                    UserSettings.Current.ShowTips = true;
                    UserSettings.Current.Save();
                }
            });
        }
    }
}
