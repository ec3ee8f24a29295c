namespace CYVELIA.Hal.ArrayReader.GUI
{
    partial class AxesControlGUI
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_BtnRight = new System.Windows.Forms.Button();
            this.m_BtnLeft = new System.Windows.Forms.Button();
            this.m_BtnUp = new System.Windows.Forms.Button();
            this.m_BtnDown = new System.Windows.Forms.Button();
            this.m_BtnFar = new System.Windows.Forms.Button();
            this.m_BtnNear = new System.Windows.Forms.Button();
            this.m_TBoxPosition = new System.Windows.Forms.TextBox();
            this.m_LblTBoxPosition = new System.Windows.Forms.Label();
            this.m_TBoxStatus = new System.Windows.Forms.TextBox();
            this.m_LblTBoxStatus = new System.Windows.Forms.Label();
            this.m_TBoxStepWidthXY = new System.Windows.Forms.TextBox();
            this.m_TBoxStepWidthZ = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_CBoxDevice = new System.Windows.Forms.ComboBox();
            this.m_BtnInitXYZ = new System.Windows.Forms.Button();
            this.m_BtnTray = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_BtnConnect = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.m_TBoxDeviceAddr = new System.Windows.Forms.TextBox();
            this.m_PanelFineAdjustment = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.m_PanelStatusInfo = new System.Windows.Forms.Panel();
            this.m_PanelDeviceConnect = new System.Windows.Forms.Panel();
            this.m_PanelAbsoluteMove = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_BtnAbsMoveGo = new System.Windows.Forms.Button();
            this.m_TBoxAbsMoveY = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_TBoxAbsMoveX = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_TBoxAbsMoveZ = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_TableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_PanelAdvancedControls = new System.Windows.Forms.Panel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_BtnPowerOn = new System.Windows.Forms.Button();
            this.m_BtnPowerOff = new System.Windows.Forms.Button();
            this.m_CBoxRefOnClose = new System.Windows.Forms.CheckBox();
            this.m_btnRefTargetMove = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.m_PanelFineAdjustment.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.m_PanelStatusInfo.SuspendLayout();
            this.m_PanelDeviceConnect.SuspendLayout();
            this.m_PanelAbsoluteMove.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.m_TableLayout.SuspendLayout();
            this.m_PanelAdvancedControls.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_BtnRight
            // 
            this.m_BtnRight.Enabled = false;
            this.m_BtnRight.Location = new System.Drawing.Point(95, 102);
            this.m_BtnRight.Name = "m_BtnRight";
            this.m_BtnRight.Size = new System.Drawing.Size(43, 41);
            this.m_BtnRight.TabIndex = 0;
            this.m_BtnRight.Text = "Right";
            this.m_BtnRight.UseVisualStyleBackColor = true;
            this.m_BtnRight.Click += new System.EventHandler(this.OnBtnRight_Click);
            // 
            // m_BtnLeft
            // 
            this.m_BtnLeft.Enabled = false;
            this.m_BtnLeft.Location = new System.Drawing.Point(6, 102);
            this.m_BtnLeft.Name = "m_BtnLeft";
            this.m_BtnLeft.Size = new System.Drawing.Size(43, 41);
            this.m_BtnLeft.TabIndex = 1;
            this.m_BtnLeft.Text = "Left";
            this.m_BtnLeft.UseVisualStyleBackColor = true;
            this.m_BtnLeft.Click += new System.EventHandler(this.OnBtnLeft_Click);
            // 
            // m_BtnUp
            // 
            this.m_BtnUp.Enabled = false;
            this.m_BtnUp.Location = new System.Drawing.Point(50, 60);
            this.m_BtnUp.Name = "m_BtnUp";
            this.m_BtnUp.Size = new System.Drawing.Size(43, 41);
            this.m_BtnUp.TabIndex = 2;
            this.m_BtnUp.Text = "Up";
            this.m_BtnUp.UseVisualStyleBackColor = true;
            this.m_BtnUp.Click += new System.EventHandler(this.OnBtnUp_Click);
            // 
            // m_BtnDown
            // 
            this.m_BtnDown.Enabled = false;
            this.m_BtnDown.Location = new System.Drawing.Point(50, 144);
            this.m_BtnDown.Name = "m_BtnDown";
            this.m_BtnDown.Size = new System.Drawing.Size(43, 41);
            this.m_BtnDown.TabIndex = 3;
            this.m_BtnDown.Text = "Down";
            this.m_BtnDown.UseVisualStyleBackColor = true;
            this.m_BtnDown.Click += new System.EventHandler(this.OnBtnDown_Click);
            // 
            // m_BtnFar
            // 
            this.m_BtnFar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnFar.Enabled = false;
            this.m_BtnFar.Location = new System.Drawing.Point(140, 144);
            this.m_BtnFar.Name = "m_BtnFar";
            this.m_BtnFar.Size = new System.Drawing.Size(43, 41);
            this.m_BtnFar.TabIndex = 5;
            this.m_BtnFar.Text = "Far";
            this.m_BtnFar.UseVisualStyleBackColor = true;
            this.m_BtnFar.Click += new System.EventHandler(this.OnBtnFar_Click);
            // 
            // m_BtnNear
            // 
            this.m_BtnNear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnNear.Enabled = false;
            this.m_BtnNear.Location = new System.Drawing.Point(140, 60);
            this.m_BtnNear.Name = "m_BtnNear";
            this.m_BtnNear.Size = new System.Drawing.Size(43, 41);
            this.m_BtnNear.TabIndex = 4;
            this.m_BtnNear.Text = "Near";
            this.m_BtnNear.UseVisualStyleBackColor = true;
            this.m_BtnNear.Click += new System.EventHandler(this.OnBtnNear_Click);
            // 
            // m_TBoxPosition
            // 
            this.m_TBoxPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxPosition.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TBoxPosition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_TBoxPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_TBoxPosition.Location = new System.Drawing.Point(51, 3);
            this.m_TBoxPosition.Name = "m_TBoxPosition";
            this.m_TBoxPosition.ReadOnly = true;
            this.m_TBoxPosition.Size = new System.Drawing.Size(141, 20);
            this.m_TBoxPosition.TabIndex = 6;
            this.m_TBoxPosition.TabStop = false;
            // 
            // m_LblTBoxPosition
            // 
            this.m_LblTBoxPosition.AutoSize = true;
            this.m_LblTBoxPosition.Location = new System.Drawing.Point(3, 5);
            this.m_LblTBoxPosition.Name = "m_LblTBoxPosition";
            this.m_LblTBoxPosition.Size = new System.Drawing.Size(47, 13);
            this.m_LblTBoxPosition.TabIndex = 7;
            this.m_LblTBoxPosition.Text = "Position:";
            this.m_LblTBoxPosition.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_TBoxStatus
            // 
            this.m_TBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxStatus.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_TBoxStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_TBoxStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_TBoxStatus.Location = new System.Drawing.Point(51, 25);
            this.m_TBoxStatus.Name = "m_TBoxStatus";
            this.m_TBoxStatus.ReadOnly = true;
            this.m_TBoxStatus.Size = new System.Drawing.Size(141, 20);
            this.m_TBoxStatus.TabIndex = 8;
            this.m_TBoxStatus.TabStop = false;
            // 
            // m_LblTBoxStatus
            // 
            this.m_LblTBoxStatus.AutoSize = true;
            this.m_LblTBoxStatus.Location = new System.Drawing.Point(10, 27);
            this.m_LblTBoxStatus.Name = "m_LblTBoxStatus";
            this.m_LblTBoxStatus.Size = new System.Drawing.Size(40, 13);
            this.m_LblTBoxStatus.TabIndex = 9;
            this.m_LblTBoxStatus.Text = "Status:";
            this.m_LblTBoxStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_TBoxStepWidthXY
            // 
            this.m_TBoxStepWidthXY.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxStepWidthXY.Location = new System.Drawing.Point(37, 19);
            this.m_TBoxStepWidthXY.Name = "m_TBoxStepWidthXY";
            this.m_TBoxStepWidthXY.Size = new System.Drawing.Size(133, 20);
            this.m_TBoxStepWidthXY.TabIndex = 10;
            // 
            // m_TBoxStepWidthZ
            // 
            this.m_TBoxStepWidthZ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxStepWidthZ.Location = new System.Drawing.Point(37, 45);
            this.m_TBoxStepWidthZ.Name = "m_TBoxStepWidthZ";
            this.m_TBoxStepWidthZ.Size = new System.Drawing.Size(133, 20);
            this.m_TBoxStepWidthZ.TabIndex = 11;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_TBoxStepWidthZ);
            this.groupBox1.Controls.Add(this.m_TBoxStepWidthXY);
            this.groupBox1.Location = new System.Drawing.Point(6, 191);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(177, 73);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Stepwidth /mm";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "X/Y";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(14, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Z";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_CBoxDevice
            // 
            this.m_CBoxDevice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_CBoxDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_CBoxDevice.FormattingEnabled = true;
            this.m_CBoxDevice.Location = new System.Drawing.Point(7, 18);
            this.m_CBoxDevice.Name = "m_CBoxDevice";
            this.m_CBoxDevice.Size = new System.Drawing.Size(176, 21);
            this.m_CBoxDevice.TabIndex = 13;
            this.m_CBoxDevice.SelectionChangeCommitted += new System.EventHandler(this.OnCBoxDevice_SelectionChangeCommitted);
            // 
            // m_BtnInitXYZ
            // 
            this.m_BtnInitXYZ.Location = new System.Drawing.Point(6, 18);
            this.m_BtnInitXYZ.Name = "m_BtnInitXYZ";
            this.m_BtnInitXYZ.Size = new System.Drawing.Size(56, 35);
            this.m_BtnInitXYZ.TabIndex = 14;
            this.m_BtnInitXYZ.Text = "Move to Reference";
            this.m_BtnInitXYZ.UseVisualStyleBackColor = true;
            this.m_BtnInitXYZ.Click += new System.EventHandler(this.OnBtnInitXYZ_Click);
            // 
            // m_BtnTray
            // 
            this.m_BtnTray.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnTray.Location = new System.Drawing.Point(130, 18);
            this.m_BtnTray.Name = "m_BtnTray";
            this.m_BtnTray.Size = new System.Drawing.Size(53, 35);
            this.m_BtnTray.TabIndex = 16;
            this.m_BtnTray.Text = "Open Tray";
            this.m_BtnTray.UseVisualStyleBackColor = true;
            this.m_BtnTray.Click += new System.EventHandler(this.OnBtnTray_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.m_BtnConnect);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.m_TBoxDeviceAddr);
            this.groupBox2.Controls.Add(this.m_CBoxDevice);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(189, 114);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Device";
            // 
            // m_BtnConnect
            // 
            this.m_BtnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnConnect.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.m_BtnConnect.Location = new System.Drawing.Point(7, 82);
            this.m_BtnConnect.Name = "m_BtnConnect";
            this.m_BtnConnect.Size = new System.Drawing.Size(176, 23);
            this.m_BtnConnect.TabIndex = 18;
            this.m_BtnConnect.Text = "Connect";
            this.m_BtnConnect.UseVisualStyleBackColor = true;
            this.m_BtnConnect.Click += new System.EventHandler(this.OnBtnConnect_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 18;
            this.label3.Text = "Address";
            // 
            // m_TBoxDeviceAddr
            // 
            this.m_TBoxDeviceAddr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxDeviceAddr.Location = new System.Drawing.Point(7, 56);
            this.m_TBoxDeviceAddr.Name = "m_TBoxDeviceAddr";
            this.m_TBoxDeviceAddr.Size = new System.Drawing.Size(176, 20);
            this.m_TBoxDeviceAddr.TabIndex = 14;
            // 
            // m_PanelFineAdjustment
            // 
            this.m_PanelFineAdjustment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PanelFineAdjustment.Controls.Add(this.groupBox4);
            this.m_PanelFineAdjustment.Location = new System.Drawing.Point(3, 345);
            this.m_PanelFineAdjustment.MinimumSize = new System.Drawing.Size(150, 274);
            this.m_PanelFineAdjustment.Name = "m_PanelFineAdjustment";
            this.m_PanelFineAdjustment.Size = new System.Drawing.Size(195, 274);
            this.m_PanelFineAdjustment.TabIndex = 18;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.m_btnRefTargetMove);
            this.groupBox4.Controls.Add(this.m_BtnInitXYZ);
            this.groupBox4.Controls.Add(this.m_BtnRight);
            this.groupBox4.Controls.Add(this.m_BtnFar);
            this.groupBox4.Controls.Add(this.m_BtnTray);
            this.groupBox4.Controls.Add(this.m_BtnNear);
            this.groupBox4.Controls.Add(this.m_BtnLeft);
            this.groupBox4.Controls.Add(this.m_BtnDown);
            this.groupBox4.Controls.Add(this.m_BtnUp);
            this.groupBox4.Controls.Add(this.groupBox1);
            this.groupBox4.Location = new System.Drawing.Point(3, 3);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(189, 269);
            this.groupBox4.TabIndex = 23;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Fine Adjustment";
            // 
            // m_PanelStatusInfo
            // 
            this.m_PanelStatusInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PanelStatusInfo.Controls.Add(this.m_LblTBoxPosition);
            this.m_PanelStatusInfo.Controls.Add(this.m_TBoxPosition);
            this.m_PanelStatusInfo.Controls.Add(this.m_TBoxStatus);
            this.m_PanelStatusInfo.Controls.Add(this.m_LblTBoxStatus);
            this.m_PanelStatusInfo.Location = new System.Drawing.Point(3, 625);
            this.m_PanelStatusInfo.MinimumSize = new System.Drawing.Size(150, 51);
            this.m_PanelStatusInfo.Name = "m_PanelStatusInfo";
            this.m_PanelStatusInfo.Size = new System.Drawing.Size(195, 51);
            this.m_PanelStatusInfo.TabIndex = 19;
            // 
            // m_PanelDeviceConnect
            // 
            this.m_PanelDeviceConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PanelDeviceConnect.Controls.Add(this.groupBox2);
            this.m_PanelDeviceConnect.Location = new System.Drawing.Point(3, 3);
            this.m_PanelDeviceConnect.MinimumSize = new System.Drawing.Size(150, 120);
            this.m_PanelDeviceConnect.Name = "m_PanelDeviceConnect";
            this.m_PanelDeviceConnect.Size = new System.Drawing.Size(195, 120);
            this.m_PanelDeviceConnect.TabIndex = 20;
            // 
            // m_PanelAbsoluteMove
            // 
            this.m_PanelAbsoluteMove.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PanelAbsoluteMove.Controls.Add(this.groupBox3);
            this.m_PanelAbsoluteMove.Location = new System.Drawing.Point(3, 217);
            this.m_PanelAbsoluteMove.MinimumSize = new System.Drawing.Size(150, 122);
            this.m_PanelAbsoluteMove.Name = "m_PanelAbsoluteMove";
            this.m_PanelAbsoluteMove.Size = new System.Drawing.Size(195, 122);
            this.m_PanelAbsoluteMove.TabIndex = 21;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.m_BtnAbsMoveGo);
            this.groupBox3.Controls.Add(this.m_TBoxAbsMoveY);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.m_TBoxAbsMoveX);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.m_TBoxAbsMoveZ);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(3, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(189, 115);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Absolute Move";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(18, 18);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 13);
            this.label7.TabIndex = 22;
            this.label7.Text = "Stepwidth /mm";
            // 
            // m_BtnAbsMoveGo
            // 
            this.m_BtnAbsMoveGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnAbsMoveGo.Location = new System.Drawing.Point(140, 34);
            this.m_BtnAbsMoveGo.Name = "m_BtnAbsMoveGo";
            this.m_BtnAbsMoveGo.Size = new System.Drawing.Size(45, 72);
            this.m_BtnAbsMoveGo.TabIndex = 0;
            this.m_BtnAbsMoveGo.Text = "GO";
            this.m_BtnAbsMoveGo.UseVisualStyleBackColor = true;
            this.m_BtnAbsMoveGo.Click += new System.EventHandler(this.OnBtnAbsMoveGo_Click);
            // 
            // m_TBoxAbsMoveY
            // 
            this.m_TBoxAbsMoveY.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxAbsMoveY.Location = new System.Drawing.Point(21, 60);
            this.m_TBoxAbsMoveY.Name = "m_TBoxAbsMoveY";
            this.m_TBoxAbsMoveY.Size = new System.Drawing.Size(117, 20);
            this.m_TBoxAbsMoveY.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 89);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(14, 13);
            this.label6.TabIndex = 24;
            this.label6.Text = "Z";
            // 
            // m_TBoxAbsMoveX
            // 
            this.m_TBoxAbsMoveX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxAbsMoveX.Location = new System.Drawing.Point(21, 34);
            this.m_TBoxAbsMoveX.Name = "m_TBoxAbsMoveX";
            this.m_TBoxAbsMoveX.Size = new System.Drawing.Size(117, 20);
            this.m_TBoxAbsMoveX.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 37);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(14, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "X";
            // 
            // m_TBoxAbsMoveZ
            // 
            this.m_TBoxAbsMoveZ.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TBoxAbsMoveZ.Location = new System.Drawing.Point(21, 86);
            this.m_TBoxAbsMoveZ.Name = "m_TBoxAbsMoveZ";
            this.m_TBoxAbsMoveZ.Size = new System.Drawing.Size(117, 20);
            this.m_TBoxAbsMoveZ.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 63);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(14, 13);
            this.label5.TabIndex = 23;
            this.label5.Text = "Y";
            // 
            // m_TableLayout
            // 
            this.m_TableLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_TableLayout.ColumnCount = 1;
            this.m_TableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_TableLayout.Controls.Add(this.m_PanelDeviceConnect, 0, 0);
            this.m_TableLayout.Controls.Add(this.m_PanelStatusInfo, 0, 4);
            this.m_TableLayout.Controls.Add(this.m_PanelFineAdjustment, 0, 3);
            this.m_TableLayout.Controls.Add(this.m_PanelAbsoluteMove, 0, 2);
            this.m_TableLayout.Controls.Add(this.m_PanelAdvancedControls, 0, 1);
            this.m_TableLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.m_TableLayout.Location = new System.Drawing.Point(3, 4);
            this.m_TableLayout.Name = "m_TableLayout";
            this.m_TableLayout.RowCount = 5;
            this.m_TableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_TableLayout.Size = new System.Drawing.Size(201, 672);
            this.m_TableLayout.TabIndex = 22;
            // 
            // m_PanelAdvancedControls
            // 
            this.m_PanelAdvancedControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_PanelAdvancedControls.Controls.Add(this.groupBox5);
            this.m_PanelAdvancedControls.Location = new System.Drawing.Point(3, 129);
            this.m_PanelAdvancedControls.Name = "m_PanelAdvancedControls";
            this.m_PanelAdvancedControls.Size = new System.Drawing.Size(195, 82);
            this.m_PanelAdvancedControls.TabIndex = 22;
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.splitContainer1);
            this.groupBox5.Controls.Add(this.m_CBoxRefOnClose);
            this.groupBox5.Location = new System.Drawing.Point(3, 3);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(189, 76);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Advanced Controls";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(3, 15);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_BtnPowerOn);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_BtnPowerOff);
            this.splitContainer1.Size = new System.Drawing.Size(180, 35);
            this.splitContainer1.SplitterDistance = 89;
            this.splitContainer1.SplitterWidth = 2;
            this.splitContainer1.TabIndex = 1;
            // 
            // m_BtnPowerOn
            // 
            this.m_BtnPowerOn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnPowerOn.Location = new System.Drawing.Point(3, 5);
            this.m_BtnPowerOn.Name = "m_BtnPowerOn";
            this.m_BtnPowerOn.Size = new System.Drawing.Size(83, 26);
            this.m_BtnPowerOn.TabIndex = 2;
            this.m_BtnPowerOn.Text = "Power On";
            this.m_BtnPowerOn.UseVisualStyleBackColor = true;
            this.m_BtnPowerOn.Click += new System.EventHandler(this.OnBtnPowerOn_Click);
            // 
            // m_BtnPowerOff
            // 
            this.m_BtnPowerOff.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_BtnPowerOff.Location = new System.Drawing.Point(3, 5);
            this.m_BtnPowerOff.Name = "m_BtnPowerOff";
            this.m_BtnPowerOff.Size = new System.Drawing.Size(83, 26);
            this.m_BtnPowerOff.TabIndex = 0;
            this.m_BtnPowerOff.Text = "Power Off";
            this.m_BtnPowerOff.UseVisualStyleBackColor = true;
            this.m_BtnPowerOff.Click += new System.EventHandler(this.OnBtnPowerOff_Click);
            // 
            // m_CBoxRefOnClose
            // 
            this.m_CBoxRefOnClose.AutoSize = true;
            this.m_CBoxRefOnClose.Checked = true;
            this.m_CBoxRefOnClose.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CBoxRefOnClose.Location = new System.Drawing.Point(7, 55);
            this.m_CBoxRefOnClose.Name = "m_CBoxRefOnClose";
            this.m_CBoxRefOnClose.Size = new System.Drawing.Size(119, 17);
            this.m_CBoxRefOnClose.TabIndex = 0;
            this.m_CBoxRefOnClose.Text = "Reference on close";
            this.m_CBoxRefOnClose.UseVisualStyleBackColor = true;
            // 
            // m_btnRefTargetMove
            // 
            this.m_btnRefTargetMove.Location = new System.Drawing.Point(68, 18);
            this.m_btnRefTargetMove.Name = "m_btnRefTargetMove";
            this.m_btnRefTargetMove.Size = new System.Drawing.Size(56, 35);
            this.m_btnRefTargetMove.TabIndex = 14;
            this.m_btnRefTargetMove.Text = "Move to RefTarget";
            this.m_btnRefTargetMove.UseVisualStyleBackColor = true;
            this.m_btnRefTargetMove.Click += new System.EventHandler(this.OnBtnMoveRefTarget_Click);
            // 
            // AxesControlGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TableLayout);
            this.MinimumSize = new System.Drawing.Size(160, 0);
            this.Name = "AxesControlGUI";
            this.Size = new System.Drawing.Size(207, 679);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.m_PanelFineAdjustment.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.m_PanelStatusInfo.ResumeLayout(false);
            this.m_PanelStatusInfo.PerformLayout();
            this.m_PanelDeviceConnect.ResumeLayout(false);
            this.m_PanelAbsoluteMove.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.m_TableLayout.ResumeLayout(false);
            this.m_PanelAdvancedControls.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button m_BtnRight;
        private System.Windows.Forms.Button m_BtnLeft;
        private System.Windows.Forms.Button m_BtnUp;
        private System.Windows.Forms.Button m_BtnDown;
        private System.Windows.Forms.Button m_BtnFar;
        private System.Windows.Forms.Button m_BtnNear;
        private System.Windows.Forms.TextBox m_TBoxPosition;
        private System.Windows.Forms.Label m_LblTBoxPosition;
        private System.Windows.Forms.TextBox m_TBoxStatus;
        private System.Windows.Forms.Label m_LblTBoxStatus;
        private System.Windows.Forms.TextBox m_TBoxStepWidthXY;
        private System.Windows.Forms.TextBox m_TBoxStepWidthZ;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox m_CBoxDevice;
        private System.Windows.Forms.Button m_BtnInitXYZ;
        private System.Windows.Forms.Button m_BtnTray;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_BtnConnect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox m_TBoxDeviceAddr;
        private System.Windows.Forms.Panel m_PanelFineAdjustment;
        private System.Windows.Forms.Panel m_PanelStatusInfo;
        private System.Windows.Forms.Panel m_PanelDeviceConnect;
        private System.Windows.Forms.Panel m_PanelAbsoluteMove;
        private System.Windows.Forms.Button m_BtnAbsMoveGo;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox m_TBoxAbsMoveY;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox m_TBoxAbsMoveX;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox m_TBoxAbsMoveZ;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel m_TableLayout;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel m_PanelAdvancedControls;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox m_CBoxRefOnClose;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button m_BtnPowerOn;
        private System.Windows.Forms.Button m_BtnPowerOff;
        private System.Windows.Forms.Button m_btnRefTargetMove;
    }
}
