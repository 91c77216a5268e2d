/*
 * Hosts a multi-step wizard: a left panel with a logo, a center panel that shows the current step
 * control, and a bottom bar with Back, Next/Finish, Cancel and an optional Support button. The
 * WizardBase set through Wizard supplies a steps manager that tracks the current step, and
 * RefreshStepControl swaps that step into panelStep and updates Back and Next. Pressing Next
 * disables the buttons and the step, calls the step's UpdateData on the UI thread, then runs its
 * NextAction on a BackgroundWorker. NextActionCompleted advances, closes with DialogResult.OK on
 * the last step, or reports the error. Closing without OK asks the user to confirm.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dravelin.Shared.Forms.Drawing;
using Dravelin.Shared.Forms.Globalization;
using Dravelin.Shared.Forms.Helpers;
using Dravelin.Shared.Forms.Wizard;
using Dravelin.Shared.Utils;

namespace Dravelin.Shared.Forms.Wizard
{
    /// <summary>
    /// Base class for each wizard's form
    /// </summary>
    public class WizardForm : InvForm
    {
        /// <summary>
        /// Assigned through the internal Wizard setter. StepsManager and the button handlers
        /// dereference it, and OnLoad already uses it, so it must be set before the form loads.
        /// </summary>
        private WizardBase wizard;
        /// <summary>
        /// Stays null until the NextActionWorker property first creates it, so always read it
        /// through that property.
        /// </summary>
        private BackgroundWorker nextActionWorker;

        /// <summary>
        /// Delegate for the support button handler
        /// </summary>
        public delegate void SupportDelegate();
        /// <summary>
        /// Set only through SupportHandler; while it is null, buttonSupport stays hidden.
        /// </summary>
        private SupportDelegate supportDelegate;

        #region GUI structure

        private System.ComponentModel.IContainer components;

        protected InvPanel panelButtons;
        protected InvButton buttonBack;
        protected InvButton buttonCancel;
        protected InvButton buttonNext;
        protected InvPanel panelLeft;
        protected InvPanel panelStep;
        protected InvPictureBox pictureLogo;
        protected InvButton buttonSupport; // Defaults to hidden!

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelLeft = new InvPanel();
            this.pictureLogo = new InvPictureBox();
            this.panelButtons = new InvPanel();
            this.buttonCancel = new InvButton();
            this.buttonNext = new InvButton();
            this.buttonBack = new InvButton();
            this.panelStep = new InvPanel();
            this.buttonSupport = new InvButton();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.pictureLogo);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(170, 370);
            this.panelLeft.TabIndex = 0;
            // 
            // pictureLogo
            // 
            this.pictureLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
            this.pictureLogo.Location = new System.Drawing.Point(16, 326);
            this.pictureLogo.Name = "pictureLogo";
            this.pictureLogo.Size = new System.Drawing.Size(139, 32);
            this.pictureLogo.TabIndex = 1;
            this.pictureLogo.TabStop = false;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonSupport);
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonNext);
            this.panelButtons.Controls.Add(this.buttonBack);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(170, 324);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(465, 46);
            this.panelButtons.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(353, 12);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 22);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "buttonCancel";
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonNext.Location = new System.Drawing.Point(233, 12);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(100, 22);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "buttonNext";
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonBack.Location = new System.Drawing.Point(127, 12);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(100, 22);
            this.buttonBack.TabIndex = 0;
            this.buttonBack.Text = "buttonBack";
            // 
            // panelStep
            // 
            this.panelStep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelStep.Location = new System.Drawing.Point(170, 0);
            this.panelStep.Name = "panelStep";
            this.panelStep.Size = new System.Drawing.Size(465, 324);
            this.panelStep.TabIndex = 2;
            // 
            // buttonSupport
            // 
            this.buttonSupport.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.buttonSupport.Location = new System.Drawing.Point(6, 12);
            this.buttonSupport.Name = "buttonSupport";
            this.buttonSupport.Size = new System.Drawing.Size(100, 22);
            this.buttonSupport.TabIndex = 3;
            this.buttonSupport.Text = "buttonSupport";
            this.buttonSupport.Visible = false;
            // 
            // WizardForm
            // 
            this.AcceptButton = this.buttonNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(635, 370);
            this.Controls.Add(this.panelStep);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelLeft);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WizardForm";
            this.panelLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        public WizardForm()
        {
            InitializeComponent();
        }

        protected override void InitEventHandlers()
        {
            buttonBack.Click += OnBackButtonClicked;
            buttonNext.Click += OnNextButtonClicked;
            buttonCancel.Click += OnCancelButtonClicked;
            buttonSupport.Click += OnSupportButtonClicked;
        }

        
        public override void ApplyStyle()
        {
            // Base styling runs first so the wizard-wide settings below override it.
            base.ApplyStyle();

            // Common stuff for all wizard's forms
            pictureLogo.BackColor = System.Drawing.Color.Transparent;
            panelButtons.BackgroundImage = ImageLoader.GetWizardBackground("buttons");
            panelButtons.BackgroundImageLayout = ImageLayout.Stretch;
        }


        public override void Translate()
        {
            // Common stuff for all wizard's forms
            buttonBack.Text = string.Format("< {0}", CommonStrings.GetButtonName("Back"));
            buttonCancel.Text = CommonStrings.GetButtonName("Cancel");
            buttonSupport.Text = CommonStrings.GetButtonName("Support");

            ToolTipManager.SetToolTip(buttonBack, new InvToolTipInfo(CommonStrings.GetToolTipText(typeof(WizardForm), "Back")));
            ToolTipManager.SetToolTip(buttonCancel, new InvToolTipInfo(CommonStrings.GetToolTipText(typeof(WizardForm), "Cancel")));
            ToolTipManager.SetToolTip(buttonSupport, new InvToolTipInfo(CommonStrings.GetToolTipText(typeof(WizardForm), "Support")));

            // Next's text depends on the current step, so it is set apart from the fixed buttons
            // and again on every step change.
            TranslateNextButton();
        }

        private void TranslateNextButton()
        {
            // Skipped while Wizard is null, since StepsManager would dereference it;
            // RefreshStepControl calls this again once a step is shown.
            if (Wizard != null)
            {
                // On the last step the key is "Finish" and the text has no arrow; on any other
                // step it becomes, for example, "Next >" with the localized name.
                string buttonName = StepsManager.LastStep ? "Finish" : "Next";
                buttonNext.Text = StepsManager.LastStep ? CommonStrings.GetButtonName(buttonName) : string.Format("{0} >", CommonStrings.GetButtonName(buttonName));
                ToolTipManager.SetToolTip(buttonNext, new InvToolTipInfo(CommonStrings.GetToolTipText(typeof(WizardForm), buttonName)));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The first step is shown here, so Wizard must already be assigned when the form
            // loads.
            RefreshStepControl();
        }


        #region Wizard's functional

        /// <summary>
        /// Sets wizard's logic object for the form Assumes that the form is created individually on each wizard creation!
        /// </summary>
        public WizardBase Wizard
        {
            get { return wizard; }
            internal set
            {
                wizard = value;
            }
        }

        /// <summary>
        /// Simplifies the step's management calls
        /// </summary>
        private WizardStepsManager StepsManager
        {
            // Throws NullReferenceException if Wizard has not been set.
            get { return Wizard.StepsManager; }
        }


        /// <summary>
        /// Shows current wizard's steps xontrol
        /// </summary>
        private void RefreshStepControl()
        {
            // Clearing detaches the previous step control without disposing it, so that instance
            // stays usable.
            panelStep.Controls.Clear();
            StepsManager.CurrentStep.Dock = DockStyle.Fill;
            panelStep.Controls.Add(StepsManager.CurrentStep);
            // Back is hidden on the first step.
            buttonBack.Visible = !StepsManager.FirstStep;
            TranslateNextButton();
        }

        internal void SetNextButtonEnabled(bool enabled)
        {
            buttonNext.Enabled = enabled;
        }


        /// <summary>
        /// Await UI for the Next button call's action handling
        /// </summary>
        private BackgroundWorker NextActionWorker
        {
            get
            {
                if (nextActionWorker == null)
                {
                    nextActionWorker = new BackgroundWorker();
                    // Required for the CancelAsync call in OnClosing.
                    nextActionWorker.WorkerSupportsCancellation = true;
                    nextActionWorker.DoWork += DoNextAction;
                    nextActionWorker.RunWorkerCompleted += NextActionCompleted;
                }

                return nextActionWorker;
            }
        }

        /// <summary>
        /// Launches processing asynchromously
        /// </summary>
        private void DoNextAction(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. Any exception it throws is caught by BackgroundWorker and
            // arrives as e.Error in NextActionCompleted.
            StepsManager.CurrentStep.NextAction();
        }

        /// <summary>
        /// Rerurns control to the user and update GUI
        /// </summary>
        private void NextActionCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Captured before the step index can move, so the finally block re-enables the step
            // the user acted on, not the new one.
            WizardStepControl currentStep = StepsManager.CurrentStep;

            try
            {
                if (e.Error == null)
                {
                    if (!StepsManager.LastStep)
                    {
                        // The next step is shown first, and then UpdateContent fills it.
                        StepsManager.IncrementStep();
                        RefreshStepControl();

                        // No exception handling here
                        StepsManager.CurrentStep.UpdateContent();
                    }
                    else
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
                else
                {
                    // Every error is logged. InvValidationException shows as a warning and
                    // InvException or Win32Exception as an error; any other exception is rethrown
                    // on the UI thread after both finally blocks run.
                    Log.Error(e.Error);

                    try
                    {
                        if (e.Error is InvValidationException)
                        {
                            InvMessageBox.ShowWarning(this, e.Error.Message);
                        }
                        else if (e.Error is InvException || e.Error is Win32Exception)
                        {
                            InvMessageBox.ShowError(this, e.Error.Message);
                        }
                        else
                        {
                            throw e.Error;
                        }
                    }
                    finally
                    {
                        // Next is re-enabled only on failure; on success it is not re-enabled
                        // here.
                        buttonNext.Enabled = true;
                    }
                }
            }
            finally
            {
                // Runs on every path, including a rethrow, so the step, Back and Cancel do not
                // stay disabled.
                currentStep.Active = true;
                currentStep.UseWaitCursor = false;

                buttonBack.Enabled = true;
                buttonCancel.Enabled = true;
            }
        }

        #endregion


        #region Event handling methods

        private void OnBackButtonClicked(object sender, EventArgs e)
        {
            StepsManager.CurrentStep.BackAction();
            // BackAction runs before the index moves, so it acts on the step being left. The
            // earlier step then gets UpdateUI rather than UpdateContent.
            StepsManager.DecrementStep();
            RefreshStepControl();
            StepsManager.CurrentStep.UpdateUI();
        }


        /// <summary>
        /// Everything is disabled before the action starts so a second click cannot start another
        /// action while the worker runs.
        /// </summary>
        private void OnNextButtonClicked(object sender, EventArgs e)
        {
            // Disable controls
            buttonBack.Enabled = false;
            buttonNext.Enabled = false;
            buttonCancel.Enabled = false;

            // Disable step's controls
            StepsManager.CurrentStep.UseWaitCursor = true;
            StepsManager.CurrentStep.Active = false;

            // This raises an exception if current step's data is not correct; the completion
            // handler reports it and re-enables the buttons and the step.
            try
            {
                StepsManager.CurrentStep.UpdateData();
            }
            catch (Exception ex)
            {
                // Called directly on the UI thread with the exception as the error, so for invalid
                // data the worker and NextAction never start.
                NextActionCompleted(this, new RunWorkerCompletedEventArgs(null, ex, false));
                return;
            }

            // Run primary action
            NextActionWorker.RunWorkerAsync();
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
        }


        private void OnSupportButtonClicked(object sender, EventArgs e)
        {
            if (supportDelegate != null)
            {
                supportDelegate();
            }
        }

        #endregion


        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Closing the window by hitting the X 
            if (DialogResult != DialogResult.OK)
            {
                // Any close not marked OK, such as the title-bar X, asks first; any answer but Yes
                // keeps the form open. A Finish on the last step sets OK and skips the question.
                if (InvMessageBox.ShowQuestion(this, Translator.GetString("MQ_CancelWizard")) != DialogResult.Yes)
                {
                    e.Cancel = true;
                }
            }

            if (!e.Cancel)
            {
                // Reading NextActionWorker creates the worker if it does not exist yet; only a
                // busy worker is asked to cancel.
                if (NextActionWorker.IsBusy)
                {
                    NextActionWorker.CancelAsync();
                }
            }
        }

        /// <summary>
        /// A delegate to support button click to be assigned by the user
        /// </summary>
        public SupportDelegate SupportHandler
        {
            set
            {
                supportDelegate = value;
                // Assigning null hides the Support button again.
                buttonSupport.Visible = (supportDelegate != null);
            }
        }
    }
}
