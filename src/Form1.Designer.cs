namespace QRCodeScanner
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPohoda = new System.Windows.Forms.TabPage();
            this.tabFlexiBee = new System.Windows.Forms.TabPage();
            this.tabMoneyS3 = new System.Windows.Forms.TabPage();
            this.tabIDoklad = new System.Windows.Forms.TabPage();
            this.lblAdrPohoda = new System.Windows.Forms.Label();
            this.txtAdrPohoda = new System.Windows.Forms.TextBox();
            this.btnPohodaAdr = new System.Windows.Forms.Button();
            this.lblJmeno = new System.Windows.Forms.Label();
            this.txtJmeno = new System.Windows.Forms.TextBox();
            this.lblHeslo = new System.Windows.Forms.Label();
            this.txtHeslo = new System.Windows.Forms.TextBox();
            this.btnNactiUcetniJednotky = new System.Windows.Forms.Button();
            this.btnOtevriPohodu = new System.Windows.Forms.Button();
            this.lblUcJednotky = new System.Windows.Forms.Label();
            this.cmbUcetniJednotky = new System.Windows.Forms.ComboBox();
            this.lblPredkontace = new System.Windows.Forms.Label();
            this.cmbPredkontace = new System.Windows.Forms.ComboBox();
            this.lblCleneniDPH = new System.Windows.Forms.Label();
            this.cmbCleneniDPH = new System.Windows.Forms.ComboBox();
            this.lblStitky = new System.Windows.Forms.Label();
            this.cmbStitky = new System.Windows.Forms.ComboBox();
            this.chkDuplicity = new System.Windows.Forms.CheckBox();
            this.lblFBServer = new System.Windows.Forms.Label();
            this.txtFBServer = new System.Windows.Forms.TextBox();
            this.lblFBUser = new System.Windows.Forms.Label();
            this.txtFBUser = new System.Windows.Forms.TextBox();
            this.lblFBPass = new System.Windows.Forms.Label();
            this.txtFBPass = new System.Windows.Forms.TextBox();
            this.btnFBGetData = new System.Windows.Forms.Button();
            this.lblFBUcJednotky = new System.Windows.Forms.Label();
            this.cmbFBUcetniJednotky = new System.Windows.Forms.ComboBox();
            this.lblPredkontaceFB = new System.Windows.Forms.Label();
            this.cmbPredkontaceFB = new System.Windows.Forms.ComboBox();
            this.lblStitkyFB = new System.Windows.Forms.Label();
            this.cmbStitkyFB = new System.Windows.Forms.ComboBox();
            this.chkDuplicityFB = new System.Windows.Forms.CheckBox();
            this.chkImportPrilohyFB = new System.Windows.Forms.CheckBox();
            this.lblMS3Cesta = new System.Windows.Forms.Label();
            this.txtMS3Cesta = new System.Windows.Forms.TextBox();
            this.btnMS3Cesta = new System.Windows.Forms.Button();
            this.lblMS3NovaAgenda = new System.Windows.Forms.Label();
            this.txtMS3NovaAgenda = new System.Windows.Forms.TextBox();
            this.txtMS3NovyRok = new System.Windows.Forms.TextBox();
            this.btnMS3PridatAgendu = new System.Windows.Forms.Button();
            this.lblMS3Agendy = new System.Windows.Forms.Label();
            this.cmbAgendyMS3 = new System.Windows.Forms.ComboBox();
            this.txtMS3Agenda = new System.Windows.Forms.TextBox();
            this.txtMS3AgendaRokExt = new System.Windows.Forms.TextBox();
            this.txtMS3AgendaExt = new System.Windows.Forms.TextBox();
            this.txtMS3RokExt = new System.Windows.Forms.TextBox();
            this.lblHesloMS3 = new System.Windows.Forms.Label();
            this.txtHesloMS3 = new System.Windows.Forms.TextBox();
            this.lblMS3CisRadaPrijate = new System.Windows.Forms.Label();
            this.txtMS3CisRadaPrijate = new System.Windows.Forms.TextBox();
            this.lblMS3CisRadaVydane = new System.Windows.Forms.Label();
            this.txtMS3CisRadaVydane = new System.Windows.Forms.TextBox();
            this.lblMS3UcetZkratka = new System.Windows.Forms.Label();
            this.txtMS3UcetZkratka = new System.Windows.Forms.TextBox();
            this.lblPredkontaceS3 = new System.Windows.Forms.Label();
            this.cmbPredkontaceS3 = new System.Windows.Forms.ComboBox();
            this.lblCleneniDPHS3 = new System.Windows.Forms.Label();
            this.cmbCleneniDPHS3 = new System.Windows.Forms.ComboBox();
            this.chkDuplicityMS3 = new System.Windows.Forms.CheckBox();
            this.ChkMS3DeleteData = new System.Windows.Forms.CheckBox();
            this.chkImportPrilohyMS3 = new System.Windows.Forms.CheckBox();
            this.mons3test = new System.Windows.Forms.Button();
            this.lbliDokClientID = new System.Windows.Forms.Label();
            this.txtiDokClientID = new System.Windows.Forms.TextBox();
            this.lbliDokClientSecret = new System.Windows.Forms.Label();
            this.txtiDokClientSecret = new System.Windows.Forms.TextBox();
            this.btniDokCheckConn = new System.Windows.Forms.Button();
            this.lblIDOKAgenda = new System.Windows.Forms.Label();
            this.txtIDOKAgenda = new System.Windows.Forms.TextBox();
            this.lblIDOKAgendaIC = new System.Windows.Forms.Label();
            this.txtIDOKAgendaIC = new System.Windows.Forms.TextBox();
            this.chkIDOKAttachment = new System.Windows.Forms.CheckBox();
            this.chkIDOKDuplicity = new System.Windows.Forms.CheckBox();
            this.grpSmer = new System.Windows.Forms.GroupBox();
            this.rbPrijate = new System.Windows.Forms.RadioButton();
            this.rbVydane = new System.Windows.Forms.RadioButton();
            this.grpZdroj = new System.Windows.Forms.GroupBox();
            this.rbElFakt = new System.Windows.Forms.RadioButton();
            this.rbPapFakt = new System.Windows.Forms.RadioButton();
            this.grpPapFakt = new System.Windows.Forms.GroupBox();
            this.cmbReaders = new System.Windows.Forms.ComboBox();
            this.btnReadQR = new System.Windows.Forms.Button();
            this.grpElFakt = new System.Windows.Forms.GroupBox();
            this.pnlFormat = new System.Windows.Forms.Panel();
            this.rbPDF = new System.Windows.Forms.RadioButton();
            this.rbISDOC = new System.Windows.Forms.RadioButton();
            this.lblAdr = new System.Windows.Forms.Label();
            this.fileName = new System.Windows.Forms.TextBox();
            this.btnFileName = new System.Windows.Forms.Button();
            this.lblDoWithPDF = new System.Windows.Forms.Label();
            this.cmbDoWithPDFFiles = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.chkMakeKPCFile = new System.Windows.Forms.CheckBox();
            this.lblUcet = new System.Windows.Forms.Label();
            this.txtAccountNrPrefix = new System.Windows.Forms.TextBox();
            this.lblUcetPomlcka = new System.Windows.Forms.Label();
            this.txtAccountNr = new System.Windows.Forms.TextBox();
            this.lblUcetLomitko = new System.Windows.Forms.Label();
            this.cmbBankCode = new System.Windows.Forms.ComboBox();
            this.DecodeQR = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnQRResult = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.grpLicence = new System.Windows.Forms.GroupBox();
            this.lblTypLic = new System.Windows.Forms.Label();
            this.lblLicenseType = new System.Windows.Forms.Label();
            this.lblCisloLic = new System.Windows.Forms.Label();
            this.txtLicNumber = new System.Windows.Forms.TextBox();
            this.lblVlastnikLic = new System.Windows.Forms.Label();
            this.txtLicOwner = new System.Windows.Forms.TextBox();
            this.btnUlozLicenci = new System.Windows.Forms.Button();
            this.lblLicencovano = new System.Windows.Forms.Label();
            this.lblLicOwner = new System.Windows.Forms.Label();
            this.lblLicCislo2 = new System.Windows.Forms.Label();
            this.lblLicNumber = new System.Windows.Forms.Label();
            this.lblPlatnost = new System.Windows.Forms.Label();
            this.lblLicExpiredDate = new System.Windows.Forms.Label();
            this.lblPocetLic = new System.Windows.Forms.Label();
            this.lblLicCount = new System.Windows.Forms.Label();
            this.btnDeleteLic = new System.Windows.Forms.Button();
            this.btnOrderLicense = new System.Windows.Forms.Button();
            this.grpInfo = new System.Windows.Forms.GroupBox();
            this.lblVerze = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnCheckVersion = new System.Windows.Forms.Button();
            this.lblVersion1 = new System.Windows.Forms.Label();
            this.linkLabelVersion = new System.Windows.Forms.LinkLabel();
            this.lblPopis = new System.Windows.Forms.Label();
            this.lblNews = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.linkLabel2 = new System.Windows.Forms.LinkLabel();
            this.linkLabel3 = new System.Windows.Forms.LinkLabel();
            this.btnLogs = new System.Windows.Forms.Button();
            this.btnLocalHelp = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderCisRadyMS3 = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderISDOC = new System.Windows.Forms.ErrorProvider(this.components);
            this.folderBrowserDialogPohodaAdr = new System.Windows.Forms.FolderBrowserDialog();
            this.tabControl2.SuspendLayout();
            this.tabPohoda.SuspendLayout();
            this.tabFlexiBee.SuspendLayout();
            this.tabMoneyS3.SuspendLayout();
            this.tabIDoklad.SuspendLayout();
            this.grpSmer.SuspendLayout();
            this.grpZdroj.SuspendLayout();
            this.grpPapFakt.SuspendLayout();
            this.grpElFakt.SuspendLayout();
            this.pnlFormat.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.grpLicence.SuspendLayout();
            this.grpInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCisRadyMS3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderISDOC)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPohoda);
            this.tabControl2.Controls.Add(this.tabFlexiBee);
            this.tabControl2.Controls.Add(this.tabMoneyS3);
            this.tabControl2.Controls.Add(this.tabIDoklad);
            this.tabControl2.Location = new System.Drawing.Point(12, 12);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.Size = new System.Drawing.Size(560, 300);
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.SelectedIndexChanged += new System.EventHandler(this.tabControl2_SelectedIndexChanged);
            // 
            // tabPohoda
            // 
            this.tabPohoda.Controls.Add(this.lblAdrPohoda);
            this.tabPohoda.Controls.Add(this.txtAdrPohoda);
            this.tabPohoda.Controls.Add(this.btnPohodaAdr);
            this.tabPohoda.Controls.Add(this.lblJmeno);
            this.tabPohoda.Controls.Add(this.txtJmeno);
            this.tabPohoda.Controls.Add(this.lblHeslo);
            this.tabPohoda.Controls.Add(this.txtHeslo);
            this.tabPohoda.Controls.Add(this.btnNactiUcetniJednotky);
            this.tabPohoda.Controls.Add(this.btnOtevriPohodu);
            this.tabPohoda.Controls.Add(this.lblUcJednotky);
            this.tabPohoda.Controls.Add(this.cmbUcetniJednotky);
            this.tabPohoda.Controls.Add(this.lblPredkontace);
            this.tabPohoda.Controls.Add(this.cmbPredkontace);
            this.tabPohoda.Controls.Add(this.lblCleneniDPH);
            this.tabPohoda.Controls.Add(this.cmbCleneniDPH);
            this.tabPohoda.Controls.Add(this.lblStitky);
            this.tabPohoda.Controls.Add(this.cmbStitky);
            this.tabPohoda.Controls.Add(this.chkDuplicity);
            this.tabPohoda.Location = new System.Drawing.Point(4, 22);
            this.tabPohoda.Name = "tabPohoda";
            this.tabPohoda.Size = new System.Drawing.Size(552, 274);
            this.tabPohoda.Text = "Pohoda";
            this.tabPohoda.UseVisualStyleBackColor = true;
            this.tabPohoda.Padding = new System.Windows.Forms.Padding(3);
            // 
            // tabFlexiBee
            // 
            this.tabFlexiBee.Controls.Add(this.lblFBServer);
            this.tabFlexiBee.Controls.Add(this.txtFBServer);
            this.tabFlexiBee.Controls.Add(this.lblFBUser);
            this.tabFlexiBee.Controls.Add(this.txtFBUser);
            this.tabFlexiBee.Controls.Add(this.lblFBPass);
            this.tabFlexiBee.Controls.Add(this.txtFBPass);
            this.tabFlexiBee.Controls.Add(this.btnFBGetData);
            this.tabFlexiBee.Controls.Add(this.lblFBUcJednotky);
            this.tabFlexiBee.Controls.Add(this.cmbFBUcetniJednotky);
            this.tabFlexiBee.Controls.Add(this.lblPredkontaceFB);
            this.tabFlexiBee.Controls.Add(this.cmbPredkontaceFB);
            this.tabFlexiBee.Controls.Add(this.lblStitkyFB);
            this.tabFlexiBee.Controls.Add(this.cmbStitkyFB);
            this.tabFlexiBee.Controls.Add(this.chkDuplicityFB);
            this.tabFlexiBee.Controls.Add(this.chkImportPrilohyFB);
            this.tabFlexiBee.Location = new System.Drawing.Point(4, 22);
            this.tabFlexiBee.Name = "tabFlexiBee";
            this.tabFlexiBee.Size = new System.Drawing.Size(552, 274);
            this.tabFlexiBee.Text = "FlexiBee";
            this.tabFlexiBee.UseVisualStyleBackColor = true;
            this.tabFlexiBee.Padding = new System.Windows.Forms.Padding(3);
            // 
            // tabMoneyS3
            // 
            this.tabMoneyS3.Controls.Add(this.lblMS3Cesta);
            this.tabMoneyS3.Controls.Add(this.txtMS3Cesta);
            this.tabMoneyS3.Controls.Add(this.btnMS3Cesta);
            this.tabMoneyS3.Controls.Add(this.lblMS3NovaAgenda);
            this.tabMoneyS3.Controls.Add(this.txtMS3NovaAgenda);
            this.tabMoneyS3.Controls.Add(this.txtMS3NovyRok);
            this.tabMoneyS3.Controls.Add(this.btnMS3PridatAgendu);
            this.tabMoneyS3.Controls.Add(this.lblMS3Agendy);
            this.tabMoneyS3.Controls.Add(this.cmbAgendyMS3);
            this.tabMoneyS3.Controls.Add(this.txtMS3Agenda);
            this.tabMoneyS3.Controls.Add(this.txtMS3AgendaRokExt);
            this.tabMoneyS3.Controls.Add(this.txtMS3AgendaExt);
            this.tabMoneyS3.Controls.Add(this.txtMS3RokExt);
            this.tabMoneyS3.Controls.Add(this.lblHesloMS3);
            this.tabMoneyS3.Controls.Add(this.txtHesloMS3);
            this.tabMoneyS3.Controls.Add(this.lblMS3CisRadaPrijate);
            this.tabMoneyS3.Controls.Add(this.txtMS3CisRadaPrijate);
            this.tabMoneyS3.Controls.Add(this.lblMS3CisRadaVydane);
            this.tabMoneyS3.Controls.Add(this.txtMS3CisRadaVydane);
            this.tabMoneyS3.Controls.Add(this.lblMS3UcetZkratka);
            this.tabMoneyS3.Controls.Add(this.txtMS3UcetZkratka);
            this.tabMoneyS3.Controls.Add(this.lblPredkontaceS3);
            this.tabMoneyS3.Controls.Add(this.cmbPredkontaceS3);
            this.tabMoneyS3.Controls.Add(this.lblCleneniDPHS3);
            this.tabMoneyS3.Controls.Add(this.cmbCleneniDPHS3);
            this.tabMoneyS3.Controls.Add(this.chkDuplicityMS3);
            this.tabMoneyS3.Controls.Add(this.ChkMS3DeleteData);
            this.tabMoneyS3.Controls.Add(this.chkImportPrilohyMS3);
            this.tabMoneyS3.Controls.Add(this.mons3test);
            this.tabMoneyS3.Location = new System.Drawing.Point(4, 22);
            this.tabMoneyS3.Name = "tabMoneyS3";
            this.tabMoneyS3.Size = new System.Drawing.Size(552, 274);
            this.tabMoneyS3.Text = "Money S3";
            this.tabMoneyS3.UseVisualStyleBackColor = true;
            this.tabMoneyS3.Padding = new System.Windows.Forms.Padding(3);
            // 
            // tabIDoklad
            // 
            this.tabIDoklad.Controls.Add(this.lbliDokClientID);
            this.tabIDoklad.Controls.Add(this.txtiDokClientID);
            this.tabIDoklad.Controls.Add(this.lbliDokClientSecret);
            this.tabIDoklad.Controls.Add(this.txtiDokClientSecret);
            this.tabIDoklad.Controls.Add(this.btniDokCheckConn);
            this.tabIDoklad.Controls.Add(this.lblIDOKAgenda);
            this.tabIDoklad.Controls.Add(this.txtIDOKAgenda);
            this.tabIDoklad.Controls.Add(this.lblIDOKAgendaIC);
            this.tabIDoklad.Controls.Add(this.txtIDOKAgendaIC);
            this.tabIDoklad.Controls.Add(this.chkIDOKAttachment);
            this.tabIDoklad.Controls.Add(this.chkIDOKDuplicity);
            this.tabIDoklad.Location = new System.Drawing.Point(4, 22);
            this.tabIDoklad.Name = "tabIDoklad";
            this.tabIDoklad.Size = new System.Drawing.Size(552, 274);
            this.tabIDoklad.Text = "iDoklad";
            this.tabIDoklad.UseVisualStyleBackColor = true;
            this.tabIDoklad.Padding = new System.Windows.Forms.Padding(3);
            // 
            // lblAdrPohoda
            // 
            this.lblAdrPohoda.Location = new System.Drawing.Point(10, 12);
            this.lblAdrPohoda.Name = "lblAdrPohoda";
            this.lblAdrPohoda.Size = new System.Drawing.Size(115, 15);
            this.lblAdrPohoda.Text = "Adresář Pohody:";
            this.lblAdrPohoda.AutoSize = true;
            // 
            // txtAdrPohoda
            // 
            this.txtAdrPohoda.Location = new System.Drawing.Point(130, 9);
            this.txtAdrPohoda.Name = "txtAdrPohoda";
            this.txtAdrPohoda.Size = new System.Drawing.Size(300, 20);
            this.txtAdrPohoda.TextChanged += new System.EventHandler(this.txtAdrPohoda_TextChanged);
            // 
            // btnPohodaAdr
            // 
            this.btnPohodaAdr.Location = new System.Drawing.Point(435, 8);
            this.btnPohodaAdr.Name = "btnPohodaAdr";
            this.btnPohodaAdr.Size = new System.Drawing.Size(30, 22);
            this.btnPohodaAdr.Text = "...";
            this.btnPohodaAdr.Click += new System.EventHandler(this.btnPohodaAdr_Click);
            // 
            // lblJmeno
            // 
            this.lblJmeno.Location = new System.Drawing.Point(10, 40);
            this.lblJmeno.Name = "lblJmeno";
            this.lblJmeno.Size = new System.Drawing.Size(115, 15);
            this.lblJmeno.Text = "Uživatel:";
            this.lblJmeno.AutoSize = true;
            // 
            // txtJmeno
            // 
            this.txtJmeno.Location = new System.Drawing.Point(130, 37);
            this.txtJmeno.Name = "txtJmeno";
            this.txtJmeno.Size = new System.Drawing.Size(150, 20);
            // 
            // lblHeslo
            // 
            this.lblHeslo.Location = new System.Drawing.Point(290, 40);
            this.lblHeslo.Name = "lblHeslo";
            this.lblHeslo.Size = new System.Drawing.Size(45, 15);
            this.lblHeslo.Text = "Heslo:";
            this.lblHeslo.AutoSize = true;
            // 
            // txtHeslo
            // 
            this.txtHeslo.Location = new System.Drawing.Point(340, 37);
            this.txtHeslo.Name = "txtHeslo";
            this.txtHeslo.Size = new System.Drawing.Size(125, 20);
            this.txtHeslo.UseSystemPasswordChar = true;
            // 
            // btnNactiUcetniJednotky
            // 
            this.btnNactiUcetniJednotky.Location = new System.Drawing.Point(130, 64);
            this.btnNactiUcetniJednotky.Name = "btnNactiUcetniJednotky";
            this.btnNactiUcetniJednotky.Size = new System.Drawing.Size(180, 25);
            this.btnNactiUcetniJednotky.Text = "Načíst účetní jednotky";
            this.btnNactiUcetniJednotky.Click += new System.EventHandler(this.btnNactiUcetniJednotky_Click);
            // 
            // btnOtevriPohodu
            // 
            this.btnOtevriPohodu.Location = new System.Drawing.Point(315, 64);
            this.btnOtevriPohodu.Name = "btnOtevriPohodu";
            this.btnOtevriPohodu.Size = new System.Drawing.Size(150, 25);
            this.btnOtevriPohodu.Text = "Otevřít Pohodu";
            this.btnOtevriPohodu.Click += new System.EventHandler(this.btnOtevriPohodu_Click);
            // 
            // lblUcJednotky
            // 
            this.lblUcJednotky.Location = new System.Drawing.Point(10, 100);
            this.lblUcJednotky.Name = "lblUcJednotky";
            this.lblUcJednotky.Size = new System.Drawing.Size(115, 15);
            this.lblUcJednotky.Text = "Účetní jednotka:";
            this.lblUcJednotky.AutoSize = true;
            // 
            // cmbUcetniJednotky
            // 
            this.cmbUcetniJednotky.Location = new System.Drawing.Point(130, 97);
            this.cmbUcetniJednotky.Name = "cmbUcetniJednotky";
            this.cmbUcetniJednotky.Size = new System.Drawing.Size(400, 21);
            this.cmbUcetniJednotky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbUcetniJednotky.SelectedIndexChanged += new System.EventHandler(this.cmbUcetniJednotky_SelectedIndexChanged);
            // 
            // lblPredkontace
            // 
            this.lblPredkontace.Location = new System.Drawing.Point(10, 127);
            this.lblPredkontace.Name = "lblPredkontace";
            this.lblPredkontace.Size = new System.Drawing.Size(115, 15);
            this.lblPredkontace.Text = "Předkontace:";
            this.lblPredkontace.AutoSize = true;
            // 
            // cmbPredkontace
            // 
            this.cmbPredkontace.Location = new System.Drawing.Point(130, 124);
            this.cmbPredkontace.Name = "cmbPredkontace";
            this.cmbPredkontace.Size = new System.Drawing.Size(400, 21);
            this.cmbPredkontace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // lblCleneniDPH
            // 
            this.lblCleneniDPH.Location = new System.Drawing.Point(10, 154);
            this.lblCleneniDPH.Name = "lblCleneniDPH";
            this.lblCleneniDPH.Size = new System.Drawing.Size(115, 15);
            this.lblCleneniDPH.Text = "Členění DPH:";
            this.lblCleneniDPH.AutoSize = true;
            // 
            // cmbCleneniDPH
            // 
            this.cmbCleneniDPH.Location = new System.Drawing.Point(130, 151);
            this.cmbCleneniDPH.Name = "cmbCleneniDPH";
            this.cmbCleneniDPH.Size = new System.Drawing.Size(400, 21);
            this.cmbCleneniDPH.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // lblStitky
            // 
            this.lblStitky.Location = new System.Drawing.Point(10, 181);
            this.lblStitky.Name = "lblStitky";
            this.lblStitky.Size = new System.Drawing.Size(115, 15);
            this.lblStitky.Text = "Štítek:";
            this.lblStitky.AutoSize = true;
            // 
            // cmbStitky
            // 
            this.cmbStitky.Location = new System.Drawing.Point(130, 178);
            this.cmbStitky.Name = "cmbStitky";
            this.cmbStitky.Size = new System.Drawing.Size(400, 21);
            this.cmbStitky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStitky.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbStitky.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbStitky_DrawItem);
            // 
            // chkDuplicity
            // 
            this.chkDuplicity.Location = new System.Drawing.Point(130, 208);
            this.chkDuplicity.Name = "chkDuplicity";
            this.chkDuplicity.Size = new System.Drawing.Size(250, 19);
            this.chkDuplicity.Text = "Kontrola duplicity";
            this.chkDuplicity.AutoSize = true;
            // 
            // lblFBServer
            // 
            this.lblFBServer.Location = new System.Drawing.Point(10, 12);
            this.lblFBServer.Name = "lblFBServer";
            this.lblFBServer.Size = new System.Drawing.Size(115, 15);
            this.lblFBServer.Text = "Server:";
            this.lblFBServer.AutoSize = true;
            // 
            // txtFBServer
            // 
            this.txtFBServer.Location = new System.Drawing.Point(130, 9);
            this.txtFBServer.Name = "txtFBServer";
            this.txtFBServer.Size = new System.Drawing.Size(400, 20);
            // 
            // lblFBUser
            // 
            this.lblFBUser.Location = new System.Drawing.Point(10, 40);
            this.lblFBUser.Name = "lblFBUser";
            this.lblFBUser.Size = new System.Drawing.Size(115, 15);
            this.lblFBUser.Text = "Uživatel:";
            this.lblFBUser.AutoSize = true;
            // 
            // txtFBUser
            // 
            this.txtFBUser.Location = new System.Drawing.Point(130, 37);
            this.txtFBUser.Name = "txtFBUser";
            this.txtFBUser.Size = new System.Drawing.Size(150, 20);
            // 
            // lblFBPass
            // 
            this.lblFBPass.Location = new System.Drawing.Point(290, 40);
            this.lblFBPass.Name = "lblFBPass";
            this.lblFBPass.Size = new System.Drawing.Size(45, 15);
            this.lblFBPass.Text = "Heslo:";
            this.lblFBPass.AutoSize = true;
            // 
            // txtFBPass
            // 
            this.txtFBPass.Location = new System.Drawing.Point(340, 37);
            this.txtFBPass.Name = "txtFBPass";
            this.txtFBPass.Size = new System.Drawing.Size(125, 20);
            this.txtFBPass.UseSystemPasswordChar = true;
            // 
            // btnFBGetData
            // 
            this.btnFBGetData.Location = new System.Drawing.Point(130, 64);
            this.btnFBGetData.Name = "btnFBGetData";
            this.btnFBGetData.Size = new System.Drawing.Size(150, 25);
            this.btnFBGetData.Text = "Načíst firmy";
            this.btnFBGetData.Click += new System.EventHandler(this.btnFBGetData_Click);
            // 
            // lblFBUcJednotky
            // 
            this.lblFBUcJednotky.Location = new System.Drawing.Point(10, 100);
            this.lblFBUcJednotky.Name = "lblFBUcJednotky";
            this.lblFBUcJednotky.Size = new System.Drawing.Size(115, 15);
            this.lblFBUcJednotky.Text = "Firma:";
            this.lblFBUcJednotky.AutoSize = true;
            // 
            // cmbFBUcetniJednotky
            // 
            this.cmbFBUcetniJednotky.Location = new System.Drawing.Point(130, 97);
            this.cmbFBUcetniJednotky.Name = "cmbFBUcetniJednotky";
            this.cmbFBUcetniJednotky.Size = new System.Drawing.Size(400, 21);
            this.cmbFBUcetniJednotky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFBUcetniJednotky.SelectedIndexChanged += new System.EventHandler(this.cmbFBUcetniJednotky_SelectedIndexChanged);
            // 
            // lblPredkontaceFB
            // 
            this.lblPredkontaceFB.Location = new System.Drawing.Point(10, 127);
            this.lblPredkontaceFB.Name = "lblPredkontaceFB";
            this.lblPredkontaceFB.Size = new System.Drawing.Size(115, 15);
            this.lblPredkontaceFB.Text = "Předpis zaúčtování:";
            this.lblPredkontaceFB.AutoSize = true;
            // 
            // cmbPredkontaceFB
            // 
            this.cmbPredkontaceFB.Location = new System.Drawing.Point(130, 124);
            this.cmbPredkontaceFB.Name = "cmbPredkontaceFB";
            this.cmbPredkontaceFB.Size = new System.Drawing.Size(400, 21);
            this.cmbPredkontaceFB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // lblStitkyFB
            // 
            this.lblStitkyFB.Location = new System.Drawing.Point(10, 154);
            this.lblStitkyFB.Name = "lblStitkyFB";
            this.lblStitkyFB.Size = new System.Drawing.Size(115, 15);
            this.lblStitkyFB.Text = "Štítek:";
            this.lblStitkyFB.AutoSize = true;
            // 
            // cmbStitkyFB
            // 
            this.cmbStitkyFB.Location = new System.Drawing.Point(130, 151);
            this.cmbStitkyFB.Name = "cmbStitkyFB";
            this.cmbStitkyFB.Size = new System.Drawing.Size(400, 21);
            this.cmbStitkyFB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // chkDuplicityFB
            // 
            this.chkDuplicityFB.Location = new System.Drawing.Point(130, 181);
            this.chkDuplicityFB.Name = "chkDuplicityFB";
            this.chkDuplicityFB.Size = new System.Drawing.Size(250, 19);
            this.chkDuplicityFB.Text = "Kontrola duplicity";
            this.chkDuplicityFB.AutoSize = true;
            // 
            // chkImportPrilohyFB
            // 
            this.chkImportPrilohyFB.Location = new System.Drawing.Point(130, 204);
            this.chkImportPrilohyFB.Name = "chkImportPrilohyFB";
            this.chkImportPrilohyFB.Size = new System.Drawing.Size(250, 19);
            this.chkImportPrilohyFB.Text = "Importovat přílohy";
            this.chkImportPrilohyFB.AutoSize = true;
            // 
            // lblMS3Cesta
            // 
            this.lblMS3Cesta.Location = new System.Drawing.Point(10, 12);
            this.lblMS3Cesta.Name = "lblMS3Cesta";
            this.lblMS3Cesta.Size = new System.Drawing.Size(115, 15);
            this.lblMS3Cesta.Text = "Program Money S3:";
            this.lblMS3Cesta.AutoSize = true;
            // 
            // txtMS3Cesta
            // 
            this.txtMS3Cesta.Location = new System.Drawing.Point(130, 9);
            this.txtMS3Cesta.Name = "txtMS3Cesta";
            this.txtMS3Cesta.Size = new System.Drawing.Size(300, 20);
            this.txtMS3Cesta.TextChanged += new System.EventHandler(this.txtMS3Cesta_TextChanged);
            // 
            // btnMS3Cesta
            // 
            this.btnMS3Cesta.Location = new System.Drawing.Point(435, 8);
            this.btnMS3Cesta.Name = "btnMS3Cesta";
            this.btnMS3Cesta.Size = new System.Drawing.Size(30, 22);
            this.btnMS3Cesta.Text = "...";
            this.btnMS3Cesta.Click += new System.EventHandler(this.btnMS3Cesta_Click);
            // 
            // lblMS3NovaAgenda
            // 
            this.lblMS3NovaAgenda.Location = new System.Drawing.Point(10, 40);
            this.lblMS3NovaAgenda.Name = "lblMS3NovaAgenda";
            this.lblMS3NovaAgenda.Size = new System.Drawing.Size(115, 15);
            this.lblMS3NovaAgenda.Text = "Nová agenda, rok:";
            this.lblMS3NovaAgenda.AutoSize = true;
            // 
            // txtMS3NovaAgenda
            // 
            this.txtMS3NovaAgenda.Location = new System.Drawing.Point(130, 37);
            this.txtMS3NovaAgenda.Name = "txtMS3NovaAgenda";
            this.txtMS3NovaAgenda.Size = new System.Drawing.Size(80, 20);
            // 
            // txtMS3NovyRok
            // 
            this.txtMS3NovyRok.Location = new System.Drawing.Point(215, 37);
            this.txtMS3NovyRok.Name = "txtMS3NovyRok";
            this.txtMS3NovyRok.Size = new System.Drawing.Size(60, 20);
            // 
            // btnMS3PridatAgendu
            // 
            this.btnMS3PridatAgendu.Location = new System.Drawing.Point(280, 36);
            this.btnMS3PridatAgendu.Name = "btnMS3PridatAgendu";
            this.btnMS3PridatAgendu.Size = new System.Drawing.Size(80, 22);
            this.btnMS3PridatAgendu.Text = "Přidat";
            this.btnMS3PridatAgendu.Click += new System.EventHandler(this.btnMS3PridatAgendu_Click);
            // 
            // lblMS3Agendy
            // 
            this.lblMS3Agendy.Location = new System.Drawing.Point(10, 67);
            this.lblMS3Agendy.Name = "lblMS3Agendy";
            this.lblMS3Agendy.Size = new System.Drawing.Size(115, 15);
            this.lblMS3Agendy.Text = "Agenda:";
            this.lblMS3Agendy.AutoSize = true;
            // 
            // cmbAgendyMS3
            // 
            this.cmbAgendyMS3.Location = new System.Drawing.Point(130, 64);
            this.cmbAgendyMS3.Name = "cmbAgendyMS3";
            this.cmbAgendyMS3.Size = new System.Drawing.Size(400, 21);
            this.cmbAgendyMS3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAgendyMS3.SelectedIndexChanged += new System.EventHandler(this.cmbAgendyMS3_SelectedIndexChanged);
            // 
            // txtMS3Agenda
            // 
            this.txtMS3Agenda.Location = new System.Drawing.Point(130, 88);
            this.txtMS3Agenda.Name = "txtMS3Agenda";
            this.txtMS3Agenda.Size = new System.Drawing.Size(400, 20);
            this.txtMS3Agenda.ReadOnly = true;
            this.txtMS3Agenda.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.checkbox_autocomplete);
            // 
            // txtMS3AgendaRokExt
            // 
            this.txtMS3AgendaRokExt.Location = new System.Drawing.Point(130, 9);
            this.txtMS3AgendaRokExt.Name = "txtMS3AgendaRokExt";
            this.txtMS3AgendaRokExt.Size = new System.Drawing.Size(80, 20);
            this.txtMS3AgendaRokExt.Visible = false;
            // 
            // txtMS3AgendaExt
            // 
            this.txtMS3AgendaExt.Location = new System.Drawing.Point(215, 9);
            this.txtMS3AgendaExt.Name = "txtMS3AgendaExt";
            this.txtMS3AgendaExt.Size = new System.Drawing.Size(80, 20);
            this.txtMS3AgendaExt.Visible = false;
            // 
            // txtMS3RokExt
            // 
            this.txtMS3RokExt.Location = new System.Drawing.Point(300, 9);
            this.txtMS3RokExt.Name = "txtMS3RokExt";
            this.txtMS3RokExt.Size = new System.Drawing.Size(80, 20);
            this.txtMS3RokExt.Visible = false;
            // 
            // lblHesloMS3
            // 
            this.lblHesloMS3.Location = new System.Drawing.Point(370, 40);
            this.lblHesloMS3.Name = "lblHesloMS3";
            this.lblHesloMS3.Size = new System.Drawing.Size(45, 15);
            this.lblHesloMS3.Text = "Heslo:";
            this.lblHesloMS3.AutoSize = true;
            // 
            // txtHesloMS3
            // 
            this.txtHesloMS3.Location = new System.Drawing.Point(415, 37);
            this.txtHesloMS3.Name = "txtHesloMS3";
            this.txtHesloMS3.Size = new System.Drawing.Size(115, 20);
            this.txtHesloMS3.UseSystemPasswordChar = true;
            // 
            // lblMS3CisRadaPrijate
            // 
            this.lblMS3CisRadaPrijate.Location = new System.Drawing.Point(10, 117);
            this.lblMS3CisRadaPrijate.Name = "lblMS3CisRadaPrijate";
            this.lblMS3CisRadaPrijate.Size = new System.Drawing.Size(115, 15);
            this.lblMS3CisRadaPrijate.Text = "Řada přijatých:";
            this.lblMS3CisRadaPrijate.AutoSize = true;
            // 
            // txtMS3CisRadaPrijate
            // 
            this.txtMS3CisRadaPrijate.Location = new System.Drawing.Point(130, 114);
            this.txtMS3CisRadaPrijate.Name = "txtMS3CisRadaPrijate";
            this.txtMS3CisRadaPrijate.Size = new System.Drawing.Size(100, 20);
            this.txtMS3CisRadaPrijate.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtMS3CisRadaPrijate.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtMS3CisRadaPrijate.TextChanged += new System.EventHandler(this.txtMS3CisRadaPrijate_TextChanged);
            // 
            // lblMS3CisRadaVydane
            // 
            this.lblMS3CisRadaVydane.Location = new System.Drawing.Point(240, 117);
            this.lblMS3CisRadaVydane.Name = "lblMS3CisRadaVydane";
            this.lblMS3CisRadaVydane.Size = new System.Drawing.Size(100, 15);
            this.lblMS3CisRadaVydane.Text = "Řada vydaných:";
            this.lblMS3CisRadaVydane.AutoSize = true;
            // 
            // txtMS3CisRadaVydane
            // 
            this.txtMS3CisRadaVydane.Location = new System.Drawing.Point(345, 114);
            this.txtMS3CisRadaVydane.Name = "txtMS3CisRadaVydane";
            this.txtMS3CisRadaVydane.Size = new System.Drawing.Size(100, 20);
            this.txtMS3CisRadaVydane.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtMS3CisRadaVydane.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.txtMS3CisRadaVydane.TextChanged += new System.EventHandler(this.txtMS3CisRadaVydane_TextChanged);
            // 
            // lblMS3UcetZkratka
            // 
            this.lblMS3UcetZkratka.Location = new System.Drawing.Point(10, 144);
            this.lblMS3UcetZkratka.Name = "lblMS3UcetZkratka";
            this.lblMS3UcetZkratka.Size = new System.Drawing.Size(115, 15);
            this.lblMS3UcetZkratka.Text = "Zkratka účtu:";
            this.lblMS3UcetZkratka.AutoSize = true;
            // 
            // txtMS3UcetZkratka
            // 
            this.txtMS3UcetZkratka.Location = new System.Drawing.Point(130, 141);
            this.txtMS3UcetZkratka.Name = "txtMS3UcetZkratka";
            this.txtMS3UcetZkratka.Size = new System.Drawing.Size(100, 20);
            this.txtMS3UcetZkratka.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.txtMS3UcetZkratka.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            // 
            // lblPredkontaceS3
            // 
            this.lblPredkontaceS3.Location = new System.Drawing.Point(10, 170);
            this.lblPredkontaceS3.Name = "lblPredkontaceS3";
            this.lblPredkontaceS3.Size = new System.Drawing.Size(115, 15);
            this.lblPredkontaceS3.Text = "Předkontace:";
            this.lblPredkontaceS3.AutoSize = true;
            // 
            // cmbPredkontaceS3
            // 
            this.cmbPredkontaceS3.Location = new System.Drawing.Point(130, 167);
            this.cmbPredkontaceS3.Name = "cmbPredkontaceS3";
            this.cmbPredkontaceS3.Size = new System.Drawing.Size(400, 21);
            this.cmbPredkontaceS3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // lblCleneniDPHS3
            // 
            this.lblCleneniDPHS3.Location = new System.Drawing.Point(10, 196);
            this.lblCleneniDPHS3.Name = "lblCleneniDPHS3";
            this.lblCleneniDPHS3.Size = new System.Drawing.Size(115, 15);
            this.lblCleneniDPHS3.Text = "Členění DPH:";
            this.lblCleneniDPHS3.AutoSize = true;
            // 
            // cmbCleneniDPHS3
            // 
            this.cmbCleneniDPHS3.Location = new System.Drawing.Point(130, 193);
            this.cmbCleneniDPHS3.Name = "cmbCleneniDPHS3";
            this.cmbCleneniDPHS3.Size = new System.Drawing.Size(400, 21);
            this.cmbCleneniDPHS3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // chkDuplicityMS3
            // 
            this.chkDuplicityMS3.Location = new System.Drawing.Point(10, 222);
            this.chkDuplicityMS3.Name = "chkDuplicityMS3";
            this.chkDuplicityMS3.Size = new System.Drawing.Size(250, 19);
            this.chkDuplicityMS3.Text = "Kontrola duplicity";
            this.chkDuplicityMS3.AutoSize = true;
            // 
            // ChkMS3DeleteData
            // 
            this.ChkMS3DeleteData.Location = new System.Drawing.Point(180, 222);
            this.ChkMS3DeleteData.Name = "ChkMS3DeleteData";
            this.ChkMS3DeleteData.Size = new System.Drawing.Size(250, 19);
            this.ChkMS3DeleteData.Text = "Smazat data po importu";
            this.ChkMS3DeleteData.AutoSize = true;
            // 
            // chkImportPrilohyMS3
            // 
            this.chkImportPrilohyMS3.Location = new System.Drawing.Point(370, 222);
            this.chkImportPrilohyMS3.Name = "chkImportPrilohyMS3";
            this.chkImportPrilohyMS3.Size = new System.Drawing.Size(250, 19);
            this.chkImportPrilohyMS3.Text = "Importovat přílohy";
            this.chkImportPrilohyMS3.AutoSize = true;
            // 
            // mons3test
            // 
            this.mons3test.Location = new System.Drawing.Point(450, 224);
            this.mons3test.Name = "mons3test";
            this.mons3test.Size = new System.Drawing.Size(80, 25);
            this.mons3test.Text = "Test";
            this.mons3test.Visible = false;
            this.mons3test.Click += new System.EventHandler(this.mons3test_Click);
            // 
            // lbliDokClientID
            // 
            this.lbliDokClientID.Location = new System.Drawing.Point(10, 12);
            this.lbliDokClientID.Name = "lbliDokClientID";
            this.lbliDokClientID.Size = new System.Drawing.Size(115, 15);
            this.lbliDokClientID.Text = "Client ID:";
            this.lbliDokClientID.AutoSize = true;
            // 
            // txtiDokClientID
            // 
            this.txtiDokClientID.Location = new System.Drawing.Point(130, 9);
            this.txtiDokClientID.Name = "txtiDokClientID";
            this.txtiDokClientID.Size = new System.Drawing.Size(400, 20);
            // 
            // lbliDokClientSecret
            // 
            this.lbliDokClientSecret.Location = new System.Drawing.Point(10, 40);
            this.lbliDokClientSecret.Name = "lbliDokClientSecret";
            this.lbliDokClientSecret.Size = new System.Drawing.Size(115, 15);
            this.lbliDokClientSecret.Text = "Client secret:";
            this.lbliDokClientSecret.AutoSize = true;
            // 
            // txtiDokClientSecret
            // 
            this.txtiDokClientSecret.Location = new System.Drawing.Point(130, 37);
            this.txtiDokClientSecret.Name = "txtiDokClientSecret";
            this.txtiDokClientSecret.Size = new System.Drawing.Size(400, 20);
            this.txtiDokClientSecret.UseSystemPasswordChar = true;
            // 
            // btniDokCheckConn
            // 
            this.btniDokCheckConn.Location = new System.Drawing.Point(130, 64);
            this.btniDokCheckConn.Name = "btniDokCheckConn";
            this.btniDokCheckConn.Size = new System.Drawing.Size(150, 25);
            this.btniDokCheckConn.Text = "Ověřit připojení";
            this.btniDokCheckConn.Click += new System.EventHandler(this.btniDokCheckConn_Click);
            // 
            // lblIDOKAgenda
            // 
            this.lblIDOKAgenda.Location = new System.Drawing.Point(10, 100);
            this.lblIDOKAgenda.Name = "lblIDOKAgenda";
            this.lblIDOKAgenda.Size = new System.Drawing.Size(115, 15);
            this.lblIDOKAgenda.Text = "Agenda:";
            this.lblIDOKAgenda.AutoSize = true;
            // 
            // txtIDOKAgenda
            // 
            this.txtIDOKAgenda.Location = new System.Drawing.Point(130, 97);
            this.txtIDOKAgenda.Name = "txtIDOKAgenda";
            this.txtIDOKAgenda.Size = new System.Drawing.Size(400, 20);
            this.txtIDOKAgenda.ReadOnly = true;
            this.txtIDOKAgenda.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.checkbox_autocomplete);
            // 
            // lblIDOKAgendaIC
            // 
            this.lblIDOKAgendaIC.Location = new System.Drawing.Point(10, 127);
            this.lblIDOKAgendaIC.Name = "lblIDOKAgendaIC";
            this.lblIDOKAgendaIC.Size = new System.Drawing.Size(115, 15);
            this.lblIDOKAgendaIC.Text = "IČ:";
            this.lblIDOKAgendaIC.AutoSize = true;
            // 
            // txtIDOKAgendaIC
            // 
            this.txtIDOKAgendaIC.Location = new System.Drawing.Point(130, 124);
            this.txtIDOKAgendaIC.Name = "txtIDOKAgendaIC";
            this.txtIDOKAgendaIC.Size = new System.Drawing.Size(150, 20);
            this.txtIDOKAgendaIC.ReadOnly = true;
            this.txtIDOKAgendaIC.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.checkbox_autocomplete);
            // 
            // chkIDOKAttachment
            // 
            this.chkIDOKAttachment.Location = new System.Drawing.Point(130, 154);
            this.chkIDOKAttachment.Name = "chkIDOKAttachment";
            this.chkIDOKAttachment.Size = new System.Drawing.Size(250, 19);
            this.chkIDOKAttachment.Text = "Importovat přílohy";
            this.chkIDOKAttachment.AutoSize = true;
            // 
            // chkIDOKDuplicity
            // 
            this.chkIDOKDuplicity.Location = new System.Drawing.Point(130, 177);
            this.chkIDOKDuplicity.Name = "chkIDOKDuplicity";
            this.chkIDOKDuplicity.Size = new System.Drawing.Size(250, 19);
            this.chkIDOKDuplicity.Text = "Kontrola duplicity";
            this.chkIDOKDuplicity.AutoSize = true;
            // 
            // grpSmer
            // 
            this.grpSmer.Controls.Add(this.rbPrijate);
            this.grpSmer.Controls.Add(this.rbVydane);
            this.grpSmer.Location = new System.Drawing.Point(12, 318);
            this.grpSmer.Name = "grpSmer";
            this.grpSmer.Size = new System.Drawing.Size(180, 70);
            this.grpSmer.Text = "Typ faktur";
            // 
            // rbPrijate
            // 
            this.rbPrijate.Location = new System.Drawing.Point(10, 20);
            this.rbPrijate.Name = "rbPrijate";
            this.rbPrijate.Size = new System.Drawing.Size(160, 19);
            this.rbPrijate.Text = "Přijaté faktury";
            this.rbPrijate.AutoSize = true;
            this.rbPrijate.Checked = true;
            this.rbPrijate.TabStop = true;
            this.rbPrijate.CheckedChanged += new System.EventHandler(this.rbPrijate_CheckedChanged);
            // 
            // rbVydane
            // 
            this.rbVydane.Location = new System.Drawing.Point(10, 43);
            this.rbVydane.Name = "rbVydane";
            this.rbVydane.Size = new System.Drawing.Size(160, 19);
            this.rbVydane.Text = "Vydané faktury";
            this.rbVydane.AutoSize = true;
            this.rbVydane.CheckedChanged += new System.EventHandler(this.rbVydane_CheckedChanged);
            // 
            // grpZdroj
            // 
            this.grpZdroj.Controls.Add(this.rbElFakt);
            this.grpZdroj.Controls.Add(this.rbPapFakt);
            this.grpZdroj.Location = new System.Drawing.Point(200, 318);
            this.grpZdroj.Name = "grpZdroj";
            this.grpZdroj.Size = new System.Drawing.Size(180, 70);
            this.grpZdroj.Text = "Zdroj faktur";
            // 
            // rbElFakt
            // 
            this.rbElFakt.Location = new System.Drawing.Point(10, 20);
            this.rbElFakt.Name = "rbElFakt";
            this.rbElFakt.Size = new System.Drawing.Size(160, 19);
            this.rbElFakt.Text = "Elektronické faktury";
            this.rbElFakt.AutoSize = true;
            this.rbElFakt.Checked = true;
            this.rbElFakt.TabStop = true;
            this.rbElFakt.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // rbPapFakt
            // 
            this.rbPapFakt.Location = new System.Drawing.Point(10, 43);
            this.rbPapFakt.Name = "rbPapFakt";
            this.rbPapFakt.Size = new System.Drawing.Size(160, 19);
            this.rbPapFakt.Text = "Papírové faktury";
            this.rbPapFakt.AutoSize = true;
            this.rbPapFakt.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // grpPapFakt
            // 
            this.grpPapFakt.Controls.Add(this.cmbReaders);
            this.grpPapFakt.Controls.Add(this.btnReadQR);
            this.grpPapFakt.Location = new System.Drawing.Point(388, 318);
            this.grpPapFakt.Name = "grpPapFakt";
            this.grpPapFakt.Size = new System.Drawing.Size(184, 70);
            this.grpPapFakt.Text = "Papírové faktury";
            // 
            // cmbReaders
            // 
            this.cmbReaders.Location = new System.Drawing.Point(10, 18);
            this.cmbReaders.Name = "cmbReaders";
            this.cmbReaders.Size = new System.Drawing.Size(164, 21);
            this.cmbReaders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbReaders.SelectedIndexChanged += new System.EventHandler(this.cmbReaders_SelectedIndexChanged);
            // 
            // btnReadQR
            // 
            this.btnReadQR.Location = new System.Drawing.Point(10, 42);
            this.btnReadQR.Name = "btnReadQR";
            this.btnReadQR.Size = new System.Drawing.Size(164, 23);
            this.btnReadQR.Text = "Zadat QR kódy";
            this.btnReadQR.Click += new System.EventHandler(this.btnReadQR_Click);
            // 
            // grpElFakt
            // 
            this.grpElFakt.Controls.Add(this.pnlFormat);
            this.grpElFakt.Controls.Add(this.lblAdr);
            this.grpElFakt.Controls.Add(this.fileName);
            this.grpElFakt.Controls.Add(this.btnFileName);
            this.grpElFakt.Controls.Add(this.lblDoWithPDF);
            this.grpElFakt.Controls.Add(this.cmbDoWithPDFFiles);
            this.grpElFakt.Location = new System.Drawing.Point(12, 392);
            this.grpElFakt.Name = "grpElFakt";
            this.grpElFakt.Size = new System.Drawing.Size(560, 110);
            this.grpElFakt.Text = "Elektronické faktury";
            // 
            // pnlFormat
            // 
            this.pnlFormat.Controls.Add(this.rbPDF);
            this.pnlFormat.Controls.Add(this.rbISDOC);
            this.pnlFormat.Location = new System.Drawing.Point(6, 16);
            this.pnlFormat.Name = "pnlFormat";
            this.pnlFormat.Size = new System.Drawing.Size(300, 24);
            // 
            // rbPDF
            // 
            this.rbPDF.Location = new System.Drawing.Point(4, 3);
            this.rbPDF.Name = "rbPDF";
            this.rbPDF.Size = new System.Drawing.Size(60, 19);
            this.rbPDF.Text = "PDF";
            this.rbPDF.AutoSize = true;
            this.rbPDF.Checked = true;
            this.rbPDF.TabStop = true;
            this.rbPDF.CheckedChanged += new System.EventHandler(this.rbPDF_CheckedChanged);
            // 
            // rbISDOC
            // 
            this.rbISDOC.Location = new System.Drawing.Point(80, 3);
            this.rbISDOC.Name = "rbISDOC";
            this.rbISDOC.Size = new System.Drawing.Size(70, 19);
            this.rbISDOC.Text = "ISDOC";
            this.rbISDOC.AutoSize = true;
            this.rbISDOC.CheckedChanged += new System.EventHandler(this.rbISDOC_CheckedChanged);
            // 
            // lblAdr
            // 
            this.lblAdr.Location = new System.Drawing.Point(10, 43);
            this.lblAdr.Name = "lblAdr";
            this.lblAdr.Size = new System.Drawing.Size(138, 30);
            this.lblAdr.Text = "Adresář s fakturami:";
            // 
            // fileName
            // 
            this.fileName.Location = new System.Drawing.Point(150, 47);
            this.fileName.Name = "fileName";
            this.fileName.Size = new System.Drawing.Size(360, 20);
            this.fileName.TextChanged += new System.EventHandler(this.fileName_TextChanged);
            // 
            // btnFileName
            // 
            this.btnFileName.Location = new System.Drawing.Point(515, 46);
            this.btnFileName.Name = "btnFileName";
            this.btnFileName.Size = new System.Drawing.Size(30, 22);
            this.btnFileName.Text = "...";
            this.btnFileName.Click += new System.EventHandler(this.btnFileName_Click);
            // 
            // lblDoWithPDF
            // 
            this.lblDoWithPDF.Location = new System.Drawing.Point(10, 74);
            this.lblDoWithPDF.Name = "lblDoWithPDF";
            this.lblDoWithPDF.Size = new System.Drawing.Size(138, 30);
            this.lblDoWithPDF.Text = "Po zpracování:";
            // 
            // cmbDoWithPDFFiles
            // 
            this.cmbDoWithPDFFiles.Location = new System.Drawing.Point(150, 77);
            this.cmbDoWithPDFFiles.Name = "cmbDoWithPDFFiles";
            this.cmbDoWithPDFFiles.Size = new System.Drawing.Size(360, 21);
            this.cmbDoWithPDFFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.chkMakeKPCFile);
            this.groupBox3.Controls.Add(this.lblUcet);
            this.groupBox3.Controls.Add(this.txtAccountNrPrefix);
            this.groupBox3.Controls.Add(this.lblUcetPomlcka);
            this.groupBox3.Controls.Add(this.txtAccountNr);
            this.groupBox3.Controls.Add(this.lblUcetLomitko);
            this.groupBox3.Controls.Add(this.cmbBankCode);
            this.groupBox3.Location = new System.Drawing.Point(12, 506);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(560, 78);
            this.groupBox3.Text = "Platební příkazy";
            // 
            // chkMakeKPCFile
            // 
            this.chkMakeKPCFile.Location = new System.Drawing.Point(10, 20);
            this.chkMakeKPCFile.Name = "chkMakeKPCFile";
            this.chkMakeKPCFile.Size = new System.Drawing.Size(250, 19);
            this.chkMakeKPCFile.Text = "Generovat soubor pro banku";
            this.chkMakeKPCFile.AutoSize = true;
            // 
            // lblUcet
            // 
            this.lblUcet.Location = new System.Drawing.Point(10, 50);
            this.lblUcet.Name = "lblUcet";
            this.lblUcet.Size = new System.Drawing.Size(40, 15);
            this.lblUcet.Text = "Účet:";
            this.lblUcet.AutoSize = true;
            // 
            // txtAccountNrPrefix
            // 
            this.txtAccountNrPrefix.Location = new System.Drawing.Point(60, 47);
            this.txtAccountNrPrefix.Name = "txtAccountNrPrefix";
            this.txtAccountNrPrefix.Size = new System.Drawing.Size(60, 20);
            this.txtAccountNrPrefix.Validating += new System.ComponentModel.CancelEventHandler(this.txtAccountNrPrefix_Validating);
            // 
            // lblUcetPomlcka
            // 
            this.lblUcetPomlcka.Location = new System.Drawing.Point(122, 50);
            this.lblUcetPomlcka.Name = "lblUcetPomlcka";
            this.lblUcetPomlcka.Size = new System.Drawing.Size(10, 15);
            this.lblUcetPomlcka.Text = "-";
            this.lblUcetPomlcka.AutoSize = true;
            // 
            // txtAccountNr
            // 
            this.txtAccountNr.Location = new System.Drawing.Point(135, 47);
            this.txtAccountNr.Name = "txtAccountNr";
            this.txtAccountNr.Size = new System.Drawing.Size(120, 20);
            this.txtAccountNr.Validating += new System.ComponentModel.CancelEventHandler(this.txtAccountNr_Validating);
            // 
            // lblUcetLomitko
            // 
            this.lblUcetLomitko.Location = new System.Drawing.Point(258, 50);
            this.lblUcetLomitko.Name = "lblUcetLomitko";
            this.lblUcetLomitko.Size = new System.Drawing.Size(10, 15);
            this.lblUcetLomitko.Text = "/";
            this.lblUcetLomitko.AutoSize = true;
            // 
            // cmbBankCode
            // 
            this.cmbBankCode.Location = new System.Drawing.Point(272, 47);
            this.cmbBankCode.Name = "cmbBankCode";
            this.cmbBankCode.Size = new System.Drawing.Size(278, 21);
            this.cmbBankCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // DecodeQR
            // 
            this.DecodeQR.Location = new System.Drawing.Point(12, 592);
            this.DecodeQR.Name = "DecodeQR";
            this.DecodeQR.Size = new System.Drawing.Size(160, 30);
            this.DecodeQR.Text = "Načíst faktury";
            this.DecodeQR.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(180, 592);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(160, 30);
            this.btnImport.Text = "Importovat";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnQRResult
            // 
            this.btnQRResult.Location = new System.Drawing.Point(348, 592);
            this.btnQRResult.Name = "btnQRResult";
            this.btnQRResult.Size = new System.Drawing.Size(224, 30);
            this.btnQRResult.Text = "Ukaž výsledek zpracování";
            this.btnQRResult.Click += new System.EventHandler(this.btnQRResult_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(585, 597);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(360, 20);
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 630);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(933, 15);
            this.lblStatus.Text = "";
            this.lblStatus.AutoSize = false;
            // 
            // grpLicence
            // 
            this.grpLicence.Controls.Add(this.lblTypLic);
            this.grpLicence.Controls.Add(this.lblLicenseType);
            this.grpLicence.Controls.Add(this.lblCisloLic);
            this.grpLicence.Controls.Add(this.txtLicNumber);
            this.grpLicence.Controls.Add(this.lblVlastnikLic);
            this.grpLicence.Controls.Add(this.txtLicOwner);
            this.grpLicence.Controls.Add(this.btnUlozLicenci);
            this.grpLicence.Controls.Add(this.lblLicencovano);
            this.grpLicence.Controls.Add(this.lblLicOwner);
            this.grpLicence.Controls.Add(this.lblLicCislo2);
            this.grpLicence.Controls.Add(this.lblLicNumber);
            this.grpLicence.Controls.Add(this.lblPlatnost);
            this.grpLicence.Controls.Add(this.lblLicExpiredDate);
            this.grpLicence.Controls.Add(this.lblPocetLic);
            this.grpLicence.Controls.Add(this.lblLicCount);
            this.grpLicence.Controls.Add(this.btnDeleteLic);
            this.grpLicence.Controls.Add(this.btnOrderLicense);
            this.grpLicence.Location = new System.Drawing.Point(585, 12);
            this.grpLicence.Name = "grpLicence";
            this.grpLicence.Size = new System.Drawing.Size(360, 236);
            this.grpLicence.Text = "Licence";
            // 
            // lblTypLic
            // 
            this.lblTypLic.Location = new System.Drawing.Point(10, 22);
            this.lblTypLic.Name = "lblTypLic";
            this.lblTypLic.Size = new System.Drawing.Size(95, 15);
            this.lblTypLic.Text = "Typ licence:";
            this.lblTypLic.AutoSize = true;
            // 
            // lblLicenseType
            // 
            this.lblLicenseType.Location = new System.Drawing.Point(110, 22);
            this.lblLicenseType.Name = "lblLicenseType";
            this.lblLicenseType.Size = new System.Drawing.Size(240, 15);
            this.lblLicenseType.Text = "START";
            this.lblLicenseType.AutoSize = true;
            this.lblLicenseType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            // 
            // lblCisloLic
            // 
            this.lblCisloLic.Location = new System.Drawing.Point(10, 47);
            this.lblCisloLic.Name = "lblCisloLic";
            this.lblCisloLic.Size = new System.Drawing.Size(95, 15);
            this.lblCisloLic.Text = "Číslo licence:";
            this.lblCisloLic.AutoSize = true;
            // 
            // txtLicNumber
            // 
            this.txtLicNumber.Location = new System.Drawing.Point(110, 44);
            this.txtLicNumber.Name = "txtLicNumber";
            this.txtLicNumber.Size = new System.Drawing.Size(240, 20);
            // 
            // lblVlastnikLic
            // 
            this.lblVlastnikLic.Location = new System.Drawing.Point(10, 74);
            this.lblVlastnikLic.Name = "lblVlastnikLic";
            this.lblVlastnikLic.Size = new System.Drawing.Size(95, 15);
            this.lblVlastnikLic.Text = "Vlastník:";
            this.lblVlastnikLic.AutoSize = true;
            // 
            // txtLicOwner
            // 
            this.txtLicOwner.Location = new System.Drawing.Point(110, 71);
            this.txtLicOwner.Name = "txtLicOwner";
            this.txtLicOwner.Size = new System.Drawing.Size(240, 20);
            // 
            // btnUlozLicenci
            // 
            this.btnUlozLicenci.Location = new System.Drawing.Point(110, 96);
            this.btnUlozLicenci.Name = "btnUlozLicenci";
            this.btnUlozLicenci.Size = new System.Drawing.Size(240, 25);
            this.btnUlozLicenci.Text = "Ověřit a uložit licenci";
            this.btnUlozLicenci.Click += new System.EventHandler(this.btnUlozLicenci_Click);
            // 
            // lblLicencovano
            // 
            this.lblLicencovano.Location = new System.Drawing.Point(10, 130);
            this.lblLicencovano.Name = "lblLicencovano";
            this.lblLicencovano.Size = new System.Drawing.Size(95, 15);
            this.lblLicencovano.Text = "Licencováno:";
            this.lblLicencovano.AutoSize = true;
            // 
            // lblLicOwner
            // 
            this.lblLicOwner.Location = new System.Drawing.Point(110, 130);
            this.lblLicOwner.Name = "lblLicOwner";
            this.lblLicOwner.Size = new System.Drawing.Size(240, 15);
            this.lblLicOwner.Text = "-----";
            this.lblLicOwner.AutoSize = true;
            // 
            // lblLicCislo2
            // 
            this.lblLicCislo2.Location = new System.Drawing.Point(10, 148);
            this.lblLicCislo2.Name = "lblLicCislo2";
            this.lblLicCislo2.Size = new System.Drawing.Size(95, 15);
            this.lblLicCislo2.Text = "Licence č.:";
            this.lblLicCislo2.AutoSize = true;
            // 
            // lblLicNumber
            // 
            this.lblLicNumber.Location = new System.Drawing.Point(110, 148);
            this.lblLicNumber.Name = "lblLicNumber";
            this.lblLicNumber.Size = new System.Drawing.Size(240, 15);
            this.lblLicNumber.Text = "-----";
            this.lblLicNumber.AutoSize = true;
            // 
            // lblPlatnost
            // 
            this.lblPlatnost.Location = new System.Drawing.Point(10, 166);
            this.lblPlatnost.Name = "lblPlatnost";
            this.lblPlatnost.Size = new System.Drawing.Size(95, 15);
            this.lblPlatnost.Text = "Platnost do:";
            this.lblPlatnost.AutoSize = true;
            // 
            // lblLicExpiredDate
            // 
            this.lblLicExpiredDate.Location = new System.Drawing.Point(110, 166);
            this.lblLicExpiredDate.Name = "lblLicExpiredDate";
            this.lblLicExpiredDate.Size = new System.Drawing.Size(240, 15);
            this.lblLicExpiredDate.Text = "-----";
            this.lblLicExpiredDate.AutoSize = true;
            // 
            // lblPocetLic
            // 
            this.lblPocetLic.Location = new System.Drawing.Point(10, 184);
            this.lblPocetLic.Name = "lblPocetLic";
            this.lblPocetLic.Size = new System.Drawing.Size(95, 15);
            this.lblPocetLic.Text = "Počet licencí:";
            this.lblPocetLic.AutoSize = true;
            // 
            // lblLicCount
            // 
            this.lblLicCount.Location = new System.Drawing.Point(110, 184);
            this.lblLicCount.Name = "lblLicCount";
            this.lblLicCount.Size = new System.Drawing.Size(240, 15);
            this.lblLicCount.Text = "-----";
            this.lblLicCount.AutoSize = true;
            // 
            // btnDeleteLic
            // 
            this.btnDeleteLic.Location = new System.Drawing.Point(10, 202);
            this.btnDeleteLic.Name = "btnDeleteLic";
            this.btnDeleteLic.Size = new System.Drawing.Size(120, 25);
            this.btnDeleteLic.Text = "Smazat licenci";
            this.btnDeleteLic.Click += new System.EventHandler(this.btnDeleteLic_Click);
            // 
            // btnOrderLicense
            // 
            this.btnOrderLicense.Location = new System.Drawing.Point(230, 202);
            this.btnOrderLicense.Name = "btnOrderLicense";
            this.btnOrderLicense.Size = new System.Drawing.Size(120, 25);
            this.btnOrderLicense.Text = "Objednat licenci";
            this.btnOrderLicense.Click += new System.EventHandler(this.btnOrderLicense_Click);
            // 
            // grpInfo
            // 
            this.grpInfo.Controls.Add(this.lblVerze);
            this.grpInfo.Controls.Add(this.lblVersion);
            this.grpInfo.Controls.Add(this.btnCheckVersion);
            this.grpInfo.Controls.Add(this.lblVersion1);
            this.grpInfo.Controls.Add(this.linkLabelVersion);
            this.grpInfo.Controls.Add(this.lblPopis);
            this.grpInfo.Controls.Add(this.lblNews);
            this.grpInfo.Controls.Add(this.linkLabel1);
            this.grpInfo.Controls.Add(this.linkLabel2);
            this.grpInfo.Controls.Add(this.linkLabel3);
            this.grpInfo.Controls.Add(this.btnLogs);
            this.grpInfo.Controls.Add(this.btnLocalHelp);
            this.grpInfo.Location = new System.Drawing.Point(585, 254);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Size = new System.Drawing.Size(360, 330);
            this.grpInfo.Text = "Informace";
            // 
            // lblVerze
            // 
            this.lblVerze.Location = new System.Drawing.Point(10, 22);
            this.lblVerze.Name = "lblVerze";
            this.lblVerze.Size = new System.Drawing.Size(45, 15);
            this.lblVerze.Text = "Verze:";
            this.lblVerze.AutoSize = true;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(60, 22);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(120, 15);
            this.lblVersion.Text = "";
            this.lblVersion.AutoSize = true;
            // 
            // btnCheckVersion
            // 
            this.btnCheckVersion.Location = new System.Drawing.Point(200, 17);
            this.btnCheckVersion.Name = "btnCheckVersion";
            this.btnCheckVersion.Size = new System.Drawing.Size(150, 25);
            this.btnCheckVersion.Text = "Zkontrolovat verzi";
            this.btnCheckVersion.Click += new System.EventHandler(this.btnCheckVersion_Click);
            // 
            // lblVersion1
            // 
            this.lblVersion1.Location = new System.Drawing.Point(10, 50);
            this.lblVersion1.Name = "lblVersion1";
            this.lblVersion1.Size = new System.Drawing.Size(340, 15);
            this.lblVersion1.Text = "";
            this.lblVersion1.AutoSize = true;
            this.lblVersion1.Visible = false;
            // 
            // linkLabelVersion
            // 
            this.linkLabelVersion.Location = new System.Drawing.Point(10, 70);
            this.linkLabelVersion.Name = "linkLabelVersion";
            this.linkLabelVersion.Size = new System.Drawing.Size(340, 15);
            this.linkLabelVersion.Text = "";
            this.linkLabelVersion.AutoSize = true;
            this.linkLabelVersion.Visible = false;
            this.linkLabelVersion.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelVersion_LinkClicked);
            // 
            // lblPopis
            // 
            this.lblPopis.Location = new System.Drawing.Point(10, 90);
            this.lblPopis.Name = "lblPopis";
            this.lblPopis.Size = new System.Drawing.Size(340, 60);
            this.lblPopis.Text = "";
            this.lblPopis.Visible = false;
            // 
            // lblNews
            // 
            this.lblNews.Location = new System.Drawing.Point(10, 155);
            this.lblNews.Name = "lblNews";
            this.lblNews.Size = new System.Drawing.Size(340, 15);
            this.lblNews.Text = "Novinky:";
            this.lblNews.AutoSize = true;
            this.lblNews.Visible = false;
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(10, 175);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(340, 60);
            this.linkLabel1.Text = "";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // linkLabel2
            // 
            this.linkLabel2.Location = new System.Drawing.Point(10, 245);
            this.linkLabel2.Name = "linkLabel2";
            this.linkLabel2.Size = new System.Drawing.Size(340, 15);
            this.linkLabel2.Text = "http://www.invoice-scanner.example/";
            this.linkLabel2.AutoSize = true;
            this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            // 
            // linkLabel3
            // 
            this.linkLabel3.Location = new System.Drawing.Point(10, 265);
            this.linkLabel3.Name = "linkLabel3";
            this.linkLabel3.Size = new System.Drawing.Size(340, 15);
            this.linkLabel3.Text = "http://www.invoice-scanner.example/kontakt/";
            this.linkLabel3.AutoSize = true;
            this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
            // 
            // btnLogs
            // 
            this.btnLogs.Location = new System.Drawing.Point(10, 295);
            this.btnLogs.Name = "btnLogs";
            this.btnLogs.Size = new System.Drawing.Size(110, 25);
            this.btnLogs.Text = "Logy";
            this.btnLogs.Click += new System.EventHandler(this.btnLogs_Click);
            // 
            // btnLocalHelp
            // 
            this.btnLocalHelp.Location = new System.Drawing.Point(130, 295);
            this.btnLocalHelp.Name = "btnLocalHelp";
            this.btnLocalHelp.Size = new System.Drawing.Size(110, 25);
            this.btnLocalHelp.Text = "Nápověda";
            this.btnLocalHelp.Click += new System.EventHandler(this.btnLocalHelp_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // errorProviderCisRadyMS3
            // 
            this.errorProviderCisRadyMS3.ContainerControl = this;
            // 
            // errorProviderISDOC
            // 
            this.errorProviderISDOC.ContainerControl = this;
            // 
            // folderBrowserDialogPohodaAdr
            // 
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(957, 652);
            this.Controls.Add(this.tabControl2);
            this.Controls.Add(this.grpSmer);
            this.Controls.Add(this.grpZdroj);
            this.Controls.Add(this.grpPapFakt);
            this.Controls.Add(this.grpElFakt);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.DecodeQR);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnQRResult);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.grpLicence);
            this.Controls.Add(this.grpInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QRCodeScanner";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.Form1_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCisRadyMS3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderISDOC)).EndInit();
            this.grpInfo.ResumeLayout(false);
            this.grpInfo.PerformLayout();
            this.grpLicence.ResumeLayout(false);
            this.grpLicence.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.pnlFormat.ResumeLayout(false);
            this.pnlFormat.PerformLayout();
            this.grpElFakt.ResumeLayout(false);
            this.grpElFakt.PerformLayout();
            this.grpPapFakt.ResumeLayout(false);
            this.grpPapFakt.PerformLayout();
            this.grpZdroj.ResumeLayout(false);
            this.grpZdroj.PerformLayout();
            this.grpSmer.ResumeLayout(false);
            this.grpSmer.PerformLayout();
            this.tabIDoklad.ResumeLayout(false);
            this.tabIDoklad.PerformLayout();
            this.tabMoneyS3.ResumeLayout(false);
            this.tabMoneyS3.PerformLayout();
            this.tabFlexiBee.ResumeLayout(false);
            this.tabFlexiBee.PerformLayout();
            this.tabPohoda.ResumeLayout(false);
            this.tabPohoda.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabControl2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPohoda;
        private System.Windows.Forms.TabPage tabFlexiBee;
        private System.Windows.Forms.TabPage tabMoneyS3;
        private System.Windows.Forms.TabPage tabIDoklad;
        private System.Windows.Forms.Label lblAdrPohoda;
        private System.Windows.Forms.TextBox txtAdrPohoda;
        private System.Windows.Forms.Button btnPohodaAdr;
        private System.Windows.Forms.Label lblJmeno;
        private System.Windows.Forms.TextBox txtJmeno;
        private System.Windows.Forms.Label lblHeslo;
        private System.Windows.Forms.TextBox txtHeslo;
        private System.Windows.Forms.Button btnNactiUcetniJednotky;
        private System.Windows.Forms.Button btnOtevriPohodu;
        private System.Windows.Forms.Label lblUcJednotky;
        private System.Windows.Forms.ComboBox cmbUcetniJednotky;
        private System.Windows.Forms.Label lblPredkontace;
        private System.Windows.Forms.ComboBox cmbPredkontace;
        private System.Windows.Forms.Label lblCleneniDPH;
        private System.Windows.Forms.ComboBox cmbCleneniDPH;
        private System.Windows.Forms.Label lblStitky;
        private System.Windows.Forms.ComboBox cmbStitky;
        private System.Windows.Forms.CheckBox chkDuplicity;
        private System.Windows.Forms.Label lblFBServer;
        private System.Windows.Forms.TextBox txtFBServer;
        private System.Windows.Forms.Label lblFBUser;
        private System.Windows.Forms.TextBox txtFBUser;
        private System.Windows.Forms.Label lblFBPass;
        private System.Windows.Forms.TextBox txtFBPass;
        private System.Windows.Forms.Button btnFBGetData;
        private System.Windows.Forms.Label lblFBUcJednotky;
        private System.Windows.Forms.ComboBox cmbFBUcetniJednotky;
        private System.Windows.Forms.Label lblPredkontaceFB;
        private System.Windows.Forms.ComboBox cmbPredkontaceFB;
        private System.Windows.Forms.Label lblStitkyFB;
        private System.Windows.Forms.ComboBox cmbStitkyFB;
        private System.Windows.Forms.CheckBox chkDuplicityFB;
        private System.Windows.Forms.CheckBox chkImportPrilohyFB;
        private System.Windows.Forms.Label lblMS3Cesta;
        private System.Windows.Forms.TextBox txtMS3Cesta;
        private System.Windows.Forms.Button btnMS3Cesta;
        private System.Windows.Forms.Label lblMS3NovaAgenda;
        private System.Windows.Forms.TextBox txtMS3NovaAgenda;
        private System.Windows.Forms.TextBox txtMS3NovyRok;
        private System.Windows.Forms.Button btnMS3PridatAgendu;
        private System.Windows.Forms.Label lblMS3Agendy;
        private System.Windows.Forms.ComboBox cmbAgendyMS3;
        private System.Windows.Forms.TextBox txtMS3Agenda;
        private System.Windows.Forms.TextBox txtMS3AgendaRokExt;
        private System.Windows.Forms.TextBox txtMS3AgendaExt;
        private System.Windows.Forms.TextBox txtMS3RokExt;
        private System.Windows.Forms.Label lblHesloMS3;
        private System.Windows.Forms.TextBox txtHesloMS3;
        private System.Windows.Forms.Label lblMS3CisRadaPrijate;
        private System.Windows.Forms.TextBox txtMS3CisRadaPrijate;
        private System.Windows.Forms.Label lblMS3CisRadaVydane;
        private System.Windows.Forms.TextBox txtMS3CisRadaVydane;
        private System.Windows.Forms.Label lblMS3UcetZkratka;
        private System.Windows.Forms.TextBox txtMS3UcetZkratka;
        private System.Windows.Forms.Label lblPredkontaceS3;
        private System.Windows.Forms.ComboBox cmbPredkontaceS3;
        private System.Windows.Forms.Label lblCleneniDPHS3;
        private System.Windows.Forms.ComboBox cmbCleneniDPHS3;
        private System.Windows.Forms.CheckBox chkDuplicityMS3;
        private System.Windows.Forms.CheckBox ChkMS3DeleteData;
        private System.Windows.Forms.CheckBox chkImportPrilohyMS3;
        private System.Windows.Forms.Button mons3test;
        private System.Windows.Forms.Label lbliDokClientID;
        private System.Windows.Forms.TextBox txtiDokClientID;
        private System.Windows.Forms.Label lbliDokClientSecret;
        private System.Windows.Forms.TextBox txtiDokClientSecret;
        private System.Windows.Forms.Button btniDokCheckConn;
        private System.Windows.Forms.Label lblIDOKAgenda;
        private System.Windows.Forms.TextBox txtIDOKAgenda;
        private System.Windows.Forms.Label lblIDOKAgendaIC;
        private System.Windows.Forms.TextBox txtIDOKAgendaIC;
        private System.Windows.Forms.CheckBox chkIDOKAttachment;
        private System.Windows.Forms.CheckBox chkIDOKDuplicity;
        private System.Windows.Forms.GroupBox grpSmer;
        private System.Windows.Forms.RadioButton rbPrijate;
        private System.Windows.Forms.RadioButton rbVydane;
        private System.Windows.Forms.GroupBox grpZdroj;
        private System.Windows.Forms.RadioButton rbElFakt;
        private System.Windows.Forms.RadioButton rbPapFakt;
        private System.Windows.Forms.GroupBox grpPapFakt;
        private System.Windows.Forms.ComboBox cmbReaders;
        private System.Windows.Forms.Button btnReadQR;
        private System.Windows.Forms.GroupBox grpElFakt;
        private System.Windows.Forms.Panel pnlFormat;
        private System.Windows.Forms.RadioButton rbPDF;
        private System.Windows.Forms.RadioButton rbISDOC;
        private System.Windows.Forms.Label lblAdr;
        private System.Windows.Forms.TextBox fileName;
        private System.Windows.Forms.Button btnFileName;
        private System.Windows.Forms.Label lblDoWithPDF;
        private System.Windows.Forms.ComboBox cmbDoWithPDFFiles;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox chkMakeKPCFile;
        private System.Windows.Forms.Label lblUcet;
        private System.Windows.Forms.TextBox txtAccountNrPrefix;
        private System.Windows.Forms.Label lblUcetPomlcka;
        private System.Windows.Forms.TextBox txtAccountNr;
        private System.Windows.Forms.Label lblUcetLomitko;
        private System.Windows.Forms.ComboBox cmbBankCode;
        private System.Windows.Forms.Button DecodeQR;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnQRResult;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.GroupBox grpLicence;
        private System.Windows.Forms.Label lblTypLic;
        private System.Windows.Forms.Label lblLicenseType;
        private System.Windows.Forms.Label lblCisloLic;
        private System.Windows.Forms.TextBox txtLicNumber;
        private System.Windows.Forms.Label lblVlastnikLic;
        private System.Windows.Forms.TextBox txtLicOwner;
        private System.Windows.Forms.Button btnUlozLicenci;
        private System.Windows.Forms.Label lblLicencovano;
        private System.Windows.Forms.Label lblLicOwner;
        private System.Windows.Forms.Label lblLicCislo2;
        private System.Windows.Forms.Label lblLicNumber;
        private System.Windows.Forms.Label lblPlatnost;
        private System.Windows.Forms.Label lblLicExpiredDate;
        private System.Windows.Forms.Label lblPocetLic;
        private System.Windows.Forms.Label lblLicCount;
        private System.Windows.Forms.Button btnDeleteLic;
        private System.Windows.Forms.Button btnOrderLicense;
        private System.Windows.Forms.GroupBox grpInfo;
        private System.Windows.Forms.Label lblVerze;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button btnCheckVersion;
        private System.Windows.Forms.Label lblVersion1;
        private System.Windows.Forms.LinkLabel linkLabelVersion;
        private System.Windows.Forms.Label lblPopis;
        private System.Windows.Forms.Label lblNews;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.LinkLabel linkLabel3;
        private System.Windows.Forms.Button btnLogs;
        private System.Windows.Forms.Button btnLocalHelp;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ErrorProvider errorProviderCisRadyMS3;
        private System.Windows.Forms.ErrorProvider errorProviderISDOC;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogPohodaAdr;
    }
}
