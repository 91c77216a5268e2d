using Infragistics.Win;

namespace Dravelin.Shared.Forms.Filters
{
    /// <summary>
    /// Base of the draw filters: filters no element, so every part is drawn the default way.
    /// </summary>
    internal class InvDrawFilter : IUIElementDrawFilter
    {
        public virtual DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            return DrawPhase.None;
        }

        public virtual bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            return false;
        }
    }
}
