using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Utils;
using System.Runtime.CompilerServices;

namespace Dravelin.Shared.Forms
{
	/// <summary>
	/// Dravelin base class for all windows forms.
	/// </summary>
	public class InvForm: Form, IStyleSupport, ITranslatable, IActiveControl
	{
		#region Private fields

		bool active = true;
		InvToolTipManager toolTipManager;
		bool blockInput;

		private System.ComponentModel.IContainer components;

		#endregion

		#region Constructors

		public InvForm()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// Set rendering options.
			SetRenderingOptions();
		}
		
		private void SetRenderingOptions()
		{
			// Double buffering is turned on only at runtime. In the designer the form keeps the
			// default setting.
			if (GuiUtility.RuntimeMode)
			{
				// Помогает убрать мурашки при прорисовке
				DoubleBuffered = true;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Complete form initialization with all the controls and data, applying styles and translation.
		/// </summary>
		public void Initialize()
		{
			// Child controls are created first so the later steps can use them. Style and
			// translation run last so they reach every control the earlier steps created.
			InitChildControls();
			TuneForm();
			InitContextMenu();
			InitEventHandlers();
			
			ApplyStyle();
			Translate();
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Init child controls and embed them in form via Controls property.
		/// </summary>
		protected virtual void InitChildControls() {}

		/// <summary>
		/// Make abundant form tuning like size setting, min size restiction, ShowInTaskbar etc.
		/// </summary>
		protected virtual void TuneForm() {}
		
		/// <summary>
		/// Prepare and init context menu.
		/// </summary>
		protected virtual void InitContextMenu() {}

		/// <summary>
		/// Init custom event handlers for subcontrols or form, to form control interaction.
		/// </summary>
		protected virtual void InitEventHandlers() {}

		#endregion

		#region IStyleSupport Members

		/// <summary>
		/// Apply form styles.
		/// </summary>
		public virtual void ApplyStyle()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// The icon is looked up as "<default namespace of the entry assembly>.icon.ico". If
			// there is no such resource, the stream is null and the form keeps its current icon.
			// A host without an entry assembly (such as a test runner) gives no icon either.
			using (Stream iconStream = entryAssembly == null ? null : entryAssembly.GetManifestResourceStream(InvApplication.GetDefaultNamespace(entryAssembly) + ".icon.ico"))
			{
				if (iconStream != null)
				{
					this.Icon = new Icon(iconStream);
				}
			}
			
			// The background colour is set on every ApplyStyle call, even when no icon was found.
			BackColor = InvColor.FormBackground;
		}

		#endregion

		#region ITranslatable Members

		/// <summary>
		/// Translate all the form strings.
		/// </summary>
		public virtual void Translate()
		{}

		#endregion

		/// <summary>
		///  Этого свойства нет в дизайнере компонентов и не будет. Причина - его поведение
		///  будет зависеть от особенностей алгоритма создания и закрытия форм.<br></br>
		///	 В рантайме любая форма наследуемая от InvForm может его поменять чтобы отобразить
		///	 свое "неактивное" состояние.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool Active 
		{
			get
			{
				return active;
			}

			set
			{
				// The helper gets the backing field by reference, so it decides whether and when
				// the stored state changes.
				GuiUtility.SetControlActiveState(this, value, ref active);
			}
		}

		/// <summary>
		/// <see cref="InvToolTipManager"/> instance using InvTools.
		/// </summary>
		protected InvToolTipManager ToolTipManager
		{
			get
			{
				// The manager is created on first access and reused after that. It always starts
				// with the Standard display style.
				if (toolTipManager == null)
				{
					toolTipManager = new InvToolTipManager();
					toolTipManager.DisplayStyle = ToolTipDisplayStyle.Standard;
				}

				return toolTipManager;
			}
		}
		
		/// <summary>
		/// Gets or sets value determining whether global blocking will be started. When turned on, user can interact
		/// only with this form, while another forms and application are blocked and indicate system busy state.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool BlockInput
		{
			get
			{
				return blockInput;
			}

			set
			{
				// The value is forwarded to InputBlocker on every assignment, even when it has not
				// changed.
				blockInput = value;
				InputBlocker.BlockInput = value;
			}
		}

		public event EventHandler WaitCursorChanged;

		/// <summary>
		/// Gets or sets value determining whether form use wait(hourglass) cursor.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool WaitCursor
		{
			get
			{
				return UseWaitCursor;
			}

			set
			{
				// The event fires only on a real change, so assigning the same value twice raises
				// it once.
				if (value != UseWaitCursor)
				{
					this.UseWaitCursor = value;
					// The null check covers a form with no subscribers.
					if (WaitCursorChanged != null)
						WaitCursorChanged(this, EventArgs.Empty);
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // InvForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "InvForm";
            this.Text = "InvForm";
            this.ResumeLayout(false);

		}
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
				if( toolTipManager != null )
				{
					toolTipManager.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
	}
}
