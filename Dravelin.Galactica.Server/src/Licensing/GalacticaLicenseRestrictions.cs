using Dravelin.Galactica.Server.Licensing;

namespace Dravelin.Galactica.Server.Licensing
{
	/// <summary>
	/// Groups the licence enums; the offset enums are ordinals, not bit values.
	/// </summary>
	public static class LicenseEnums
	{
		/// <summary>
		/// Defines restrictions guarded by the license.
		/// </summary>
		public enum GalacticaLicenseRestrictions
		{
			RestrictTimePeriod = 0x01,
			/// <summary>
			/// Bit 0x02 is skipped; TrialLicenseType is 0x04.
			/// </summary>
			TrialLicenseType = 0x04,

			OptimizationsCount = 0x100,

			/// <summary>
			/// The count restrictions occupy bits 16-18; desktop edition is bit 19.
			/// </summary>
			RestrictRepositoriesCount = 0x010000,
			RestrictProjectsCount = 0x020000,
			RestrictOptimizationsCountInOneRun = 0x040000,

			RestrictDesktopEdition = 0x080000

		}

		/// <summary>
		/// Defines the "counter" license offsets.
		/// </summary>
		public enum LicenseOffsetCounters
		{
			OptimizationsCount
		}

		/// <summary>
		/// Defines the "integer" license offsets.
		/// </summary>
		public enum LicenseOffsetParameters
		{
			RepositoriesCount,
			ProjectsCount,
			OptimizationsCountInOneRun,
			StandardLicenseType,
		}

		/// <summary>
		/// LicenseOk is zero, so a default value reads as a usable licence.
		/// </summary>
		public enum LicenseStatus
		{
			/// <summary>
			/// The license is available and allows optimization.
			/// </summary>
			LicenseOk,
			/// <summary>
			/// The license is unavailable: install or activate one.
			/// </summary>
			LicenseIsNotAvailable,
			/// <summary>
			/// The license server is not running.
			/// </summary>
			LicenseServiceIsNotRunning,
			/// <summary>
			/// Network connectivity error occured.
			/// </summary>
			NetworkError,
			/// <summary>
			/// Something unexpected occurred - an exception has been thrown.
			/// </summary>
			UnexpectedError
		}
	}
}
