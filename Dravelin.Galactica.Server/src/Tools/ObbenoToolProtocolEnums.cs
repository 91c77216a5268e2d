/*
 * Ask codes start at 1, so GetStatus is implicitly 2.
 */
namespace Dravelin.Galactica.Server.Tools
{
	internal static class ObbenoToolProtocolEnums
	{
		public enum ObbenoToolAskCode
		{
			BreakExecution = 1,
			GetStatus
		}	
	}
}
