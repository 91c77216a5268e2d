namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// A control or form that applies the application's colours, fonts and images to itself.
    /// </summary>
    public interface IStyleSupport
    {
        void ApplyStyle();
    }
}
