namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// State a button part is drawn in. Enabled is the same as Normal.
    /// </summary>
    public enum InvButtonState
    {
        Normal = 0,
        Enabled = Normal,
        Hover,
        Pressed,
        Disabled,
    }

    /// <summary>
    /// Frame drawn over a button: the default button's or the one under the mouse.
    /// </summary>
    public enum InvButtonHighlightType
    {
        Default,
        Hover,
    }

    /// <summary>
    /// Direction an arrow drawn on a button points to.
    /// </summary>
    public enum InvButtonArrowOrientation
    {
        Left,
        Right,
        Up,
        Down,
    }
}
