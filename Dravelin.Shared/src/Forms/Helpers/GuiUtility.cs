/*
 * Reports whether code runs at runtime rather than in the designer, and switches an active flag,
 * either by pushing it to child IActiveControl controls or by disabling the control; both do
 * nothing when the flag already matches.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace Dravelin.Shared.Forms.Helpers
{
    internal static class GuiUtility
    {
        public static bool RuntimeMode
        {
            get { return (LicenseManager.UsageMode == LicenseUsageMode.Runtime); }
        }

        public static void SetControlActiveState(Control control, bool value, ref bool active)
        {
            if (value != active)
            {
                foreach (Control child in control.Controls)
                {
                    IActiveControl childActiveControl = child as IActiveControl;
                    if (childActiveControl != null)
                        childActiveControl.Active = value;
                }

                active = value;
            }
        }

        public static void SetControlActiveState(Control control, bool value, ref bool active, ref bool enabled)
        {
            if (value != active)
            {
                // Deactivation saves the current Enabled value, and reactivation restores it, so a
                // control that was disabled before deactivation stays disabled afterwards.
                if (!value) enabled = control.Enabled;
                control.Enabled = value;
                if (value) control.Enabled = enabled;
                active = value;
            }
        }
    }
}
