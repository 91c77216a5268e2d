/*
 * Holds operating-system details for a computer: a version value, a service pack number and three
 * strings for folders and boot parameters. Each one sits behind a plain get/set property that does
 * no checking.
 */
using System;

namespace Dravelin.Galactica.Server.Common.Computer
{
  [Serializable]
  class OsInfo : ICloneable
  {
    private OsVersion version;
    public OsVersion Version
    {
      get { return this.version; }
      set { this.version = value; }
    }

    private int servicePack;
    public int ServicePack
    {
      get { return this.servicePack; }
      set { this.servicePack = value; }
    }

    private string windowsFolder;
    public string WindowsFolder
    {
      get { return this.windowsFolder; }
      set { this.windowsFolder = value; }
    }

    private string bootParams;
    public string BootParams
    {
      get { return this.bootParams; }
      set { this.bootParams = value; }
    }

    private string setupFolder;
    public string SetupFolder
    {
      get { return this.setupFolder; }
      set { this.setupFolder = value; }
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone shares the same string instances and the
    /// same Version value or reference as the original.
    /// </summary>
    public object Clone() {
      return MemberwiseClone();
    }
  }
}
