namespace Dravelin.Galactica.Server.Events
{
    /// <summary>
    /// Raised when an operation finishes, carrying its completion status.
    /// </summary>
    public delegate void CompletedProgressEventHandler(object sender, CompletedProgressEventArgs e);
}
