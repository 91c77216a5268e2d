using System;
using System.IO;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Remoting;

namespace Dravelin.Tests.Server
{
    /// <summary>
    /// A started server on a data folder of its own, reached through RemotingGalacticaServer as
    /// the host serves it; and the virtual machine files the tests use.
    /// </summary>
    public abstract class ServerFixture : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "galactica-" + Guid.NewGuid().ToString("N"));
        protected readonly RemotingGalacticaServer Server;

        protected ServerFixture()
        {
            ServerSettings.DataFolder = Path.Combine(Folder, "data");
            Server = new RemotingGalacticaServer();
            Server.Start();
        }

        /// <summary>
        /// Stops the server and starts it again on the same data folder.
        /// </summary>
        protected void Restart()
        {
            Server.Stop();
            Server.Start();
        }

        /// <summary>
        /// A .vmx with the given disks (each a file of diskSize bytes) in a folder of its own.
        /// </summary>
        protected string MakeVmx(string name, int disks, int diskSize = 4096)
        {
            string folder = Path.Combine(Path.Combine(Folder, "vms"), name);
            Directory.CreateDirectory(folder);
            string config = "config.version = \"8\"\nuuid.bios = \"56 4d 12 34 56 78 9a bc-de f0 12 34 56 78 9a " + name.Length.ToString("x2") + "\"\n";
            for (int i = 0; i < disks; i++)
            {
                File.WriteAllBytes(Path.Combine(folder, name + "-" + i + ".vmdk"), new byte[diskSize * (i + 1)]);
                config += string.Format("scsi0:{0}.present = \"TRUE\"\nscsi0:{0}.fileName = \"{1}-{0}.vmdk\"\n", i, name);
            }
            config += "ide1:0.present = \"TRUE\"\nide1:0.fileName = \"cd.iso\"\nide1:0.deviceType = \"cdrom-image\"\n";
            string path = Path.Combine(folder, name + ".vmx");
            File.WriteAllText(path, config);
            return path;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Folder, true);
        }
    }
}
