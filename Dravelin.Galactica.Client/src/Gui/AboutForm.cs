/*
 * Shows an About dialog that adds licence details, fetched from the server, to the product rows of
 * the base form. The constructor builds every label through InitializeComponent. Translate sets
 * the captions. TuneForm hides the licence rows and shrinks the form when
 * ObbenoProtocol.IsFreeware() returns nonzero. OnLoad fills the value labels, choosing between a
 * count and the translated "Unlimited" by testing bits of RestrictionMask. Failures of type
 * InvException are logged and reported in the registered-to row.
 */
using System;

#region using directives

#endregion

namespace Dravelin.Galactica.Client.Gui
{
    /// <summary>
    /// AboutForm form showing license information.
    /// </summary>
    internal class AboutForm : Dravelin.Shared.Forms.AboutFormBase
    {
        #region Components designer vars

        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null here and Dispose
        /// skips it unless other code fills it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Labels come in pairs: the plain one holds a caption set by Translate, and the one ending
        /// in Value holds the figure that OnLoad writes.
        /// </summary>
        private Dravelin.Shared.Forms.InvLabel labelOptimizationCountValue;
        private Dravelin.Shared.Forms.InvLabel labelOptimizationCount;
        private Dravelin.Shared.Forms.InvLabel labelRestrictOptimizationCountInOneRunValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictOptimizationCountInOneRun;
        private Dravelin.Shared.Forms.InvLabel labelRestrictProjectsCountValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictProjectsCount;
        private Dravelin.Shared.Forms.InvLabel labelRestrictionRepositoriesCountValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictionRepositoriesCount;
        private Dravelin.Shared.Forms.InvLabel labelRestrictStandartLicenceTypeValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictStandartLicenceType;
        /// <summary>
        /// InitializeComponent creates this pair and both time-left labels hidden. It also places
        /// their value labels at y 321 and 336, below the 293-pixel client height. OnLoad still
        /// writes their text.
        /// </summary>
        private Dravelin.Shared.Forms.InvLabel labelRestrictTimePeriodValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictTimePeriod;
        private Dravelin.Shared.Forms.InvLabel labelRestrictTimeLeftValue;
        private Dravelin.Shared.Forms.InvLabel labelRestrictTimeLeft;
        private Dravelin.Shared.Forms.InvLabel labelOptimizationCountLeftValue;
        private Dravelin.Shared.Forms.InvLabel labelOptimizationCountLeft;

        #endregion

        #region Form constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AboutForm()
        {
            // This creates every label, so no member may touch them before this call.
            InitializeComponent();
        }

        #endregion

        #region Internal interface

        /// <summary>
        /// Translates labels on form.
        /// </summary>
        public override void Translate()
        {
            // The base class translates the shared captions first. The captions set below then
            // override or add to them for this form.
            base.Translate();

            // Translate
            this.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "About");
            // InitializeComponent makes labelDescription invisible and puts it at the same spot as
            // labelVersion, yet its caption is still set here.
            labelDescription.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelDescription");
            labelOptimizationCount.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelOptimizationCount");
            labelOptimizationCountLeft.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelOptimizationCountLeft");
            // The resource key is "labelRestictProjectsCount", spelled differently from the field
            // name. It must match the translation table, not the field.
            labelRestrictProjectsCount.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestictProjectsCount");
            labelRestrictionRepositoriesCount.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestrictionRepositoriesCount");
            labelRestrictOptimizationCountInOneRun.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestrictOptimizationCountInOneRun");
            labelRestrictStandartLicenceType.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestrictStandartLicenceType");
            labelRestrictTimeLeft.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestrictTimeLeft");
            labelRestrictTimePeriod.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelRestrictTimePeriod");
            // This uses the same nonzero IsFreeware() test as TuneForm and OnLoad. Without it, the
            // expiration caption keeps whatever text it already had.
            if (Dravelin.Galactica.Server.Tools.Protocol.ObbenoProtocol.IsFreeware() != 0)
            {
                labelExpirationDate.Text = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "labelExpirationDate");
            }
        }

        /// <summary>
        /// Tunes form for specific form version.
        /// </summary>
        protected override void TuneForm()
        {
            // The base class tunes the shared fields first, and this override then hides the
            // licence-specific rows on top of that.
            base.TuneForm();

            // Hide variant fields
            if (Dravelin.Galactica.Server.Tools.Protocol.ObbenoProtocol.IsFreeware() != 0)
            {
                // Each row is hidden as a caption and value pair, so no caption is left without
                // its value.
                labelRegisteredTo.Visible = false;
                labelRegisteredToValue.Visible = false;

                labelSerialNumber.Visible = false;
                labelSerialNumberValue.Visible = false;

                // The time-period and time-left pairs are missing from this list because
                // InitializeComponent already made them invisible.
                labelOptimizationCount.Visible = false;
                labelOptimizationCountValue.Visible = false;
                labelOptimizationCountLeft.Visible = false;
                labelOptimizationCountLeftValue.Visible = false;
                labelRestrictOptimizationCountInOneRun.Visible = false;
                labelRestrictOptimizationCountInOneRunValue.Visible = false;
                labelRestrictProjectsCount.Visible = false;
                labelRestrictProjectsCountValue.Visible = false;
                labelRestrictionRepositoriesCount.Visible = false;
                labelRestrictionRepositoriesCountValue.Visible = false;
                labelRestrictStandartLicenceType.Visible = false;
                labelRestrictStandartLicenceTypeValue.Visible = false;

                // The expiration row is hidden here as well, even though Translate sets its
                // caption in freeware mode.
                labelExpirationDate.Visible = false;
                labelExpirationDateValue.Visible = false;

                // Shrinks the form once the registration and licence rows are hidden. Those rows
                // begin at y 108, so the remaining header, logo and button fit in the smaller
                // height.
                this.Height = 225;
            }
        }

        #endregion

        #region System event handlers

        /// <summary>
        /// Fires when form has loaded. Initializes information by load license info.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The base handler runs first, so the base form's own load work is finished before the
            // licence values are filled in.
            base.OnLoad(e);
            // Only InvException and its subclasses are caught below. Any other exception leaves
            // OnLoad.
            try
            {
                //get license info
                string unlimitedString = Dravelin.Shared.Utils.Translator.GetString(this.GetType(), "Unlimited");
                // The licence data is fetched from the server every time the form loads.
                Dravelin.Galactica.Server.Licensing.GalacticaLicenseInfo licenseInfo = (object)Dravelin.Galactica.Client.Helpers.RemotingHelper.Instance().Server.GetLicenseInformation() as Dravelin.Galactica.Server.Licensing.GalacticaLicenseInfo;
                // These two values are written in every mode, including freeware, where TuneForm
                // has hidden their rows.
                labelRegisteredToValue.Text = licenseInfo.LicensedTo;
                labelSerialNumberValue.Text = licenseInfo.SerialNumber;

                // The freeware test runs once more here instead of being stored, so all three
                // methods ask ObbenoProtocol separately.
                if (Dravelin.Galactica.Server.Tools.Protocol.ObbenoProtocol.IsFreeware() != 0)
                {
                    // The freeware suffix is appended to the application's product name and
                    // replaces whatever the base class put in labelProduct.
                    labelProduct.Text = System.Windows.Forms.Application.ProductName + " FreeWare";
                }

                // The expiry date is today plus TrialDaysLeft, in the current culture's short date
                // format. With TrialDaysLeft of 10 it shows the date ten days from now. It is
                // shown only when bit 0x00000001 of RestrictionMask is set; otherwise the
                // translated "Unlimited" text is shown.
                labelExpirationDateValue.Text = (licenseInfo.RestrictionMask & 0x00000001) == 0x00000001 ? System.DateTime.Now.AddDays(licenseInfo.TrialDaysLeft).ToString("d") : unlimitedString;
                // For each mask bit, a set bit means the limit applies and its count is shown. A
                // clear bit shows "Unlimited".
                labelRestrictProjectsCountValue.Text = (licenseInfo.RestrictionMask & 0x00020000) == 0x00020000 ? licenseInfo.ProjectsCount.ToString() : unlimitedString;
                // Worked example: with RestrictionMask 0x00030001, the expiry date, the projects
                // count and the repository count (RepositariesCount) are shown. Bits 0x40000,
                // 0x80000 and 0x100 are clear, so the single-run limit and both optimization
                // counts show "Unlimited" and the licence type shows "Network".
                labelRestrictionRepositoriesCountValue.Text = (licenseInfo.RestrictionMask & 0x00010000) == 0x00010000 ? licenseInfo.RepositariesCount.ToString() : unlimitedString;
                // Bit 0x00040000 controls the limit on optimizations in one run, separately from
                // the total and remaining counts controlled by bit 0x100.
                labelRestrictOptimizationCountInOneRunValue.Text = (licenseInfo.RestrictionMask & 0x00040000) == 0x00040000 ? licenseInfo.OptimizationsCountInOneRun.ToString() : unlimitedString;
                // Bit 0x00080000 picks "Desktop", and a clear bit picks "Network". These two
                // strings are fixed and do not go through the Translator, unlike the other values.
                labelRestrictStandartLicenceTypeValue.Text = (licenseInfo.RestrictionMask & 0x00080000) == 0x00080000 ? "Desktop" : "Network";
                // This uses the same trial bit as the expiry date, so the total period and the
                // expiry are always shown or replaced by "Unlimited" together.
                labelRestrictTimePeriodValue.Text = (licenseInfo.RestrictionMask & 0x00000001) == 0x00000001 ? licenseInfo.TrialDaysTotal.ToString() : unlimitedString;

                // When bit 0x100 is set, both optimization labels show the server's counts. When
                // it is clear, both show "Unlimited".
                bool isUnlimitedCompacts = (licenseInfo.RestrictionMask & 0x100) == 0x100;
                // The counts are turned into text with ToString() and no format argument.
                labelOptimizationCountValue.Text = isUnlimitedCompacts ? licenseInfo.OptimizationsCountTotal.ToString() : unlimitedString;
                labelOptimizationCountLeftValue.Text = isUnlimitedCompacts ? licenseInfo.OptimizationsCountLeft.ToString() : unlimitedString;
                // This is written with no mask check. The days left appear even when no trial bit
                // is set.
                labelRestrictTimeLeftValue.Text = licenseInfo.TrialDaysLeft.ToString();

            }
            catch (Dravelin.Shared.InvException exc)
            {
                // The exception is logged before any label changes. Labels written before the
                // failure keep their new text, and the rest keep their earlier text.
                Dravelin.Shared.Utils.Log.Error(exc);
                // Without a licence the licence part tells why, in the words of the failed read.
                Dravelin.Galactica.Server.Licensing.GalacticaActivationException activation = exc as Dravelin.Galactica.Server.Licensing.GalacticaActivationException;
                // For an activation failure, the key is "ActivationErrorCode_" followed by the
                // error code, so code 5 looks up "ActivationErrorCode_5". This lookup uses the
                // Translator overload without a type, unlike the other lookups in this form. Any
                // other InvException shows its own Message.
                labelRegisteredToValue.Text = activation != null ? Dravelin.Shared.Utils.Translator.GetString("ActivationErrorCode_" + activation.ErrorCode) : exc.Message;
            }
        }

        #endregion

        #region Dispose method

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The base class releases the rest.
            if (disposing && (components != null))
            {
                // Only the container's components are disposed here. The labels built in
                // InitializeComponent are added to Controls and are not disposed in this method.
                components.Dispose();
            }
            // The base Dispose runs every time, whether disposing is true or false and whether
            // components is null.
            base.Dispose(disposing);
        }

        #endregion

        #region Generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.labelOptimizationCountValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelOptimizationCount = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictOptimizationCountInOneRunValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictOptimizationCountInOneRun = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictProjectsCountValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictProjectsCount = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictionRepositoriesCountValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictionRepositoriesCount = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictStandartLicenceTypeValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictStandartLicenceType = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictTimePeriodValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictTimePeriod = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictTimeLeftValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelRestrictTimeLeft = new Dravelin.Shared.Forms.InvLabel();
            this.labelOptimizationCountLeftValue = new Dravelin.Shared.Forms.InvLabel();
            this.labelOptimizationCountLeft = new Dravelin.Shared.Forms.InvLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(365, 258);
            // 
            // labelCompany
            // 
            this.labelCompany.BackColor = System.Drawing.Color.Transparent;
            this.labelCompany.Location = new System.Drawing.Point(168, 9);
            this.labelCompany.Size = new System.Drawing.Size(256, 18);
            // 
            // labelProduct
            // 
            this.labelProduct.BackColor = System.Drawing.Color.Transparent;
            this.labelProduct.Location = new System.Drawing.Point(168, 33);
            this.labelProduct.Size = new System.Drawing.Size(256, 27);
            // 
            // labelDescription
            // 
            this.labelDescription.BackColor = System.Drawing.Color.Transparent;
            this.labelDescription.Location = new System.Drawing.Point(168, 66);
            this.labelDescription.Size = new System.Drawing.Size(256, 15);
            this.labelDescription.Visible = false;
            this.labelDescription.WrapText = false;
            // 
            // labelVersion
            // 
            this.labelVersion.BackColor = System.Drawing.Color.Transparent;
            this.labelVersion.Location = new System.Drawing.Point(168, 66);
            this.labelVersion.Size = new System.Drawing.Size(256, 15);
            // 
            // labelCopyright
            // 
            this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
            this.labelCopyright.Location = new System.Drawing.Point(168, 87);
            this.labelCopyright.Size = new System.Drawing.Size(272, 15);
            // 
            // labelRegisteredTo
            // 
            this.labelRegisteredTo.BackColor = System.Drawing.Color.Transparent;
            this.labelRegisteredTo.Location = new System.Drawing.Point(168, 108);
            // 
            // labelRegisteredToValue
            // 
            this.labelRegisteredToValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRegisteredToValue.Location = new System.Drawing.Point(288, 108);
            this.labelRegisteredToValue.Size = new System.Drawing.Size(152, 15);
            // 
            // labelSerialNumberValue
            // 
            this.labelSerialNumberValue.BackColor = System.Drawing.Color.Transparent;
            this.labelSerialNumberValue.Location = new System.Drawing.Point(288, 123);
            this.labelSerialNumberValue.Size = new System.Drawing.Size(152, 15);
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.BackColor = System.Drawing.Color.Transparent;
            this.labelSerialNumber.Location = new System.Drawing.Point(168, 123);
            // 
            // labelExpirationDateValue
            // 
            this.labelExpirationDateValue.BackColor = System.Drawing.Color.Transparent;
            this.labelExpirationDateValue.Location = new System.Drawing.Point(288, 138);
            this.labelExpirationDateValue.Size = new System.Drawing.Size(152, 15);
            // 
            // labelExpirationDate
            // 
            this.labelExpirationDate.BackColor = System.Drawing.Color.Transparent;
            this.labelExpirationDate.Location = new System.Drawing.Point(168, 138);
            // 
            // pictureLogo
            // 
            this.pictureLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureLogo.Image")));
            this.pictureLogo.Location = new System.Drawing.Point(12, 9);
            this.pictureLogo.Size = new System.Drawing.Size(150, 144);
            this.pictureLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // labelOptimizationCountValue
            // 
            this.labelOptimizationCountValue.BackColor = System.Drawing.Color.Transparent;
            this.labelOptimizationCountValue.Location = new System.Drawing.Point(288, 159);
            this.labelOptimizationCountValue.Name = "labelOptimizationCountValue";
            this.labelOptimizationCountValue.Size = new System.Drawing.Size(152, 15);
            this.labelOptimizationCountValue.TabIndex = 19;
            this.labelOptimizationCountValue.Text = string.Empty;
            // 
            // labelOptimizationCount
            // 
            this.labelOptimizationCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOptimizationCount.BackColor = System.Drawing.Color.Transparent;
            this.labelOptimizationCount.Location = new System.Drawing.Point(12, 159);
            this.labelOptimizationCount.Name = "labelOptimizationCount";
            this.labelOptimizationCount.Size = new System.Drawing.Size(172, 15);
            this.labelOptimizationCount.TabIndex = 20;
            this.labelOptimizationCount.Text = "OptimizationCount";
            // 
            // labelRestrictOptimizationCountInOneRunValue
            // 
            this.labelRestrictOptimizationCountInOneRunValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictOptimizationCountInOneRunValue.Location = new System.Drawing.Point(288, 189);
            this.labelRestrictOptimizationCountInOneRunValue.Name = "labelRestrictOptimizationCountInOneRunValue";
            this.labelRestrictOptimizationCountInOneRunValue.Size = new System.Drawing.Size(152, 15);
            this.labelRestrictOptimizationCountInOneRunValue.TabIndex = 21;
            this.labelRestrictOptimizationCountInOneRunValue.Text = string.Empty;
            // 
            // labelRestrictOptimizationCountInOneRun
            // 
            this.labelRestrictOptimizationCountInOneRun.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictOptimizationCountInOneRun.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictOptimizationCountInOneRun.Location = new System.Drawing.Point(12, 189);
            this.labelRestrictOptimizationCountInOneRun.Name = "labelRestrictOptimizationCountInOneRun";
            this.labelRestrictOptimizationCountInOneRun.Size = new System.Drawing.Size(198, 15);
            this.labelRestrictOptimizationCountInOneRun.TabIndex = 22;
            this.labelRestrictOptimizationCountInOneRun.Text = "RestrictOptimizationCountInOneRun";
            // 
            // labelRestrictProjectsCountValue
            // 
            this.labelRestrictProjectsCountValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictProjectsCountValue.Location = new System.Drawing.Point(288, 204);
            this.labelRestrictProjectsCountValue.Name = "labelRestictProjectsCountValue";
            this.labelRestrictProjectsCountValue.Size = new System.Drawing.Size(152, 15);
            this.labelRestrictProjectsCountValue.TabIndex = 23;
            this.labelRestrictProjectsCountValue.Text = string.Empty;
            // 
            // labelRestrictProjectsCount
            // 
            this.labelRestrictProjectsCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictProjectsCount.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictProjectsCount.Location = new System.Drawing.Point(12, 204);
            this.labelRestrictProjectsCount.Name = "labelRestictProjectsCount";
            this.labelRestrictProjectsCount.Size = new System.Drawing.Size(172, 15);
            this.labelRestrictProjectsCount.TabIndex = 24;
            this.labelRestrictProjectsCount.Text = "RestictProjectsCount";
            // 
            // labelRestrictionRepositoriesCountValue
            // 
            this.labelRestrictionRepositoriesCountValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictionRepositoriesCountValue.Location = new System.Drawing.Point(288, 219);
            this.labelRestrictionRepositoriesCountValue.Name = "labelRestrictionRepositoriesCountValue";
            this.labelRestrictionRepositoriesCountValue.Size = new System.Drawing.Size(152, 15);
            this.labelRestrictionRepositoriesCountValue.TabIndex = 25;
            this.labelRestrictionRepositoriesCountValue.Text = string.Empty;
            // 
            // labelRestrictionRepositoriesCount
            // 
            this.labelRestrictionRepositoriesCount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictionRepositoriesCount.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictionRepositoriesCount.Location = new System.Drawing.Point(12, 219);
            this.labelRestrictionRepositoriesCount.Name = "labelRestrictionRepositoriesCount";
            this.labelRestrictionRepositoriesCount.Size = new System.Drawing.Size(172, 15);
            this.labelRestrictionRepositoriesCount.TabIndex = 26;
            this.labelRestrictionRepositoriesCount.Text = "RestrictionRepositoriesCount";
            // 
            // labelRestrictStandartLicenceTypeValue
            // 
            this.labelRestrictStandartLicenceTypeValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictStandartLicenceTypeValue.Location = new System.Drawing.Point(288, 234);
            this.labelRestrictStandartLicenceTypeValue.Name = "labelRestrictStandartLicenceTypeValue";
            this.labelRestrictStandartLicenceTypeValue.Size = new System.Drawing.Size(152, 15);
            this.labelRestrictStandartLicenceTypeValue.TabIndex = 27;
            this.labelRestrictStandartLicenceTypeValue.Text = string.Empty;
            // 
            // labelRestrictStandartLicenceType
            // 
            this.labelRestrictStandartLicenceType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictStandartLicenceType.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictStandartLicenceType.Location = new System.Drawing.Point(12, 234);
            this.labelRestrictStandartLicenceType.Name = "labelRestrictStandartLicenceType";
            this.labelRestrictStandartLicenceType.Size = new System.Drawing.Size(172, 15);
            this.labelRestrictStandartLicenceType.TabIndex = 28;
            this.labelRestrictStandartLicenceType.Text = "RestrictStandartLicenceType";
            // 
            // labelRestrictTimePeriodValue
            // 
            this.labelRestrictTimePeriodValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictTimePeriodValue.Location = new System.Drawing.Point(28, 321);
            this.labelRestrictTimePeriodValue.Name = "labelRestrictTimePeriodValue";
            this.labelRestrictTimePeriodValue.Size = new System.Drawing.Size(210, 15);
            this.labelRestrictTimePeriodValue.TabIndex = 29;
            this.labelRestrictTimePeriodValue.Text = string.Empty;
            this.labelRestrictTimePeriodValue.Visible = false;
            // 
            // labelRestrictTimePeriod
            // 
            this.labelRestrictTimePeriod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictTimePeriod.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictTimePeriod.Location = new System.Drawing.Point(12, 249);
            this.labelRestrictTimePeriod.Name = "labelRestrictTimePeriod";
            this.labelRestrictTimePeriod.Size = new System.Drawing.Size(172, 15);
            this.labelRestrictTimePeriod.TabIndex = 30;
            this.labelRestrictTimePeriod.Text = "RestrictTimePeriod";
            this.labelRestrictTimePeriod.Visible = false;
            // 
            // labelRestrictTimeLeftValue
            // 
            this.labelRestrictTimeLeftValue.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictTimeLeftValue.Location = new System.Drawing.Point(28, 336);
            this.labelRestrictTimeLeftValue.Name = "labelRestrictTimeLeftValue";
            this.labelRestrictTimeLeftValue.Size = new System.Drawing.Size(210, 15);
            this.labelRestrictTimeLeftValue.TabIndex = 31;
            this.labelRestrictTimeLeftValue.Text = string.Empty;
            this.labelRestrictTimeLeftValue.Visible = false;
            // 
            // labelRestrictTimeLeft
            // 
            this.labelRestrictTimeLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRestrictTimeLeft.BackColor = System.Drawing.Color.Transparent;
            this.labelRestrictTimeLeft.Location = new System.Drawing.Point(12, 264);
            this.labelRestrictTimeLeft.Name = "labelRestrictTimeLeft";
            this.labelRestrictTimeLeft.Size = new System.Drawing.Size(172, 15);
            this.labelRestrictTimeLeft.TabIndex = 32;
            this.labelRestrictTimeLeft.Text = "RestrictTimeLeft";
            this.labelRestrictTimeLeft.Visible = false;
            // 
            // labelOptimizationCountLeftValue
            // 
            this.labelOptimizationCountLeftValue.BackColor = System.Drawing.Color.Transparent;
            this.labelOptimizationCountLeftValue.Location = new System.Drawing.Point(288, 174);
            this.labelOptimizationCountLeftValue.Name = "labelOptimizationCountLeftValue";
            this.labelOptimizationCountLeftValue.Size = new System.Drawing.Size(152, 15);
            this.labelOptimizationCountLeftValue.TabIndex = 33;
            this.labelOptimizationCountLeftValue.Text = string.Empty;
            // 
            // labelOptimizationCountLeft
            // 
            this.labelOptimizationCountLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOptimizationCountLeft.BackColor = System.Drawing.Color.Transparent;
            this.labelOptimizationCountLeft.Location = new System.Drawing.Point(12, 174);
            this.labelOptimizationCountLeft.Name = "labelOptimizationCountLeft";
            this.labelOptimizationCountLeft.Size = new System.Drawing.Size(172, 15);
            this.labelOptimizationCountLeft.TabIndex = 34;
            this.labelOptimizationCountLeft.Text = "OptimizationCountLeft";
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(452, 293);
            this.ControlBox = false;
            this.Controls.Add(this.labelOptimizationCountLeftValue);
            this.Controls.Add(this.labelOptimizationCountLeft);
            this.Controls.Add(this.labelRestrictTimeLeftValue);
            this.Controls.Add(this.labelRestrictTimeLeft);
            this.Controls.Add(this.labelRestrictTimePeriodValue);
            this.Controls.Add(this.labelRestrictTimePeriod);
            this.Controls.Add(this.labelRestrictStandartLicenceTypeValue);
            this.Controls.Add(this.labelRestrictStandartLicenceType);
            this.Controls.Add(this.labelRestrictionRepositoriesCountValue);
            this.Controls.Add(this.labelRestrictionRepositoriesCount);
            this.Controls.Add(this.labelRestrictProjectsCountValue);
            this.Controls.Add(this.labelRestrictProjectsCount);
            this.Controls.Add(this.labelRestrictOptimizationCountInOneRunValue);
            this.Controls.Add(this.labelRestrictOptimizationCountInOneRun);
            this.Controls.Add(this.labelOptimizationCountValue);
            this.Controls.Add(this.labelOptimizationCount);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.Opacity = 1;
            this.Controls.SetChildIndex(this.pictureLogo, 0);
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.labelCompany, 0);
            this.Controls.SetChildIndex(this.labelProduct, 0);
            this.Controls.SetChildIndex(this.labelDescription, 0);
            this.Controls.SetChildIndex(this.labelVersion, 0);
            this.Controls.SetChildIndex(this.labelCopyright, 0);
            this.Controls.SetChildIndex(this.labelRegisteredTo, 0);
            this.Controls.SetChildIndex(this.labelRegisteredToValue, 0);
            this.Controls.SetChildIndex(this.labelSerialNumber, 0);
            this.Controls.SetChildIndex(this.labelSerialNumberValue, 0);
            this.Controls.SetChildIndex(this.labelExpirationDate, 0);
            this.Controls.SetChildIndex(this.labelExpirationDateValue, 0);
            this.Controls.SetChildIndex(this.labelOptimizationCount, 0);
            this.Controls.SetChildIndex(this.labelOptimizationCountValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictOptimizationCountInOneRun, 0);
            this.Controls.SetChildIndex(this.labelRestrictOptimizationCountInOneRunValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictProjectsCount, 0);
            this.Controls.SetChildIndex(this.labelRestrictProjectsCountValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictionRepositoriesCount, 0);
            this.Controls.SetChildIndex(this.labelRestrictionRepositoriesCountValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictStandartLicenceType, 0);
            this.Controls.SetChildIndex(this.labelRestrictStandartLicenceTypeValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictTimePeriod, 0);
            this.Controls.SetChildIndex(this.labelRestrictTimePeriodValue, 0);
            this.Controls.SetChildIndex(this.labelRestrictTimeLeft, 0);
            this.Controls.SetChildIndex(this.labelRestrictTimeLeftValue, 0);
            this.Controls.SetChildIndex(this.labelOptimizationCountLeft, 0);
            this.Controls.SetChildIndex(this.labelOptimizationCountLeftValue, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pictureLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
