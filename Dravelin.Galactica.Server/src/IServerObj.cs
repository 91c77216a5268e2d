namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface providing access to sever objects common interface fields
    /// </summary>
    public interface IServerObj
    {
        /// <summary>
        /// Unique ID of the object
        /// </summary>
        int ID { get; }
    }
}
