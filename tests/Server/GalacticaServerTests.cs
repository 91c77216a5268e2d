/*
 * Checks the server's projects, machines, repositories, project settings, credentials, computers,
 * licensing and logs directly on the fixture's Server, with machine configs made by MakeVmx under
 * Folder. Restart makes a test read what the server stored rather than what it holds in memory.
 * Refusals are checked by the ErrorCode of the thrown GalacticaFunctionalException or
 * GalacticaActivationException, not by message text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Computer;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Licensing;
using Dravelin.Galactica.Server.Projects;
using Dravelin.Shared.License.Containers;
using Xunit;

namespace Dravelin.Tests.Server
{
    public class GalacticaServerTests : ServerFixture
    {
        [Fact]
        public void ProjectsAreCreatedRenamedRemovedAndKeptOverARestart()
        {
            IProject kept = Server.CreateProject("Kept");
            IProject removed = Server.CreateProject("Removed");
            kept.Name = "Renamed";
            // UpdateProject sends the renamed object to the server, and the restart shows the
            // stored name.
            Server.UpdateProject(kept);
            Server.RemoveProject(removed.ID);

            Restart();

            List<IProject> projects = Server.GetProjects();
            Assert.Single(projects);
            Assert.Equal("Renamed", projects[0].Name);
            Assert.Null(Server.GetProject(removed.ID));
            // Removing the same id a second time is refused with InvalidProjectId.
            Assert.Equal(FunctionalErrorCode.InvalidProjectId,
                Assert.Throws<GalacticaFunctionalException>(() => Server.RemoveProject(removed.ID)).ErrorCode);
        }

        [Fact]
        public void MachineDisksAndWarningsAreReadFromItsConfig()
        {
            IProject project = Server.CreateProject("Machines");
            string vmx = MakeVmx("two", 2);
            IVirtualMachine machine = Server.CreateMachine(project.ID, "two", vmx);

            // MakeVmx with two disks yields the disk files two-0 and two-1, in that order.
            Assert.Equal(new[] { "two-0.vmdk", "two-1.vmdk" }, ToFileNames(machine.VirtualDisks));
            Assert.Equal(0, machine.Warnings);

            // Empty .vmss and .vmsn files beside the config are enough. InvalidateMachine makes
            // the server read the config again, which sets both warning flags in the int Warnings.
            File.WriteAllText(Path.ChangeExtension(vmx, ".vmss"), "");
            File.WriteAllText(Path.ChangeExtension(vmx, ".vmsn"), "");
            VirtualMachineId id = new VirtualMachineId(project.ID, machine.ID);
            Server.InvalidateMachine(id);
            IVirtualMachine refreshed = Server.GetProject(project.ID).GetMachine(machine.ID);
            Assert.Equal((int)(VmWarnings.Suspended | VmWarnings.ContainsSnapshots), refreshed.Warnings);

            Server.RemoveMachine(id);
            Assert.Null(Server.GetProject(project.ID).GetMachine(machine.ID));
        }

        [Fact]
        public void MachinesThatCantBeAddedAreRefused()
        {
            IProject project = Server.CreateProject("Refusals");
            string vmx = MakeVmx("one", 1);
            Server.CreateMachine(project.ID, "one", vmx);
            string text = Path.Combine(Folder, "notes.txt");
            File.WriteAllText(text, "not a machine");

            // Adding the same config file a second time is refused, even under a different name.
            Assert.Equal(FunctionalErrorCode.ProjectContainsVmWithSuchId,
                Assert.Throws<GalacticaFunctionalException>(() => Server.CreateMachine(project.ID, "again", vmx)).ErrorCode);
            Assert.Equal(FunctionalErrorCode.InvalidVmConfigFileType,
                Assert.Throws<GalacticaFunctionalException>(() => Server.CreateMachine(project.ID, "notes", text)).ErrorCode);
            Assert.Equal(FunctionalErrorCode.InvalidProjectId,
                Assert.Throws<GalacticaFunctionalException>(() => Server.CreateMachine(project.ID + 1, "one", vmx)).ErrorCode);
            Assert.Equal(FunctionalErrorCode.InvalidVmId,
                Assert.Throws<GalacticaFunctionalException>(() => Server.InvalidateMachine(new VirtualMachineId(project.ID, 99))).ErrorCode);
            Assert.Equal(FunctionalErrorCode.InvalidVmId,
                Assert.Throws<GalacticaFunctionalException>(() => Server.InvalidateMachine(new VirtualMachineId(project.ID, 5, 1))).ErrorCode);
        }

        [Fact]
        public void RepositoryListsTheMachinesOfItsFolder()
        {
            IProject project = Server.CreateProject("Repository");
            MakeVmx("first", 1);
            MakeVmx("second", 2);
            string folder = Path.Combine(Folder, "vms");
            // The repository points at the vms folder, and the listing shows that the first and
            // second configs are found there.
            IRepository repository = Server.CreateRepository(project.ID, folder);
            RepositoryId id = new RepositoryId(project.ID, repository.ID);

            List<IVirtualMachine> machines = Server.GetRepositoryMachines(id);

            Assert.Equal(new[] { "first", "second" }, machines.ConvertAll(machine => machine.Name).ToArray());
            Assert.Equal(2, machines[1].VirtualDisks.Count);
            // Assert.Same compares references, so the single-machine lookup must return the same
            // name string that the listing holds.
            Assert.Same(machines[0].Name, Server.GetRepositoryMachine(id, machines[0].ID).Name);
            Assert.Equal(FunctionalErrorCode.RepositoryExists,
                Assert.Throws<GalacticaFunctionalException>(() => Server.CreateRepository(project.ID, folder)).ErrorCode);
            ((Project)Server.GetProject(project.ID)).Reload();
            Assert.Single(Server.GetProject(project.ID).Repositories);

            Directory.Delete(folder, true);
            // Once its folder is gone, the repository can no longer be listed, but it can still be
            // removed.
            Assert.Equal(FunctionalErrorCode.RepositoryLoadingFailed,
                Assert.Throws<GalacticaFunctionalException>(() => Server.GetRepositoryMachines(id)).ErrorCode);
            Server.RemoveRepository(id);
            Assert.Empty(Server.GetProject(project.ID).Repositories);
        }

        [Fact]
        public void ProjectSettingsReadFromTheirFileAreDefaultAndCompareAllJunkMasks()
        {
            Project project = (Project)Server.CreateProject("Settings");
            // Both objects are loaded from the new project's file, which holds the default
            // settings.
            OptimizationSettings first = new OptimizationSettings(), second = new OptimizationSettings();
            first.LoadFrom(project.OptimizationSettingsFilePath);
            second.LoadFrom(project.OptimizationSettingsFilePath);

            Assert.True(first.Default);
            second.JunkFileMasks.Add("*.log");
            // Adding a single mask to one side makes EqualTo false, so the comparison covers the
            // junk masks.
            Assert.False(first.EqualTo(second));
        }

        [Fact]
        public void CredentialsAreKeptForAHost()
        {
            Assert.False(Server.HasComputerCredentials("localhost"));

            Server.SetComputerCredentials("localhost", "admin", "secret");

            Assert.True(Server.HasComputerCredentials("localhost"));
        }

        [Fact]
        public void AComputerIsFoundByItsAddressAndSkipsADiskWithoutVolumes()
        {
            Computer computer = new Computer("localhost");
            HashSet<Computer> computers = new HashSet<Computer> { computer };

            Assert.Contains(new Computer("localhost"), computers);
            // A new Computer and a clone with the same address are both found in the set, so
            // equality and hashing follow the address.
            Assert.Contains((Computer)computer.Clone(), computers);

            // A physical disk with no volumes adds nothing to the migration, OS-migration or
            // OS-disk lists.
            computer.PhysicalDisks = new PhysicalDisksList { new PhysicalDisk() };
            Assert.Empty(computer.DisksToMigration);
            Assert.Empty(computer.DisksToOsMigration);
            Assert.Empty(computer.DisksWithOs);
        }

        [Fact]
        public void TheLicenceServiceRefusesEveryActivation()
        {
            Assert.Equal(ActivationErrorCode.LicenseIsNotAvailable,
                Assert.Throws<GalacticaActivationException>(() => Server.GetLicenseInformation()).ErrorCode);
            Assert.Equal(ActivationErrorCode.LicenseIsNotAvailable,
                Assert.Throws<GalacticaActivationException>(() => Server.GetActivationRawData()).ErrorCode);
            Assert.Equal(ActivationErrorCode.LicenseIsNotAvailable,
                Assert.Throws<GalacticaActivationException>(() => Server.ActivateProduct(new LicenseProtocolAskSetActivation())).ErrorCode);
            Assert.Equal(ActivationErrorCode.LicenseIsNotAvailable,
                Assert.Throws<GalacticaActivationException>(() => Server.ActivateProduct("localhost", "ABCDE-FGHIJ-KLMNO-PQRSTU")).ErrorCode);
            // For the form that takes a URL, only the exception type is checked, not its code.
            Assert.Throws<GalacticaActivationException>(() => Server.ActivateProduct("http://127.0.0.1:9/", "ABCDE-FGHIJ-KLMNO-PQRSTU", null));
        }

        [Fact]
        public void LogsAreWrittenToTheirFolders()
        {
            Server.CreateProject("Logged");

            Assert.True(File.Exists(Server.LogPath));
            Assert.True(Directory.Exists(Server.GetLogsDirectory()));
        }

        private static string[] ToFileNames(System.Collections.ArrayList paths)
        {
            // The ArrayList holds full paths; only the file names are compared.
            return Array.ConvertAll(paths.ToArray(), path => Path.GetFileName((string)path));
        }
    }
}
