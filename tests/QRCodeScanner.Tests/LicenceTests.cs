// The licence state (always the Start version behind the refusing licence stand-in), the
// version check, the news, the log viewer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QRCodeScanner.Tests
{
    /// <summary>
    /// The vendor server refuses every licence, so after any licence attempt the program is
    /// expected to stay in the Start version. The limit of two files is checked both at the scan
    /// and at the import.
    /// </summary>
    public class LicenceTests
    {
        /// <summary>
        /// The key repeats the IČ and year given in the JSON below and is used both as the list key
        /// and as the selected unit.
        /// </summary>
        const string Unit = "StwPh_12345679_2025";

        static Form1 StartPohodaUnit(bool pap = false) => H.Start(s =>
        {
            // The list is a JSON object with a single entry, keyed by Unit. The selected unit must
            // match that key for the form to find the company name that the import later asks
            // about.
            s.SeznamUcJednotek = "{\"" + Unit + "\":{\"company\":\"Alfa Účetní s.r.o.\",\"ico\":\"12345679\",\"year\":\"2025\",\"unitType\":\"ucetnictvi\"}}";
            s.SeznamUcJednotekVybrana = Unit;
            if (pap) s.TypFakturPapEl = "pap";
        });

        [Fact]
        public void TypedLicenceIsRefusedAtScanAndOnlyTwoCodesAreProcessedWithNumbersReplaced()
        {
            H.Servers();
            Form1 f = StartPohodaUnit(pap: true);
            try
            {
                Assert.Equal("START", H.Get<Label>(f, "lblLicenseType").Text);
                Assert.Equal("QRCodeScanner", f.Text);
                // The licence is only typed in, not saved. The scan is where it gets checked, as
                // the log assertion below shows.
                H.Get<TextBox>(f, "txtLicNumber").Text = "QRS-2025-0042";
                H.Get<TextBox>(f, "txtLicOwner").Text = "Jan Novák";
                string codes = H.Get<string>(f, "TXTFilesFolderFromQR");
                for (int i = 1; i <= 3; i++)
                    File.WriteAllText(Path.Combine(codes, "kod" + i + ".txt"), "SID*1.0*ID:FV202500" + i + "*DD:20250115*AM:1210.00*TB0:1000.00*T0:210.00*VS:202500" + i + "*INI:05688230*INR:12345679*DT:20250129*MSG:Pecivo");

                List<string> boxes = H.Dialogs(() => H.Call(f, "button1_Click", null, EventArgs.Empty));

                Assert.Contains(boxes, b => b.Contains("Start verze umožňuje zpracovat pouze 2 soubory"));
                // The refusal from the licence server is logged together with the typed number.
                Assert.Contains("Licence QRS-2025-0042 odmitnuta: Licence nebyla nalezena.", H.Log());
                Assert.Equal("START", H.Get<Label>(f, "lblLicenseType").Text);
                string[] xml = Directory.GetFiles(H.Get<string>(f, "XMLFilesFolder")).Select(File.ReadAllText).ToArray();
                // Only two of the three codes become XML documents.
                Assert.Equal(2, xml.Length);
                Assert.All(xml, x => Assert.Contains("Skutecne cislo faktury: FV202500", x));
                // 2025001 has seven digits, so a nine-digit symVar shows the variable symbol was
                // replaced. The note "Skutecne cislo faktury" keeps the real invoice number in the
                // text.
                Assert.All(xml, x => Assert.Matches(@"<inv:symVar>\d{9}</inv:symVar>", x));
            }
            finally { f.Close(); }
        }

        [Fact]
        public void ImportInStartVersionDeletesAllButTwoDocumentsBeforeAsking()
        {
            H.Servers();
            Form1 f = StartPohodaUnit();
            try
            {
                string docs = H.Get<string>(f, "XMLFilesFolder");
                for (int i = 1; i <= 3; i++)
                    File.WriteAllText(Path.Combine(docs, "Faktura_000" + i + ".xml"), "<dat:dataPack/>");

                // The confirmation is answered No, yet only two files remain. So the extra
                // documents are deleted before the question is asked, not as part of the import.
                List<string> boxes = H.Dialogs(() => H.Click(f, "btnImport"), DialogResult.No);

                Assert.Contains(boxes, b => b.Contains("Do Pohody budou naimportovány pouze dva soubory"));
                Assert.Contains(boxes, b => b.StartsWith("Opravdu chcete importovat faktury do účetní jednotky: Alfa Účetní s.r.o."));
                Assert.Equal(2, Directory.GetFiles(docs).Length);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void SavedLicenceIsRefusedKeptForNextStartAndDeleted()
        {
            H.Servers();
            Form1 f = H.Start();
            H.Get<TextBox>(f, "txtLicNumber").Text = "QRS-2025-0007";
            H.Get<TextBox>(f, "txtLicOwner").Text = "Pekárna Řehoř a.s.";
            List<string> boxes = H.Dialogs(() => H.Click(f, "btnUlozLicenci"));
            // Saving shows a single box, and the labels stay at START and dashes because the
            // server refuses the licence.
            Assert.Equal(new[] { "Licenci se nepodařilo ověřit, program běží ve Start verzi." }, boxes);
            Assert.Equal("START", H.Get<Label>(f, "lblLicenseType").Text);
            Assert.Equal("-----", H.Get<Label>(f, "lblLicNumber").Text);
            f.Close();

            // reset: false keeps the saved settings and folders, so this second start sees the
            // licence saved by the first window.
            Form1 g = H.Start(reset: false);
            try
            {
                Assert.Equal("QRS-2025-0007", H.Get<TextBox>(g, "txtLicNumber").Text);
                Assert.Equal("Pekárna Řehoř a.s.", H.Get<TextBox>(g, "txtLicOwner").Text);
                Assert.Equal("START", H.Get<Label>(g, "lblLicenseType").Text);
                Assert.Equal("QRCodeScanner", g.Text);
                Assert.True(H.Get<Button>(g, "btnOrderLicense").Visible);
                // Exactly two refusal lines are expected for this number: one from saving it and
                // one from the check when the program starts again.
                Assert.Equal(2, H.Log().Split('\n').Count(l => l.Contains("Licence QRS-2025-0007 odmitnuta: Licence nebyla nalezena.")));

                // Answering Yes to the delete question clears the text box and both stored
                // settings.
                H.Dialogs(() => H.Click(g, "btnDeleteLic"), DialogResult.Yes);
                Assert.Equal("", H.Get<TextBox>(g, "txtLicNumber").Text);
                Assert.Equal("", QRCodeScanner.Properties.Settings.Default.LicCislo);
                Assert.Equal("", QRCodeScanner.Properties.Settings.Default.LicVlastnik);
            }
            finally { g.Close(); }
        }

        [Fact]
        public void CheckVersionOffersNewerVersionOrSaysCurrent()
        {
            H.Servers();
            // Servers.exe sits in BinDir and reads vendor.json from its own folder on every
            // request, so rewriting this file changes its next answer. The finally block restores
            // the original contents.
            string data = Path.Combine(H.BinDir, "vendor.json");
            string original = File.ReadAllText(data);
            Form1 f = H.Start();
            try
            {
                Label lblVersion1 = H.Get<Label>(f, "lblVersion1");
                LinkLabel link = H.Get<LinkLabel>(f, "linkLabelVersion");
                Assert.Empty(H.Dialogs(() => H.Click(f, "btnCheckVersion")));
                Assert.Equal("K dispozici je nová verze 1.1.0. Stáhnete ji zde:", lblVersion1.Text);
                Assert.True(link.Visible);
                Assert.StartsWith("http://www.invoice-scanner.example/download/QRCodeScanner_1.1.0", link.Text);
                Assert.Equal(link.Text, link.Links[0].LinkData);
                Assert.Equal("Oprava importu do Money S3, rychlejší čtení QR kódů.", H.Get<Label>(f, "lblPopis").Text);
                // Answering No to the "quit and download" question must leave the form open.
                List<string> boxes = H.Dialogs(() => H.Call(f, "linkLabelVersion_LinkClicked", link, new LinkLabelLinkClickedEventArgs(link.Links[0])), DialogResult.No);
                Assert.Equal(new[] { "Chcete ukončit tento program a stáhnout novou verzi?" }, boxes);
                Assert.False(f.IsDisposed);

                Version v = Assembly.GetEntryAssembly().GetName().Version;
                // The vendor's version is set to the running assembly's Major.Minor.Build, so the
                // check finds no newer version. The Replace only works if the file contains
                // exactly "\"Cislo\": \"1.1.0\"".
                File.WriteAllText(data, original.Replace("\"Cislo\": \"1.1.0\"", "\"Cislo\": \"" + v.Major + "." + v.Minor + "." + v.Build + "\""));
                Assert.Empty(H.Dialogs(() => H.Click(f, "btnCheckVersion")));
                Assert.Equal("Vaše verze je aktuální.", lblVersion1.Text);
                Assert.False(link.Visible);
            }
            finally { File.WriteAllText(data, original); f.Close(); }
        }

        [Fact]
        public void NewsFromVendorWebAppearInLinkLabel1()
        {
            H.Servers();
            // Start's reset only deletes subfolders, so an info.json left in AppData by an earlier
            // start is removed here by hand.
            File.Delete(Path.Combine(H.AppData, "info.json"));
            Form1 f = H.Start();
            try
            {
                LinkLabel news = H.Get<LinkLabel>(f, "linkLabel1");
                // The loop waits up to 30 seconds for lblNews to show and pumps messages meanwhile
                // so the form can update. If time runs out, the assertions below fail.
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!H.Get<Label>(f, "lblNews").Visible && DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal("Nová verze 1.1.0 čte QR kódy rychleji. Více na našem webu.", news.Text);
                Assert.Equal("http://www.invoice-scanner.example/novinky/", news.Links[0].LinkData);
                // The link covers only the "na našem webu" part of the text, located by the link's
                // Start and Length.
                Assert.Equal("na našem webu", news.Text.Substring(news.Links[0].Start, news.Links[0].Length));
                Assert.Equal(System.Drawing.Color.LightYellow, news.BackColor);
            }
            finally { f.Close(); }
        }

        [Fact]
        public void LogViewerShowsTodaysLogAfterThePasswordAndRefusesAWrongOne()
        {
            Form1 f = H.Start();
            try
            {
                List<string> boxes = null;
                // With the accepted password, no message box appears and the log viewer opens.
                string shown = Logs(f, "<LOG_ACCESS_PASSWORD>", out boxes);
                Assert.Empty(boxes);
                // The viewer starts with today's date in yyyy-MM-dd form and shows the program's
                // log lines.
                Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), shown);
                Assert.Contains("konec aktivni tlacitko", shown);

                // With a wrong password, the viewer never opens, so Logs returns null and the only
                // box is the refusal.
                Assert.Null(Logs(f, "heslo", out boxes));
                Assert.Equal(new[] { "Zadali jste špatné heslo" }, boxes);
            }
            finally { f.Close(); }
        }

        /// <summary>Clicks btnLogs, types the password into the prompt; returns the text of the log viewer if it opens.</summary>
        static string Logs(Form1 f, string password, out List<string> boxes)
        {
            string shown = null;
            // This second timer works alongside the one inside H.Dialogs. It answers the password
            // prompt, which it finds by caption, and reads and closes the log viewer, while
            // Dialogs closes the message boxes.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Text == "Zadání hesla")
                    {
                        // The prompt must hold exactly one TextBox, or Single throws. Setting
                        // DialogResult closes the modal prompt with OK.
                        form.Controls.OfType<TextBox>().Single().Text = password;
                        form.DialogResult = DialogResult.OK;
                    }
                    else if (form is logForm log && log.Visible)
                    {
                        shown = log.txtLog.Text;
                        log.Close();
                    }
                }
            };
            timer.Start();
            try { boxes = H.Dialogs(() => H.Click(f, "btnLogs")); }
            finally { timer.Stop(); timer.Dispose(); }
            // The result stays null unless a visible log viewer appeared while the timer was
            // running.
            return shown;
        }
    }
}
