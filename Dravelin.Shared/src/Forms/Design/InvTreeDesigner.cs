using System.Windows.Forms.Design;

namespace Dravelin.Shared.Forms.Design
{
    /// <summary>
    /// Designer of InvTree: a plain control at design time, its nodes are built at run time.
    /// </summary>
    internal class InvTreeDesigner : ControlDesigner
    {
    }
}
