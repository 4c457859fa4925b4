/*
 * Turns a folder of invoices into accounting import files. QR codes are read from rendered PDF
 * pages or from codes entered through a reader. ISDOC invoices are read from .isdoc and .isdocx
 * files, or from attachments inside PDFs. Each invoice that yields XML gets a file in
 * XMLFilesFolder, and every processed file gets a row in ScanResultForm's grid. button1_Click
 * drives one whole run: it reads the target program, unit and options from the form, loads the
 * Pohoda address book into adresarDict, empties XMLFilesFolder and the payment lists, then walks
 * the files, checks each invoice's company ID against the selected unit, writes the XML and
 * optionally deletes the source. Progress goes through setActionStatus and step timings through
 * the shared stopwatch via StartTimer and StopTimer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZXing;
using System.IO.Compression;
using File = System.IO.File;
using Newtonsoft.Json;
using System.Diagnostics;
using RestSharp;
using RestSharp.Authenticators;
using System.Windows.Forms;
using Newtonsoft.Json.Serialization;
using ClosedXML.Excel;

using NLog;

using Spire.Barcode;
using IdokladSdk;

namespace QRCodeScanner
{
    using PdfiumViewer;
    using Microsoft.VisualBasic.FileIO;
    using org.pdfclown.documents;
    using org.pdfclown.objects;
    using org.pdfclown.documents.files;
    using org.pdfclown.documents.interaction.annotations;
    using NLog.Fluent;

    public partial class Form1 : Form
    {
        // programy, do kterych se importuje (zalozky tabControl2)
        public const string APP_POHODA = "POHODA";
        public const string APP_FLEXIBEE = "FLEXIBEE";
        public const string APP_MONEYS3 = "MONEYS3";
        public const string APP_IDOKLAD = "IDOKLAD";

        // ctecky QR kodu; Readers_NONE je zaroven sazba DPH "none" v Pohode
        public const string Readers_NONE = "none";
        public const string Readers_QRDROID = "qrdroid";
        public const string Readers_USB = "usb";
        public const string Readers_BT = "bt";

        // co udelat s PDF soubory po zpracovani
        public const string DoWithPDFFiles_NOTHING = "nic";
        public const string DoWithPDFFiles_DELETESUCCESS = "smazatuspesne";
        public const string DoWithPDFFiles_DELETEALL = "smazatvse";

        // typy licence
        public const string LICENSE_START = "START";
        public const string LICENSE_STANDARD = "STANDARD";
        public const string LICENSE_PROFI = "PROFI";

        // typy dokladu iDokladu
        public const string IDOK_PRIJATE_FA = "PrijataFaktura";
        public const string IDOK_PRIJATE_ZALFA = "PrijataZalohovaFaktura";
        public const string IDOK_PRIJATE_ODD = "PrijatyOpravnyDoklad";
        public const string IDOK_VYDANE_FA = "VydanaFaktura";
        public const string IDOK_VYDANE_ZALFA = "VydanaZalohovaFaktura";
        public const string IDOK_VYDANE_ODD = "VydanyOpravnyDoklad";

        public const string C_TRUE = "true";
        public const string STATE_OK = "ok";
        public const string FB_vsbFav = "vsbFav::";
        public const string FB_vsbFap = "vsbFap::";
        public const string PREDKONTACE_NEVIM = "Nevím";
        public const string STITEK_NEVIM = "Žádný";
        public const string cashReceived = "cashReceived::";
        public const string UDPDP = "UDpdp";
        public const string CLENENIDPH_NEVIM_VYD = "UNevím";
        public const string issuedInvoice = "issuedInvoice::";
        public const string receivedInvoice = "receivedInvoice::";

        // Money S3: typ predkontace, druh dokladu s prenesenim danove povinnosti, platnost cleneni DPH
        public const string MS3_PF = "P";
        public const string MS3_VF = "V";
        public const string MS3_DRUH_D = "<Druh>D</Druh>";
        public const string MS3_LEGISLATIVA_OD = "2016-01-01";

        public const string TmpDirName = "QRCodeScanner";
        public const string LOCAL_URL_INFO = "info.json";
        public const string BANK_CODES = "kody_bank.csv";
        public const string BANK_CODES_DNL = "kody_bank_CR.csv";
        /// <summary>
        /// Computed from the WebURL setting on every access rather than stored, so it always
        /// reflects the current setting value.
        /// </summary>
        public static string URL_INFO { get { return Properties.Settings.Default.WebURL + "info.php"; } }
        /// <summary>
        /// Separator between QR fields: button1_Click splits the decoded code text on "*" into
        /// key:value parts, dropping empty parts.
        /// </summary>
        public static readonly string[] stringSeparators = new string[] { "*" };
        /// <summary>
        /// Separator between a QR field's key and its value. A value that itself contains ":" is
        /// cut at its first colon: "K:a:b" splits into "K", "a", "b" and only "a" is stored for K.
        /// </summary>
        public static readonly string[] stringSeparators2 = new string[] { ":" };

        // pracovni adresare (nastavuji se ve Form1_Load)
        private string TmpDirectoryName, KPCFIlesDirectoryName, XMLInputDirectoryName, XMLOutputtDirectoryName;
        private string XMLFilesFolder, XMLFilesFolderRes, ISDocxUnzipFolder, TXTFilesFolderFromQR;
        private string HELPFILE;
        /// <summary>
        /// ActualPDFFile and filePathJpg are overwritten for every file and every page in
        /// button1_Click. filePathJpg holds the file's base name plus "_" and the page index, and
        /// appears in the log messages about found or missing codes.
        /// </summary>
        private string PDFFilesFolder, ActualPDFFile, filePathJpg;

        /// <summary>
        /// Target program of the import. button1_Click branches on it to pick the combo boxes, the
        /// unit dictionary, the address dictionary and the status texts. It starts as Pohoda.
        /// </summary>
        private string SelectedApp = APP_POHODA;
        /// <summary>
        /// Compared with the LICENSE_* constants to choose the wording of address-book error
        /// messages and whether ISDOC item codes are also sent as stock-item EANs.
        /// </summary>
        private string licenseType = LICENSE_START;
        /// <summary>
        /// Overwritten by isLicenseValid at the start of every QR or ISDOC run. While false, each
        /// run processes at most two files and only logs the rest.
        /// </summary>
        private bool validLisence = false;
        private bool testLicense = false;
        private bool inicializingForm = false;
        private DateTime licenseExpiredDate = DateTime.MinValue;
        private string title;
        private Random rnd = new Random();

        private string cnfPohodaExe = "";
        private string cnfMoneyS3Exe = "";
        private string cnfMS3SeznamZkratekPDP = "";

        // bankovni prikazy: davky po max. 40 polozkach a jejich soucty v halerich
        private List<List<string>> kpcItems = new List<List<string>>();
        /// <summary>
        /// Both payment lists are replaced with empty ones at the start of each QR or ISDOC run, so
        /// nothing collected in an earlier run reaches CreateKPCFiles.
        /// </summary>
        private List<double> kpcSum = new List<double>();

        // adresare: IC -> id adresy
        private Dictionary<string, string> adresarDict = new Dictionary<string, string>();
        private Dictionary<string, string> adresarDictFB = new Dictionary<string, string>();
        private Dictionary<string, string> adresarDictMS3 = new Dictionary<string, string>();
        private Dictionary<string, Dictionary<string, string>> adresarzAresu = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Maps a unit key to a dictionary of that unit's attributes. button1_Click reads "ico"
        /// from it for Pohoda, FlexiBee and Money S3, and for Money S3 also "agenda_ext", "rok_ext"
        /// and "popis".
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> cmbUcetniJednDict = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbUcetniJednDictFB = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbUcetniJednDictMS3 = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbPredkontaceDict = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbPredkontaceDictFB = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbPredkontaceDictMS3 = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbCleneniDPHDict = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbCleneniDPHDictMS3 = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbStitkyDict = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> cmbStitkyDictFB = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, string> comboItems = new Dictionary<string, string>();
        private Dictionary<string, string> comboItemsFB = new Dictionary<string, string>();
        private Dictionary<string, string> comboItemsMS3 = new Dictionary<string, string>();

        private ApiContext IDOKapiContext = null;
        /// <summary>
        /// Replaced by GetIdokladAPI(true) every time an iDoklad import is started from
        /// button1_Click.
        /// </summary>
        private ApiExplorer IDOKapiExplorer = null;

        /// <summary>
        /// The result, code-entry and log windows are created once in the constructor and reused.
        /// Each run clears and refills ScanResultForm.dataGridView1 and reads reader codes from
        /// QRKodyForm.txtKody.
        /// </summary>
        public ScanResultForm ScanResultForm;
        public QRKodyForm QRKodyForm;
        public logForm logForm;

        /// <summary>
        /// Fills the reader and PDF-handling combo boxes with KeyValuePair items. Value is the
        /// Czech label shown to the user; Key is one of the constants above, which button1_Click
        /// compares against after reading the selected key.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // Keeps the designer caption in title before anything else can change Text.
            title = Text;

            cmbReaders.DisplayMember = "Value";
            cmbReaders.ValueMember = "Key";
            cmbReaders.Items.Add(new KeyValuePair<string, string>(Readers_NONE, "Žádná"));
            cmbReaders.Items.Add(new KeyValuePair<string, string>(Readers_QRDROID, "Mobil - QR Droid (CSV)"));
            cmbReaders.Items.Add(new KeyValuePair<string, string>(Readers_USB, "USB čtečka"));
            cmbReaders.Items.Add(new KeyValuePair<string, string>(Readers_BT, "Bluetooth čtečka"));

            cmbDoWithPDFFiles.DisplayMember = "Value";
            cmbDoWithPDFFiles.ValueMember = "Key";
            cmbDoWithPDFFiles.Items.Add(new KeyValuePair<string, string>(DoWithPDFFiles_NOTHING, "Nic nedělat"));
            cmbDoWithPDFFiles.Items.Add(new KeyValuePair<string, string>(DoWithPDFFiles_DELETESUCCESS, "Smazat úspěšně zpracované soubory"));
            cmbDoWithPDFFiles.Items.Add(new KeyValuePair<string, string>(DoWithPDFFiles_DELETEALL, "Smazat všechny soubory"));

            // Sets the iDoklad SDK's static base URL from the settings once, before any ApiContext
            // is created.
            ApiContext.BaseUrl = Properties.Settings.Default.IdokladURL;
            ScanResultForm = new ScanResultForm();
            QRKodyForm = new QRKodyForm();
            logForm = new logForm();
        }

    /// <summary>
    /// Runs one complete import. Order matters: selections are read and validated first, and any
    /// early return happens before a single file is touched. Only then are reader codes written
    /// out, the address book loaded, XMLFilesFolder emptied and the source files processed. PDF and
    /// paper sources take the QR branch; ISDOC takes the second branch. Both branches end by
    /// building payment files if requested, setting the status to done and clearing the address
    /// dictionary of the chosen program.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
		{
				// These two flags only choose the file mask for electronic invoices. Which branch
				// runs later is decided again directly from rbPDF and rbISDOC.
				Boolean pdfOrLider = false;
				Boolean isdocLider = false;


				if (rbPDF.Checked)
				{
					pdfOrLider = true;
				}
				else if (rbISDOC.Checked)
				{
					isdocLider = true;
				}

	  
				// For FlexiBee the VAT classification stays empty, and for iDoklad the predkontace
				// and classification become null and the label stays empty. The values are passed
				// to GetXMLFromQRCode as they are.
				String ucetni_jednotka = "";
				String predkontace = "";
				String cleneni_dph = "";
				String stitek = "";



				// Each program reads its unit, predkontace, VAT classification and label from the
				// controls on its own tab. For Money S3, the unit is the typed key in
				// txtMS3AgendaRokExt rather than a combo selection.
				if (SelectedApp == APP_POHODA) {
					ucetni_jednotka = GetSelectedComboKey(cmbUcetniJednotky);
					predkontace = GetSelectedComboKey(cmbPredkontace);
					cleneni_dph = GetSelectedComboKey(cmbCleneniDPH);
					stitek = GetSelectedComboKey(cmbStitky);
				} else if (SelectedApp == APP_FLEXIBEE) {
					ucetni_jednotka = GetSelectedComboKey(cmbFBUcetniJednotky);
					predkontace = GetSelectedComboKey(cmbPredkontaceFB);
					stitek = GetSelectedComboKey(cmbStitkyFB);
				} else if (SelectedApp == APP_MONEYS3) {
					ucetni_jednotka = txtMS3AgendaRokExt.Text;
					predkontace = GetSelectedComboKey(cmbPredkontaceS3);
					cleneni_dph = GetSelectedComboKey(cmbCleneniDPHS3);
					// Each non-empty Money S3 entry is remembered in its text box's autocomplete
					// list. The account abbreviation is stored upper-cased and the two number
					// series as typed. An entry already present is not added twice.
					if (!String.IsNullOrEmpty(txtMS3UcetZkratka.Text)) {
						String new_txt = txtMS3UcetZkratka.Text.ToUpper();
						if (!txtMS3UcetZkratka.AutoCompleteCustomSource.Contains(new_txt)) {
							txtMS3UcetZkratka.AutoCompleteCustomSource.Add(new_txt);
						}
					}
					if (!String.IsNullOrEmpty(txtMS3CisRadaPrijate.Text)) {
						String new_txt = txtMS3CisRadaPrijate.Text;
						if (!txtMS3CisRadaPrijate.AutoCompleteCustomSource.Contains(new_txt)) {
							txtMS3CisRadaPrijate.AutoCompleteCustomSource.Add(new_txt);
						}
					}
					if (!String.IsNullOrEmpty(txtMS3CisRadaVydane.Text)) {
						String new_txt = txtMS3CisRadaVydane.Text;
						if (!txtMS3CisRadaVydane.AutoCompleteCustomSource.Contains(new_txt)) {
							txtMS3CisRadaVydane.AutoCompleteCustomSource.Add(new_txt);
						}
					}
				} else if (SelectedApp == APP_IDOKLAD) {
					// The iDoklad client is fetched before validation, so it is refreshed even
					// when the run is then cancelled for a missing unit.
					IDOKapiExplorer = GetIdokladAPI(true);
					ucetni_jednotka = txtIDOKAgenda.Text;
					predkontace = null;
					cleneni_dph = null;
				}
	  
				// Key of the PDF-handling choice: do nothing, delete successfully processed files,
				// or delete all. It is checked after every processed file in both branches.
				String vyrizeni_PDF_souboru = GetSelectedComboKey(cmbDoWithPDFFiles);
		

				logger.Info("Vybrana ucetni jednotka " + ucetni_jednotka);
				logger.Info("Vybrana predkontacea " + predkontace);
				logger.Info("Vybrana stitek " + stitek);
				logger.Info("Vybrana cleneni DPH " + cleneni_dph);
				
				// An empty unit key stops the run before any folder is read or emptied. For
				// iDoklad this means an empty txtIDOKAgenda.
				if (String.IsNullOrEmpty(ucetni_jednotka))
				{
					logger.Error("Vybrana ucetni jednotka neni zadna, nelze provest vytvoreni XML");

					MessageBox.Show("Není vybraná žádná účetní jednotka. Import faktur nelze provést."+ Environment.NewLine + Environment.NewLine + "Prosím vyberte účetní jednotku, do které chcete importovat faktury",
							"Není vybraná účetní jednotka", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// Money S3 needs the number series that matches the invoice direction. The error
				// icon with guidance is set on the missing box and cleared from the other one, so
				// only one hint shows at a time.
				if (SelectedApp == APP_MONEYS3 && rbPrijate.Checked && String.IsNullOrEmpty(txtMS3CisRadaPrijate.Text)) {
					logger.Error("Neni zadana ciselna rada pro MS3");

					MessageBox.Show("Není zadaná číselná řada pro import přijatých faktur. Prosím zadejte nejdříve číselnou řadu pro přijaté faktury.",
							"Není zadaná číselná řada.", MessageBoxButtons.OK, MessageBoxIcon.Error);
					errorProviderCisRadyMS3.SetError(txtMS3CisRadaPrijate, "Označení číselné řady najdete v Money S3 na kartě Money/Možnosti a nastavení/Správa seznamů/Číselné řady." + Environment.NewLine + "V seznamu číselných řad najdete položku \"Faktury přijaté\" a napíšete sem označení její číselné řady, " + Environment.NewLine + "např. rrrr");
					errorProviderCisRadyMS3.SetError(txtMS3CisRadaVydane, "");
					return;
				}

				if (SelectedApp == APP_MONEYS3 && rbVydane.Checked && String.IsNullOrEmpty(txtMS3CisRadaVydane.Text)) {
					logger.Error("Neni zadana ciselna rada pro MS3");

					MessageBox.Show("Není zadaná číselná řada pro import vydaných faktur. Prosím zadejte nejdříve číselnou řadu pro vydané faktury.",
							"Není zadaná číselná řada.", MessageBoxButtons.OK, MessageBoxIcon.Error);
					errorProviderCisRadyMS3.SetError(txtMS3CisRadaVydane, "Označení číselné řady najdete v Money S3 na kartě Money/Možnosti a nastavení/Správa seznamů/Číselné řady." + Environment.NewLine + "V seznamu číselných řad najdete položku \"Faktury vystavené\" a napíšete sem označení její číselné řady, " + Environment.NewLine + "např. 10rr");
					errorProviderCisRadyMS3.SetError(txtMS3CisRadaPrijate, "");
					return;
				}

		        String adresar = "";

				// Electronic invoices come from PDFFilesFolder. Paper invoices come from
				// TXTFilesFolderFromQR, which holds one text file per scanned code.
				if (rbElFakt.Checked)
				{
					adresar = PDFFilesFolder;
				}
				else if (rbPapFakt.Checked)
				{
					adresar = TXTFilesFolderFromQR;
				}

				// Everything below runs only when the source folder can be read. Otherwise a
				// message names the folder and nothing is changed on disk.
				if (IsDirectoryReadable(adresar))
				{
					if (rbPapFakt.Checked) {
						// Reader codes are moved into files only for the QR Droid, USB and
						// Bluetooth types. With "none", the .txt files already in the folder are
						// processed as they are and nothing is deleted.
						String readerType = GetSelectedComboKey(cmbReaders);
						
						// nastaveni cteni kodu ze ctecky
						if (readerType == Readers_QRDROID || readerType == Readers_USB || readerType == Readers_BT) {
						
							// nejdrive smazeme vsechny soubory z predchoziho spusteni
							foreach (string f in Directory.GetFiles(TXTFilesFolderFromQR))
							{
								// Files from the previous run are removed first, so after this
								// step the folder holds exactly the codes now in txtKody.
								File.Delete(f);
							}
						
							// Codes are taken one per line and blank lines are dropped. When
							// nothing was entered the message appears but the run continues; since
							// the folder has just been emptied, no code file is processed.
							if (QRKodyForm.txtKody.Text.Length > 0) {
								try {
									List<String> kody = new List<string>(QRKodyForm.txtKody.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
									SaveQrCodesToTextFiles(kody);
									kody.Clear();
								}
								catch (Exception ex) {
									// A failure while writing the code files is only logged. The
									// run continues with whatever files were written before the
									// error.
									logger.Error("chyba pri parsovani textu s qr kody ze USB ctecky, chyba: " + ex.Message);
								}
							}
							else {
								MessageBox.Show("Nejsou načtené kódy přes čtečku. Import faktur nebude proveden." +

										Environment.NewLine + Environment.NewLine +

										"Prosím načtěte nejdříve QR kódy přes čtečku nebo přes mobilní telefon.",
										"Nejsou načteny QR kódy", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}

					}
					// The mask decides which files are counted for the progress bar and, in the QR
					// branch, which files are processed: *.txt for paper, *.pdf or *.isdoc for
					// electronic invoices.
					String maska = "";
					if (rbPapFakt.Checked) {
						maska = "*.txt";
					}
					else if (rbElFakt.Checked){
						if (pdfOrLider)
						{
							maska = "*.pdf";
						}
						else if (isdocLider)
						{
							maska = "*.isdoc";
						}
					}


					DirectoryInfo diTop = new DirectoryInfo(adresar);

					Dictionary<string, string> ucetniJednotka = new Dictionary<string, string>();
					
					String ucetni_ico = "";
					String vybraneXMLAdresar = "";
					String vybrana_agenda_ext = "";
					String vybrany_rok_ext = "";
					String vybrany_popis = "";


					// The unit's company ID is later compared with the ID found in each invoice.
					// For Pohoda, the address-book file name is also derived from the unit key:
					// key "UJ1" gives "UJ1_adresar.xml" in XMLOutputtDirectoryName.
					if (SelectedApp == APP_POHODA) {
						cmbUcetniJednDict.TryGetValue(ucetni_jednotka, out ucetniJednotka);
						ucetniJednotka.TryGetValue("ico", out ucetni_ico);
						logger.Info("IC vybrane ucetni jednotky je: " + ucetni_ico);

						vybraneXMLAdresar = Path.Combine(XMLOutputtDirectoryName, ucetni_jednotka + "_adresar.xml");
						logger.Info("Vybrany XML adresar k ucetni jednotce: " + vybraneXMLAdresar);
					} else if (SelectedApp == APP_FLEXIBEE) {
						cmbUcetniJednDictFB.TryGetValue(ucetni_jednotka, out ucetniJednotka);
						ucetniJednotka.TryGetValue("ico", out ucetni_ico);
						logger.Info("ico vybrane ucetni jednotky je: " + ucetni_ico);
					} else if (SelectedApp == APP_IDOKLAD) {
						// iDoklad has no unit dictionary. ucetniJednotka is left null and the
						// company ID comes from txtIDOKAgendaIC instead.
						ucetniJednotka = null;
						ucetni_ico = txtIDOKAgendaIC.Text;
						logger.Info("ico vybrane ucetni jednotky je: " + ucetni_ico);
					} else if (SelectedApp == APP_MONEYS3) {
						// For Money S3, popis feeds the status text shown while the run prepares.
						cmbUcetniJednDictMS3.TryGetValue(ucetni_jednotka, out ucetniJednotka);
						ucetniJednotka.TryGetValue("ico", out ucetni_ico);
						ucetniJednotka.TryGetValue("agenda_ext", out vybrana_agenda_ext);
						ucetniJednotka.TryGetValue("rok_ext", out vybrany_rok_ext);
						ucetniJednotka.TryGetValue("popis", out vybrany_popis);
						logger.Info("popis vybrane ucetni jednotky je: " + vybrany_popis);
					}


					// Maximum is the file count plus two. One step goes to the address-book status
					// just below, each file's status adds one more, and the final "Hotovo" jumps
					// straight to Maximum. With 3 PDFs, Maximum is 5: step 1 for the address book,
					// 2 to 4 for the files, then 5 on completion.
					progressBar1.Minimum = 0;
					progressBar1.Maximum = diTop.GetFiles(maska).Length + 2;
					progressBar1.Step = 1;
					progressBar1.Value = 0;
					if (SelectedApp == APP_POHODA) {
						setActionStatus("Načítám adresář k vybrané účetní jednotce " + ucetni_jednotka + "...", false);
					} else if (SelectedApp == APP_FLEXIBEE) {
						setActionStatus("Načítám adresář k vybrané firmě " + ucetni_jednotka + "...", false);
					} else if (SelectedApp == APP_IDOKLAD) {
						setActionStatus("...", false);
					} else if (SelectedApp == APP_MONEYS3) {
						setActionStatus("Načítám adresář k vybrané agendě " + vybrany_popis + "...", false);
					}

					// Only Pohoda needs an address-book file on disk; the other programs always
					// enter this branch but nothing is loaded for them here. The else branch is
					// therefore reached only by Pohoda when the file is missing.
					if ((SelectedApp == APP_POHODA && File.Exists(vybraneXMLAdresar)) || SelectedApp == APP_MONEYS3 || SelectedApp == APP_IDOKLAD || SelectedApp == APP_FLEXIBEE) {
						logger.Info("Existuje vybrany adresar k ucetni jednotce: " + vybraneXMLAdresar);

						if (SelectedApp == APP_POHODA) {
							try {
								// The export is accepted only when the root's state attribute
								// equals "ok". In that case, each addressbookHeader with a
								// non-empty company ID adds the trimmed ID mapped to the address
								// id to adresarDict. A later duplicate ID replaces the earlier
								// entry.
								XDocument adr = XDocument.Load(vybraneXMLAdresar);
								XNamespace ns_adr = "http://www.stormware.cz/schema/version_2/addressbook.xsd";
								XNamespace ns_typ = "http://www.stormware.cz/schema/version_2/type.xsd";
								String resp_state = (string)adr.Root.Attribute("state");
								String resp_note = (string)adr.Root.Attribute("note");
								
								if (resp_state == STATE_OK)
								{
								
									foreach (XElement xe in adr.Root.Descendants(ns_adr + "addressbookHeader"))
									{
										String ico = "";
										String id_adresare = (string)xe.Element(ns_adr + "id");
										// A header without identity, address or ico makes the
										// element chain hit null and throw. That entry is logged
										// and skipped, and the rest of the book is still read.
										try
										{
											ico = (string)xe.Element(ns_adr + "identity").Element(ns_typ + "address").Element(ns_typ + "ico");
										}
										catch (Exception ex)
										{
											ico = "";
											logger.Error("Nenalezen element adb:ico, chyba: " + ex.Message);
										}

										if (!String.IsNullOrEmpty(ico)) {
											ico = ico.Trim();
											adresarDict[ico] = id_adresare;
										}
									}
								}
								else
								{
									// A failed load does not stop the run. START and PROFI
									// licences get a message that partners will be taken from
									// ARES, STANDARD one that they will not be saved. Invoices are
									// processed either way.
									logger.Error("Nacteni XML adresare " + vybraneXMLAdresar + " se nezdarilo. Chyba: " + resp_note );

									if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI) {
										MessageBox.Show("Nepodařilo se načíst adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Chyba: " + resp_note + ". Dodavatelé uvedení ve fakturách budou načítáni z ARESu.",
										"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
									else if (licenseType == LICENSE_STANDARD) {
										MessageBox.Show("Nepodařilo se načíst adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Chyba: " + resp_note + ". Dodavatelé uvedení ve fakturách nebudou uloženi do Pohody.",
										"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
									}


								}
							}
							catch (Exception ex)
							{
								logger.Error("Nacteni XML adresare " + vybraneXMLAdresar + " se nezdarilo. Chyba: " + ex.Message);

								if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI) {
									MessageBox.Show("Nepodařilo se načíst adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Chyba: " + ex.Message + ". Dodavatelé uvedení ve fakturách budou načítáni z ARESu.",
									"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
								else if (licenseType == LICENSE_STANDARD) {
									MessageBox.Show("Nepodařilo se načíst adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Chyba: " + ex.Message + ". Dodavatelé uvedení ve fakturách nebudou uloženi do Pohody.",
									"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
							}
						}
					}
					else
					{
						logger.Error("Neexistuje vybrany adresar k ucetni jednotce: " + vybraneXMLAdresar);

						if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI) {
							MessageBox.Show("Neexistuje adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Dodavatelé uvedení ve fakturách budou načítáni z ARESu.",
							"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else if (licenseType == LICENSE_STANDARD) {
							MessageBox.Show("Neexistuje adresář k vybrané účetní jednotce " + ucetni_jednotka + ". Dodavatelé uvedení ve fakturách nebudou uloženi.",
							"Nelze načíst adresář", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}

					// QR branch. Paper codes and PDF pages both end up as a ZXing Result whose
					// text is parsed into key/value pairs and handed to GetXMLFromQRCode.
					if (rbPapFakt.Checked || (rbElFakt.Checked && rbPDF.Checked))//Čteme QR kody
					{
						using (new HourGlass())
						{
							logger.Info("Zahajeno dekodovani PDF adresare");

							if (rbVydane.Checked) {
								logger.Info("delame vydane PDF fa");
							}
							else if (rbPrijate.Checked) {
								logger.Info("delame prijate PDF fa");
							}

							// Fresh payment lists for this run, so the payment files built after
							// the loop hold only this run's data.
							kpcItems = new List<List<string>>();
							kpcSum = new List<double>();

							ScanResultForm.dataGridView1.Rows.Clear();
							ScanResultForm.dataGridView1.Refresh();
							// Emptying XMLFilesFolder means that after the run it holds exactly
							// the XML files written in this run.
							foreach (string f in Directory.GetFiles(XMLFilesFolder))
							{
								File.Delete(f);
							}

							// The licence is checked once per run. When it is invalid, the user is
							// warned and the loop below processes at most two files.
							validLisence = isLicenseValid(txtLicNumber.Text, txtLicOwner.Text, false);
							if (!validLisence)
							{
								logger.Error("Kontrola pred zpracovanim PDF - Licence neni validni");
								MessageBox.Show("Není zadaná platná licence, program běží ve Start verzi. Start verze umožňuje zpracovat pouze 2 soubory. Pro zpracování více souborů si prosím zakupte ostrou licenci.",
									"Start verze", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							} 

							// The form's screen DPI is the base resolution for rendering PDF
							// pages. The later decoding passes multiply both size and DPI.
							float dpiX, dpiY;
							using (var graphics = this.CreateGraphics())
							{
								dpiX = graphics.DpiX;
								dpiY = graphics.DpiY;
							}

							// This local stopwatch shadows the field of the same name. It times
							// the whole batch for the console output, while StartTimer and
							// StopTimer time individual steps with the field.
							var stopwatch = Stopwatch.StartNew();
						
							// currenttxtfilessum counts files that finished without an exception
							// and drives the two-file limit. filenameCounter numbers the XML files
							// made from paper codes.
							int currenttxtfilessum = 0;
							int filenameCounter = 0;
							foreach (System.IO.FileInfo fi in diTop.EnumerateFiles(maska))
							{
								// With an invalid licence, the third and later files fall to the
								// else branch and are only logged. A file that throws is not
								// counted, so it does not use up the limit.
								if (validLisence || (!validLisence && currenttxtfilessum < 2))
								{
									if (rbPapFakt.Checked) {
										setActionStatus("Zpracovávám QR kód " + (currenttxtfilessum + 1) + "...", false);
									}
									else {
										setActionStatus("Zpracovávám soubor " + fi.Name + "...", false);
									}
									ActualPDFFile = fi.FullName;
									PdfiumViewer.PdfDocument zxingDoc3 = null;
									try
									{
										Result result = null;
										logger.Info("zpracovani souboru  "  + fi.FullName);

										StartTimer();
										// A paper code counts as one page. A PDF contributes its
										// real page count, and pages are tried in order until a
										// code is accepted or rejected.
										int pageCount = 1;
										if (rbElFakt.Checked) {
											zxingDoc3 = PdfiumViewer.PdfDocument.Load(fi.FullName);
											pageCount = zxingDoc3.PageCount;
											StopTimer("nacteni pdf " + fi.FullName, true);
										}

										for (int i = 0; i < pageCount; i++)
										{
											var prubeh = 1;
											logger.Info("zpracovani stranky " + i);
											filePathJpg= Path.GetFileNameWithoutExtension(fi.Name) + "_" + i;

											if (rbElFakt.Checked) {
												Image resultImg3 = null;
												// Pdfium's page size is cast to int and used as the
												// pixel size for the first rendering at screen DPI.
												int width3 = (int) (zxingDoc3.PageSizes[i].Width);
												int height3 = (int) (zxingDoc3.PageSizes[i].Height);

												StopTimer("vypocet velikosti stranky " + i, true);
												resultImg3 = zxingDoc3.Render(i, width3, height3, dpiX, dpiY, false);
												StopTimer("SaveAsImage str " + i, true);
												logger.Info("skenovani QR kodu na str. " + i);

												// Up to six passes per page, stopping at the first
												// pass that yields text: ZXing at 1x, 2x, 3x and 4x
												// size and DPI, then Spire at 2x, then Spire at 3x
												// size with DPI fixed at 800. prubeh records the
												// last pass tried and is shown in the grid. Each new
												// render disposes the previous image first.
												result = GetBarCode(resultImg3, 1);
												StopTimer("GetBarCode poprve zxing", true);
												if (result == null || String.IsNullOrEmpty(result.Text))
												{
													int ratio = 2;
													logger.Info(ratio + ". skenovani QR kodu na str. " + i);
													resultImg3?.Dispose();
													resultImg3 = zxingDoc3.Render(i, width3*ratio, height3*ratio, dpiX*ratio, dpiY*ratio, false);
													logger.Info("obrazek preveden");
													StopTimer("SaveAsImage podruhe", true);

													prubeh = 2;
													result = GetBarCode(resultImg3, 1);
													StopTimer("GetBarCode podruhe zxing", true);

													if (result == null || String.IsNullOrEmpty(result.Text))
													{
														prubeh = 3;
														ratio = 3;
														logger.Info(ratio + ". skenovani QR kodu na str. " + i);
														resultImg3?.Dispose();
														resultImg3 = zxingDoc3.Render(i, width3 * ratio, height3 * ratio, dpiX * ratio, dpiY * ratio, false);
														logger.Info("obrazek preveden");

														result = GetBarCode(resultImg3, 1);
														StopTimer("GetBarCode potreti zxing", true);

														if (result == null || String.IsNullOrEmpty(result.Text))
														{
															ratio = 4;
															prubeh = 4;
															logger.Info(ratio + ". skenovani QR kodu na str. " + i);
															resultImg3?.Dispose();
															resultImg3 = zxingDoc3.Render(i, width3 * ratio, height3 * ratio, dpiX * ratio, dpiY * ratio, false);
															logger.Info("obrazek preveden");

															result = GetBarCode(resultImg3, 1);
															StopTimer("GetBarCode poctvrte zxing", true);
														
															if (result == null || String.IsNullOrEmpty(result.Text))
															{
																ratio = 2;
																prubeh = 5;
																logger.Info(ratio + ". skenovani QR kodu na str. " + i);
																resultImg3?.Dispose();
																resultImg3 = zxingDoc3.Render(i, width3 * ratio, height3 * ratio, dpiX * ratio, dpiY * ratio, false);
																logger.Info("obrazek preveden");

																result = GetBarCode(resultImg3, 3);
																StopTimer("GetBarCode popate spire", true);
																if (result == null || String.IsNullOrEmpty(result.Text))
																{
																	ratio = 3;
																	prubeh = 6;
																	logger.Info(ratio + ". skenovani QR kodu na str. " + i);
																	resultImg3?.Dispose();
																	resultImg3 = zxingDoc3.Render(i, width3 * ratio, height3 * ratio, 800, 800, false);
																	logger.Info("obrazek preveden");

																	result = GetBarCode(resultImg3, 3);
																	StopTimer("GetBarCode poseste spire", true);
																}
															}
														}
													}
												}
												// The page image is released once per page, whether
												// or not a code was found.
												resultImg3?.Dispose();
												logger.Info("Smazani obrazku");
											}
											else if (rbPapFakt.Checked) {
												// For paper invoices the code text is the first line
												// of the code file. An empty file makes First()
												// throw, and the file is reported as an error row by
												// the catch below.
												result = new Result(System.IO.File.ReadLines(fi.FullName).First(), null, null, BarcodeFormat.QR_CODE);
											}

											// A page without a code produces a row only when it is
											// the last page, so a PDF with no code anywhere gets a
											// single "Nenalezen" row rather than one per page.
											if (result == null)
											{
												logger.Info("QR kodu na str. " + i + " nenalezen");
												if (i == pageCount - 1)
												{
													logger.Info("QR kodu v souboru " + filePathJpg + " nenalezen");
													ScanResultForm.dataGridView1.Rows.Add(fi.Name, "Nenalezen", "", "", "Průchod: " + prubeh);
													int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
													ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
													ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);
												}
											}
											else
											{
												// No further pages are rendered once a code is
												// found, so the PDF document is released here,
												// before parsing.
												zxingDoc3?.Dispose();

												logger.Info("QR kodu v souboru " + filePathJpg + " na str. " + i + " nalezen: " + result.Text);
											

												StopTimer("zacatek zpracovani qr", true);

												// Example: "SPD*1.0*ACC:X*AM:450.00" gives the parts
												// "SPD", "1.0", "ACC:X" and "AM:450.00". Empty parts
												// from doubled or trailing "*" are dropped.
												string[] parts = result.Text.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
												string[][] data = new string[parts.Length][];
												int j = 0;
												foreach (string finalpart in parts){
													if (finalpart.Contains("X-INV")) //Pokud je atribut X-INV) (qr faktura), je treba nahradit prvni dve mezery v retezci (v datu), jinak se string[] parts vytvori spatne
													{
														logger.Info("Je to Qr faktura");
														// For an X-INV part, everything after "X-INV:" is
														// kept as one value, so colons inside the embedded
														// invoice data survive.
														String finalpart2 = finalpart.Replace("X-INV:", "").Trim();
														data[j] = new string[2];
														data[j][0] = "X-INV";
														data[j][1] = finalpart2;
													}
													else
													{
														data[j] = finalpart.Split(stringSeparators2, StringSplitOptions.RemoveEmptyEntries);
													}
													j++;
												}
												logger.Info("Vysledne pole QR: "  + JsonConvert.SerializeObject(data));

												// A part without a value is stored with "-". A key
												// seen twice keeps its last value. From the example
												// above: SPD -> "-", 1.0 -> "-", ACC -> "X", AM ->
												// "450.00".
												Dictionary<string, string> qrdict = new Dictionary<string, string>();
												string val = "";
												for (int i_aa = 0; i_aa < data.Length; i_aa++)
												{
													if (data[i_aa].Length > 1 && data[i_aa][1] != null ) {
														val = data[i_aa][1];
													}
													else {
														val = "-";
													}
													qrdict[data[i_aa][0]] = val;
												}
												logger.Info("Vysledny slovnik QR: " + JsonConvert.SerializeObject(qrdict));

												String xml = "";
												String typ_qr = "";
												String cislo_sld = "";

												String ic_dodav_z_QR = "";
												String ic_odberatel_z_QR = "";
												Boolean fakticke_doklady_prijate = false;

												// The type is chosen by keys: SPD with X-INV uses
												// mode 2, SPD alone mode 1, and SID without SPD mode
												// 3. Mode 1 is called without unit or options; its
												// out values still fill cislo_sld and the IDs, but
												// its XML is discarded and the code is marked as a
												// bare payment.
												if (qrdict.ContainsKey("SPD"))
												{
													logger.Info("Je to Qr platba");
													 
													if (qrdict.ContainsKey("X-INV"))
													{
														typ_qr = "QR platba + faktura";
														logger.Info("Je to Qr platba vcetne qr faktury");														
														xml = GetXMLFromQRCode(ref qrdict, 2, ucetni_ico, predkontace, cleneni_dph, stitek, out ic_dodav_z_QR, out cislo_sld, out ic_odberatel_z_QR);		
													}
													else
													{
														typ_qr = "QR platba";

														fakticke_doklady_prijate = true;
														logger.Info("Je to Qr platba bez qr faktury");	
														xml = GetXMLFromQRCode(ref qrdict, 1, "", "", "", "", out ic_dodav_z_QR, out cislo_sld, out ic_odberatel_z_QR);
														xml = "";
													}
												}
												else if (qrdict.ContainsKey("SID"))
												{
													typ_qr = "QR faktura";
													logger.Info("Je to Qr faktura");																
													xml = GetXMLFromQRCode(ref qrdict, 3, ucetni_ico, predkontace, cleneni_dph, stitek, out ic_dodav_z_QR, out cislo_sld, out ic_odberatel_z_QR);														
												}
												else					
												{
													// Without SPD or SID, both xml and the supplier ID
													// stay empty. The row below is therefore still "OK"
													// and the file counts as processed for deletion, but
													// no XML is written.
													typ_qr = "---";
													logger.Error("Nenalezena ani qr platba ani qr faktura, neimportujeme");
													xml = "";
												}
												StopTimer("konec zpracovani qr", true);


												String nazevSouboru = "";
												String xmlFileName = "";

												// Paper codes have no file name of their own, so one
												// is built: "Faktura_", the four-digit counter, the
												// document number and, when known, the customer ID.
												// Counter 7 and number FV15 give
												// "Faktura_0007_FV15". Quotes, slashes and every
												// invalid file-name character become "_".
												if (rbPapFakt.Checked) {
													nazevSouboru = "Faktura_" + String.Format("{0:0000}", filenameCounter) + "_" + cislo_sld;
													if (!String.IsNullOrEmpty(ic_odberatel_z_QR)) {
														nazevSouboru = nazevSouboru + "_" + ic_odberatel_z_QR;
													}

													filenameCounter++;
													nazevSouboru = nazevSouboru.Replace('\'', '_').Replace('"', '_').Replace('/', '_').Replace('’', '_').Replace('”', '_').Replace('⁄', '_');
													foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars()) {
														nazevSouboru = nazevSouboru.Replace(invalidFileNameChar, '_');
													}
													xmlFileName = nazevSouboru + ".xml";
													string xmlFullName = Path.Combine(XMLFilesFolder, xmlFileName);

													//pokud jiz soubor existuje, pridame do nazvu cislo
													String nazev_bez_ext = Path.GetFileNameWithoutExtension(xmlFullName);
													// If the XML name is taken, " (1)", " (2)" and so on
													// are appended until the name is free, e.g.
													// "Faktura_0007_FV15 (1).xml". Only xmlFileName
													// changes; the grid keeps showing nazevSouboru.
													int aa = 1;
													while (true)
													{
														if (!File.Exists(xmlFullName)) break;
														xmlFileName = nazev_bez_ext + " (" + aa + ")" + ".xml";
														xmlFullName = Path.Combine(XMLFilesFolder, xmlFileName);
														aa++;
													}

												}
												else {
													// A PDF invoice keeps its own file name in the grid,
													// and its XML takes the same base name with .xml.
													nazevSouboru = fi.Name;
													xmlFileName = System.IO.Path.GetFileNameWithoutExtension(fi.Name) + ".xml";
												}

												//Musi se porovnat IC dodavatele z faktury z QR kodu s IC z aktualne vybrane ucetni jednotky
												String c_ico_dodav = ucetni_ico;
												// When the selected unit has no company ID, the
												// code's own ID becomes the reference, so the test
												// below can only pass.
												if (String.IsNullOrEmpty(ucetni_ico)){
													c_ico_dodav = ic_dodav_z_QR;
												}

												// Accepted when the code carries no ID to compare,
												// or when its ID equals the reference.
												if (String.IsNullOrEmpty(ic_dodav_z_QR) || ic_dodav_z_QR == c_ico_dodav)
												{
													string poznamka_qr = "";
													// A bare payment code is accepted for issued
													// invoices too, but the grid note says it is
													// ignored. No XML is written for a bare payment in
													// either direction.
													if (rbVydane.Checked && fakticke_doklady_prijate)
													{
														poznamka_qr = "QR platba pro vydané faktury je bezpředmětná, tyto fakturu ignoruji.";
													}

													// The last column holds the decoder pass number and
													// the raw decoded text.
													ScanResultForm.dataGridView1.Rows.Add(nazevSouboru, "OK", typ_qr, poznamka_qr, "Průchod: " + prubeh + "; " + result.Text);										
							
													// A failed write is logged and result is set to
													// null, so under DELETESUCCESS the source file is
													// kept.
													if (xml != "")
													{
														String xmlFullName = Path.Combine(XMLFilesFolder, xmlFileName);
														logger.Info("ulozime xml do " + xmlFullName);
														try
														{
															File.WriteAllText(xmlFullName, xml);
														}
														catch (Exception ex)
														{
															logger.Error("Ulozeni XML do souboru  " + xmlFullName + " se nezdarilo. Chyba: " + ex.Message );
															result = null;
														}
													}
													
													StopTimer("ulozime xml", true);
													break; //Uspesne nacten QR kod a vygenerovano XML, hledat jiny QR uz nebudeme
												}
												else
												{
													// The message wording follows the invoice direction.
													// No XML is written for a rejected code.
													String hlaska_ic = "";
													String hlaska_log = "";
													if (rbPrijate.Checked) {
														hlaska_ic = "Faktura není určena pro vybranou účetní jednotku a nebude do ní importována. IČ příjemce faktury z QR kódu " + ic_dodav_z_QR + " se neshoduje s vybranou účetni jednotkou " + ucetni_ico + ".";
														hlaska_log= "IC prijemce faktury z Qr kodu " + ic_dodav_z_QR + " je odlisne od vybrane ucetni jednotky " + c_ico_dodav;
													}
													else if (rbVydane.Checked) {
														hlaska_ic = "Faktura není vystavena vybranou účetní jednotkou a nebude do ní importována. IČ výstavce faktury z QR kódu " + ic_dodav_z_QR + " se neshoduje s vybranou účetni jednotkou " + ucetni_ico + ".";
														hlaska_log = "IC vystavce faktury z Qr kodu " + ic_dodav_z_QR + " je odlisne od vybrane ucetni jednotky " + c_ico_dodav;
													}

													ScanResultForm.dataGridView1.Rows.Add(nazevSouboru, "Chyba", typ_qr, hlaska_ic, "Průchod: " + prubeh + "; " + result.Text);
													int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
													ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
													ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);
													logger.Error(hlaska_log);

													//musime resetnout result, aby se soubor nepovazoval za uspesne zpracovany
													result = null;

													break; // Uspesne nacten QR kod, ale je patrne nesparvny a do jine ucetni jedn. neimpertujeme, hledat jiny QR uz nebudeme
												}
											}
										}
										// Reached after a code was handled, or after all pages
										// were tried without one. In both cases the file counts
										// toward the licence limit.
										zxingDoc3?.Dispose();
										StopTimer("Pdfiumdocument.Dispose() ", true);
										currenttxtfilessum++;
										logger.Info("ukonceni zpracovani souboru " + fi.FullName);
										// DELETEALL removes every processed source file.
										// DELETESUCCESS removes only those whose result is still
										// non-null. The outcome is noted in the last grid row,
										// which is always this file's row, because every path
										// above adds exactly one row. For paper invoices the file
										// is the code .txt file.
										if (vyrizeni_PDF_souboru == DoWithPDFFiles_DELETEALL || (result != null && vyrizeni_PDF_souboru == DoWithPDFFiles_DELETESUCCESS))
										{
											try
											{
												fi.Delete();
												ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value = "Soubor smazan. " + ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value;
												logger.Info("akce: " + vyrizeni_PDF_souboru + ", soubor " + fi.FullName + " smazan");
											}
											catch (Exception ex)
											{
												ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value = "Soubor nesmazan. " + ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value;
												logger.Error("akce: " + vyrizeni_PDF_souboru + ", soubor " + fi.FullName + " nesmazan, chyba: " + ex.Message);
											}
										}
										StopTimer("smazani faktur ", false);
									}
									catch (Exception ex)
									{
										// Any exception for this file, including render and parse
										// failures, gives a red "Chyba" row with the message, and
										// the loop continues with the next file. The file is
										// neither counted nor deleted.
										zxingDoc3?.Dispose();
										ScanResultForm.dataGridView1.Rows.Add(fi.Name, "Chyba", "", ex.Message, "");
										int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
										ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
										ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);
										logger.Error("Zpracovani PDF souboru " + fi.FullName + " se nezdarilo. Chyba: " + ex.Message);
									}
								}
								else { //Licence neni platna a pocet souboru je >= 2
									logger.Error("Licence neni validni, pocet zpracovanych souboru je " + currenttxtfilessum + ", dalsi uz nedelame");
								}
							}
							stopwatch.Stop();
							TimeSpan ts = stopwatch.Elapsed;
							// The total batch time goes to the console, not the log, formatted as
							// minutes:seconds:milliseconds.
							System.Console.WriteLine("celkem: " + ts.ToString(@"mm':'ss':'fff"));

							// Payment files are created once, after all files, and only when the
							// checkbox is set.
							if (chkMakeKPCFile.Checked)
							{
								CreateKPCFiles(true);
							}

							setActionStatus("Hotovo", true);

							// Only the chosen program's address dictionary is emptied. In this
							// method only Pohoda's is filled, from the book loaded at the start of
							// the run.
							if (SelectedApp == APP_POHODA) {
								if (adresarDict != null) { adresarDict.Clear(); }
							} else if (SelectedApp == APP_FLEXIBEE) {
								if (adresarDictFB != null) { adresarDictFB.Clear(); }
							} else if (SelectedApp == APP_MONEYS3) {
								if (adresarDictMS3 != null) { adresarDictMS3.Clear(); }
							}

						}
					}
					else if (rbElFakt.Checked && rbISDOC.Checked) { // cteme ISDOCX a ISDOC
						// ISDOC branch. It first tries to pull ISDOC attachments out of every PDF
						// in the folder, then parses every .isdoc and .isdocx file there into a
						// Pohoda invoice XML.
						using (new HourGlass())
						{
							logger.Info("Zahajeno prohledavani isdoc adresare");

							if (rbVydane.Checked) {
								logger.Info("delame vydane isdoc fa");
							}
							else if (rbPrijate.Checked) {
								logger.Info("delame prijate isdoc fa");
							}

							kpcItems = new List<List<string>>();
							kpcSum = new List<double>();
							
							ScanResultForm.dataGridView1.Rows.Clear();
							ScanResultForm.dataGridView1.Refresh();
							foreach (string f in Directory.GetFiles(XMLFilesFolder))
							{
								File.Delete(f);
							}

							validLisence = isLicenseValid(txtLicNumber.Text, txtLicOwner.Text, false);
							if (!validLisence)
							{
								logger.Error("Kontrola pred zpracovanim ISDOC - Licence neni validni");
								MessageBox.Show("Není zadaná platná licence, program běží ve Start verzi. Start verze umožňuje zpracovat pouze 2 soubory. Pro zpracování více souborů si prosím zakupte ostrou licenci.",
									"Start verze", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
							// Counts ISDOC files that finished without an exception, for the
							// two-file limit. The PDF attachment scan before it is not limited.
							int currenttxtfilessum3 = 0;

							// vytazeni ISDOC priloh z PDF souboru
							foreach (System.IO.FileInfo fi3 in diTop.EnumerateFiles("*.pdf"))
							{
								// isdocFound stays false if opening or reading the PDF throws,
								// because the catch below swallows the error. Such a PDF is then
								// reported the same way as one without an attachment.
								Boolean isdocFound = false;
								try {
									Boolean embeddedFound = false;
									using (org.pdfclown.files.File file = new org.pdfclown.files.File(fi3.FullName))
									{
										if (file != null)
										{
											Document document = file.Document;
											if (document != null)
											{
												foreach (KeyValuePair<PdfString, FileSpecification> entry in document.Names.EmbeddedFiles)
												{
													if (entry.Value != null)
													{
														// EvaluateDataFile receives the attachment, the
														// folder path and the PDF name, and reports whether
														// the attachment was taken as ISDOC. isdocFound
														// stays true once any entry succeeds.
														embeddedFound = EvaluateDataFile(entry.Value, diTop.FullName, fi3.Name);
														isdocFound = isdocFound || embeddedFound;
													}
												}
												// embeddedFound holds only the result of the last
												// embedded entry. Page file-attachment annotations
												// are therefore scanned whenever that last entry was
												// not taken, even if an earlier entry was.
												if (!embeddedFound)
												{
													foreach (Page page in document.Pages) // Iterates through the document pages.
													{
														foreach (Annotation annotation in page.Annotations) // Iterates through the page annotations.
														{
															// Is it a file attachment?
															if (annotation is FileAttachment && annotation != null)
															{
																FileAttachment fileAttachment = (FileAttachment)annotation;
																isdocFound = EvaluateDataFile(fileAttachment.DataFile, diTop.FullName, fi3.Name) || isdocFound;
															}
														}
													}
												}
											}
										}

									}
								}
								catch (Exception) {

								}
								// A PDF that gave no ISDOC attachment is reported in the grid.
								if (!isdocFound)
								{
									ScanResultForm.dataGridView1.Rows.Add(fi3.Name, "Nenalezen", "", "V PDF souboru nebyla nalezena příloha ISDOC.", "");
									int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
									ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
									ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);
								}
							}
							// The pattern ends in "?", which matches zero or one further
							// character, so both .isdoc and .isdocx files are picked up.
							foreach (System.IO.FileInfo fi3 in diTop.EnumerateFiles("*.isdoc?"))
							{
								if (validLisence || (!validLisence && currenttxtfilessum3 < 2))
								{
									// xmlOK becomes true only after the XML is written, and it
									// gates DELETESUCCESS. isIsdocx and fullPathExtractedFile let
									// the unpacked copy be deleted together with its source.
									Boolean xmlOK = false;
									Boolean isIsdocx = false;
									String fullPathExtractedFile = "";
									Boolean extractedOK = false;
									setActionStatus("Zpracovávám soubor " + fi3.Name + "...", false);

									logger.Info("zpracovani souboru  " + fi3.FullName);
								
									try
									{
										XDocument xdoc = null;
										// Every bare "&" (one that starts no entity or character
										// reference) is escaped before parsing, because it would
										// otherwise make XDocument.Parse throw.
										const string bareAmpersand = "&(?!(amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)";
										// An .isdocx is read as a zip. Only the first entry whose
										// name ends in "isdoc" is unpacked into ISDocxUnzipFolder,
										// and the archive is closed even if reading fails.
										if (fi3.Extension.IndexOf("isdocx", System.StringComparison.OrdinalIgnoreCase) >= 0)
										{
											isIsdocx = true;
											logger.Info("ISDOCX  " + fi3.FullName);
											ZipStorer zip = ZipStorer.Open(fi3.FullName, FileAccess.Read);
											try
											{
												foreach (ZipStorer.ZipFileEntry entry in zip.ReadCentralDir())
												{
													if (entry.FilenameInZip.EndsWith("isdoc", System.StringComparison.OrdinalIgnoreCase))
													{
														//Dekomprimuj
														fullPathExtractedFile = Path.Combine(ISDocxUnzipFolder, Path.GetFileName(entry.FilenameInZip));
														extractedOK = zip.ExtractFile(entry, fullPathExtractedFile);
														break;
													}
												}
											}
											finally
											{
												zip.Close();
											}
											// If nothing was unpacked, xdoc stays null and the
											// Root access below throws, so the file ends up as an
											// error row.
											if (extractedOK) {
												logger.Info("ISDOCX  uspesne extrahovan do " + fullPathExtractedFile);
												xdoc = XDocument.Parse(System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(fullPathExtractedFile), bareAmpersand, "&amp;"));
											}
										}
										else
										{
											xdoc = XDocument.Parse(System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(fi3.FullName), bareAmpersand, "&amp;"));
										}
										


										// Elements are looked up in the root's default namespace.
										// A missing element cast to string gives null instead of
										// throwing, and the ?. chains keep optional paths from
										// throwing.
										var ns = xdoc.Root.GetDefaultNamespace();

										// XDocument.Element returns the root only when it is named
										// Invoice. Otherwise invoice is null and the next line
										// throws, giving an error row.
										XElement invoice = xdoc.Element(ns + "Invoice");

										String DocumentType = (string)invoice.Element(ns + "DocumentType");
										String invoice_id_fa = (string)invoice.Element(ns + "ID");
										String issue_date = (string)invoice.Element(ns + "IssueDate");
										String taxpoint_date = (string)invoice.Element(ns + "TaxPointDate");
										String note = (string)invoice.Element(ns + "Note");

										XElement acctsupp = invoice.Element(ns + "AccountingSupplierParty");
										XElement accctcustom = invoice.Element(ns + "AccountingCustomerParty");

										XElement orderreference = invoice.Element(ns + "OrderReferences");
										String orderreference_number = (string)orderreference?.Element(ns + "OrderReference")?.Element(ns + "ExternalOrderID");
										String orderreference_date = (string)orderreference?.Element(ns + "OrderReference")?.Element(ns + "IssueDate");

										XElement invoicelines = invoice.Element(ns + "InvoiceLines");
										XElement nontaxedelement = invoice.Element(ns + "NonTaxedDeposits");
										XElement taxedelement = invoice.Element(ns + "TaxedDeposits");
										XElement taxedelement2 = invoice.Element(ns + "TaxTotal");
										XElement totalelement = invoice.Element(ns + "LegalMonetaryTotal");
										XElement paymentelement = invoice.Element(ns + "PaymentMeans");
										String paymentactualcode = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "PaymentMeansCode");
										// PaidAmount feeds the unique document id and decides
										// whether a payment order is prepared.
										decimal paymentactualamount = ConvertElementToDecimal(paymentelement?.Element(ns + "Payment")?.Element(ns + "PaidAmount"));
										String paymentactualdate = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "PaymentDueDate");
										String paymentactualvarsymbol = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "VariableSymbol");
										String paymentactualconstsymbol = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "ConstantSymbol");
										String paymentactualspecificsymbol = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "SpecificSymbol");
										String paymentactualbalanceaccountnumber = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "ID");
										// Spaces are stripped from the account number and the
										// IBAN, e.g. "12 34" becomes "1234".
										paymentactualbalanceaccountnumber = paymentactualbalanceaccountnumber?.Replace(" ", string.Empty);
										String paymentactualbalanceaccountsortcode = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "BankCode");
										String paymentactualbalancebankiban = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "IBAN");
										paymentactualbalancebankiban = paymentactualbalancebankiban?.Replace(" ", string.Empty);
										String paymentactualbalancebankbic = (string)paymentelement?.Element(ns + "Payment")?.Element(ns + "Details")?.Element(ns + "BIC");

										Boolean draftInvoice = false;

										//prohodit odberatele a dodavatele, kdyz je to vydana faktura
										if (rbVydane.Checked) {
											logger.Info("Prohozeni DOD a ODB, stary dodavatel je " + (string)acctsupp?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID") + ", stary prijemce je " + (string)accctcustom?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID"));
											// After the swap, acctsupp is the partner written to
											// the XML and accctcustom is the issuer, whose ID is
											// checked against the selected unit further down.
											XElement tray_supp = acctsupp;
											acctsupp = accctcustom;
											accctcustom = tray_supp;
											logger.Info("novy dodavatel je " + (string)accctcustom?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID") + ", novy prijemce je " + (string)acctsupp?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID"));

										}

										///////////
										//Dodavatel
										String idDodavatele = "";
										String dodavatel = "";

										// timto se dostaneme na IC
										String accctsuppICO = (string)acctsupp?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID");

										// A partner found in the address book by company ID is
										// referenced by its id only. Otherwise, or without an ID,
										// the full address is written from the Party element.
										if (!String.IsNullOrEmpty(accctsuppICO))
										{
											logger.Info("nalezeno IC dodavatele: "  + accctsuppICO);
											idDodavatele = NajdiIDAdresy(accctsuppICO);
											if (!String.IsNullOrEmpty(idDodavatele))
											{								
												logger.Info("Dodavatel v adresari nalezen, ID " + idDodavatele);
												dodavatel = "<inv:partnerIdentity>\r\n" +
                                                            "                                                                <typ:id>" + idDodavatele + "</typ:id>\r\n" +
                                                            "                                                            </inv:partnerIdentity>\r\n" +
                                                            "                                                            ";
											}
											else {
												logger.Info("Dodavatel v adresari nenalezen");
											}
										}

										if (String.IsNullOrEmpty(idDodavatele))
										{
											logger.Info("dodavatel nenalezen v adresari nebo chybi IC, precteme adresu");

											XElement dodavatelElement = acctsupp?.Element(ns + "Party");

											if (dodavatelElement != null)
											{
												String emailDodavatele = "";
												// An e-mail is added only for issued invoices, where
												// the partner is the customer.
												if (rbVydane.Checked) {
													if (!String.IsNullOrEmpty((string)dodavatelElement.Element(ns + "Contact")?.Element(ns + "ElectronicMail"))) {
														emailDodavatele = "<typ:email>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "Contact")?.Element(ns + "ElectronicMail")) + "</typ:email>\r\n";
													}
												}
												// Each value goes through EscapeXMLChars before
												// being placed between tags. The street is the
												// street name and the building number joined by a
												// space.
												dodavatel = "<inv:partnerIdentity>\r\n" +
															"                                                            <typ:address>\r\n" +
															"                                                                <typ:company>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PartyName")?.Element(ns + "Name")) + "</typ:company>\r\n" +
															"                                                                <typ:ico>" + EscapeXMLChars(accctsuppICO) + "</typ:ico>\r\n" +
															"                                                                <typ:dic>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PartyTaxScheme")?.Element(ns + "CompanyID")) + "</typ:dic>\r\n" +
															"                                                                <typ:city>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PostalAddress")?.Element(ns + "CityName")) + "</typ:city>\r\n" +
															"                                                                <typ:street>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PostalAddress")?.Element(ns + "StreetName")) + " " + EscapeXMLChars((string)dodavatelElement.Element(ns + "PostalAddress")?.Element(ns + "BuildingNumber")) + "</typ:street>\r\n" +
															"                                                                <typ:zip>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PostalAddress")?.Element(ns + "PostalZone")) + "</typ:zip>\r\n" +
															"                                                                <typ:mobilPhone>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "Contact")?.Element(ns + "Telephone")) + "</typ:mobilPhone>\r\n" +
															"                                                                <typ:country><typ:ids>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "PostalAddress")?.Element(ns + "Country")?.Element(ns + "IdentificationCode")) + "</typ:ids></typ:country>" +
															emailDodavatele +
															"<typ:name>" + EscapeXMLChars((string)dodavatelElement.Element(ns + "Contact")?.Element(ns + "Name")) + "</typ:name>\r\n" +
															"                                                            </typ:address>\r\n" +
															"                                                        </inv:partnerIdentity>\r\n" +
															"                                                        ";
											}
											else {
												logger.Info("Party cast nenalezena, dodavatel bude prazdny ");
											}
										}

										///////////
										//Odberatel
										String prijemceICO = (string)accctcustom?.Element(ns + "Party")?.Element(ns + "PartyIdentification")?.Element(ns + "ID");

										// prijemceICO is the customer for received invoices and,
										// after the swap, the issuer for issued ones. It is
										// compared with the unit only after the XML has been
										// built.
										logger.Info("IC odberatele: " + prijemceICO);

										//zpracuj licenci
										String intNote = "";
										// ZohledniLicenci returns four values in a fixed order:
										// note, internal note, invoice number and variable symbol.
										// Every later use takes the returned values.
										String[] zpracovaneIsdoc = ZohledniLicenci(note, intNote, invoice_id_fa, paymentactualvarsymbol);
										note = zpracovaneIsdoc[0];
										intNote = zpracovaneIsdoc[1];
										invoice_id_fa = zpracovaneIsdoc[2];
										paymentactualvarsymbol = zpracovaneIsdoc[3];

										String strDateTax = "";
										String strDate = "";
										String strDueDate = "";

										// Each date tag is emitted only when the ISDOC has that
										// date. The tax point date fills both the tax date and the
										// accounting date.
										if (!String.IsNullOrEmpty(taxpoint_date)){
											strDateTax = "<inv:dateTax>" + EscapeXMLChars(taxpoint_date) + "</inv:dateTax><inv:dateAccounting>" + EscapeXMLChars(taxpoint_date) + "</inv:dateAccounting>";
										}

										if (!String.IsNullOrEmpty(issue_date)) {
											strDate = "<inv:date>" + EscapeXMLChars(issue_date) + "</inv:date>";
										}

										if (!String.IsNullOrEmpty(paymentactualdate)) {
											strDueDate = "<inv:dateDue>" + EscapeXMLChars(paymentactualdate) + "</inv:dateDue>";
										}

										String invoicetype = "";

										// Codes "2" and "6" both map to a corrective tax document,
										// "3" to a debit note and "4" to an advance invoice. Any
										// other or missing code gives an ordinary invoice. The
										// received/issued prefix follows the direction buttons.
										switch (DocumentType)
										{
											case "2":
												if (rbPrijate.Checked)
												{
													invoicetype = "receivedCorrectiveTax";
												}
												if (rbVydane.Checked)
												{
													invoicetype = "issuedCorrectiveTax";
												}
												break;
											case "3":
												if (rbPrijate.Checked)
												{
													invoicetype = "receivedDebitNote";
												}
												if (rbVydane.Checked)
												{
													invoicetype = "issuedDebitNote";
												}
												break;
											case "4":
												if (rbPrijate.Checked)
												{
													invoicetype = "receivedAdvanceInvoice";
												}
												if (rbVydane.Checked)
												{
													invoicetype = "issuedAdvanceInvoice";
												}
												break;
											case "6":
												if (rbPrijate.Checked)
												{
													invoicetype = "receivedCorrectiveTax";
												}
												if (rbVydane.Checked)
												{
													invoicetype = "issuedCorrectiveTax";
												}
												break;
											default:
												if (rbPrijate.Checked)
												{
													invoicetype = "receivedInvoice";
												}
												if (rbVydane.Checked)
												{
													invoicetype = "issuedInvoice";
												}
												break;
										}
										logger.Info("Typ faktury: " + invoicetype);
										

										// Predkontace, VAT classification and label are fetched
										// from helper methods as ready XML fragments and inserted
										// into the header unchanged.
										String invoice_predkontace = GetPredkontace();
										String invoice_cleneni_dph = GetCleneniDPH(false);
										String invoice_stitek = GetStitek();

										String payMethod = "";

										// Only codes 10, 20, 48, 49, 50 and 97 map to a named
										// payment type. Anything else, including a missing code,
										// becomes "draft" and sets draftInvoice, which later
										// allows a payment order for this invoice.
										switch (paymentactualcode)
										{
											case "10":
												payMethod = "cash";
												break;
											case "20":
												payMethod = "cheque";
												break;
											case "48":
												payMethod = "creditcard";
												break;
											case "49":
												payMethod = "encashment";
												break;
											case "50":
												payMethod = "delivery";
												break;
											case "97":
												payMethod = "compensation";
												break;
											default:
												payMethod = "draft";
												draftInvoice = true;
												break;
										}
										logger.Info("Typ platby: " + payMethod);

										

										// dict sums the tax base and dict2 the VAT per rate string
										// from GetVATPercent, over items and deposits. Both are
										// compared with TaxTotal at the end to find rounding gaps.
										Dictionary<string, decimal> dict = new Dictionary<string, decimal>();
										Dictionary<string, decimal> dict2 = new Dictionary<string, decimal>();


										String invLine = "";
										//Items
										if (invoicelines != null)
										{
											foreach (XElement itemElement in invoicelines.Descendants(ns + "InvoiceLine"))
											{
												String itemDescription = (string)itemElement.Element(ns + "Item")?.Element(ns + "Description");
												String itemCode1 = (string)itemElement.Element(ns + "Item")?.Element(ns + "SellersItemIdentification")?.Element(ns + "ID");
												String itemCode2 = (string)itemElement.Element(ns + "Item")?.Element(ns + "BuyersItemIdentification")?.Element(ns + "ID");
												
												// The buyer's item code is preferred. For START and
												// PROFI licences it is also sent as a stock-item
												// EAN. Without it, the seller's code is used.
												String inv_os_item = "";
												if (!String.IsNullOrEmpty(itemCode2))
												{
													inv_os_item = "<inv:code>" + EscapeXMLChars(itemCode2) + "</inv:code>\r\n                                                                ";

													if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI) {
														inv_os_item += "<inv:stockItem>\r\n" +
														"                                                                   <typ:stockItem>\r\n" +
														"                                                                     <typ:EAN>" + EscapeXMLChars(itemCode2) + "</typ:EAN>             \r\n" +
														"                                                                   </typ:stockItem>              \r\n" +
														"                                                                  </inv:stockItem>";
													}
												}
												else
												{
													inv_os_item = "<inv:code>" + EscapeXMLChars(itemCode1) + "</inv:code>\r\n                                                                ";
												}
												
												String itemNote = (string)itemElement.Element(ns + "Note");
												String itemVATNote = (string)itemElement.Element(ns + "VATNote");
												if (!String.IsNullOrEmpty(itemVATNote))
												{
													itemNote = itemNote + (!String.IsNullOrEmpty(itemNote) ? "; " : "") + itemVATNote;
												}
												String itemUnit = (string)itemElement.Element(ns + "InvoicedQuantity")?.Attribute("unitCode");
												decimal itemQuantity = ConvertElementToDecimal( itemElement.Element(ns + "InvoicedQuantity"));
												// The cast to bool throws when a line lacks
												// VATCalculationMethod, which turns the whole file
												// into an error row.
												Boolean VATCalcMethod = (bool)itemElement.Element(ns + "ClassifiedTaxCategory")?.Element(ns + "VATCalculationMethod");
												decimal VATPercent = ConvertElementToDecimal(itemElement.Element(ns + "ClassifiedTaxCategory")?.Element(ns + "Percent"));
												String inv_vatPercent = GetVATPercent(VATPercent);
												String unitPrice = "";
												decimal PriceUnit = ConvertElementToDecimal(itemElement.Element(ns + "UnitPrice"));
												decimal PriceTaxInclusiveUnit = ConvertElementToDecimal(itemElement.Element(ns + "UnitPriceTaxInclusive"));
												String PriceUnitStr = (string)itemElement.Element(ns + "UnitPrice");
												String PriceTaxInclusiveUnitStr = (string)itemElement.Element(ns + "UnitPriceTaxInclusive");

												// With VAT-inclusive calculation the tax-inclusive
												// unit price is used, otherwise the net one. The raw
												// element strings are written, not the parsed
												// decimals.
												if (VATCalcMethod){
													unitPrice = PriceTaxInclusiveUnitStr;
												}
												else{
													unitPrice = PriceUnitStr;
												}
												String price = (string)itemElement.Element(ns + "LineExtensionAmount");
												String priceVAT = (string)itemElement.Element(ns + "LineExtensionTaxAmount");
												String priceWithVAT = (string)itemElement.Element(ns + "LineExtensionAmountTaxInclusive");

												decimal VATPrice = ConvertElementToDecimal(itemElement.Element(ns + "LineExtensionAmount"));
												decimal VATPriceTaxAmount = ConvertElementToDecimal(itemElement.Element(ns + "LineExtensionTaxAmount"));
												decimal VATPriceTaxAmountInclusive = ConvertElementToDecimal(itemElement.Element(ns + "LineExtensionAmountTaxInclusive"));
	
												//Zaokrouhleni v ramci polozky
												if (itemQuantity == 0 && PriceUnit == 0 && VATPrice == VATPriceTaxAmountInclusive && VATPercent> 0) {
													// A zero-quantity, zero-price line whose amount
													// carries no VAT despite a positive rate is only
													// flagged in its note. Its rate is left unchanged.
													itemNote = itemNote + (!String.IsNullOrEmpty(itemNote) ? "; " : "") + "Zřejmě zaokrouhlení se špatnou sazbou DPH.";
												}

												// Sums are recorded under the rate read from the
												// line, before any switch to 0% below. Two 21% lines
												// with bases 100 and 50 and VAT 21 and 10.5 leave
												// 150 in dict and 31.5 in dict2 under
												// GetVATPercent(21).
												decimal tmp = 0;
												decimal newval = VATPrice;
	
												//Je to dict s RateVAT (string) a SumVAT (decimal)
												//vypoctena celkova cena DPH podle sazby DPH
												if (dict.TryGetValue(inv_vatPercent, out tmp)) { newval = newval + tmp; }
												dict[inv_vatPercent] = newval;

												newval = VATPriceTaxAmount;
												if (dict2.TryGetValue(inv_vatPercent, out tmp)) { newval = newval + tmp; }
												dict2[inv_vatPercent] = newval;
	
												//Nastala zmena sazby DPH, fakturuje se na 0% DPH
												//Na PDP klicovat jen podle mnoztstvi 0 a ceny 0 nestaci, protoze PDP muze byt v balicich, napr. 1 ks je 42 kusu zaroven
												if (itemQuantity != 0 && PriceUnit != 0 && VATPrice == VATPriceTaxAmountInclusive && VATPercent > 0) {
													// A line with a quantity and unit price but no VAT
													// in its totals at a positive rate is written at 0%,
													// and the note records the original rate. For
													// example, 2 pieces at net 100, inclusive 100, rate
													// 21 go out at GetVATPercent(0).
													inv_vatPercent = GetVATPercent(0);
													itemNote = itemNote + (!String.IsNullOrEmpty(itemNote) ? "; " : "") + "Zřejmě PDP. Změna sazby DPH z " + VATPercent + " na 0"  ;
												}
		
	
												if (!(itemQuantity == 0 && PriceUnit == 0 && PriceTaxInclusiveUnit == 0 && VATPrice == 0 && VATPriceTaxAmount == 0 && VATPriceTaxAmountInclusive == 0 && String.IsNullOrEmpty(itemDescription) && String.IsNullOrEmpty(itemNote)))
												{
													// A line is skipped only when every amount is zero
													// and it has neither description nor note. Any one
													// of these set keeps the line.
													invLine = invLine + "\r\n                                                    " +
														"<inv:invoiceItem>\r\n"  +
														"\t\t\t\t\t                                    <inv:text>" + EscapeXMLChars(itemDescription) + "</inv:text>\r\n" +
														"\t\t\t\t\t                                    <inv:quantity>" + ConvertDecimalToDot(itemQuantity, false) + "</inv:quantity>\r\n" +
														"\t\t\t\t\t                                    <inv:unit>" + EscapeXMLChars(itemUnit) + "</inv:unit>\r\n" +
														"\t\t\t\t\t                                    <inv:coefficient>1.0</inv:coefficient>\r\n" +
														"\t\t\t\t\t                                    <inv:payVAT>" + ConvertPayVAT(VATCalcMethod) + "</inv:payVAT>\r\n" +
														"\t\t\t\t\t                                    <inv:rateVAT>" + inv_vatPercent + "</inv:rateVAT>\r\n" +
														"\t\t\t\t\t                                    <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
														"\t\t\t\t\t                                    <inv:homeCurrency>\r\n" +
														"\t\t\t\t\t\t                                    <typ:unitPrice>" + EscapeXMLChars(unitPrice) + "</typ:unitPrice>\r\n" +
														"\t\t\t\t\t\t                                    <typ:price>" + EscapeXMLChars(price) + "</typ:price>\r\n" +
														"\t\t\t\t\t\t                                    <typ:priceVAT>" + EscapeXMLChars(priceVAT) + "</typ:priceVAT>\r\n" +
														"                                                            <!--   <typ:priceSum>"+ EscapeXMLChars(priceWithVAT)+ "</typ:priceSum> --> <!-- pouze pro export  --> \r\n" +
														"\t\t\t\t\t                                    </inv:homeCurrency>\r\n" +
														"\t\t\t\t\t                                    <inv:note>" + EscapeXMLChars(itemNote) + "</inv:note>\r\n" +
														"                                                        " + inv_os_item + "\r\n" +
														"                                                    </inv:invoiceItem>\r\n" +
														"                                                        ";
												}

												//Pokud faktura nema poznamku, pouzije se text z polozky bez cen a mnozstvi
												if (itemQuantity == 0 && PriceUnit == 0 && PriceTaxInclusiveUnit == 0 && VATPrice == 0 && VATPriceTaxAmount == 0 && VATPriceTaxAmountInclusive == 0 && !String.IsNullOrEmpty(itemDescription))
												{
													// A text-only line (all amounts zero, description
													// set) becomes the invoice text when the ISDOC had
													// no note. The first such line wins, since note is
													// no longer empty afterwards. The line is still
													// written as an item.
													if (String.IsNullOrEmpty(note))
													{
														note = itemDescription;
													}
												}

											}

										}


										//Zpracovani odpoctu zalohovych faktur

										//Prohledat tagy TaxedDeposit

										if (taxedelement != null)
										{
											// Taxed deposits are subtracted as negative advance
											// items. Base 1000 and inclusive 1210 give VAT 210:
											// dict for that rate drops by 1000, dict2 by 210, and
											// the line gets price -1000, priceVAT -210, and
											// unitPrice -1210 when VAT-inclusive or -1000
											// otherwise.
											foreach (XElement taxElement in taxedelement.Descendants(ns + "TaxedDeposit"))
											{
												String itemIdCislo = (string)taxElement.Element(ns + "ID");
												String itemVarSymbol = (string)taxElement.Element(ns + "VariableSymbol");

												
												decimal taxableamount = ConvertElementToDecimal(taxElement.Element(ns + "TaxableDepositAmount"));
												decimal taxinclamount = ConvertElementToDecimal(taxElement.Element(ns + "TaxInclusiveDepositAmount"));

												Boolean VATCalcMethod = (bool)taxElement.Element(ns + "ClassifiedTaxCategory")?.Element(ns + "VATCalculationMethod");
												decimal VATPercent = ConvertElementToDecimal(taxElement.Element(ns + "ClassifiedTaxCategory")?.Element(ns + "Percent"));

												String addnote = "";
												// Negative amounts are made positive first, so a
												// deposit is always subtracted, and the note records
												// the sign change.
												if (taxableamount < 0 || taxinclamount < 0)
												{
													addnote = "; Změna znaménka zálohy.";

													taxableamount = Math.Abs(taxableamount);
													taxinclamount = Math.Abs(taxinclamount);
												}

												decimal VATPrice = taxinclamount - taxableamount;

												String inv_vatPercent = GetVATPercent(VATPercent);

												decimal tmp = 0;
												decimal newval = -1*taxableamount;
												if (dict.TryGetValue(inv_vatPercent, out tmp)) { newval = newval + tmp; }
												dict[inv_vatPercent] = newval;

												newval = -1*VATPrice;
												if (dict2.TryGetValue(inv_vatPercent, out tmp)) { newval = newval + tmp; }
												dict2[inv_vatPercent] = newval;

												String strVatTaxAmount = ConvertDecimalToDot(-1 * VATPrice, false);
												String strVatTaxAmount2 = ConvertDecimalToDot(-1 * taxableamount, false);
												String strVatTaxAmount3 = ConvertDecimalToDot(-1 *taxinclamount, false);
												String noteLoc = "Doklad: " + itemIdCislo + ", Var. symb.: " + itemVarSymbol;

												//Nastala zmena sazby DPH, fakturuje se na 0% DPH
												if (taxableamount == taxinclamount && VATPercent > 0)
												{
													// Equal base and inclusive amounts at a positive
													// rate send the item out at 0%, while the sums above
													// stay under the original rate.
													inv_vatPercent = GetVATPercent(0);
													noteLoc = noteLoc + "; Změna sazby DPH z " + VATPercent + " na 0";
												}

												String unitPrice = "";
												if (VATCalcMethod)
												{
													unitPrice = strVatTaxAmount3;
												}
												else
												{
													unitPrice = strVatTaxAmount2;
												}

												invLine = invLine + "\r\n                                                    " +
													"<inv:invoiceAdvancePaymentItem>\r\n" +
													"\t\t\t\t\t                                    <inv:quantity>1.0</inv:quantity>\r\n" +
													"\t\t\t\t\t                                    <inv:payVAT>" + ConvertPayVAT(VATCalcMethod) + "</inv:payVAT>\r\n" +
													"\t\t\t\t\t                                    <inv:rateVAT>" + inv_vatPercent + "</inv:rateVAT>\r\n" +
													"\t\t\t\t\t                                    <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
													"\t\t\t\t\t                                    <inv:homeCurrency>\r\n" +
													"\t\t\t\t\t\t                                    <typ:unitPrice>"+ unitPrice + "</typ:unitPrice>\r\n" +
													"\t\t\t\t\t\t                                    <typ:price>" + strVatTaxAmount2 + "</typ:price>\r\n" +
													"                                                            <typ:priceVAT>" + strVatTaxAmount + "</typ:priceVAT>\r\n" +
													"                                                            <!--   <typ:priceSum>"+ strVatTaxAmount3+ "</typ:priceSum> --> <!-- pouze pro export  --> \r\n" +
													"\t\t\t\t\t                                    </inv:homeCurrency>\r\n" +
													"\t\t\t\t\t                                    <inv:note>Daňová záloha. " + EscapeXMLChars(noteLoc) + addnote + "</inv:note>\r\n" +
													"                                                        <inv:classificationVAT>\r\n" +
													"\t\t\t\t\t\t                                    <typ:classificationVATType>inland</typ:classificationVATType>\r\n" +
													"\t\t\t\t\t                                    </inv:classificationVAT>\r\n" +
													"\t\t\t\t\t                                </inv:invoiceAdvancePaymentItem>\r\n" +
													"                                                    ";

												
											}

										}

										//@@ 100618 - misto odpoctu zaloh se v ISDOC data odectly zalohy z konce platby VATPayableAmount, ber pak do uvahy jen ccelkovou hodnotu a neodcitej polozky
										decimal sumdeps = 0;
										if (nontaxedelement != null)
										{
											// Non-taxed deposits are written as negative 0% items
											// outside VAT. Their absolute amounts are added to
											// sumdeps, which later lowers the 0% base in dict.
											foreach (XElement taxElement in nontaxedelement.Descendants(ns + "NonTaxedDeposit"))
											{
												String itemIdCislo = (string)taxElement.Element(ns + "ID");
												String itemVarSymbol = (string)taxElement.Element(ns + "VariableSymbol");
												decimal amount = ConvertElementToDecimal(taxElement.Element(ns + "DepositAmount"));
												String noteLoc = "Doklad: " + itemIdCislo + ", Var. symb.: " + itemVarSymbol;
		
												if (amount < 0)
												{
													amount = Math.Abs(amount);
													noteLoc = noteLoc + "; Změna znaménka zálohy.";
												}

												sumdeps = sumdeps + amount;

												String amountstr = ConvertDecimalToDot(-1*amount, false);
												invLine = invLine + "\r\n                                                    " +
													"<inv:invoiceAdvancePaymentItem>\r\n" +
													"\t\t\t\t\t                                    <inv:quantity>1.0</inv:quantity>\r\n" +
													"\t\t\t\t\t                                    <inv:payVAT>false</inv:payVAT>\r\n" +
												"\t\t\t\t\t                                    <inv:rateVAT>" + GetVATPercent(0) + "</inv:rateVAT>\r\n" +
													"\t\t\t\t\t                                    <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
													"\t\t\t\t\t                                    <inv:homeCurrency>\r\n" +
													"\t\t\t\t\t\t                                    <typ:unitPrice>" + amountstr + "</typ:unitPrice>\r\n" +
													"\t\t\t\t\t\t                                    <typ:price>" + amountstr + "</typ:price>\r\n" +
													"\t\t\t\t\t\t                                    <typ:priceVAT>0</typ:priceVAT>\r\n" +
													"                                                            <!--   <typ:priceSum>"+ amountstr + "</typ:priceSum> --> <!-- pouze pro export  --> \r\n" +
													"\t\t\t\t\t                                    </inv:homeCurrency>\r\n" +
													"\t\t\t\t\t                                    <inv:note>Nedaňová záloha. " + EscapeXMLChars(noteLoc) + "</inv:note>\r\n" +
													"                                                        <inv:classificationVAT>\r\n" +
													"\t\t\t\t\t\t                                    <typ:classificationVATType>nonSubsume</typ:classificationVATType>\r\n" +
													"\t\t\t\t\t                                    </inv:classificationVAT>\r\n" +
													"\t\t\t\t\t                                </inv:invoiceAdvancePaymentItem>\r\n" +
													"                                                    ";
											}
										}

										//@@ 100618-oprava
										decimal rounding_sum_deps = 0;
										if (totalelement != null)
										{
											// Used only when no NonTaxedDeposit was listed, i.e.
											// sumdeps is 0. The document's PaidDepositsAmount,
											// made positive, then becomes one 0% deposit item.
											// Taxed deposits do not add to sumdeps, so they do not
											// prevent this item.
											decimal paidDepositsAmount = Math.Abs(ConvertElementToDecimal(totalelement.Element(ns + "PaidDepositsAmount")));
											if (paidDepositsAmount != 0 && sumdeps == 0) {
												logger.Info("V polozkach nebyly nalezeny zalohy, ale suma odectenych zaloh v ISDOC je: " + paidDepositsAmount);
												String amountstr = ConvertDecimalToDot(-1 * paidDepositsAmount, false);
												sumdeps += paidDepositsAmount;
												invLine = invLine + "\r\n                                                    " +
													"<inv:invoiceAdvancePaymentItem>\r\n" +
													"\t\t\t\t\t                                    <inv:quantity>1.0</inv:quantity>\r\n" +
													"\t\t\t\t\t                                    <inv:payVAT>false</inv:payVAT>\r\n" +
												"\t\t\t\t\t                                    <inv:rateVAT>" + GetVATPercent(0) + "</inv:rateVAT>\r\n" +
													"\t\t\t\t\t                                    <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
													"\t\t\t\t\t                                    <inv:homeCurrency>\r\n" +
													"\t\t\t\t\t\t                                    <typ:unitPrice>" + amountstr + "</typ:unitPrice>\r\n" +
													"\t\t\t\t\t\t                                    <typ:price>" + amountstr + "</typ:price>\r\n" +
													"\t\t\t\t\t\t                                    <typ:priceVAT>0</typ:priceVAT>\r\n" +
													"                                                            <!--   <typ:priceSum>" + amountstr + "</typ:priceSum> --> <!-- pouze pro export  --> \r\n" +
													"\t\t\t\t\t                                    </inv:homeCurrency>\r\n" +
													"\t\t\t\t\t                                    <inv:note>Podle součtu nedaňových záloh v ISDOC</inv:note>\r\n" +
													"                                                        <inv:classificationVAT>\r\n" +
													"\t\t\t\t\t\t                                    <typ:classificationVATType>nonSubsume</typ:classificationVATType>\r\n" +
													"\t\t\t\t\t                                    </inv:classificationVAT>\r\n" +
													"\t\t\t\t\t                                </inv:invoiceAdvancePaymentItem>\r\n" +
													"                                                    ";
											}

										// A non-zero PayableRoundingAmount is written as a 0% item
										// with that price, quantity 0 and no VAT. Nothing is added
										// when LegalMonetaryTotal is missing.
										rounding_sum_deps = ConvertElementToDecimal(totalelement.Element(ns + "PayableRoundingAmount"));
											if (rounding_sum_deps != 0)
											{
												invLine = invLine + "\r\n                                                    " +
												"<inv:invoiceItem>\r\n" +
												"\t\t\t\t\t                                    <inv:text>Zaokrouhlení podle ISDOC v sazbě 0%</inv:text>\r\n" +
												"\t\t\t\t\t                                    <inv:quantity>0</inv:quantity>\r\n" +
												"\t\t\t\t\t                                    <inv:unit></inv:unit>\r\n" +
												"\t\t\t\t\t                                    <inv:coefficient>1.0</inv:coefficient>\r\n" +
												"\t\t\t\t\t                                    <inv:payVAT>false</inv:payVAT>\r\n" +
												"\t\t\t\t\t                                    <inv:rateVAT>" + GetVATPercent(0) + "</inv:rateVAT>\r\n" +
												"\t\t\t\t\t                                    <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
												"\t\t\t\t\t                                    <inv:homeCurrency>\r\n" +
												"\t\t\t\t\t\t                                    <typ:unitPrice>0</typ:unitPrice>\r\n" +
												"\t\t\t\t\t\t                                    <typ:price>"+ ConvertDecimalToDot(rounding_sum_deps, false) + "</typ:price>\r\n" +
												"\t\t\t\t\t\t                                    <typ:priceVAT>0</typ:priceVAT>\r\n" +
												"                                                            <!--   <typ:priceSum>"+ ConvertDecimalToDot(rounding_sum_deps, false) + "</typ:priceSum> --> <!-- pouze pro export  --> \r\n" +
												"\t\t\t\t\t                                    </inv:homeCurrency>\r\n" +
												"\t\t\t\t\t                                    <inv:note></inv:note>\r\n" +
												"                                                        <inv:classificationVAT>\r\n" +
												"\t\t\t\t\t\t                                    <typ:classificationVATType>nonSubsume</typ:classificationVATType>\r\n" +
												"\t\t\t\t\t                                    </inv:classificationVAT>\r\n" +
												"                                                    </inv:invoiceItem>\r\n" +
												"                                                ";

											}
										}
        
										// The 0% base is lowered by all non-taxed deposits. A 0%
										// entry is also made sure to exist in dict2 with its
										// current sum, or 0.
										String invAdVATPercent = GetVATPercent(0);
                                      
										decimal tmp3 = 0;
										decimal newval3 = -1 * sumdeps;

										if (dict.TryGetValue(invAdVATPercent, out tmp3)) { newval3 = newval3 + tmp3; }
										dict[invAdVATPercent] = newval3;

										newval3 = 0;
										if (dict2.TryGetValue(invAdVATPercent, out tmp3)) { newval3 = newval3 + tmp3; }
										dict2[invAdVATPercent] = newval3;

										//Dopocitani zaokrouhleni podle souhrnu DPH (TaxTotal)
										if (taxedelement2 != null)
										{
											// For each non-zero rate in TaxTotal, the expected
											// base and VAT are compared with the sums collected
											// above, and a gap becomes a zero-quantity item at
											// that rate. DifferenceTaxableAmount 1000.00 against a
											// summed 999.98 gives 0.02 and an item priced 0.02. A
											// gap of exactly 0.01 adds nothing.
											foreach (XElement taxSubTotal in taxedelement2.Descendants(ns + "TaxSubTotal"))
											{
												decimal sadzbaDPH = ConvertElementToDecimal(taxSubTotal.Element(ns + "TaxCategory")?.Element(ns + "Percent"));
												if (sadzbaDPH != 0)
												{
													decimal DifferenceTaxableAmount = ConvertElementToDecimal(taxSubTotal.Element(ns + "DifferenceTaxableAmount"));
													decimal DifferenceTaxAmount = ConvertElementToDecimal(taxSubTotal.Element(ns + "DifferenceTaxAmount"));

													decimal suma_zakladu_dpy = 0;
													dict.TryGetValue(GetVATPercent(sadzbaDPH), out suma_zakladu_dpy);
													decimal suma_czna_DPH = 0;
													dict2.TryGetValue(GetVATPercent(sadzbaDPH), out suma_czna_DPH);
				
													decimal rozdzial_zakladu_DPH = DifferenceTaxableAmount - suma_zakladu_dpy;
													decimal rozdzial_czna_DPH = DifferenceTaxAmount - suma_czna_DPH;

													// Gaps of 0.01 or less are ignored. A line is added
													// when either the base or the VAT gap exceeds this.
													if (Math.Abs(rozdzial_zakladu_DPH) > 0.01m || Math.Abs(rozdzial_czna_DPH) > 0.01m)
													{
														logger.Info("Dopocitane zaokrouhleni. Zaklad: " + rozdzial_zakladu_DPH + ", DPH: " + rozdzial_czna_DPH + ", sazba: " + sadzbaDPH);
														invLine = invLine + "\r\n                                                            " +
														"<inv:invoiceItem>\r\n" +
														"\t\t\t\t\t                                            <inv:text>Dopočítané zaokrouhlení v sazbě " + sadzbaDPH + "%</inv:text>\r\n" +
														"\t\t\t\t\t                                            <inv:quantity>0</inv:quantity>\r\n" +
														"\t\t\t\t\t                                            <inv:unit></inv:unit>\r\n" +
														"\t\t\t\t\t                                            <inv:coefficient>1.0</inv:coefficient>\r\n" +
														"\t\t\t\t\t                                            <inv:payVAT>false</inv:payVAT>\r\n" +
														"\t\t\t\t\t                                            <inv:rateVAT>" + GetVATPercent(sadzbaDPH) + "</inv:rateVAT>\r\n" +
														"\t\t\t\t\t                                            <inv:discountPercentage>0.0</inv:discountPercentage>\r\n" +
														"\t\t\t\t\t                                            <inv:homeCurrency>\r\n" +
														"\t\t\t\t\t\t                                            <typ:unitPrice>0</typ:unitPrice>\r\n" +
														"\t\t\t\t\t\t                                            <typ:price>" + ConvertDecimalToDot(rozdzial_zakladu_DPH, true) + "</typ:price>\r\n" +
														"\t\t\t\t\t\t                                            <typ:priceVAT>" + ConvertDecimalToDot(rozdzial_czna_DPH, true) + "</typ:priceVAT>\r\n" +
														"\t\t\t\t\t                                            </inv:homeCurrency>\r\n" +
														"\t\t\t\t\t                                            <inv:note>" + ConvertDecimalToDot(rozdzial_zakladu_DPH, true) + " + " + ConvertDecimalToDot(rozdzial_czna_DPH, true) + "</inv:note>\r\n" +
														"                                                            </inv:invoiceItem>\r\n" +
														"                                                        ";

													}
												}
											}
										}

										String inv_bank_account = "";
										String bankTagName = "";
										if (rbPrijate.Checked) {
											bankTagName = "paymentAccount";
										}
										else if (rbVydane.Checked) {
											bankTagName = "account";
										}

										// A domestic account number with bank code is preferred.
										// IBAN with BIC is used only when one of those is missing,
										// and with neither pair no account tag is written. The tag
										// is paymentAccount for received and account for issued
										// invoices.
										if (!String.IsNullOrEmpty(paymentactualbalanceaccountnumber) && !String.IsNullOrEmpty(paymentactualbalanceaccountsortcode))
										{
											inv_bank_account = " <inv:" + bankTagName + "> \r\n" +  
												"                                                                    <typ:accountNo>" + EscapeXMLChars(paymentactualbalanceaccountnumber) + "</typ:accountNo>    \r\n" +
												"                                                                    <typ:bankCode>" + EscapeXMLChars(paymentactualbalanceaccountsortcode) + "</typ:bankCode>             \r\n" +
												"                                                                </inv:" + bankTagName + ">\r\n";
										}
										else if (!String.IsNullOrEmpty(paymentactualbalancebankiban) && !String.IsNullOrEmpty(paymentactualbalancebankbic))
										{
											inv_bank_account = "<inv:" + bankTagName + "> \r\n" +
												"                                                                    <typ:accountNo>" + EscapeXMLChars(paymentactualbalancebankiban) + "</typ:accountNo>    \r\n" +
												"                                                                    <typ:bankCode>" + EscapeXMLChars(paymentactualbalancebankbic) + "</typ:bankCode>             \r\n" +
												"                                                                </inv:" + bankTagName + ">\r\n";
										}

										// The dataPack and item id both come from
										// GetUniqueInvoiceID, given the invoice number, issue
										// date, partner ID, paid amount and 60 as the last
										// argument.
										String invoice_original = GetUniqueInvoiceID(invoice_id_fa, issue_date, accctsuppICO, paymentactualamount.ToString(), 60);

										String importPoznamka = "";
										if (rbVydane.Checked) {
											importPoznamka = "Import ISDOC faktury vydane";
										}else if (rbPrijate.Checked) {
											importPoznamka = "Import ISDOC faktury prijate";
										} 
													
										// The XML is assembled as text in document order: pack
										// header with the unit's ID, invoice header, optional
										// detail, a summary with rounding none and calculateVAT
										// false, then the closing tags. Values from the ISDOC go
										// through EscapeXMLChars; helper fragments are inserted as
										// returned.
										String xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                                                        "                                                        <dat:dataPack version=\"2.0\" id=\"" + invoice_original + "\" ico=\"" + ucetni_ico + "\" application=\"ImportQR\" note=\"" + importPoznamka + "\"  \r\n" +
                                            "                                            xmlns:dat=\"http://www.stormware.cz/schema/version_2/data.xsd\"\r\n" +
                                            "                                            xmlns:inv=\"http://www.stormware.cz/schema/version_2/invoice.xsd\"\r\n" +
                                            "                                            xmlns:typ=\"http://www.stormware.cz/schema/version_2/type.xsd\">\r\n" +
                                        "                                        <dat:dataPackItem version=\"2.0\" id=\"" + invoice_original + "\">\r\n" +
                                        "                                        <inv:invoice version=\"2.0\">\r\n" +
                                            "                                            <inv:invoiceHeader>\r\n" +
                                                "                                                <inv:invoiceType>" + invoicetype + "</inv:invoiceType>\r\n" +
                                                "                                                <inv:symVar>" + EscapeXMLChars(paymentactualvarsymbol) + "</inv:symVar>\r\n";
										// Received invoices carry the supplier's number as
										// originalDocument plus the specific symbol. Issued ones
										// request the number itself, with a duplicity check when
										// chkDuplicity is set, plus the order number and, if
										// present, the order date.
										if (rbPrijate.Checked) {
											xml = xml +
												"<inv:originalDocument>" + EscapeXMLChars(invoice_id_fa) + "</inv:originalDocument>\r\n" +
													"                                                     <inv:symSpec>" + EscapeXMLChars(paymentactualspecificsymbol) + "</inv:symSpec> <!-- Používá se jen u prijat faktur -->\r\n";
										}else if (rbVydane.Checked) {
											xml = xml +
                                                "<inv:number>\r\n" +
                                                    "                                                        <typ:numberRequested " + (chkDuplicity.Checked ? "checkDuplicity=\"true\"" : "checkDuplicity=\"false\"") +
                                                        ">" + EscapeXMLChars(invoice_id_fa) + "</typ:numberRequested>\r\n" +
												    "\t\t\t\t                                    </inv:number>\r\n" +
                                                    "                                                    <inv:numberOrder>" + EscapeXMLChars(orderreference_number) + "</inv:numberOrder> <!-- nepouziva se  u prijatych faktur -->\r\n";
											if (!String.IsNullOrEmpty(orderreference_date)) {
												xml = xml + "<inv:dateOrder>" + EscapeXMLChars(orderreference_date) + "</inv:dateOrder> <!-- nepouziva se  u prijatych faktur -->\r\n";
											}
										}


										// TruncateString limits the invoice text to 235
										// characters.
										xml = xml +
										        strDate + "\r\n                                                " +
												strDateTax + "\r\n                                                " +
												strDueDate + "\r\n                                                " +
                                                invoice_predkontace + "\r\n                                                " +
                                                invoice_cleneni_dph + "\r\n" +
                                                "                                                <inv:text>" + EscapeXMLChars(TruncateString(note, 235)) + "</inv:text>\r\n" +
                                                "                                                " + dodavatel;
                                        xml = xml +
                                                "<inv:paymentType><typ:paymentType>" + payMethod + "</typ:paymentType></inv:paymentType>\r\n" +
                                                "                                                <inv:symConst>" + EscapeXMLChars(paymentactualconstsymbol) + "</inv:symConst>\r\n" +
                                                "                                                " + invoice_stitek + "\r\n" +
                                                "                                                <inv:note>" + EscapeXMLChars(intNote) + "</inv:note>\r\n" +
                                                 "                                                <inv:intNote>Import ISDOC QRCodeScanner. Soubor: " + EscapeXMLChars(fi3.Name) + "</inv:intNote>\r\n" +
                                                "                                                " + inv_bank_account + "\r\n" +
                                            "                                            </inv:invoiceHeader>\r\n" +
                                            "                                            ";

										// invoiceDetail is left out entirely when no item, deposit
										// or rounding line was produced.
										if (!String.IsNullOrEmpty(invLine)) {
											xml = xml + "<inv:invoiceDetail>" + invLine + "</inv:invoiceDetail>\r\n" +
                                                    "                                                    ";
										}
										xml = xml +
                                                "<inv:invoiceSummary>\r\n" +
                                                "                                                    <inv:roundingDocument>none</inv:roundingDocument>\r\n" +
												"                                                    <inv:roundingVAT>none</inv:roundingVAT>\r\n" +
                                                "                                                    <inv:calculateVAT>false</inv:calculateVAT>\r\n" +
                                                "                                                </inv:invoiceSummary>\r\n" +
                                                "                                                ";
										xml = xml + "</inv:invoice>\r\n" +
                                        "                                        </dat:dataPackItem>\r\n" +
                                        "                                        </dat:dataPack>\r\n" +
                                                "                                                    ";


										// The check runs after the XML is built. The file is
										// written only when the other party's ID is empty or
										// matches the unit; an empty ID is accepted with a warning
										// in the last column.
										if (String.IsNullOrEmpty(prijemceICO) || prijemceICO == ucetni_ico) {
											String hlaska_ic = "";
											if (String.IsNullOrEmpty(prijemceICO)) {
												hlaska_ic = "Na faktuře není uvedeno IČ odběratele. Nelze zkontrolovat, zda je faktura určena pro vybranou účetní jednotku.";
											}

											// The OK row is added before the write, so it stays
											// "OK" even if writing then fails; only xmlOK reflects
											// the write.
											ScanResultForm.dataGridView1.Rows.Add(fi3.Name, "OK", "", "", hlaska_ic);
											
											// The XML takes the ISDOC file's base name. A failed
											// write is logged and leaves xmlOK false, so
											// DELETESUCCESS keeps the source.
											if (xml != "")
											{
												String xmlFullName = Path.Combine(XMLFilesFolder, System.IO.Path.GetFileNameWithoutExtension(fi3.Name) + ".xml");
												logger.Info("ulozime xml do " + xmlFullName);
												try
												{
													File.WriteAllText(xmlFullName, xml);
													xmlOK = true;
												}
												catch (Exception ex)
												{
													logger.Error("Ulozeni XML do souboru  " + xmlFullName + " se nezdarilo. Chyba: " + ex.Message);
												}
											}
											
											
										}
										else
										{
											// A mismatch writes no XML and adds a red error row.
											// The file still counts toward the two-file limit.
											String chybaIC = "";
											String chybaLog = "";
											if (rbPrijate.Checked) {
												chybaIC = "Faktura není určena pro vybranou účetní jednotku a nebude do ní importována. IČ příjemce z ISDOC faktury " + prijemceICO + " se neshoduje s vybranou účetni jednotkou " + ucetni_ico + ".";
												chybaLog = "IC prijemce z ISDOC faktury " + prijemceICO + " je odlisne od vybrane ucetni jednotky " + ucetni_ico;
											}
											else if (rbVydane.Checked) {
												chybaIC = "Faktura není vystavena vybranou účetní jednotkou a nebude do ní importována. IČ výstavce z ISDOC faktury " + prijemceICO + " se neshoduje s vybranou účetni jednotkou " + ucetni_ico + ".";
												chybaLog = "IC vystavce z ISDOC faktury " + prijemceICO + " je odlisne od vybrane ucetni jednotky " + ucetni_ico;
											}


											ScanResultForm.dataGridView1.Rows.Add(fi3.Name, "Chyba", "", chybaIC, "");
											int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
											ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
											ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);

											logger.Error(chybaLog);
										}

										currenttxtfilessum3++;

										logger.Info("ukonceni zpracovani souboru " + fi3.FullName);

										// A payment order is prepared only with the checkbox set,
										// a draft payment type and a positive paid amount, whether
										// or not the ID check passed. The dictionary uses the same
										// keys as a parsed QR payment. IBAN+BIC in ACC is
										// preferred over number/bank code in ACCNOIBAN here, the
										// reverse of the XML.
										if (chkMakeKPCFile.Checked & draftInvoice && paymentactualamount > 0)
										{
											logger.Info("vytvareni platby pro soubor " + fi3.FullName);
											Dictionary<string, string> tmp_dict = new Dictionary<string, string>();
											tmp_dict["ACCNOIBAN"] = "";
											tmp_dict["ACC"] = "";
											if (!String.IsNullOrEmpty(paymentactualbalancebankiban))
											{
												tmp_dict["ACC"] = paymentactualbalancebankiban + "+" + paymentactualbalancebankbic;
											}
											else if (!String.IsNullOrEmpty(paymentactualbalanceaccountnumber) && !String.IsNullOrEmpty(paymentactualbalanceaccountsortcode))
											{
												tmp_dict["ACCNOIBAN"] = paymentactualbalanceaccountnumber + "/" + paymentactualbalanceaccountsortcode;
                                            }
											tmp_dict["VS"] = paymentactualvarsymbol;
										tmp_dict["X-SS"] = paymentactualspecificsymbol;
											tmp_dict["X-KS"] = paymentactualconstsymbol;
											tmp_dict["AM"] = ConvertDecimalToDot(paymentactualamount, false);
											tmp_dict["MSG"] = note;


											GetKPCFromQRCode(ref tmp_dict);
											tmp_dict.Clear();
											tmp_dict = null;
										}

										// Deleting an .isdocx also deletes its unpacked copy from
										// ISDocxUnzipFolder. A plain .isdoc has no copy.
										if (vyrizeni_PDF_souboru == DoWithPDFFiles_DELETEALL || (xmlOK && vyrizeni_PDF_souboru == DoWithPDFFiles_DELETESUCCESS))
										{
											try
											{
												fi3.Delete();
												ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value = "Soubor smazan. " + ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value;
												logger.Info("akce: " + vyrizeni_PDF_souboru + ", soubor " + fi3.FullName + " smazan");
											}
											catch (Exception ex)
											{
												ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value = "Soubor nesmazan. " + ScanResultForm.dataGridView1.Rows[ScanResultForm.dataGridView1.RowCount - 1].Cells[4].Value;
												logger.Error("akce: " + vyrizeni_PDF_souboru + ", soubor " + fi3.FullName + " nesmazan, chyba: " + ex.Message);
											}
											if (isIsdocx)
											{
												try
												{
													File.Delete(fullPathExtractedFile);
													logger.Info("akce: " + vyrizeni_PDF_souboru + ", soubor " + fullPathExtractedFile + " smazan");
												}
												catch (Exception ex)
												{
													logger.Error("akce: " + vyrizeni_PDF_souboru + ", soubor " + fullPathExtractedFile + " nesmazan, chyba: " + ex.Message);
												}
											}
										}
									}
									catch (Exception ex)
									{
										// Parse or build failures give a red row with the
										// exception message. The file is neither counted nor
										// deleted.
										ScanResultForm.dataGridView1.Rows.Add(fi3.Name, "Chyba", "", ex.Message, "");
										int lastIndex = ScanResultForm.dataGridView1.RowCount - 1;
										ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.ForeColor = Color.Red;
										ScanResultForm.dataGridView1.Rows[lastIndex].Cells[0].Style.Font = new Font(ScanResultForm.dataGridView1.Font, FontStyle.Bold);
										logger.Error("Zpracovani ISDOC souboru " + fi3.FullName + " se nezdarilo. Chyba: " + ex.Message);
									}
								}
							}

							
							// As in the QR branch, payment files are created once after all ISDOC
							// files, from what was collected during this run.
							if (chkMakeKPCFile.Checked){
								CreateKPCFiles(true);
							}

							setActionStatus("Hotovo", true);

							if (SelectedApp == APP_POHODA) {
								if (adresarDict != null) { adresarDict.Clear(); }
							} else if (SelectedApp == APP_FLEXIBEE) {
								if (adresarDictFB != null) { adresarDictFB.Clear(); }
							} else if (SelectedApp == APP_MONEYS3) {
								if (adresarDictMS3 != null) { adresarDictMS3.Clear(); }
							}
						}
					}
				}
				else
				{
					logger.Error("Adresar " + adresar + " nelze cist");

					MessageBox.Show("Soubory v adresáři " + adresar + " nelze číst. Hledání QR kódů a import faktur nelze provést." +

									Environment.NewLine + Environment.NewLine +

									"Prosím zkontrolujte, zda adresář " + adresar + " existuje a zda v něm máte oprávnění číst soubory.",
									"Nelze číst soubory v adresáři", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
		}

		/// <summary>
		/// Shared by StartTimer and StopTimer to time consecutive steps for the log. The batch
		/// stopwatch inside button1_Click is a separate local.
		/// </summary>
		private System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

		/// <summary>
		/// Zobrazi text stavu a posune progressBar1 o jeden krok; done ukonci prubeh.
		/// </summary>
		private void setActionStatus(string text, bool done = false)
		{
			lblStatus.Text = text;
			// done fills the bar. Otherwise one step is added only while Value is below Maximum,
			// so extra calls never push it past. The explicit Refresh calls repaint immediately
			// while the import keeps the UI thread busy.
			if (done)
			{
				progressBar1.Value = progressBar1.Maximum;
			}
			else if (progressBar1.Value < progressBar1.Maximum)
			{
				progressBar1.PerformStep();
			}
			lblStatus.Refresh();
			progressBar1.Refresh();
		}

		/// <summary>
		/// Restarts the shared stopwatch from zero. It is called before each file, so the following
		/// StopTimer calls measure that file's steps.
		/// </summary>
		private void StartTimer()
		{
			stopwatch.Restart();
		}

		/// <summary>
		/// Logs the milliseconds since the last restart under label. restart=true starts the next
		/// segment at once, so successive calls log consecutive steps; false stops the watch after
		/// the last step.
		/// </summary>
		private void StopTimer(string label, bool restart = false)
		{
			logger.Info("Cas " + label + ": " + stopwatch.ElapsedMilliseconds + " ms");
			if (restart)
			{
				stopwatch.Restart();
			}
			else
			{
				stopwatch.Stop();
			}
		}

		/// <summary>
		/// Hleda QR kod v obrazku: mode 1 ZXing, mode 3 druhy dekoder (Spire.Barcode). Nenalezeno = null.
		/// </summary>
		private Result GetBarCode(Image img, int mode)
		{
			// A Bitmap is used as it is; any other Image is copied into a new Bitmap, because both
			// decoders are called with a Bitmap.
			Bitmap bmp = img as Bitmap ?? new Bitmap(img);
			if (mode == 3)
			{
				// Spire returns every code it found. Only the first is kept, wrapped in a ZXing
				// Result with no raw bytes, so callers handle both decoders the same way.
				string[] texts = BarcodeScanner.Scan(bmp);
				return texts.Length > 0 ? new Result(texts[0], null, null, BarcodeFormat.QR_CODE) : null;
			}
			// Every mode other than 3 uses ZXing limited to QR codes with TryHarder. Decode
			// returns null when nothing is found, which the caller treats as "try the next pass".
			BarcodeReader reader = new BarcodeReader();
			reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
			reader.Options.TryHarder = true;
			return reader.Decode(bmp);
		}

		/// <summary>
		/// Ulozi kazdy QR kod ze ctecky do vlastniho textoveho souboru (kod na prvnim radku), v poradi zadani.
		/// </summary>
		private void SaveQrCodesToTextFiles(List<string> codes)
		{
			// Files are named kod_0001.txt, kod_0002.txt and so on, in input order. Each holds the
			// trimmed code and a newline, and the import reads back only the first line.
			for (int i = 0; i < codes.Count; i++)
			{
				File.WriteAllText(Path.Combine(TXTFilesFolderFromQR, "kod_" + (i + 1).ToString("0000") + ".txt"), codes[i].Trim() + Environment.NewLine);
			}
		}
	}
}
