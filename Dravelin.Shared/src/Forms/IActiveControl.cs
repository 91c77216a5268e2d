namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// A control that can be made inactive, for example while its form waits for a background
    /// action; GuiUtility.SetControlActiveState passes the state on to the children.
    /// </summary>
    public interface IActiveControl
    {
        bool Active { get; set; }
    }
}
