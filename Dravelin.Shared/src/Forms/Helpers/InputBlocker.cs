using System.Collections.Generic;
using System.Windows.Forms;

namespace Dravelin.Shared.Forms.Helpers
{
    /// <summary>
    /// Blocks the input of every open form but the active one, which show the busy cursor meanwhile.
    /// </summary>
    internal static class InputBlocker
    {
        private static readonly List<Form> blockedForms = new List<Form>();
        private static bool blockInput;

        /// <summary>
        /// True blocks the forms open at that moment, false gives them back their input.
        /// </summary>
        public static bool BlockInput
        {
            get { return blockInput; }
            set
            {
                if (value == blockInput)
                    return;
                blockInput = value;

                if (value)
                {
                    Form activeForm = Form.ActiveForm;
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form != activeForm && form.Enabled)
                        {
                            form.Enabled = false;
                            form.UseWaitCursor = true;
                            blockedForms.Add(form);
                        }
                    }
                }
                else
                {
                    foreach (Form form in blockedForms)
                    {
                        if (!form.IsDisposed)
                        {
                            form.Enabled = true;
                            form.UseWaitCursor = false;
                        }
                    }
                    blockedForms.Clear();
                }
            }
        }
    }
}
