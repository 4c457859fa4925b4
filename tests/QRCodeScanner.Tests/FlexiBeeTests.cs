// FlexiBee: companies and their lists from the stand-in server, a scan of two received
// invoices into FlexiBee documents, their import and a repeated import with duplicity checking.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace QRCodeScanner.Tests
{
    /// <summary>
    /// Every test starts a new Form1 against one shared Servers process, and the assembly turns off
    /// xUnit parallelization, so tests run one at a time. They still share the settings, the
    /// AppData folders and the server's data: whatever an earlier test imported stays on the server
    /// until the process ends.
    /// </summary>
    public class FlexiBeeTests
    {
        // Program started on the FlexiBee tab with server, user and password typed in.
        static Form1 StartFB(string password, Action<QRCodeScanner.Properties.Settings> settings = null)
        {
            // H.Servers returns at once when the process is already running, so calling it from
            // every helper only makes sure the servers are up before the form talks to them.
            H.Servers();
            Form1 f = H.Start(settings);
            H.Get<TabControl>(f, "tabControl2").SelectedIndex = 1;
            // The FlexiBee address is the WebURL base that the Servers process listens on. The
            // same listener answers the FlexiBee paths along with the vendor, ARES and iDoklad
            // ones.
            H.Get<TextBox>(f, "txtFBServer").Text = H.ServersUrl;
            H.Get<TextBox>(f, "txtFBUser").Text = "admin";
            // flexi123 is the password that Evidence also sends as valid. The wrong-password test
            // passes another one to get the login error.
            H.Get<TextBox>(f, "txtFBPass").Text = password;
            return f;
        }

        /// <summary>
        /// Only the keys of the KeyValuePair items are compared, so the display texts don't matter.
        /// Cast throws if the combo holds items of any other type.
        /// </summary>
        static string[] Keys(Form1 f, string combo) =>
            H.Get<ComboBox>(f, combo).Items.Cast<KeyValuePair<string, string>>().Select(i => i.Key).ToArray();

        // The stand-in's records of one evidence, read as the program reads them (GET with basic auth).
        static XElement Evidence(string db, string evidence)
        {
            // The read goes straight to the server and bypasses the form, so counts and contents
            // reflect what the server really stored.
            using (var wc = new System.Net.WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                // Basic auth carries base64 of "user:password", fixed here to the valid pair and
                // not taken from the form's text boxes.
                wc.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("admin:flexi123"));
                return XElement.Parse(wc.DownloadString(H.ServersUrl + "c/" + db + "/" + evidence + ".xml?limit=0"));
            }
        }

        [Fact]
        public void CompaniesLoadAndChoosingOneFillsItsListsPerDirection()
        {
            Form1 f = StartFB("flexi123");
            try
            {
                // Any message box shown while loading would come back as a text, so Assert.Empty
                // means the load must succeed silently.
                Assert.Empty(H.Dialogs(() => H.Click(f, "btnFBGetData")));

                // archiv_2019 has show=false
                Assert.Equal(new[] { "demo_sro", "zahradnictvi_stovik" }, Keys(f, "cmbFBUcetniJednotky"));
                // The per-company dictionary holds each company's fields by name; ico is checked
                // for the first company.
                Assert.Equal("27456137", H.Get<Dictionary<string, Dictionary<string, string>>>(f, "cmbUcetniJednDictFB")["demo_sro"]["ico"]);
                // The address book maps an IČ to the contact code that documents later reference,
                // as the scan test checks for ZLUTY-KUN.
                Assert.Equal("ZLUTY-KUN", H.Get<Dictionary<string, string>>(f, "adresarDictFB")["05688230"]);

                // Setting Checked fires the direction handler right away, which refills the
                // posting-template and label combos. In both directions the "no choice" entry is
                // expected at index 0.
                H.Get<RadioButton>(f, "rbPrijate").Checked = true;
                Assert.Equal(new[] { "Nevím", "NAKUP-SLUZEB", "NAKUP-MATERIAL", "ZALOHY" }, Keys(f, "cmbPredkontaceFB"));
                Assert.Equal(new[] { "Žádný", "NALEHAVE", "ZKONTROLOVAT" }, Keys(f, "cmbStitkyFB"));

                H.Get<RadioButton>(f, "rbVydane").Checked = true;
                Assert.Equal(new[] { "Nevím", "PRODEJ-ZBOZI", "ZALOHY" }, Keys(f, "cmbPredkontaceFB"));
                Assert.Equal(new[] { "Žádný", "NALEHAVE", "EXPORT" }, Keys(f, "cmbStitkyFB"));

                // the other company: its own lists and an address book without ZLUTY-KUN
                Assert.Empty(H.Dialogs(() => H.Get<ComboBox>(f, "cmbFBUcetniJednotky").SelectedIndex = 1));
                Assert.Equal(new[] { "Nevím", "PRODEJ-ROSTLIN" }, Keys(f, "cmbPredkontaceFB"));
                // This dictionary was non-empty for the first company, so an empty one now shows
                // it is replaced for the selected company rather than added to.
                Assert.Empty(H.Get<Dictionary<string, string>>(f, "adresarDictFB"));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void WrongPasswordShowsTheServersErrorAndNoCompanies()
        {
            Form1 f = StartFB("spatne-heslo");
            try
            {
                // The exact text nests the server's own error inside two prefixes, one from the
                // list load and one from the data call. Changing either wording breaks this match.
                List<string> boxes = H.Dialogs(() => H.Click(f, "btnFBGetData"));

                Assert.Equal(new[] { "Nepodařilo se načíst seznam firem z FlexiBee, chyba: Chyba při načítání dat z FlexiBee: Nesprávné uživatelské jméno nebo heslo. Přihlášení se nezdařilo." }, boxes);
                // A failed load must leave the company combo empty, not half filled.
                Assert.Empty(H.Get<ComboBox>(f, "cmbFBUcetniJednotky").Items);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void ScannedInvoicesAreImportedOnceWithDuplicityChecking()
        {
            string pdfs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "fb_pdf");
            // The folder is recreated, so PDFs left by an earlier run can't join the scan and
            // change the count of two documents.
            if (Directory.Exists(pdfs)) Directory.Delete(pdfs, true);
            Directory.CreateDirectory(pdfs);
            foreach (string pdf in Directory.GetFiles(Path.Combine(H.BinDir, "data", "fb"), "*.pdf"))
                File.Copy(pdf, Path.Combine(pdfs, Path.GetFileName(pdf)));
            H.Servers();
            // The base count is taken from the server before the form starts, because earlier
            // tests in the same server process may already have added received invoices. Later
            // checks compare against this base, never against an absolute number.
            int invoicesBefore = Evidence("demo_sro", "faktura-prijata").Elements().Count();

            // The settings callback runs before Form1 is constructed, so the form picks up this
            // import folder when it loads.
            Form1 f = StartFB("flexi123", s => s.AdresarPDFImport = pdfs);
            try
            {
                // The dialog texts are ignored here. The companies only need to load so that the
                // first one, demo_sro, is the company the import goes to.
                H.Dialogs(() => H.Click(f, "btnFBGetData"));
                H.Get<RadioButton>(f, "rbPrijate").Checked = true;
                H.Get<CheckBox>(f, "chkDuplicityFB").Checked = true;

                // The scan handler is invoked directly with a null sender, and it writes one XML
                // document per PDF into XMLFilesFolder.
                H.Dialogs(() => H.Call(f, "button1_Click", null, EventArgs.Empty));

                string folder = H.Get<string>(f, "XMLFilesFolder");
                string kun = File.ReadAllText(Path.Combine(folder, "zluty_kun.xml"));
                string pekarna = File.ReadAllText(Path.Combine(folder, "pekarna.xml"));
                // A supplier already in the address book is referenced by its code, with no
                // <adresar> block to create it again.
                Assert.Contains("<firma if-not-found=\"null\">code:ZLUTY-KUN</firma>", kun);
                Assert.DoesNotContain("<adresar", kun);
                // A supplier missing from the address book gets an id and a firma reference by IČ
                // (the in: prefix), so the import can create the contact and link the invoice to
                // it.
                Assert.Contains("<id>in:26938154</id>", pekarna);
                Assert.Contains("<firma if-not-found=\"null\">in:26938154</firma>", pekarna);
                // The document texts are kept before the import so the same documents can be
                // written back later for the duplicate run.
                string[] documents = Directory.GetFiles(folder).Select(File.ReadAllText).ToArray();

                // The import asks for confirmation, and answering Yes lets it go on.
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);

                string[] answers = Directory.GetFiles(H.Get<string>(f, "XMLFilesFolderRes")).Select(File.ReadAllText).ToArray();
                // There is one answer file per document, and each must report success true.
                Assert.Equal(2, answers.Length);
                Assert.All(answers, a => Assert.Equal("true", (string)XElement.Parse(a).Element("success")));
                XElement invoices = Evidence("demo_sro", "faktura-prijata");
                Assert.Equal(invoicesBefore + 2, invoices.Elements().Count());
                Assert.Contains(invoices.Elements(), i => (string)i.Element("firma") == "code:ZLUTY-KUN");
                // The supplier that was missing from the address book must now be there with IČ
                // 26938154, created by the import.
                Assert.Contains(Evidence("demo_sro", "adresar").Elements(), a => (string)a.Element("ic") == "26938154");

                // the same documents once more: nothing new
                for (int i = 0; i < documents.Length; i++)
                    File.WriteAllText(Path.Combine(folder, "znovu" + i + ".xml"), documents[i]);
                // The new names (znovu0, znovu1…) make the files new to the folder, while their
                // content is the same as before.
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);

                // With chkDuplicityFB on, the count must stay at base + 2, and every answer must
                // report zero created records.
                Assert.Equal(invoicesBefore + 2, Evidence("demo_sro", "faktura-prijata").Elements().Count());
                Assert.All(Directory.GetFiles(H.Get<string>(f, "XMLFilesFolderRes")),
                    a => Assert.Equal("0", (string)XElement.Load(a).Element("stats").Element("created")));
            }
            finally { f.Close(); }
        }
    }
}
