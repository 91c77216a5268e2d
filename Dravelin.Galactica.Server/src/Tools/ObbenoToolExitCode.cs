/*
 * Names three specific tool process exit codes: 30, 200 and 207.
 */
namespace Dravelin.Galactica.Server.Tools
{
	internal enum ObbenoToolExitCode
	{
		CancelledByUser = 30,
		BadInstallFolder = 200,
		HotfixUninstallWarning = 207,
	}
}
