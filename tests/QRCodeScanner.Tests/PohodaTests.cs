// Pohoda units and their lists, import into Pohoda, ISDOC invoices into Pohoda,
// run against the stand-in pohoda.exe (stubs/Pohoda) in the test bin folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QRCodeScanner.Tests
{
    public class PohodaTests
    {
        static readonly string Data = Path.Combine(H.BinDir, "data", "pohoda");
        /// <summary>
        /// XML namespaces of the invoice and type schemas in the generated Pohoda documents. Every
        /// query below qualifies element names with them.
        /// </summary>
        static readonly XNamespace Inv = "http://www.stormware.cz/schema/version_2/invoice.xsd", Typ = "http://www.stormware.cz/schema/version_2/type.xsd";

        /// <summary>Pohoda folder pointed at the stand-in; folder = the invoice folder for an ISDOC scan.</summary>
        static Form1 Start(string password = "heslo", string folder = "") => H.Start(s =>
        {
            // PohodaCesta is the bin folder itself, so the pohoda.exe placed there is run. The
            // default password is "heslo", and WrongPasswordShowsPohodasError passes another.
            s.PohodaCesta = H.BinDir; s.PohodaJmeno = "Admin"; s.PohodaHeslo = password;
            // "el" with "ISDOC" makes a scan read electronic ISDOC invoices from the folder. An
            // empty folder suits the tests that do not scan.
            s.AdresarPDFImport = folder; s.TypFakturPapEl = "el"; s.TypImportuPDFISDOC = "ISDOC";
        });

        /// <summary>
        /// Returns the display values of the combo, e.g. "1Fp: Nákup materiálu", unlike the
        /// key-only helpers elsewhere.
        /// </summary>
        static string[] Items(Form1 f, string combo) => H.Get<ComboBox>(f, combo).Items.Cast<KeyValuePair<string, string>>().Select(p => p.Value).ToArray();

        static string Dir(string name) => Path.Combine(H.AppData, name);

        /// <summary>A fresh invoice folder holding the given files of data/pohoda; "x.isdocx" is made by zipping x.isdoc.</summary>
        static string Folder(params string[] files)
        {
            // Fixed temp folder wiped on each call, so a scan sees only the files named by this
            // call.
            string dir = Path.Combine(Path.GetTempPath(), "pohoda_faktury");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            foreach (string f in files)
            {
                // An ".isdocx" is built as a zip holding one entry: "b.isdocx" gets
                // data/pohoda/b.isdoc stored under the entry name "b.isdoc".
                if (f.EndsWith(".isdocx"))
                    using (ZipArchive zip = ZipFile.Open(Path.Combine(dir, f), ZipArchiveMode.Create))
                        zip.CreateEntryFromFile(Path.Combine(Data, Path.ChangeExtension(f, ".isdoc")), Path.ChangeExtension(f, ".isdoc"));
                else
                    File.Copy(Path.Combine(Data, f), Path.Combine(dir, f));
            }
            return dir;
        }

        /// <summary>
        /// Asserting that no dialog appeared makes a failed unit load stop the test at once.
        /// </summary>
        static void LoadUnits(Form1 f) => Assert.Empty(H.Dialogs(() => H.Click(f, "btnNactiUcetniJednotky")));

        /// <summary>
        /// The DecodeQR button is passed as sender, as when the user clicks it.
        /// </summary>
        static List<string> Scan(Form1 f) => H.Dialogs(() => H.Call(f, "button1_Click", H.Get<Button>(f, "DecodeQR"), EventArgs.Empty));

        /// <summary>
        /// Invariant culture, so "200000.48" parses with its dot whatever the machine's locale.
        /// </summary>
        static decimal Dec(XElement e) => decimal.Parse((string)e, CultureInfo.InvariantCulture);

        /// <summary>
        /// Each child of invoiceDetail is one invoice item.
        /// </summary>
        static IEnumerable<XElement> Lines(XDocument doc) => doc.Descendants(Inv + "invoiceDetail").Elements();

        /// <summary>
        /// Formats an item as "rate price VAT" using "0.##": 1000.00 and 210.00 give "high 1000
        /// 210", while 200000.48 keeps its cents.
        /// </summary>
        static string Line(XElement l) => (string)l.Element(Inv + "rateVAT") + " " + Dec(l.Descendants(Typ + "price").First()).ToString("0.##", CultureInfo.InvariantCulture) + " " + Dec(l.Descendants(Typ + "priceVAT").First()).ToString("0.##", CultureInfo.InvariantCulture);

        [Fact]
        public void UnitsLoadAndChosenUnitFillsListsPerDirectionAndAddressBook()
        {
            Form1 f = Start();
            try
            {
                LoadUnits(f);
                // Each unit is shown as company, IČ and year. The first unit is chosen after
                // loading.
                Assert.Equal(new[] { "Alfa Účetní s.r.o.; IČ: 12345679; rok: 2025", "Beta Živnost Jan Novák; IČ: 87654326; rok: 2024" }, Items(f, "cmbUcetniJednotky"));
                Assert.Equal(new[] { "1Fp: Nákup materiálu", "2Fp: Nákup služeb", "3Fp: Nákup zboží na sklad", "Nevím: Nevím, zaúčtuje se později" }, Items(f, "cmbPredkontace"));
                Assert.Equal(new[] { "PD: Tuzemské plnění", "PDpdp: Přenesení daňové povinnosti, odběratel zboží nebo příjemce služeb", "PN: Nezahrnovat do přiznání DPH" }, Items(f, "cmbCleneniDPH"));
                // Six labels are loaded for the first unit. The second unit below has only two.
                Assert.Equal(6, Items(f, "cmbStitky").Length);
                // Loading units also saves the chosen unit's address book response as
                // StwPh_<IČ>_<year>_adresar.xml. Its IČ entries are used later to find suppliers.
                XDocument adresar = XDocument.Load(Path.Combine(Dir("XMLOutput"), "StwPh_12345679_2025_adresar.xml"));
                Assert.Equal("ok", (string)adresar.Root.Attribute("state"));
                Assert.Equal(new[] { "11223341", "44556675" }, adresar.Descendants(Typ + "ico").Select(e => e.Value));

                // The issued direction swaps in the 1Fv pre-accounting entries and the U-prefixed
                // VAT classifications.
                H.Get<RadioButton>(f, "rbVydane").Checked = true;
                Assert.Equal("1Fv: Tržby z prodeje služeb", Items(f, "cmbPredkontace")[0]);
                Assert.Equal(new[] { "UD", "UDpdp", "UN" }, Items(f, "cmbCleneniDPH").Select(s => s.Split(':')[0]));

                // Choosing the other unit runs inside H.Dialogs so any box it raises is caught. It
                // reloads that unit's lists and writes its own address book file.
                H.Dialogs(() => H.Get<ComboBox>(f, "cmbUcetniJednotky").SelectedIndex = 1);
                Assert.Equal(new[] { "1Pv: Příjem za služby", "2Pv: Příjem za zboží", "Nevím: Nevím, zaúčtuje se později" }, Items(f, "cmbPredkontace"));
                Assert.Equal(new[] { "Zelená", "Žlutá" }, Items(f, "cmbStitky"));
                Assert.True(File.Exists(Path.Combine(Dir("XMLOutput"), "StwPh_87654326_2024_adresar.xml")));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void WrongPasswordShowsPohodasError()
        {
            Form1 f = Start("spatne");
            try
            {
                // Pohoda's own error text must appear inside the form's message, and the unit list
                // must stay empty.
                List<string> boxes = H.Dialogs(() => H.Click(f, "btnNactiUcetniJednotky"));
                Assert.Contains(boxes, b => b.StartsWith("Nepodařilo se načíst účetní jednotky z Pohody.") && b.Contains("Chybné přihlašovací jméno nebo heslo."));
                Assert.Empty(Items(f, "cmbUcetniJednotky"));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void IsdocAndIsdocxBecomePohodaInvoicesWithItemsDepositsAndRounding()
        {
            Form1 f = Start(folder: Folder("a.isdoc", "b.isdocx"));
            try
            {
                LoadUnits(f);
                // An own account plus the KPC option makes the scan also write payment orders for
                // the received invoices.
                H.Get<TextBox>(f, "txtAccountNr").Text = "2000145399";
                H.Get<CheckBox>(f, "chkMakeKPCFile").Checked = true;
                Scan(f);
                // Column 1 of the result grid holds the status of each file.
                Assert.Equal(new[] { "OK", "OK" }, f.ScanResultForm.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
                // the payment order of a.isdoc keeps the cents of its paid amount 231 210.55
                Assert.Contains(File.ReadAllLines(Path.Combine(H.Get<string>(f, "KPCFIlesDirectoryName"), "banka_import_0.kpc")), l => l.StartsWith("000000-0123456789 23121055 "));

                // a.isdoc: two VAT rates (one over 200 000 with its cents), supplier found in the unit's address book (id 1), Start licence
                XDocument a = XDocument.Load(Path.Combine(Dir("XMLImportFa"), "a.xml"));
                // a.isdoc's supplier is in the unit's address book, so the partner is given by its
                // id 1.
                Assert.Equal("receivedInvoice", (string)a.Descendants(Inv + "invoiceType").Single());
                Assert.Equal("1", (string)a.Descendants(Inv + "partnerIdentity").Single().Element(Typ + "id"));
                // One item per VAT rate, each with its base and VAT. The low line keeps its cents
                // above 200 000.
                Assert.Equal(new[] { "high 1000 210", "low 200000.48 30000.07" }, Lines(a).Select(Line));
                Assert.Equal("Papír A4 & obálky", (string)Lines(a).Last().Element(Inv + "text"));
                // "1Fp" is the first entry of the received pre-accounting list, used here as the
                // default.
                Assert.Equal("1Fp", (string)a.Descendants(Inv + "accounting").Single());
                // The note carries the invoice number and variable symbol taken from the ISDOC.
                Assert.StartsWith("Skutecne cislo faktury: FA2025001, skutecny VS: 2025001", (string)a.Descendants(Inv + "note").First());

                // b.isdocx: taxed and non-taxed deposit, ISDOC rounding, VAT recapitulation off by 0.05
                XDocument b = XDocument.Load(Path.Combine(Dir("XMLImportFa"), "b.xml"));
                // 26938154 is not in the unit's address book (it holds 11223341 and 44556675), so
                // the partner is written with its IČ instead of an id.
                Assert.Equal("26938154", (string)b.Descendants(Typ + "ico").Single());
                // Lines in order: the item, the taxed deposit (−100 with −21 VAT), the non-taxed
                // deposit (−50), the ISDOC rounding (−0.38) and a 0.05 VAT correction.
                Assert.Equal(new[] { "high 333.33 70", "high -100 -21", "none -50 0", "none -0.38 0", "high 0 0.05" }, Lines(b).Select(Line));
                // 403.33 − 121 − 50 − 0.38 + 0.05 = 232.00, the total of b.isdocx.
                Assert.Equal(232.00m, Lines(b).Sum(l => Dec(l.Descendants(Typ + "price").First()) + Dec(l.Descendants(Typ + "priceVAT").First())));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void IsdocAttachedToPdfsIsImportedIntoPohodaAndPdfWithoutIsdocIsReported()
        {
            // pohoda.exe records what it imported into this file. Deleting it first means its
            // contents come only from this test.
            string imported = Path.Combine(H.BinDir, "imported.json");
            File.Delete(imported);
            // Two PDFs carry an attached ISDOC and one carries none.
            Form1 f = Start(folder: Folder("faktura_c.pdf", "faktura_d.pdf", "bez_isdoc.pdf"));
            try
            {
                LoadUnits(f);
                Scan(f);
                // The grid is keyed by column 0. A PDF with an ISDOC is listed under the
                // attachment's name, and a PDF without one under its own name.
                var grid = f.ScanResultForm.dataGridView1.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => (string)r.Cells[1].Value);
                Assert.Equal("OK", grid["faktura_c.isdoc"]);
                Assert.Equal("OK", grid["faktura_d.isdoc"]);
                Assert.Equal("Nenalezen", grid["bez_isdoc.pdf"]);
                // PaidDepositsAmount without NonTaxedDeposit items gives one 0 % deduction line
                XDocument c = XDocument.Load(Path.Combine(Dir("XMLImportFa"), "faktura_c.xml"));
                // Only PaidDepositsAmount is present, so the 500 deposit becomes a single line at
                // the "none" rate.
                Assert.Equal(new[] { "high 1000 210", "none -500 0" }, Lines(c).Select(Line));

                List<string> boxes = H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.Yes);
                // The confirmation names the chosen unit. DialogResult.Yes accepts it.
                Assert.Contains("Opravdu chcete importovat faktury do účetní jednotky: Alfa Účetní s.r.o.; IČ: 12345679; rok: 2025 ?", boxes);
                // One response per document, named after it. XMLImportFa is emptied once the
                // import is done.
                string[] responses = Directory.GetFiles(Dir("XMLImportFaRes")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "faktura_c.xml", "faktura_d.xml" }, responses);
                Assert.All(responses, r => Assert.Equal("ok", (string)XDocument.Load(Path.Combine(Dir("XMLImportFaRes"), r)).Root.Attribute("state")));
                Assert.Empty(Directory.GetFiles(Dir("XMLImportFa")));

                JArray inPohoda = JArray.Parse(File.ReadAllText(imported));
                // faktura_c totals 1000 + 210 − 500 = 710. Sorting fixes the order before
                // comparing.
                Assert.Equal(new[] { "faktura_c.xml 710", "faktura_d.xml 1440" }, inPohoda.Select(i => (string)i["sourceFile"] + " " + (decimal)i["total"]).OrderBy(s => s));
                // Each record carries the unit key, showing that both invoices went into the
                // chosen unit.
                Assert.All(inPohoda, i => Assert.Equal("StwPh_12345679_2025", (string)i["database"]));
            }
            finally { f.Close(); }
        }
    }
}
