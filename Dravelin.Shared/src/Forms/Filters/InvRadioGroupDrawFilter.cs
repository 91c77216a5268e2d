namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Draw filter of radio groups; their items keep the default drawing.
    /// </summary>
    internal class InvRadioGroupDrawFilter : InvDrawFilter
    {
    }
}
