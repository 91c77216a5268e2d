using Infragistics.Win.UltraWinToolTip;

namespace Dravelin.Shared.Forms
{
    /// <summary>
    /// Tool tip manager of the forms and user controls; SetToolTip takes the InvToolTipInfo of a
    /// control.
    /// </summary>
    public class InvToolTipManager : UltraToolTipManager
    {
    }
}
