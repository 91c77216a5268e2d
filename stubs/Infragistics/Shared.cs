// Stand-in for the Infragistics WinForms controls (a UI library no registry serves), built on plain
// WinForms. This file: Infragistics.Shared - the change notification raised by tree nodes and list
// items.

namespace Infragistics.Shared
{
    /// <summary>Says which object changed.</summary>
    public class PropChangeInfo
    {
        public PropChangeInfo(object source) => this.Source = source;

        public object Source { get; private set; }
    }

    public delegate void SubObjectPropChangeEventHandler(PropChangeInfo propChange);
}
