// Scan of PDF invoices, codes from a reader, bank payment orders (KPC).
// The PDFs in data/scan are made by data/scan/make.sh (their codes are listed there).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace QRCodeScanner.Tests
{
    /// <summary>
    /// Shared helpers for the scan, reader and KPC tests. They set up a Pohoda unit without loading
    /// units from Pohoda, run the scan handler and read back the documents and the result grid.
    /// </summary>
    static class Scan
    {
        /// <summary>
        /// Unit key in the form StwPh_&lt;IČ&gt;_&lt;year&gt;. It is used both as the dictionary
        /// key and in the address book file name.
        /// </summary>
        public const string Unit = "StwPh_12345679_2025";
        public static readonly XNamespace Inv = "http://www.stormware.cz/schema/version_2/invoice.xsd", Typ = "http://www.stormware.cz/schema/version_2/type.xsd";
        // codes of data/scan/faktura_11223341.pdf (address book id 1) and faktura_26938154.pdf (ARES)
        public const string CodeA = "SPD*1.0*ACC:CZ6508000000192000145399*AM:1210.00*CC:CZK*DT:20250215*X-VS:2025001*MSG:Faktura FV2025001*X-INV:SID%2A1.0%2AID:FV2025001%2ADD:20250201%2AAM:1210.00%2ATP:0%2ATD:9%2ASA:0%2AMSG:Dodavka materialu%2AON:OBJ-7%2AVS:2025001%2AINI:11223341%2AVII:CZ11223341%2AINR:12345679%2AVIR:CZ12345679%2ADUZP:20250201%2ADPPD:20250201%2ADT:20250215%2ATB0:1000.00%2AT0:210.00";
        /// <summary>
        /// Has no payment part: its account sits inside the invoice code. TB1/T1 put 500.00 and
        /// 105.00 at the low rate, giving a 605.00 total.
        /// </summary>
        public const string CodeB = "SID*1.0*ID:2025/0042*DD:20250305*AM:605.00*TP:0*TD:9*VS:20250042*INI:26938154*VII:CZ26938154*INR:12345679*DUZP:20250305*DT:20250319*TB1:500.00*T1:105.00*ACC:CZ5855000000001265098001*MSG:Pecivo brezen";

        /// <summary>Form1 with the Pohoda unit of stubs/Pohoda chosen as Form1_Load binds it, and the
        /// address book file the pohoda stand-in writes for it (id 1 = IČ 11223341).</summary>
        public static Form1 StartPohoda()
        {
            H.Servers();
            Form1 f = H.Start();
            // Puts the unit's company, IČ, year and unit type into the form's unit dictionary, in
            // place of what a unit load would fill.
            H.Get<Dictionary<string, Dictionary<string, string>>>(f, "cmbUcetniJednDict")[Unit] = new Dictionary<string, string> { { "company", "Alfa Účetní s.r.o." }, { "ico", "12345679" }, { "year", "2025" }, { "unitType", "doubleEntry" } };
            var items = H.Get<Dictionary<string, string>>(f, "comboItems");
            items[Unit] = "Alfa Účetní s.r.o.; IČ: 12345679; rok: 2025";
            ComboBox cmb = H.Get<ComboBox>(f, "cmbUcetniJednotky");
            // The selection handler is found by reflection and detached while the combo is
            // rebound. Setting DataSource selects the first item, and the handler must not run
            // then. It is reattached so later selections still reach it.
            EventHandler handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), f, typeof(Form1).GetMethod("cmbUcetniJednotky_SelectedIndexChanged", BindingFlags.Instance | BindingFlags.NonPublic));
            cmb.SelectedIndexChanged -= handler;
            cmb.DisplayMember = "Value";
            cmb.ValueMember = "Key";
            // Items are bound through a BindingSource over the dictionary. Each item is a
            // KeyValuePair whose Key is the unit key.
            cmb.DataSource = new BindingSource(items, null);
            cmb.SelectedIndexChanged += handler;
            // Writes the address book file for the unit into XMLOutput, with one entry: id 1 for
            // IČ 11223341. A supplier with that IČ gets partner id 1, and the others are looked up
            // elsewhere.
            File.WriteAllText(Path.Combine(H.AppData, "XMLOutput", Unit + "_adresar.xml"),
                "<rsp:responsePack version=\"2.0\" state=\"ok\" xmlns:rsp=\"http://www.stormware.cz/schema/version_2/response.xsd\" xmlns:lAdb=\"http://www.stormware.cz/schema/version_2/list_addBook.xsd\" xmlns:adb=\"http://www.stormware.cz/schema/version_2/addressbook.xsd\" xmlns:typ=\"http://www.stormware.cz/schema/version_2/type.xsd\">" +
                "<rsp:responsePackItem version=\"2.0\" id=\"1\" state=\"ok\"><lAdb:listAddressBook version=\"2.0\" state=\"ok\">" +
                "<lAdb:addressbook version=\"2.0\"><adb:addressbookHeader><adb:id>1</adb:id><adb:identity><typ:address><typ:company>Beta Stavby s.r.o.</typ:company><typ:ico>11223341</typ:ico></typ:address></adb:identity></adb:addressbookHeader></lAdb:addressbook>" +
                "</lAdb:listAddressBook></rsp:responsePackItem></rsp:responsePack>");
            return f;
        }

        /// <summary>A new folder holding copies of the named data/scan files, chosen as the PDF folder.</summary>
        public static string PdfFolder(Form1 f, params string[] files)
        {
            // A Guid in the name gives each call a new folder under the Personal folder, so
            // earlier runs cannot add files.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "faktury_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in files)
                File.Copy(Path.Combine(H.BinDir, "data", "scan", file), Path.Combine(dir, file));
            // The fileName box holds the folder that the scan reads PDFs from.
            H.Get<TextBox>(f, "fileName").Text = dir;
            return dir;
        }

        public static void Choose(Form1 f, string combo, string key)
        {
            ComboBox cmb = H.Get<ComboBox>(f, combo);
            // First throws when no item has that key. The item is selected by KeyValuePair
            // equality.
            cmb.SelectedItem = cmb.Items.Cast<KeyValuePair<string, string>>().First(i => i.Key == key);
        }

        public static List<string> Run(Form1 f) => H.Dialogs(() => H.Call(f, "button1_Click", H.Get<Button>(f, "DecodeQR"), EventArgs.Empty));

        /// <summary>
        /// Each grid row becomes its cell texts. The assertions use column 0 as the name, 1 as the
        /// status, 2 as the code kind, 3 as the message and 4 as the after-scan action.
        /// </summary>
        public static List<string[]> Grid(Form1 f) => f.ScanResultForm.dataGridView1.Rows.Cast<DataGridViewRow>().Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => (string)c.Value).ToArray()).ToList();

        /// <summary>
        /// Maps each document file name to its single invoice element. Single throws if a file
        /// holds none or more than one.
        /// </summary>
        public static Dictionary<string, XElement> Documents() => Directory.GetFiles(Path.Combine(H.AppData, "XMLImportFa"), "*.xml").ToDictionary(Path.GetFileName, p => XDocument.Load(p).Descendants(Inv + "invoice").Single());

        /// <summary>
        /// A "typ:" prefix selects the type namespace, otherwise the invoice namespace. All matches
        /// are trimmed and joined with "|". A missing element gives "", so three missing values
        /// read "||".
        /// </summary>
        public static string Val(XElement invoice, string path) => string.Join("|", invoice.Descendants(path.StartsWith("typ:") ? Typ + path.Substring(4) : Inv + path).Select(e => e.Value.Trim()));

        /// <summary>Paper invoices: the codes as typed into the codes window with the reader chosen.</summary>
        public static List<string> Codes(Form1 f, string reader, params string[] codes)
        {
            // Codes come from the codes window only for paper invoices, so that radio is set
            // first. The codes go one per line.
            H.Get<RadioButton>(f, "rbPapFakt").Checked = true;
            Choose(f, "cmbReaders", reader);
            f.QRKodyForm.txtKody.Text = string.Join(Environment.NewLine, codes);
            return Run(f);
        }
    }

    public class ScanPdfTests
    {
        [Fact]
        public void TwoPdfInvoicesGivePohodaDocumentsWithSuppliersFromAddressBookAndAres()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                Scan.PdfFolder(f, "faktura_11223341.pdf", "faktura_26938154.pdf");
                // Two PDFs already hit the Start licence limit, and its message is shown, yet both
                // files are still processed.
                Assert.Contains(Scan.Run(f), m => m.Contains("Start verze umožňuje zpracovat pouze 2 soubory"));

                var docs = Scan.Documents();
                Assert.Equal(new[] { "faktura_11223341.xml", "faktura_26938154.xml" }, docs.Keys.OrderBy(k => k));
                XElement a = docs["faktura_11223341.xml"], b = docs["faktura_26938154.xml"];
                Assert.Equal("receivedInvoice", Scan.Val(a, "invoiceType"));
                Assert.Equal("1", Scan.Val(a, "typ:id"));
                // Issue and tax dates come from DD and DUZP (2025-02-01), and the due date from
                // DT.
                Assert.Equal("2025-02-01|2025-02-01|2025-02-15", Scan.Val(a, "date") + "|" + Scan.Val(a, "dateTax") + "|" + Scan.Val(a, "dateDue"));
                Assert.Equal("1000.00|210.00|1210.00", Scan.Val(a, "typ:priceHigh") + "|" + Scan.Val(a, "typ:priceHighVAT") + "|" + Scan.Val(a, "typ:priceHighSum"));
                // The IBAN is kept whole, and the bank code is its four digits after "CZ65", here
                // 0800.
                Assert.Equal("CZ6508000000192000145399|0800", Scan.Val(a, "typ:accountNo") + "|" + Scan.Val(a, "typ:bankCode"));
                Assert.Equal("Skutecne cislo faktury: FV2025001, skutecny VS: 2025001", Scan.Val(a, "note"));
                // The variable symbol and original document number become nine-digit numbers. The
                // code's own values move into the note above.
                Assert.Matches("^[0-9]{9}$", Scan.Val(a, "symVar"));
                Assert.Matches("^[0-9]{9}$", Scan.Val(a, "originalDocument"));

                // This supplier is not in the address book, so its name, DIČ and address are
                // filled in from ARES.
                Assert.Equal("Pekárna Řehoř a.s.|26938154|CZ26938154|Dolní Čermná|Jakubovice 17|56153",
                    string.Join("|", new[] { "company", "ico", "dic", "city", "street", "zip" }.Select(n => Scan.Val(b, "typ:" + n))));
                Assert.Equal("500.00|105.00|605.00|2025-03-19", Scan.Val(b, "typ:priceLow") + "|" + Scan.Val(b, "typ:priceLowVAT") + "|" + Scan.Val(b, "typ:priceLowSum") + "|" + Scan.Val(b, "dateDue"));
                Assert.Equal("Skutecne cislo faktury: 2025/0042, skutecny VS: 20250042", Scan.Val(b, "note"));

                var grid = Scan.Grid(f).OrderBy(r => r[0]).ToList();
                // The code kind shows whether the PDF held a payment code with an invoice code or
                // only an invoice code.
                Assert.Equal(new[] { "faktura_11223341.pdf|OK|QR platba + faktura", "faktura_26938154.pdf|OK|QR faktura" }, grid.Select(r => r[0] + "|" + r[1] + "|" + r[2]));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void PdfWithoutCodeIsNotFoundAndAfterScanActionsDeleteTheRightFiles()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                // With "delete successful", only the PDF that produced a document is removed. The
                // codeless one stays in the folder.
                Scan.Choose(f, "cmbDoWithPDFFiles", Form1.DoWithPDFFiles_DELETESUCCESS);
                string dir = Scan.PdfFolder(f, "bez_qr.pdf", "faktura_11223341.pdf");
                Scan.Run(f);
                var grid = Scan.Grid(f).ToDictionary(r => r[0]);
                Assert.Equal("Nenalezen", grid["bez_qr.pdf"][1]);
                // Column 4 reports the action taken on the file together with the pass number.
                Assert.StartsWith("Soubor smazan. Průchod: 1;", grid["faktura_11223341.pdf"][4]);
                Assert.Equal(new[] { "bez_qr.pdf" }, Directory.GetFiles(dir).Select(Path.GetFileName));
                Assert.Single(Scan.Documents());

                // an invoice for another unit (IČ 27456137) is an error, kept by "delete successful", gone with "delete all"
                Scan.Choose(f, "cmbDoWithPDFFiles", Form1.DoWithPDFFiles_DELETEALL);
                dir = Scan.PdfFolder(f, "bez_qr.pdf", "faktura_05688230.pdf");
                Scan.Run(f);
                grid = Scan.Grid(f).ToDictionary(r => r[0]);
                Assert.Equal("Chyba", grid["faktura_05688230.pdf"][1]);
                // The invoice's buyer IČ 27456137 differs from the unit's 12345679, so the file is
                // an error and gives no document.
                Assert.Contains("27456137 se neshoduje s vybranou účetni jednotkou 12345679", grid["faktura_05688230.pdf"][3]);
                Assert.StartsWith("Soubor smazan.", grid["bez_qr.pdf"][4]);
                Assert.Empty(Directory.GetFiles(dir));
                Assert.Empty(Scan.Documents());
            }
            finally { f.Close(); }
        }

        [Fact]
        public void CodeRulesPaymentOnlyVatPartsAdvanceAndMissingFields()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                // A payment-only code and an invoice code. The payment-only code makes a grid row
                // but no document, so exactly one document exists.
                Scan.Codes(f, Form1.Readers_USB,
                    "SPD*1.0*ACC:CZ5855000000001265098001*AM:605.00*CC:CZK*X-VS:20250042*MSG:Pecivo",
                    "SID*1.0*ID:Z7*DD:20250110*AM:1370.00*TD:0*TP:1*INR:12345679*TB0:1000.00*T0:210.00*TB2:100.00*T2:10.00*NTB:50.00");
                Assert.Equal(new[] { "OK|QR platba", "OK|QR faktura" }, Scan.Grid(f).Select(r => r[1] + "|" + r[2]));
                XElement z = Scan.Documents().Values.Single();
                // The SID code with TD:0 and TP:1 gives an advance invoice classified PDpdp.
                Assert.Equal("receivedAdvanceInvoice|PDpdp", Scan.Val(z, "invoiceType") + "|" + Scan.Val(z, "classificationVAT"));
                // TB0/T0 give the high rate 1000 + 210 = 1210, TB2/T2 give the third rate 100 + 10
                // = 110, and NTB gives 50 untaxed. 50 + 1210 + 110 = 1370 = AM.
                Assert.Equal("50.00|1210.00|100.00|10.00|110.00", string.Join("|", new[] { "priceNone", "priceHighSum", "price3", "price3VAT", "price3Sum" }.Select(n => Scan.Val(z, "typ:" + n))));
                // Without DT, ACC or DUZP, the due date, payment account and tax date come out
                // empty.
                Assert.Equal("||", Scan.Val(z, "dateDue") + "|" + Scan.Val(z, "paymentAccount") + "|" + Scan.Val(z, "dateTax"));

                Scan.Codes(f, Form1.Readers_USB,
                    "SID*1.0*ID:S1*DD:20250110*AM:1000.00*SA:1*TB0:1000.00*T0:210.00",
                    "SID*1.0*ID:S2*AM:500");
                var docs = Scan.Documents();
                // File names are Faktura_<four-digit index>_<ID>, with the issue date appended
                // only when DD is given.
                XElement s1 = docs["Faktura_0000_S1_2025-01-10.xml"], s2 = docs["Faktura_0001_S2.xml"];
                // With SA:1 the 210 of VAT goes to the untaxed price as −210 and is noted as a
                // deposit deduction.
                Assert.Equal("-210.00", Scan.Val(s1, "typ:priceNone"));
                Assert.Contains("Odpočet zálohy: 210", Scan.Val(s1, "intNote"));
                // Only AM is given: all 500 goes to the untaxed price, the high rate stays 0 and
                // the date is empty.
                Assert.Equal("500|0|", Scan.Val(s2, "typ:priceNone") + "|" + Scan.Val(s2, "typ:priceHigh") + "|" + Scan.Val(s2, "date"));

                // amounts over a hundred thousand keep their cents and give no rounding difference
                Scan.Codes(f, Form1.Readers_USB, "SID*1.0*ID:V1*DD:20250110*AM:242000.42*INR:12345679*TB0:200000.35*T0:42000.07");
                XElement v1 = Scan.Documents().Values.Single();
                // 200000.35 + 42000.07 = 242000.42 equals AM exactly, so no difference lands in
                // priceNone and no deduction note appears.
                Assert.Equal("242000.42|0", Scan.Val(v1, "typ:priceHighSum") + "|" + Scan.Val(v1, "typ:priceNone"));
                Assert.DoesNotContain("Odpočet", Scan.Val(v1, "intNote"));
            }
            finally { f.Close(); }
        }
    }

    public class ReaderCodesTests
    {
        [Fact]
        public void UsbReaderCodesGiveDocumentsAndRows()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                // The blank line between the codes is skipped, and the two codes still give two
                // documents.
                Scan.Codes(f, Form1.Readers_USB, Scan.CodeA, "", Scan.CodeB);
                // With the USB reader the codes box stays editable and the CSV button is off.
                Assert.False(f.QRKodyForm.txtKody.ReadOnly);
                Assert.False(f.QRKodyForm.btnOpenCSV.Enabled);
                // The slash in ID "2025/0042" becomes "_" in the file name.
                Assert.Equal(new[] { "Faktura_0000_FV2025001_2025-02-01.xml", "Faktura_0001_2025_0042_2025-03-05.xml" }, Scan.Documents().Keys.OrderBy(k => k));
                Assert.Equal("Pekárna Řehoř a.s.", Scan.Val(Scan.Documents()["Faktura_0001_2025_0042_2025-03-05.xml"], "typ:company"));
                // For codes, grid rows are named after the document files without ".xml".
                Assert.Equal(new[] { "Faktura_0000_FV2025001_2025-02-01|OK", "Faktura_0001_2025_0042_2025-03-05|OK" }, Scan.Grid(f).Select(r => r[0] + "|" + r[1]));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void QrDroidCsvCodesGiveDocuments()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                string csv = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "qrdroid.csv");
                // The CSV has a header and three rows. Only the two "Text" rows end up as codes,
                // so the URL row is dropped.
                File.WriteAllText(csv, "\"Datum\",\"Typ\",\"Obsah\"\n\"2025-03-06 10:15\",\"Text\",\"" + Scan.CodeA + "\"\n\"2025-03-06 10:16\",\"URL\",\"http://example.cz\"\n\"2025-03-06 10:17\",\"Text\",\"" + Scan.CodeB + "\"\n");
                H.Get<RadioButton>(f, "rbPapFakt").Checked = true;
                Scan.Choose(f, "cmbReaders", Form1.Readers_QRDROID);
                // Choosing the QR Droid reader makes the codes box read-only, so codes arrive
                // through NactiCSV.
                Assert.True(f.QRKodyForm.txtKody.ReadOnly);
                f.QRKodyForm.NactiCSV(csv);
                Assert.Equal(new[] { Scan.CodeA, Scan.CodeB }, f.QRKodyForm.txtKody.Lines);
                Scan.Run(f);
                Assert.Equal(2, Scan.Documents().Count);
                Assert.Equal(2, Scan.Grid(f).Count);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void NoCodesShowTheMessageAndGiveNothing()
        {
            Form1 f = Scan.StartPohoda();
            try
            {
                // With no codes, the scan shows its message and produces neither documents nor
                // grid rows.
                Assert.Contains(Scan.Codes(f, Form1.Readers_USB), m => m.StartsWith("Nejsou načtené kódy přes čtečku. Import faktur nebude proveden."));
                Assert.Empty(Scan.Documents());
                Assert.Empty(Scan.Grid(f));
            }
            finally { f.Close(); }
        }
    }

    public class KpcTests
    {
        /// <summary>
        /// Sets the own account's prefix and number, bank code 0800 and the KPC option. This is the
        /// account the payment orders are charged to.
        /// </summary>
        static Form1 StartWithAccount(string prefix, string number)
        {
            Form1 f = Scan.StartPohoda();
            H.Get<TextBox>(f, "txtAccountNrPrefix").Text = prefix;
            H.Get<TextBox>(f, "txtAccountNr").Text = number;
            Scan.Choose(f, "cmbBankCode", "0800");
            H.Get<CheckBox>(f, "chkMakeKPCFile").Checked = true;
            return f;
        }

        /// <summary>
        /// KPC file names in sorted order, so banka_import_0 comes before banka_import_1.
        /// </summary>
        static string[] Files(Form1 f) => Directory.GetFiles(H.Get<string>(f, "KPCFIlesDirectoryName")).Select(Path.GetFileName).OrderBy(n => n).ToArray();

        /// <summary>
        /// Reads the file in code page 1250 so the Czech text in the messages decodes.
        /// </summary>
        static string[] Lines(Form1 f, string file) => File.ReadAllLines(Path.Combine(H.Get<string>(f, "KPCFIlesDirectoryName"), file), Encoding.GetEncoding(1250));

        [Fact]
        public void ScanOfTwoReceivedInvoicesWritesOneKpcFile()
        {
            Form1 f = StartWithAccount("19", "2000145399");
            try
            {
                // The KPC group is enabled in the received direction, which is the default here.
                Assert.True(H.Get<GroupBox>(f, "groupBox3").Enabled);
                Assert.Contains(Scan.Codes(f, Form1.Readers_USB, Scan.CodeA, "SPD*1.0*ACC:CZ5855000000001265098001*AM:605.00*CC:CZK*X-VS:20250042*X-SS:77*X-KS:0308*MSG:Pecivo"),
                    m => m.StartsWith("Soubory s platebními příkazy byly uloženy"));
                Assert.Equal(new[] { "banka_import_0.kpc" }, Files(f));
                // KPC dates are written as ddMMyy, the day of the run.
                string day = DateTime.Now.ToString("ddMMyy");
                // Prefix 19 is padded to 000019. The group line holds the sum in hellers: 1210.00
                // + 605.00 = 1815.00 → 181500. Each order holds the counter account, the amount in
                // hellers, the VS padded to ten digits, bank code plus a four-digit KS ("5500" +
                // "0308"), the SS padded to ten digits, and "AV:" with the message.
                Assert.Equal(new[] {
                    "UHL1" + day + "                    0000000000000000000000000000",
                    "1 1501 111111 0800",
                    "2 000019-2000145399 181500 " + day,
                    "000019-2000145399 121000 0002025001 08000000 0000000000 AV:Dodavka materialu",
                    "000000-1265098001 60500 0020250042 55000308 0000000077 AV:Pecivo",
                    "3 +", "5 +" }, Lines(f, "banka_import_0.kpc"));

                // a domestic account without a bank code gives no order; an amount over 200 000 keeps its cent
                Scan.Codes(f, Form1.Readers_USB, "SPD*1.0*ACCNOIBAN:2000145399*AM:100.00*X-VS:99", "SPD*1.0*ACC:CZ5855000000001265098001*AM:200000.01*X-VS:88");
                Assert.Equal(new[] { "OK", "OK" }, Scan.Grid(f).Select(r => r[1]));
                Assert.Equal(new[] { "2 000019-2000145399 20000001 " + day, "000000-1265098001 20000001 0000000088 55000000 0000000000 AV:", "3 +" },
                    Lines(f, "banka_import_0.kpc").Skip(2).Take(3));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void OwnAccountFailingModulo11IsRefusedAndIssuedInvoicesGiveNone()
        {
            // 2000145398 fails the modulo 11 account check that 2000145399 passes.
            Form1 f = StartWithAccount("19", "2000145398");
            try
            {
                TextBox nr = H.Get<TextBox>(f, "txtAccountNr");
                ErrorProvider err = H.Get<ErrorProvider>(f, "errorProvider1");
                // Calls the validation handler directly, as on leaving the box.
                H.Call(f, "txtAccountNr_Validating", nr, new System.ComponentModel.CancelEventArgs());
                Assert.Equal("Chybně zadané číslo účtu.", err.GetError(nr));
                Scan.Codes(f, Form1.Readers_USB, Scan.CodeA);
                // After a scan with that account, the message changes and no KPC file is written.
                Assert.Equal("Pravděpodobně jste zadali chybné číslo vašeho bankovního účtu.", err.GetError(nr));
                Assert.Empty(Files(f));

                nr.Text = "2000145399";
                // Switching to issued invoices unchecks the KPC option and disables its group, so
                // no order is written.
                H.Get<RadioButton>(f, "rbVydane").Checked = true;
                Assert.False(H.Get<CheckBox>(f, "chkMakeKPCFile").Checked);
                Assert.False(H.Get<GroupBox>(f, "groupBox3").Enabled);
                Scan.Codes(f, Form1.Readers_USB, Scan.CodeA);
                Assert.Empty(Files(f));
                H.Get<RadioButton>(f, "rbPrijate").Checked = true;
                Assert.True(H.Get<GroupBox>(f, "groupBox3").Enabled);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void FortyOneOrdersGoIntoTwoFiles()
        {
            Form1 f = StartWithAccount("", "2000145399");
            try
            {
                // GetKPCFromQRCode is fed a dictionary of code fields directly, building 41 orders
                // of 10.50 each.
                for (int i = 1; i <= 41; i++)
                {
                    var code = new Dictionary<string, string> { { "ACC", "CZ5855000000001265098001" }, { "AM", "10.50" }, { "X-VS", i.ToString() } };
                    H.Call(f, "GetKPCFromQRCode", code);
                }
                H.Dialogs(() => H.Call(f, "CreateKPCFiles", true));
                Assert.Equal(new[] { "banka_import_0.kpc", "banka_import_1.kpc" }, Files(f));
                string[] first = Lines(f, "banka_import_0.kpc"), second = Lines(f, "banka_import_1.kpc");
                // A file holds 40 orders plus five other lines (UHL1, 1, 2, 3, 5). The 41st order
                // starts a second file.
                Assert.Equal(40 + 5, first.Length);
                // 40 × 10.50 = 420.00 → 42000 hellers. The empty prefix is padded to 000000.
                Assert.StartsWith("2 000000-2000145399 42000 ", first[2]);
                // The second file's only order is VS 41, padded to 0000000041, with a group sum of
                // 1050.
                Assert.Equal("000000-1265098001 1050 0000000041 55000000 0000000000 AV:", second[3]);
                Assert.StartsWith("2 000000-2000145399 1050 ", second[2]);
            }
            finally { f.Close(); }
        }
    }
}
