/*
 * Static holder for the server-wide constant PackSize.
 */
namespace Dravelin.Galactica.Server.Tools
{
	public static class Consts
	{
		public const int PackSize = 1;
	}
}
