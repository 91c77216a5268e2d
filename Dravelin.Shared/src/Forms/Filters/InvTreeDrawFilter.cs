namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Draw filter of trees: styled scroll buttons, nodes drawn the default way.
    /// </summary>
    internal class InvTreeDrawFilter : InvScrollableControlDrawFilter
    {
    }
}
