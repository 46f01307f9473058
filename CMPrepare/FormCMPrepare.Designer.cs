namespace CMPrepare
{
    partial class FormCMPrepare
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBoxHeader = new System.Windows.Forms.PictureBox();
            this.panelWelcome = new System.Windows.Forms.Panel();
            this.pictureBoxWelcome = new System.Windows.Forms.PictureBox();
            this.labelWelcome = new System.Windows.Forms.Label();
            this.radioButtonLync = new System.Windows.Forms.RadioButton();
            this.radioButtonOnline = new System.Windows.Forms.RadioButton();
            this.radioButtonBoth = new System.Windows.Forms.RadioButton();
            this.panelLync = new System.Windows.Forms.Panel();
            this.listViewPools = new System.Windows.Forms.ListView();
            this.columnHeaderPool = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMachines = new System.Windows.Forms.ColumnHeader();
            this.labelSipDomain = new System.Windows.Forms.Label();
            this.labelRegistrar = new System.Windows.Forms.Label();
            this.comboBoxRegistrar = new System.Windows.Forms.ComboBox();
            this.labelAdminWarning = new System.Windows.Forms.Label();
            this.labelCertificate = new System.Windows.Forms.Label();
            this.comboBoxAuthority = new System.Windows.Forms.ComboBox();
            this.buttonRequestCertificate = new System.Windows.Forms.Button();
            this.panelOffice365 = new System.Windows.Forms.Panel();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonLoadDomains = new System.Windows.Forms.Button();
            this.listBoxDomains = new System.Windows.Forms.ListBox();
            this.panelPrepare = new System.Windows.Forms.Panel();
            this.pictureBoxConfig = new System.Windows.Forms.PictureBox();
            this.labelPrepare = new System.Windows.Forms.Label();
            this.listViewSteps = new System.Windows.Forms.ListView();
            this.columnHeaderStep = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderResult = new System.Windows.Forms.ColumnHeader();
            this.imageListSteps = new System.Windows.Forms.ImageList(this.components);
            this.textBoxOutput = new System.Windows.Forms.TextBox();
            this.panelFinish = new System.Windows.Forms.Panel();
            this.pictureBoxFinish = new System.Windows.Forms.PictureBox();
            this.labelFinish = new System.Windows.Forms.Label();
            this.textBoxErrors = new System.Windows.Forms.TextBox();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pictureBoxHeader
            // 
            this.pictureBoxHeader.Image = global::CMPrepare.Properties.Resources.SetupHeader;
            this.pictureBoxHeader.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxHeader.Name = "pictureBoxHeader";
            this.pictureBoxHeader.Size = new System.Drawing.Size(600, 60);
            this.pictureBoxHeader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // panelWelcome
            // 
            this.panelWelcome.Controls.Add(this.pictureBoxWelcome);
            this.panelWelcome.Controls.Add(this.labelWelcome);
            this.panelWelcome.Controls.Add(this.radioButtonLync);
            this.panelWelcome.Controls.Add(this.radioButtonOnline);
            this.panelWelcome.Controls.Add(this.radioButtonBoth);
            this.panelWelcome.Location = new System.Drawing.Point(0, 0);
            this.panelWelcome.Name = "panelWelcome";
            this.panelWelcome.Size = new System.Drawing.Size(600, 380);
            // 
            // pictureBoxWelcome
            // 
            this.pictureBoxWelcome.Image = global::CMPrepare.Properties.Resources.Welcome;
            this.pictureBoxWelcome.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxWelcome.Name = "pictureBoxWelcome";
            this.pictureBoxWelcome.Size = new System.Drawing.Size(164, 314);
            // 
            // labelWelcome
            // 
            this.labelWelcome.Location = new System.Drawing.Point(180, 20);
            this.labelWelcome.Name = "labelWelcome";
            this.labelWelcome.Size = new System.Drawing.Size(400, 60);
            this.labelWelcome.Text = "This wizard prepares Lync Server and Office 365 for the CM server. Where will the CM server work?";
            // 
            // radioButtonLync
            // 
            this.radioButtonLync.Checked = true;
            this.radioButtonLync.Location = new System.Drawing.Point(180, 90);
            this.radioButtonLync.Name = "radioButtonLync";
            this.radioButtonLync.Size = new System.Drawing.Size(400, 24);
            this.radioButtonLync.Text = "Lync Server on premises";
            // 
            // radioButtonOnline
            // 
            this.radioButtonOnline.Location = new System.Drawing.Point(180, 120);
            this.radioButtonOnline.Name = "radioButtonOnline";
            this.radioButtonOnline.Size = new System.Drawing.Size(400, 24);
            this.radioButtonOnline.Text = "Office 365 only";
            // 
            // radioButtonBoth
            // 
            this.radioButtonBoth.Location = new System.Drawing.Point(180, 150);
            this.radioButtonBoth.Name = "radioButtonBoth";
            this.radioButtonBoth.Size = new System.Drawing.Size(400, 24);
            this.radioButtonBoth.Text = "Lync Server on premises and Office 365";
            // 
            // panelLync
            // 
            this.panelLync.Controls.Add(this.listViewPools);
            this.panelLync.Controls.Add(this.labelSipDomain);
            this.panelLync.Controls.Add(this.labelRegistrar);
            this.panelLync.Controls.Add(this.comboBoxRegistrar);
            this.panelLync.Controls.Add(this.labelAdminWarning);
            this.panelLync.Controls.Add(this.labelCertificate);
            this.panelLync.Controls.Add(this.comboBoxAuthority);
            this.panelLync.Controls.Add(this.buttonRequestCertificate);
            this.panelLync.Location = new System.Drawing.Point(0, 60);
            this.panelLync.Name = "panelLync";
            this.panelLync.Size = new System.Drawing.Size(600, 320);
            // 
            // listViewPools
            // 
            this.listViewPools.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderPool,
            this.columnHeaderType,
            this.columnHeaderVersion,
            this.columnHeaderMachines});
            this.listViewPools.Location = new System.Drawing.Point(10, 10);
            this.listViewPools.Name = "listViewPools";
            this.listViewPools.Size = new System.Drawing.Size(580, 140);
            this.listViewPools.View = System.Windows.Forms.View.Details;
            this.columnHeaderPool.Text = "Pool";
            this.columnHeaderPool.Width = 190;
            this.columnHeaderType.Text = "Type";
            this.columnHeaderType.Width = 80;
            this.columnHeaderVersion.Text = "Version";
            this.columnHeaderVersion.Width = 110;
            this.columnHeaderMachines.Text = "Machines";
            this.columnHeaderMachines.Width = 190;
            // 
            // labelSipDomain
            // 
            this.labelSipDomain.Location = new System.Drawing.Point(10, 158);
            this.labelSipDomain.Name = "labelSipDomain";
            this.labelSipDomain.Size = new System.Drawing.Size(580, 20);
            this.labelSipDomain.Text = "Reading the topology...";
            // 
            // labelRegistrar
            // 
            this.labelRegistrar.Location = new System.Drawing.Point(10, 186);
            this.labelRegistrar.Name = "labelRegistrar";
            this.labelRegistrar.Size = new System.Drawing.Size(110, 20);
            this.labelRegistrar.Text = "Registrar pool:";
            // 
            // comboBoxRegistrar
            // 
            this.comboBoxRegistrar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRegistrar.Location = new System.Drawing.Point(120, 183);
            this.comboBoxRegistrar.Name = "comboBoxRegistrar";
            this.comboBoxRegistrar.Size = new System.Drawing.Size(300, 21);
            this.comboBoxRegistrar.SelectedIndexChanged += new System.EventHandler(this.UpdateButtons);
            // 
            // labelAdminWarning
            // 
            this.labelAdminWarning.ForeColor = System.Drawing.Color.DarkRed;
            this.labelAdminWarning.Location = new System.Drawing.Point(10, 214);
            this.labelAdminWarning.Name = "labelAdminWarning";
            this.labelAdminWarning.Size = new System.Drawing.Size(580, 20);
            // 
            // labelCertificate
            // 
            this.labelCertificate.Location = new System.Drawing.Point(10, 242);
            this.labelCertificate.Name = "labelCertificate";
            this.labelCertificate.Size = new System.Drawing.Size(580, 34);
            // 
            // comboBoxAuthority
            // 
            this.comboBoxAuthority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAuthority.Location = new System.Drawing.Point(10, 282);
            this.comboBoxAuthority.Name = "comboBoxAuthority";
            this.comboBoxAuthority.Size = new System.Drawing.Size(410, 21);
            this.comboBoxAuthority.Visible = false;
            // 
            // buttonRequestCertificate
            // 
            this.buttonRequestCertificate.Location = new System.Drawing.Point(430, 280);
            this.buttonRequestCertificate.Name = "buttonRequestCertificate";
            this.buttonRequestCertificate.Size = new System.Drawing.Size(160, 25);
            this.buttonRequestCertificate.Text = "Request certificate";
            this.buttonRequestCertificate.Visible = false;
            this.buttonRequestCertificate.Click += new System.EventHandler(this.buttonRequestCertificate_Click);
            // 
            // panelOffice365
            // 
            this.panelOffice365.Controls.Add(this.labelUserName);
            this.panelOffice365.Controls.Add(this.textBoxUserName);
            this.panelOffice365.Controls.Add(this.labelPassword);
            this.panelOffice365.Controls.Add(this.textBoxPassword);
            this.panelOffice365.Controls.Add(this.buttonLoadDomains);
            this.panelOffice365.Controls.Add(this.listBoxDomains);
            this.panelOffice365.Location = new System.Drawing.Point(0, 60);
            this.panelOffice365.Name = "panelOffice365";
            this.panelOffice365.Size = new System.Drawing.Size(600, 320);
            // 
            // labelUserName
            // 
            this.labelUserName.Location = new System.Drawing.Point(10, 13);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(110, 20);
            this.labelUserName.Text = "Administrator:";
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Location = new System.Drawing.Point(120, 10);
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(300, 20);
            // 
            // labelPassword
            // 
            this.labelPassword.Location = new System.Drawing.Point(10, 43);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(110, 20);
            this.labelPassword.Text = "Password:";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(120, 40);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(300, 20);
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // buttonLoadDomains
            // 
            this.buttonLoadDomains.Location = new System.Drawing.Point(430, 38);
            this.buttonLoadDomains.Name = "buttonLoadDomains";
            this.buttonLoadDomains.Size = new System.Drawing.Size(160, 25);
            this.buttonLoadDomains.Text = "Load domains";
            this.buttonLoadDomains.Click += new System.EventHandler(this.buttonLoadDomains_Click);
            // 
            // listBoxDomains
            // 
            this.listBoxDomains.Location = new System.Drawing.Point(10, 75);
            this.listBoxDomains.Name = "listBoxDomains";
            this.listBoxDomains.Size = new System.Drawing.Size(580, 230);
            // 
            // panelPrepare
            // 
            this.panelPrepare.Controls.Add(this.pictureBoxConfig);
            this.panelPrepare.Controls.Add(this.labelPrepare);
            this.panelPrepare.Controls.Add(this.listViewSteps);
            this.panelPrepare.Controls.Add(this.textBoxOutput);
            this.panelPrepare.Location = new System.Drawing.Point(0, 60);
            this.panelPrepare.Name = "panelPrepare";
            this.panelPrepare.Size = new System.Drawing.Size(600, 320);
            // 
            // pictureBoxConfig
            // 
            this.pictureBoxConfig.Image = global::CMPrepare.Properties.Resources.config;
            this.pictureBoxConfig.Location = new System.Drawing.Point(10, 5);
            this.pictureBoxConfig.Name = "pictureBoxConfig";
            this.pictureBoxConfig.Size = new System.Drawing.Size(48, 48);
            // 
            // labelPrepare
            // 
            this.labelPrepare.Location = new System.Drawing.Point(70, 20);
            this.labelPrepare.Name = "labelPrepare";
            this.labelPrepare.Size = new System.Drawing.Size(520, 20);
            this.labelPrepare.Text = "Preparing the CM server...";
            // 
            // listViewSteps
            // 
            this.listViewSteps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderStep,
            this.columnHeaderResult});
            this.listViewSteps.Location = new System.Drawing.Point(10, 60);
            this.listViewSteps.Name = "listViewSteps";
            this.listViewSteps.Size = new System.Drawing.Size(580, 150);
            this.listViewSteps.SmallImageList = this.imageListSteps;
            this.listViewSteps.View = System.Windows.Forms.View.Details;
            this.columnHeaderStep.Text = "Step";
            this.columnHeaderStep.Width = 200;
            this.columnHeaderResult.Text = "Result";
            this.columnHeaderResult.Width = 370;
            // 
            // textBoxOutput
            // 
            this.textBoxOutput.Location = new System.Drawing.Point(10, 215);
            this.textBoxOutput.Multiline = true;
            this.textBoxOutput.Name = "textBoxOutput";
            this.textBoxOutput.ReadOnly = true;
            this.textBoxOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxOutput.Size = new System.Drawing.Size(580, 100);
            // 
            // panelFinish
            // 
            this.panelFinish.Controls.Add(this.pictureBoxFinish);
            this.panelFinish.Controls.Add(this.labelFinish);
            this.panelFinish.Controls.Add(this.textBoxErrors);
            this.panelFinish.Location = new System.Drawing.Point(0, 60);
            this.panelFinish.Name = "panelFinish";
            this.panelFinish.Size = new System.Drawing.Size(600, 320);
            // 
            // pictureBoxFinish
            // 
            this.pictureBoxFinish.Location = new System.Drawing.Point(10, 10);
            this.pictureBoxFinish.Name = "pictureBoxFinish";
            this.pictureBoxFinish.Size = new System.Drawing.Size(48, 48);
            this.pictureBoxFinish.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // labelFinish
            // 
            this.labelFinish.Location = new System.Drawing.Point(70, 25);
            this.labelFinish.Name = "labelFinish";
            this.labelFinish.Size = new System.Drawing.Size(520, 20);
            // 
            // textBoxErrors
            // 
            this.textBoxErrors.Location = new System.Drawing.Point(10, 70);
            this.textBoxErrors.Multiline = true;
            this.textBoxErrors.Name = "textBoxErrors";
            this.textBoxErrors.ReadOnly = true;
            this.textBoxErrors.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxErrors.Size = new System.Drawing.Size(580, 240);
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new System.Drawing.Point(330, 390);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(80, 25);
            this.buttonBack.Text = "< Back";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(415, 390);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(80, 25);
            this.buttonNext.Text = "Next >";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(505, 390);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 25);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormCMPrepare
            // 
            this.ClientSize = new System.Drawing.Size(600, 425);
            this.Controls.Add(this.pictureBoxHeader);
            this.Controls.Add(this.panelWelcome);
            this.Controls.Add(this.panelLync);
            this.Controls.Add(this.panelOffice365);
            this.Controls.Add(this.panelPrepare);
            this.Controls.Add(this.panelFinish);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormCMPrepare";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CMPrepare";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxHeader;
        private System.Windows.Forms.Panel panelWelcome;
        private System.Windows.Forms.PictureBox pictureBoxWelcome;
        private System.Windows.Forms.Label labelWelcome;
        private System.Windows.Forms.RadioButton radioButtonLync;
        private System.Windows.Forms.RadioButton radioButtonOnline;
        private System.Windows.Forms.RadioButton radioButtonBoth;
        private System.Windows.Forms.Panel panelLync;
        private System.Windows.Forms.ListView listViewPools;
        private System.Windows.Forms.ColumnHeader columnHeaderPool;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderVersion;
        private System.Windows.Forms.ColumnHeader columnHeaderMachines;
        private System.Windows.Forms.Label labelSipDomain;
        private System.Windows.Forms.Label labelRegistrar;
        private System.Windows.Forms.ComboBox comboBoxRegistrar;
        private System.Windows.Forms.Label labelAdminWarning;
        private System.Windows.Forms.Label labelCertificate;
        private System.Windows.Forms.ComboBox comboBoxAuthority;
        private System.Windows.Forms.Button buttonRequestCertificate;
        private System.Windows.Forms.Panel panelOffice365;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonLoadDomains;
        private System.Windows.Forms.ListBox listBoxDomains;
        private System.Windows.Forms.Panel panelPrepare;
        private System.Windows.Forms.PictureBox pictureBoxConfig;
        private System.Windows.Forms.Label labelPrepare;
        private System.Windows.Forms.ListView listViewSteps;
        private System.Windows.Forms.ColumnHeader columnHeaderStep;
        private System.Windows.Forms.ColumnHeader columnHeaderResult;
        private System.Windows.Forms.ImageList imageListSteps;
        private System.Windows.Forms.TextBox textBoxOutput;
        private System.Windows.Forms.Panel panelFinish;
        private System.Windows.Forms.PictureBox pictureBoxFinish;
        private System.Windows.Forms.Label labelFinish;
        private System.Windows.Forms.TextBox textBoxErrors;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonCancel;
    }
}
