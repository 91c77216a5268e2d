using System.Windows.Forms.Design;

namespace Dravelin.Shared.Forms.Design
{
    /// <summary>
    /// Designer of InvTitle: the title stays docked at the top, so only its height can be changed.
    /// </summary>
    internal class InvTitleDesigner : ControlDesigner
    {
        public override SelectionRules SelectionRules
        {
            get { return SelectionRules.Visible | SelectionRules.BottomSizeable; }
        }
    }
}
