/*
 * Declares a shared folder as a NetObject that adds no members of its own.
 */
namespace Dravelin.Galactica.Client.Objects.Net
{
    class SharedFolder : NetObject
    {
        public SharedFolder() : base()
        {
        }
    }
}
