/*
 * Base user control that gives derived controls a fixed setup sequence and forwards input blocking
 * and the wait cursor to the hosting form. The constructor only creates the designer container and
 * may turn on double buffering. Derived controls must call Initialize themselves, which runs the
 * overridable hooks in a fixed order. A tooltip manager is created on first use and placed in the
 * component container, so Dispose releases it with the control.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Dravelin.Shared.Forms.Helpers;

namespace Dravelin.Shared.Forms
{
    public class InvUserControl : System.Windows.Forms.UserControl, IStyleSupport, ITranslatable, IActiveControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created lazily by ToolTipManager and stays null until a derived control asks for it.
        /// </summary>
        private InvToolTipManager toolTipManager;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
		
		private bool active = true;

        public InvUserControl()
        {
            InitializeComponent();
            // Double buffering is set only when GuiUtility.RuntimeMode is true.
            SetRenderingOptions();
        }

        private void SetRenderingOptions()
        {
            if (GuiUtility.RuntimeMode)
            {
                this.DoubleBuffered = true;
            }
        }

		/// <summary>
		/// Style and translation run last, so they can reach the child controls and handlers the
		/// earlier hooks set up; the constructor never calls this.
		/// </summary>
		public void Initialize()
		{
			InitChildControls();
			TuneControl();
			InitContextMenu();
			InitEventHandlers();
			ApplyStyle();
			Translate();
		}

		protected virtual void InitChildControls()
		{
		}

		protected virtual void TuneControl()
		{
		}

		protected virtual void InitContextMenu()
		{
		}

		protected virtual void InitEventHandlers()
		{
		}

		public virtual void ApplyStyle()
		{
            BackColor = Drawing.InvColor.FormBackground;
		}

		public virtual void Translate()
		{
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Active
		{
			get
			{
				return active;
			}

			set
			{
				// The backing field is passed by reference, so GuiUtility can change it while it
				// applies the state to this control.
				GuiUtility.SetControlActiveState(this, value, ref active);
			}
		}

		protected InvToolTipManager ToolTipManager
		{
			get
			{
				if(toolTipManager == null)
				{
					toolTipManager = new InvToolTipManager();
                    toolTipManager.DisplayStyle = ToolTipDisplayStyle.Default;
                    // Adding the manager to components ties its lifetime to this control's
                    // Dispose; this relies on InitializeComponent having created the container.
                    components.Add(toolTipManager);
				}
				return toolTipManager;
			}
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool BlockInput
        {
            get
            {
                // Only valid while the control sits on an InvForm: the cast throws for any other
                // form, and with no form FindForm returns null and the property access throws.
                return ((InvForm)FindForm()).BlockInput;
            }
            set
            {
                ((InvForm)FindForm()).BlockInput = value;
            }
        }

        /// <summary>
        /// Gets or sets the waiting cursor
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool WaitCursor
        {
            get
            {
                return ((InvForm)FindForm()).WaitCursor;
            }
            set
            {
                ((InvForm)FindForm()).WaitCursor = value;
            }
        }
    }
}
