using System;
using Dravelin.Shared.License.Containers;

namespace Dravelin.Galactica.Server.Licensing
{
	/// <summary>
	/// Container for license-specific starter information
	/// </summary>
	/// <remarks>
	/// This class is reserved for further extension. Basic fields are filled from Activation service.
	/// You can use this class to store license-specific extension like number of clients allowed, etc
	/// </remarks>
    [Serializable]
    public class GalacticaLicenseInfo: ILicenseInfo
    {
		/// <summary>
		/// Plain container filled by the activation process. Counts are not validated here.
		/// </summary>
		public int TrialDaysLeft;
		public int TrialDaysTotal;
		public int OptimizationsCountLeft;
		public int OptimizationsCountTotal;
		public int ProjectsCount;
		/// <summary>
		/// Field name kept as spelled; renaming it changes the serialized form.
		/// </summary>
		public int RepositariesCount;
		public int OptimizationsCountInOneRun;
		public int StandardLicenseType;
		public int RestrictionMask;
		public string SerialNumber;
		public string LicensedTo;
		public bool Freeware;
	}//class
}
