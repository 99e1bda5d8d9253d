namespace AlveZo
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button_OK = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.textBox_CompanyName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_UserName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_ComputerName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox_Duration = new System.Windows.Forms.ComboBox();
            this.textBox_ComputerSID = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.button_refreshCurLicInfo = new System.Windows.Forms.Button();
            this.label_CurLicenseInfo = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBox_Type = new System.Windows.Forms.ComboBox();
            this.button_computersid = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.button_SaveRequestFile = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label_LicenseState = new System.Windows.Forms.Label();
            this.button_StoreActivate = new System.Windows.Forms.Button();
            this.button_LoadLicenseFile = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.numericUpDownFloatingDuration = new System.Windows.Forms.NumericUpDown();
            this.comboBoxAutoCheckOutFloatingType = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxFloatingType = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.labelTimePeriod = new System.Windows.Forms.Label();
            this.labelValidityStatus = new System.Windows.Forms.Label();
            this.buttonCheckInFloating = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxLicServIP = new System.Windows.Forms.TextBox();
            this.button_getLicense = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFloatingDuration)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(458, 28);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(100, 84);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(458, 229);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(100, 32);
            this.button_OK.TabIndex = 0;
            this.button_OK.Text = "Close";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "xml";
            this.openFileDialog1.FileName = "Licence.xml";
            this.openFileDialog1.Filter = "Xml file (*.xml)|*.xml|All files (*.*)|*.*";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.FileName = "LicenceRq.xml";
            this.saveFileDialog1.Filter = "Xml file (*.xml)|*.xml|All files (*.*)|*.*";
            // 
            // textBox_CompanyName
            // 
            this.textBox_CompanyName.Location = new System.Drawing.Point(133, 25);
            this.textBox_CompanyName.Name = "textBox_CompanyName";
            this.textBox_CompanyName.Size = new System.Drawing.Size(241, 20);
            this.textBox_CompanyName.TabIndex = 5;
            this.toolTip1.SetToolTip(this.textBox_CompanyName, "the name of your company");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(15, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "User name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 14;
            this.label1.Text = "Company name";
            // 
            // textBox_UserName
            // 
            this.textBox_UserName.Location = new System.Drawing.Point(133, 50);
            this.textBox_UserName.Name = "textBox_UserName";
            this.textBox_UserName.Size = new System.Drawing.Size(241, 20);
            this.textBox_UserName.TabIndex = 6;
            this.toolTip1.SetToolTip(this.textBox_UserName, "your username on the computer");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 78);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Computer ID";
            // 
            // textBox_ComputerName
            // 
            this.textBox_ComputerName.Location = new System.Drawing.Point(133, 75);
            this.textBox_ComputerName.Name = "textBox_ComputerName";
            this.textBox_ComputerName.ReadOnly = true;
            this.textBox_ComputerName.Size = new System.Drawing.Size(108, 20);
            this.textBox_ComputerName.TabIndex = 7;
            this.toolTip1.SetToolTip(this.textBox_ComputerName, "this is set automatically");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(85, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "License duration";
            // 
            // comboBox_Duration
            // 
            this.comboBox_Duration.FormattingEnabled = true;
            this.comboBox_Duration.Items.AddRange(new object[] {
            "1 week",
            "1 month",
            "3 months",
            "6 months",
            "1 year",
            "unlimited"});
            this.comboBox_Duration.Location = new System.Drawing.Point(133, 101);
            this.comboBox_Duration.Name = "comboBox_Duration";
            this.comboBox_Duration.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Duration.TabIndex = 9;
            this.toolTip1.SetToolTip(this.comboBox_Duration, "the license duration you request");
            // 
            // textBox_ComputerSID
            // 
            this.textBox_ComputerSID.Location = new System.Drawing.Point(247, 75);
            this.textBox_ComputerSID.Name = "textBox_ComputerSID";
            this.textBox_ComputerSID.ReadOnly = true;
            this.textBox_ComputerSID.Size = new System.Drawing.Size(127, 20);
            this.textBox_ComputerSID.TabIndex = 8;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(3, 6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(449, 255);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.button_refreshCurLicInfo);
            this.tabPage1.Controls.Add(this.label_CurLicenseInfo);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(441, 229);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "License information";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // button_refreshCurLicInfo
            // 
            this.button_refreshCurLicInfo.Location = new System.Drawing.Point(183, 156);
            this.button_refreshCurLicInfo.Name = "button_refreshCurLicInfo";
            this.button_refreshCurLicInfo.Size = new System.Drawing.Size(75, 23);
            this.button_refreshCurLicInfo.TabIndex = 18;
            this.button_refreshCurLicInfo.Text = "Refresh";
            this.button_refreshCurLicInfo.UseVisualStyleBackColor = true;
            this.button_refreshCurLicInfo.Click += new System.EventHandler(this.button_refreshCurLicInfo_Click);
            // 
            // label_CurLicenseInfo
            // 
            this.label_CurLicenseInfo.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label_CurLicenseInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_CurLicenseInfo.Location = new System.Drawing.Point(6, 24);
            this.label_CurLicenseInfo.Name = "label_CurLicenseInfo";
            this.label_CurLicenseInfo.Size = new System.Drawing.Size(429, 109);
            this.label_CurLicenseInfo.TabIndex = 17;
            this.toolTip1.SetToolTip(this.label_CurLicenseInfo, "information of the current license");
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.comboBox_Type);
            this.tabPage2.Controls.Add(this.button_computersid);
            this.tabPage2.Controls.Add(this.linkLabel1);
            this.tabPage2.Controls.Add(this.button_SaveRequestFile);
            this.tabPage2.Controls.Add(this.textBox_ComputerSID);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.comboBox_Duration);
            this.tabPage2.Controls.Add(this.textBox_CompanyName);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.textBox_ComputerName);
            this.tabPage2.Controls.Add(this.textBox_UserName);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(441, 229);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Request new license";
            this.tabPage2.UseVisualStyleBackColor = true;
            this.tabPage2.Paint += new System.Windows.Forms.PaintEventHandler(this.tabPage2_Paint);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 131);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(67, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = "License type";
            // 
            // comboBox_Type
            // 
            this.comboBox_Type.FormattingEnabled = true;
            this.comboBox_Type.Items.AddRange(new object[] {
            "Developer",
            "User"});
            this.comboBox_Type.Location = new System.Drawing.Point(133, 128);
            this.comboBox_Type.Name = "comboBox_Type";
            this.comboBox_Type.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Type.TabIndex = 10;
            // 
            // button_computersid
            // 
            this.button_computersid.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_computersid.Location = new System.Drawing.Point(92, 75);
            this.button_computersid.Name = "button_computersid";
            this.button_computersid.Size = new System.Drawing.Size(31, 20);
            this.button_computersid.TabIndex = 18;
            this.button_computersid.Text = "Get";
            this.button_computersid.UseVisualStyleBackColor = true;
            this.button_computersid.Visible = false;
            this.button_computersid.Click += new System.EventHandler(this.button_computersid_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.linkLabel1.Location = new System.Drawing.Point(168, 161);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(267, 55);
            this.linkLabel1.TabIndex = 17;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "\r\n";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // button_SaveRequestFile
            // 
            this.button_SaveRequestFile.Location = new System.Drawing.Point(18, 171);
            this.button_SaveRequestFile.Name = "button_SaveRequestFile";
            this.button_SaveRequestFile.Size = new System.Drawing.Size(144, 35);
            this.button_SaveRequestFile.TabIndex = 11;
            this.button_SaveRequestFile.Text = "Save license request file";
            this.toolTip1.SetToolTip(this.button_SaveRequestFile, "save the request file");
            this.button_SaveRequestFile.UseVisualStyleBackColor = true;
            this.button_SaveRequestFile.Click += new System.EventHandler(this.button_SaveRequestFile_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label_LicenseState);
            this.tabPage3.Controls.Add(this.button_StoreActivate);
            this.tabPage3.Controls.Add(this.button_LoadLicenseFile);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(441, 229);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Register new license";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label_LicenseState
            // 
            this.label_LicenseState.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label_LicenseState.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label_LicenseState.Location = new System.Drawing.Point(5, 82);
            this.label_LicenseState.Name = "label_LicenseState";
            this.label_LicenseState.Size = new System.Drawing.Size(430, 122);
            this.label_LicenseState.TabIndex = 14;
            this.toolTip1.SetToolTip(this.label_LicenseState, "information of the loaded new license file");
            // 
            // button_StoreActivate
            // 
            this.button_StoreActivate.Enabled = false;
            this.button_StoreActivate.Location = new System.Drawing.Point(164, 32);
            this.button_StoreActivate.Name = "button_StoreActivate";
            this.button_StoreActivate.Size = new System.Drawing.Size(180, 28);
            this.button_StoreActivate.TabIndex = 16;
            this.button_StoreActivate.Text = "Store and activate new license";
            this.toolTip1.SetToolTip(this.button_StoreActivate, "store the new license file locally and register it to SimTecc");
            this.button_StoreActivate.UseVisualStyleBackColor = true;
            this.button_StoreActivate.Visible = false;
            this.button_StoreActivate.Click += new System.EventHandler(this.button_StoreActivate_Click);
            // 
            // button_LoadLicenseFile
            // 
            this.button_LoadLicenseFile.Location = new System.Drawing.Point(5, 32);
            this.button_LoadLicenseFile.Name = "button_LoadLicenseFile";
            this.button_LoadLicenseFile.Size = new System.Drawing.Size(153, 28);
            this.button_LoadLicenseFile.TabIndex = 3;
            this.button_LoadLicenseFile.Text = "Load new license file";
            this.toolTip1.SetToolTip(this.button_LoadLicenseFile, "load a new license file that you got from DrasaBex");
            this.button_LoadLicenseFile.UseVisualStyleBackColor = true;
            this.button_LoadLicenseFile.Click += new System.EventHandler(this.button_LoadLicenseFile_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.label10);
            this.tabPage4.Controls.Add(this.numericUpDownFloatingDuration);
            this.tabPage4.Controls.Add(this.comboBoxAutoCheckOutFloatingType);
            this.tabPage4.Controls.Add(this.label9);
            this.tabPage4.Controls.Add(this.label8);
            this.tabPage4.Controls.Add(this.comboBoxFloatingType);
            this.tabPage4.Controls.Add(this.label5);
            this.tabPage4.Controls.Add(this.textBoxPort);
            this.tabPage4.Controls.Add(this.labelTimePeriod);
            this.tabPage4.Controls.Add(this.labelValidityStatus);
            this.tabPage4.Controls.Add(this.buttonCheckInFloating);
            this.tabPage4.Controls.Add(this.label6);
            this.tabPage4.Controls.Add(this.textBoxLicServIP);
            this.tabPage4.Controls.Add(this.button_getLicense);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(441, 229);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Floating license";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(394, 88);
            this.label10.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(29, 13);
            this.label10.TabIndex = 19;
            this.label10.Text = "days";
            // 
            // numericUpDownFloatingDuration
            // 
            this.numericUpDownFloatingDuration.Location = new System.Drawing.Point(273, 86);
            this.numericUpDownFloatingDuration.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericUpDownFloatingDuration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownFloatingDuration.Name = "numericUpDownFloatingDuration";
            this.numericUpDownFloatingDuration.Size = new System.Drawing.Size(115, 20);
            this.numericUpDownFloatingDuration.TabIndex = 3;
            this.numericUpDownFloatingDuration.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // comboBoxAutoCheckOutFloatingType
            // 
            this.comboBoxAutoCheckOutFloatingType.FormattingEnabled = true;
            this.comboBoxAutoCheckOutFloatingType.Items.AddRange(new object[] {
            "Developer",
            "User"});
            this.comboBoxAutoCheckOutFloatingType.Location = new System.Drawing.Point(327, 152);
            this.comboBoxAutoCheckOutFloatingType.Name = "comboBoxAutoCheckOutFloatingType";
            this.comboBoxAutoCheckOutFloatingType.Size = new System.Drawing.Size(96, 21);
            this.comboBoxAutoCheckOutFloatingType.TabIndex = 5;
            this.comboBoxAutoCheckOutFloatingType.SelectedIndexChanged += new System.EventHandler(this.comboBoxAutoCheckOutFloatingType_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(179, 155);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(142, 13);
            this.label9.TabIndex = 18;
            this.label9.Text = "Auto check out license type:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(180, 115);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(70, 13);
            this.label8.TabIndex = 17;
            this.label8.Text = "License type:";
            // 
            // comboBoxFloatingType
            // 
            this.comboBoxFloatingType.FormattingEnabled = true;
            this.comboBoxFloatingType.Items.AddRange(new object[] {
            "Developer",
            "User"});
            this.comboBoxFloatingType.Location = new System.Drawing.Point(273, 112);
            this.comboBoxFloatingType.Name = "comboBoxFloatingType";
            this.comboBoxFloatingType.Size = new System.Drawing.Size(150, 21);
            this.comboBoxFloatingType.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 54);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(26, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "Port";
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new System.Drawing.Point(182, 51);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(85, 20);
            this.textBoxPort.TabIndex = 2;
            // 
            // labelTimePeriod
            // 
            this.labelTimePeriod.AutoSize = true;
            this.labelTimePeriod.Location = new System.Drawing.Point(180, 88);
            this.labelTimePeriod.Name = "labelTimePeriod";
            this.labelTimePeriod.Size = new System.Drawing.Size(87, 13);
            this.labelTimePeriod.TabIndex = 13;
            this.labelTimePeriod.Text = "License valid for:";
            // 
            // labelValidityStatus
            // 
            this.labelValidityStatus.AutoSize = true;
            this.labelValidityStatus.Location = new System.Drawing.Point(179, 196);
            this.labelValidityStatus.Name = "labelValidityStatus";
            this.labelValidityStatus.Size = new System.Drawing.Size(157, 13);
            this.labelValidityStatus.TabIndex = 11;
            this.labelValidityStatus.Text = "No floating license checked out";
            // 
            // buttonCheckInFloating
            // 
            this.buttonCheckInFloating.Location = new System.Drawing.Point(18, 114);
            this.buttonCheckInFloating.Name = "buttonCheckInFloating";
            this.buttonCheckInFloating.Size = new System.Drawing.Size(133, 23);
            this.buttonCheckInFloating.TabIndex = 7;
            this.buttonCheckInFloating.Text = "Check in license";
            this.buttonCheckInFloating.UseVisualStyleBackColor = true;
            this.buttonCheckInFloating.Click += new System.EventHandler(this.buttonCheckInFloating_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 28);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(158, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "License Server (IP or hostname)";
            // 
            // textBoxLicServIP
            // 
            this.textBoxLicServIP.Location = new System.Drawing.Point(183, 25);
            this.textBoxLicServIP.Name = "textBoxLicServIP";
            this.textBoxLicServIP.Size = new System.Drawing.Size(240, 20);
            this.textBoxLicServIP.TabIndex = 1;
            // 
            // button_getLicense
            // 
            this.button_getLicense.Location = new System.Drawing.Point(18, 85);
            this.button_getLicense.Name = "button_getLicense";
            this.button_getLicense.Size = new System.Drawing.Size(133, 23);
            this.button_getLicense.TabIndex = 6;
            this.button_getLicense.Text = "Check out license";
            this.button_getLicense.UseVisualStyleBackColor = true;
            this.button_getLicense.Click += new System.EventHandler(this.button_getLicense_Click);
            // 
            // updateTimer
            // 
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 5000;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(570, 273);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "SimTecc Licensing Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFloatingDuration)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.TextBox textBox_CompanyName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_UserName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_ComputerName;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox_Duration;
        private System.Windows.Forms.TextBox textBox_ComputerSID;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button button_SaveRequestFile;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label_CurLicenseInfo;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label_LicenseState;
        private System.Windows.Forms.Button button_StoreActivate;
        private System.Windows.Forms.Button button_LoadLicenseFile;
        private System.Windows.Forms.Button button_refreshCurLicInfo;
        private System.Windows.Forms.Button button_computersid;
        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox comboBox_Type;
		private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.ComboBox comboBoxAutoCheckOutFloatingType;
		private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxFloatingType;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Label labelTimePeriod;
        private System.Windows.Forms.Label labelValidityStatus;
        private System.Windows.Forms.Button buttonCheckInFloating;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxLicServIP;
        private System.Windows.Forms.Button button_getLicense;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown numericUpDownFloatingDuration;
    }
}
