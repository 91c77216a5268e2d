namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Colour of the background of an InvTitle.
    /// </summary>
    public enum InvTitleType
    {
        Green = 0,
    }
}
