// iDoklad – connection check, contacts made during the scan, import of the documents
// (received/issued through the SDK, advance invoices through the raw REST call) with attachments.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QRCodeScanner.Tests
{
    /// <summary>
    /// The connection, contacts and imports are checked both through the form and through direct
    /// GETs to the server's iDoklad API, using the token the form obtained.
    /// </summary>
    public class IdokladTests
    {
        [Fact]
        public void ConnectionCheckShowsAgendaAndWrongSecretGivesError()
        {
            H.Servers();
            // The same SelectedProgram value is used in Ready for the iDoklad settings.
            Form1 f = H.Start(s => s.SelectedProgram = 3);
            try
            {
                H.Get<TextBox>(f, "txtiDokClientID").Text = "qrscanner-client-id";
                H.Get<TextBox>(f, "txtiDokClientSecret").Text = "qrscanner-client-secret";
                // A valid client id and secret must give no message box. The agenda name and IČ
                // are filled from the server's answer.
                Assert.Empty(H.Dialogs(() => H.Click(f, "btniDokCheckConn")));
                Assert.Equal("Testovací agenda s.r.o.", H.Get<TextBox>(f, "txtIDOKAgenda").Text);
                Assert.Equal("12345678", H.Get<TextBox>(f, "txtIDOKAgendaIC").Text);

                // After a wrong secret, both agenda fields must be cleared, so a failed check
                // doesn't leave the previous agenda showing.
                H.Get<TextBox>(f, "txtiDokClientSecret").Text = "spatne";
                var texts = H.Dialogs(() => H.Click(f, "btniDokCheckConn"));
                Assert.Contains(texts, t => t.StartsWith("Nelze se přihlásit do iDokladu."));
                Assert.Equal("", H.Get<TextBox>(f, "txtIDOKAgenda").Text);
                Assert.Equal("", H.Get<TextBox>(f, "txtIDOKAgendaIC").Text);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void ScanMakesContactsAndImportCreatesReceivedInvoicesWithAttachments()
        {
            Form1 f = Ready(true, "pekarna.pdf", "cistirna.pdf");
            try
            {
                // Each contact id is read from the address block of the document written by the
                // scan. This shows the contacts exist before any import is run.
                var contacts = new[] { "pekarna", "cistirna" }.ToDictionary(n => n, n => (int)Doc(n).Element("address").Element("Id"));
                // Each contact is fetched by id from the API, and its IČ must match the supplier
                // in the PDF.
                Assert.Equal(new[] { "26938154", "45318727" }, contacts.Values.Select(id => (string)Api(f, "Contacts/" + id)["IdentificationNumber"]));

                H.Get<CheckBox>(f, "chkIDOKAttachment").Checked = true;
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);

                foreach (string name in contacts.Keys)
                {
                    // The answer file has the same name as the PDF. Its cislo is the document
                    // number that finds the created invoice in the API list.
                    XElement res = Result(name);
                    Assert.Equal("true", (string)res.Element("success"));
                    Assert.Null(res.Element("message"));
                    JToken doc = Api(f, "ReceivedInvoices").Single(d => (string)d["DocumentNumber"] == (string)res.Element("cislo"));
                    // SupplierId must equal the contact made during the scan, so the import reuses
                    // that contact instead of creating another one.
                    Assert.Equal(contacts[name], (int)doc["SupplierId"]);
                    // With chkIDOKAttachment on, the PDF is attached under its original file name.
                    Assert.Equal(name + ".pdf", (string)doc["Attachment"]["FileName"]);
                    // each VAT item is named after the rate of its type (0 basic, 1 first reduced, 2 zero, 3 second reduced)
                    Assert.All(doc["ReceivedInvoiceItems"], i => Assert.Equal("Sazba " + new[] { "21 %", "15 %", "0 %", "10 %" }[(int)i["VatRateType"]], (string)i["Name"]));
                }
            }
            finally { f.Close(); }
        }

        [Fact]
        public void IssuedAdvanceGoesThroughProformaCallAndCreditNoteIsRefused()
        {
            // false selects the issued direction ("v" in the settings). Both the advance invoice
            // and the credit note are scanned from it.
            Form1 f = Ready(false, "zaloha.pdf", "dobropis.pdf");
            try
            {
                // The number is taken from the scanned document before the import and then has to
                // reappear both in the answer and in the API.
                string number = (string)Doc("zaloha").Element("DocumentNumber");
                H.Get<CheckBox>(f, "chkIDOKAttachment").Checked = true;
                H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);

                XElement res = Result("zaloha");
                Assert.Equal("true", (string)res.Element("success"));
                Assert.Equal(number, (string)res.Element("cislo"));
                // The advance invoice must be found among ProformaInvoices, not in an invoice
                // list, and it must carry the attachment.
                JToken doc = Api(f, "ProformaInvoices").Single(d => (string)d["DocumentNumber"] == number);
                Assert.Equal("26938154", (string)Api(f, "Contacts/" + doc["PurchaserId"])["IdentificationNumber"]);
                Assert.Equal("zaloha.pdf", (string)doc["Attachment"]["FileName"]);

                res = Result("dobropis");
                // The credit note is refused: success is false, and the message says that this
                // document type can't be imported.
                Assert.Equal("false", (string)res.Element("success"));
                Assert.Contains("dobropis, a ten nelze importovat", (string)res.Element("message"));
            }
            finally { f.Close(); }
        }

        /// <summary>Stand-ins up, settings for iDoklad with the given direction and a folder with the named PDFs; connection checked and the folder scanned.</summary>
        static Form1 Ready(bool received, params string[] pdfs)
        {
            H.Servers();
            // The folder under Personal is recreated for each call, so only the PDFs named here
            // are scanned.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "idok_faktury");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            foreach (string pdf in pdfs)
                File.Copy(Path.Combine(H.BinDir, "data", "idok", pdf), Path.Combine(dir, pdf));
            Form1 f = H.Start(s =>
            {
                s.SelectedProgram = 3;
                s.AdresarPDFImport = dir;
                s.IDOKClientID = "qrscanner-client-id";
                s.IDOKClientSecret = "qrscanner-client-secret";
                // The direction goes into ImportPrijateVydane as "p" for received or "v" for
                // issued.
                s.ImportPrijateVydane = received ? "p" : "v";
                s.TypFakturPapEl = "el";
                s.TypImportuPDFISDOC = "PDF";
            });
            // The connection check comes first, so IDOKapiContext holds a token that Api reads
            // later for its Bearer header.
            H.Dialogs(() => H.Click(f, "btniDokCheckConn"));
            // The scan handler runs with the DecodeQR button as sender, and every dialog it opens
            // is closed with OK.
            H.Dialogs(() => H.Call(f, "button1_Click", H.Get<Button>(f, "DecodeQR"), EventArgs.Empty));
            return f;
        }

        /// <summary>
        /// The scan writes one XML per PDF into XMLImportFa, and the import writes one answer per
        /// document into XMLImportFaRes, both named after the PDF.
        /// </summary>
        static XElement Doc(string name) => XDocument.Load(Path.Combine(H.AppData, "XMLImportFa", name + ".xml")).Root;

        static XElement Result(string name) => XDocument.Load(Path.Combine(H.AppData, "XMLImportFaRes", name + ".xml")).Root;

        /// <summary>GET from the stand-in's iDoklad API with the program's token.</summary>
        static JToken Api(Form1 f, string path)
        {
            using (var wc = new WebClient())
            {
                wc.Encoding = System.Text.Encoding.UTF8;
                // The Bearer token is the access token from the form's own API context. Without a
                // successful connection check, Token is not there to read.
                wc.Headers["Authorization"] = "Bearer " + H.Get<IdokladSdk.ApiContext>(f, "IDOKapiContext").Token.AccessToken;
                // The API base is the IdokladURL setting followed by /developer/api/v2/, and the
                // result is parsed as raw JSON.
                return JToken.Parse(wc.DownloadString(QRCodeScanner.Properties.Settings.Default.IdokladURL + "/developer/api/v2/" + path));
            }
        }
    }
}
