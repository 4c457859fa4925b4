// Money S3 – agenda and year, its lists, scan to Money S3 documents and the import,
// with the MoneyS3.exe stand-in (stubs/MoneyS3, agenda ABC 2025 without password).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QRCodeScanner.Tests
{
    public class MoneyS3Tests
    {
        /// <summary>
        /// JSON file that the MoneyS3.exe in the bin folder fills with the documents it imported.
        /// Tests read it after an import, and its absence shows that nothing was stored.
        /// </summary>
        static readonly string Doklady = Path.Combine(H.BinDir, "moneys3_doklady.json");

        /// <summary>Fresh start with the Money S3 program set, two invoice PDFs in the scan folder, Money S3 tab.</summary>
        static Form1 StartMS3(bool reset = true)
        {
            // Removing the previous run's file is what lets the wrong-password test assert that
            // the file does not exist.
            File.Delete(Doklady);
            // Fixed temp folder that is deleted recursively and recreated. Only the PDFs copied
            // from data/ms3 are scanned, never leftovers from an earlier test.
            string pdfs = Path.Combine(Path.GetTempPath(), "qrcs_ms3_pdf");
            if (Directory.Exists(pdfs)) Directory.Delete(pdfs, true);
            Directory.CreateDirectory(pdfs);
            foreach (string pdf in Directory.GetFiles(Path.Combine(H.BinDir, "data", "ms3"), "*.pdf"))
                File.Copy(pdf, Path.Combine(pdfs, Path.GetFileName(pdf)));
            // MS3Cesta points the form at MoneyS3.exe beside the tests. The first test calls with
            // reset false on its second start to check that choices made before closing come back.
            Form1 f = H.Start(s => { s.MS3Cesta = Path.Combine(H.BinDir, "MoneyS3.exe"); s.AdresarPDFImport = pdfs; }, reset);
            H.Get<TabControl>(f, "tabControl2").SelectedIndex = 2;
            return f;
        }

        /// <summary>
        /// Returns the texts of the dialogs shown by the add-agenda click. An empty list means the
        /// agenda was added without complaint, which the first test asserts.
        /// </summary>
        static List<string> AddAgenda(Form1 f, string agenda, string year)
        {
            H.Get<TextBox>(f, "txtMS3NovaAgenda").Text = agenda;
            H.Get<TextBox>(f, "txtMS3NovyRok").Text = year;
            return H.Dialogs(() => H.Click(f, "btnMS3PridatAgendu"));
        }

        /// <summary>
        /// Each combo item is a KeyValuePair&lt;string, string&gt;, and only the keys are compared,
        /// e.g. "Nevím", "3Fp001", "3Fp002".
        /// </summary>
        static string[] Keys(Form1 f, string combo) => H.Get<ComboBox>(f, combo).Items.Cast<KeyValuePair<string, string>>().Select(i => i.Key).ToArray();

        /// <summary>
        /// Calls the scan handler directly with a null sender and collects the texts of any dialogs
        /// it raises.
        /// </summary>
        static List<string> Scan(Form1 f) => H.Dialogs(() => H.Call(f, "button1_Click", null, System.EventArgs.Empty));

        /// <summary>
        /// Folders under H.AppData: XMLImportFa receives the generated documents and XMLImportFaRes
        /// the import results.
        /// </summary>
        static string Folder(string name) => Path.Combine(H.AppData, name);

        [Fact]
        public void NewAgendaFillsListsForBothDirectionsAndIsKeptAfterRestart()
        {
            Form1 f = StartMS3();
            Assert.Empty(AddAgenda(f, "ABC", "2025"));
            // In the received direction the lists start with "Nevím" followed by the agenda's
            // received-invoice entries.
            Assert.Equal(new[] { "Nevím", "3Fp001", "3Fp002" }, Keys(f, "cmbPredkontaceS3"));
            Assert.Equal(new[] { "Nevím", "19Ř40", "19Ř41" }, Keys(f, "cmbCleneniDPHS3"));
            Assert.Contains("IČ: 12345678; období: 01.01.2025-31.12.2025", H.Get<TextBox>(f, "txtMS3Agenda").Text);
            // Switching to issued invoices reloads both lists, giving 3Fv entries and four VAT
            // classification keys.
            H.Get<RadioButton>(f, "rbVydane").Checked = true;
            Assert.Equal(new[] { "Nevím", "3Fv001", "3Fv002" }, Keys(f, "cmbPredkontaceS3"));
            Assert.Equal(new[] { "Nevím", "19Ř01", "19Ř02", "19Ř10" }, Keys(f, "cmbCleneniDPHS3"));
            // Index 2 is "3Fv002" because "Nevím" sits at index 0. The restarted form must show
            // this choice again.
            H.Get<ComboBox>(f, "cmbPredkontaceS3").SelectedIndex = 2;
            f.Close();

            // With reset false the settings saved by the closed form stay, so agenda, year,
            // direction and pre-account choice must be restored.
            Form1 g = StartMS3(reset: false);
            try
            {
                // The agenda combo value joins agenda and year with a colon, here "ABC:2025".
                Assert.Equal("ABC:2025", H.Get<ComboBox>(g, "cmbAgendyMS3").SelectedValue);
                Assert.Equal("ABC", H.Get<TextBox>(g, "txtMS3AgendaExt").Text);
                Assert.Equal("2025", H.Get<TextBox>(g, "txtMS3RokExt").Text);
                Assert.Equal("3Fv002", H.Get<ComboBox>(g, "cmbPredkontaceS3").SelectedValue);
                Assert.Equal(new[] { "Nevím", "19Ř01", "19Ř02", "19Ř10" }, Keys(g, "cmbCleneniDPHS3"));
            }
            finally { g.Close(); }
        }

        [Fact]
        public void ScanMakesTwoDocumentsAndImportPutsBothIntoMoneyS3()
        {
            H.Servers();
            Form1 f = StartMS3();
            try
            {
                AddAgenda(f, "ABC", "2025");
                // Number series "FP" and bank account abbreviation "ban". The autocomplete check
                // below shows the abbreviation is kept uppercased as "BAN".
                H.Get<TextBox>(f, "txtMS3CisRadaPrijate").Text = "FP";
                H.Get<TextBox>(f, "txtMS3UcetZkratka").Text = "ban";
                // Index 1 is "3Fp001", the first real entry after "Nevím". Every stored document
                // must carry it as PredKontac.
                H.Get<ComboBox>(f, "cmbPredkontaceS3").SelectedIndex = 1;
                Scan(f);
                string[] docs = Directory.GetFiles(Folder("XMLImportFa"), "*.xml");
                Assert.Equal(2, docs.Length);
                // Both PDFs become documents whose XML root is FaktPrij, one file per invoice.
                Assert.All(docs, d => Assert.Equal("FaktPrij", XDocument.Parse(File.ReadAllText(d)).Root.Name.LocalName));
                Assert.Contains("BAN", H.Get<TextBox>(f, "txtMS3UcetZkratka").AutoCompleteCustomSource.Cast<string>());
                Assert.Contains("FP", H.Get<TextBox>(f, "txtMS3CisRadaPrijate").AutoCompleteCustomSource.Cast<string>());

                // DialogResult.Yes answers the import confirmation so the import goes ahead.
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);
                JArray stored = JArray.Parse(File.ReadAllText(Doklady));
                Assert.Equal(2, stored.Count);
                // Values are sorted before comparing, since the order in the stored file follows
                // no fixed order.
                Assert.Equal(new[] { "26938154", "45318727" }, stored.Select(d => (string)d["PartnerICO"]).OrderBy(s => s));
                // the partners' PSČ come from ARES
                Assert.Equal(new[] { "30100", "56153" }, stored.Select(d => (string)d["PartnerPSC"]).OrderBy(s => s));
                Assert.All(stored, d => Assert.Equal("3Fp001", (string)d["PredKontac"]));
                // Each imported document gets its own result file, and each of the two reports
                // stav "ok".
                string[] results = Directory.GetFiles(Folder("XMLImportFaRes"));
                Assert.Equal(2, results.Length);
                Assert.All(results, r => Assert.Equal("ok", (string)XDocument.Load(r).Root.Element("stav")));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void ScanWithoutSeriesIsRefusedAndWrongPasswordGivesFailureResult()
        {
            H.Servers();
            Form1 f = StartMS3();
            try
            {
                AddAgenda(f, "ABC", "2025");
                TextBox rada = H.Get<TextBox>(f, "txtMS3CisRadaPrijate");
                // The first scan runs with an empty received-invoice series.
                List<string> texts = Scan(f);
                // Scanning without a series shows the refusal message, marks the series box
                // through its ErrorProvider and writes no document.
                Assert.Contains(texts, t => t.StartsWith("Není zadaná číselná řada pro import přijatých faktur"));
                Assert.NotEqual("", H.Get<ErrorProvider>(f, "errorProviderCisRadyMS3").GetError(rada));
                Assert.Empty(Directory.GetFiles(Folder("XMLImportFa")));

                // With the series filled, the scan succeeds. The import is then tried with a wrong
                // password.
                rada.Text = "FP";
                Scan(f);
                H.Get<TextBox>(f, "txtHesloMS3").Text = "špatné";
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);
                // A failed import leaves no documents file and writes a single result file,
                // "Vysledek importu.xml", whose stav is "chyba".
                Assert.False(File.Exists(Doklady));
                string vysledek = Path.Combine(Folder("XMLImportFaRes"), "Vysledek importu.xml");
                Assert.Equal("chyba", (string)XDocument.Load(vysledek).Root.Element("stav"));
            }
            finally { f.Close(); }
        }
    }
}
