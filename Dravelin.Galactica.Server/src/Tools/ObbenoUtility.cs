/*
 * Utility identifiers; attributes attach executable names, extra files and protocol support.
 */
namespace Dravelin.Galactica.Server.Tools
{
	public enum ObbenoUtility
	{
		Undefined = 0,
		[ToolExeFile("OptimizeTool.exe"),
		 ToolAdditionalFiles(new string[] {"invsvd.sys"}),
		SupportProtocol]	
		OptimizeTool = 10,
		/// <summary>
		/// Implicitly 11.
		/// </summary>
		[SupportProtocol] LicenseServer,
		/// <summary>
		/// Both this and MaxUtility equal 0.
		/// </summary>
		ServerApplication = Undefined,
		MaxUtility = ServerApplication
	}
}
