/*
 * Imports the invoice files waiting in XMLFilesFolder into the target that SelectedApp names. It
 * runs a license check first, then asks for a Yes/No confirmation, and leaves results in
 * XMLFilesFolderRes, usually one file per invoice. The APP_POHODA branch hands the whole folder to
 * an external run driven by an INI file. APP_FLEXIBEE PUTs each file as XML over REST, and
 * APP_IDOKLAD maps each file to an invoice object and creates it through IdokladSdk or, for
 * proformas, through a hand-built JSON POST. APP_MONEYS3 merges all files into one request file
 * and matches the response back to each file by GUID. Each confirmed branch first empties
 * XMLFilesFolderRes, and source files are removed after processing unless testLicense is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using NLog;
using IdokladSdk;
using IdokladSdk.ApiModels;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using ClosedXML.Excel;
using Spire.Barcode;
using static QRCodeScanner.Program;
using Newtonsoft.Json;
using System.Data;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Click handler that drives the whole import. It checks the license, decides whether
        /// sources are deleted, and then runs exactly one branch chosen by SelectedApp. If
        /// SelectedApp matches none of the four constants, nothing beyond the license step happens.
        /// Each branch confirms with the user before touching XMLFilesFolderRes. Only the
        /// APP_FLEXIBEE and APP_IDOKLAD branches step through files one by one with a timer around
        /// the loop. The APP_POHODA and APP_MONEYS3 branches each start one external run for the
        /// whole batch.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            logger.Info("Import faktur do Pohody");

            // The result is stored in the shared field validLisence, so other code on the form
            // sees the outcome of this check as well. The license number and owner are read
            // straight from the two text boxes at click time.
            validLisence = isLicenseValid(txtLicNumber.Text, txtLicOwner.Text, false);
            if (!validLisence)
            {
                // Start-version path. The warning is shown and files are trimmed before any target
                // or confirmation is considered, so answering No later does not bring the removed
                // files back.
                MessageBox.Show("Není zadaná platná licence, program pracuje v režimu Start verze. Do Pohody budou naimportovány pouze dva soubory. Pro zpracování více souborů si prosím zakupte ostrou licenci.", "Start verze", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // All files in XMLFilesFolder are listed, not only *.xml. Indexes 0 and 1 are kept
                // and every later entry is deleted. For example, with five files listed, entries
                // 2, 3 and 4 are removed. Which two survive depends on the order
                // Directory.GetFiles returns, which the framework does not guarantee to be sorted.
                string[] files2 = Directory.GetFiles(XMLFilesFolder);
                for (int i = 0; i < files2.Length; i++)
                {
                    if (i > 1)
                    {
                        File.Delete(files2[i]);
                    }
                }
            }
            // Controls whether source files are removed after they are processed. It is true by
            // default and false only when testLicense is set, so a test run can be repeated on the
            // same inputs. Each branch applies it in its own way.
            bool bdeleteSourceAfterProcess = true;
            if (testLicense)
            {
                bdeleteSourceAfterProcess = false;
            }
            // APP_POHODA branch. The batch is handed to an external run through an INI file rather
            // than processed file by file here.
            if (SelectedApp == APP_POHODA)
            {

                // The combo key is passed into the INI as the target unit. The display text is
                // used only in the confirmation question.
                string sCislo = GetSelectedComboKey(cmbUcetniJednotky);
                string sNazev = GetSelectedComboText(cmbUcetniJednotky);

                // Only Yes continues. No logs and returns. With YesNo buttons no other result can
                // come back, so nothing else is handled.
                DialogResult result = MessageBox.Show("Opravdu chcete importovat faktury do účetní jednotky: " + sNazev + " ?", "Potvrzení importu faktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The HourGlass object is disposed when the using block ends, including when
                    // an exception leaves it.
                    using (QRCodeScanner.Form1.HourGlass x = new QRCodeScanner.Form1.HourGlass())
                    {
                        logger.Info("Import faktur do Pohody potvrzen");

                        // Results from earlier runs are wiped before the new run, so
                        // XMLFilesFolderRes holds only this import's output afterwards.
                        foreach (string file in Directory.GetFiles(XMLFilesFolderRes))
                        {
                            File.Delete(file);
                        }

                        // Builds the INI from the source and result folders, the unit key and the
                        // file name pohoda_xml.ini, and returns its path for the next call. The
                        // deletion flag is passed in rather than applied here, so in this branch
                        // the sources are not deleted by this method.
                        string INIfile = udelejINI("", "", XMLFilesFolder, XMLFilesFolderRes, sCislo, "pohoda_xml.ini", bdeleteSourceAfterProcess);

                        // A fixed range of 0 to 2 is used because the whole batch is one external
                        // call, not one step per file.
                        progressBar1.Minimum = 0;
                        progressBar1.Maximum = 2;
                        progressBar1.Step = 1;
                        progressBar1.Value = 0;

                        setActionStatus("Importuji faktury do Pohody do účetní jednotky " + sCislo + "...");

                        // The user name and password come straight from the text boxes together
                        // with the INI path. No return value is checked here, so "Hotovo" is shown
                        // whatever the external run did.
                        SpustPohoduXML(txtJmeno.Text, txtHeslo.Text, INIfile);

                        setActionStatus("Hotovo", true);
                    }
                }
                else if (result == DialogResult.No)
                {
                    logger.Info("Import faktur do Pohody odmitnut");
                    return;
                }
            }
            else if (SelectedApp == APP_FLEXIBEE)
            {
                // Same pair of combo reads as the APP_POHODA branch. The key becomes the company
                // segment of every REST path below.
                string sCislo = GetSelectedComboKey(cmbFBUcetniJednotky);
                string sNazev = GetSelectedComboText(cmbFBUcetniJednotky);

                DialogResult result = MessageBox.Show("Opravdu chcete importovat faktury do účetní jednotky: " + sNazev + " ?", "Potvrzení importu faktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    using (QRCodeScanner.Form1.HourGlass x = new QRCodeScanner.Form1.HourGlass())
                    {
                        logger.Info("Import faktur do FB potvrzen");

                        foreach (string file in Directory.GetFiles(XMLFilesFolderRes))
                        {
                            File.Delete(file);
                        }

                        // The source folder is scanned twice, once to size the progress bar and
                        // once for the loop, both with the *.xml filter.
                        DirectoryInfo di = new DirectoryInfo(XMLFilesFolder);

                        progressBar1.Minimum = 0;
                        // The maximum is the number of XML files plus one. For example, three
                        // files give a range of 0 to 4.
                        progressBar1.Maximum = di.GetFiles("*.xml").Length + 1;
                        progressBar1.Step = 1;
                        progressBar1.Value = 0;

                        // The radio buttons pick the endpoint suffix for both the type setup and
                        // the per-file PUTs. If neither button is checked, the suffix stays empty
                        // and requests go to "c/" plus the company key alone.
                        string typfaktury = "";
                        if (rbPrijate.Checked)
                        {
                            typfaktury = "/faktura-prijata.xml";
                        }
                        else if (rbVydane.Checked)
                        {
                            typfaktury = "/faktura-vydana.xml";
                        }

                        //vytvorime typy faktur
                        var fbclient2 = new RestClient(txtFBServer.Text);

                        // One client with HTTP basic credentials from the text boxes is reused for
                        // the type-setup request and for every file request.
                        fbclient2.Authenticator = new HttpBasicAuthenticator(txtFBUser.Text, txtFBPass.Text);
                        // This sets the TLS version for the whole process, not just this client.
                        // It must happen before the first Execute below.
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                        // The winstrom envelope is opened with atomic="false", and the records for
                        // the chosen direction are appended below.
                        var typRequest2 = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                                        "                                        <winstrom version=\"1.0\"  atomic=\"false\">";

                        if (rbPrijate.Checked)
                        {
                            // Received direction. Four document types with codes FAKTURA, ODD, ZDD
                            // and ZÁLOHA are defined in module FAP. Only ZÁLOHA has ucetni false,
                            // and it points at its own number series while the other three share
                            // code:FAKTURA.
                            typRequest2 += "\r\n" +
                                       "                                       <typ-faktury-prijate create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:FAKTURA</id>\r\n" +
                                       "                                        <kod>FAKTURA</kod>\r\n" +
                                       "                                        <nazev>Faktura - daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAP</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Standardní faktura\">typDokladu.faktura</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaVydej showAs=\"FAKTURA: Přijatá faktura\">code:FAKTURA</radaVydej>\r\n" +
                                       "                                      </typ-faktury-prijate>\r\n" +
                                       "                                      <typ-faktury-prijate create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ODD</id>\r\n" +
                                       "                                        <kod>ODD</kod>\r\n" +
                                       "                                        <nazev>Dobropis/Opravný daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAP</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Dobropis/opravný daň. d.\">typDokladu.dobropis</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaVydej showAs=\"FAKTURA: Přijatá faktura\">code:FAKTURA</radaVydej>\r\n" +
                                       "                                      </typ-faktury-prijate>\r\n" +
                                       "                                      <typ-faktury-prijate create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ZDD</id>\r\n" +
                                       "                                        <kod>ZDD</kod>\r\n" +
                                       "                                        <nazev>Zálohový daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAP</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Zálohový daňový doklad\">typDokladu.zdd</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaVydej showAs=\"FAKTURA: Přijatá faktura\">code:FAKTURA</radaVydej>\r\n" +
                                       "                                      </typ-faktury-prijate>\r\n" +
                                       "                                      <typ-faktury-prijate create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ZÁLOHA</id>\r\n" +
                                       "                                        <kod>ZÁLOHA</kod>\r\n" +
                                       "                                        <nazev>Zálohová faktura</nazev>\r\n" +
                                       "                                        <modul>FAP</modul>\r\n" +
                                       "                                        <ucetni>false</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Zálohová faktura\">typDokladu.zalohFaktura</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaVydej showAs=\"ZÁLOHA-PF: Záloha\">code:ZÁLOHA-PF</radaVydej>\r\n" +
                                       "                                      </typ-faktury-prijate>\r\n";
                        }
                        else if (rbVydane.Checked)
                        {
                            // Issued direction. It mirrors the received block with module FAV and
                            // radaPrijem instead of radaVydej. ZÁLOHA again has ucetni false, and
                            // the other three use code:FAKTURA-STANDARD.
                            typRequest2 += "\r\n" +
                                       "                                       <typ-faktury-vydane create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:FAKTURA</id>\r\n" +
                                       "                                        <kod>FAKTURA</kod>\r\n" +
                                       "                                        <nazev>Faktura - daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAV</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Standardní faktura\">typDokladu.faktura</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaPrijem showAs=\"FAKTURA - STANDARD: Standardní faktura\">code:FAKTURA-STANDARD</radaPrijem>\r\n" +
                                       "                                        </typ-faktury-vydane>\r\n" +
                                       "                                      <typ-faktury-vydane create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ODD</id>\r\n" +
                                       "                                        <kod>ODD</kod>\r\n" +
                                       "                                        <nazev>Dobropis/Opravný daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAV</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Dobropis/opravný daň. d.\">typDokladu.dobropis</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaPrijem showAs=\"FAKTURA - STANDARD: Standardní faktura\">code:FAKTURA-STANDARD</radaPrijem>\r\n" +
                                       "                                      </typ-faktury-vydane>\r\n" +
                                       "                                      <typ-faktury-vydane create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ZDD</id>\r\n" +
                                       "                                        <kod>ZDD</kod>\r\n" +
                                       "                                        <nazev>Zálohový daňový doklad</nazev>\r\n" +
                                       "                                        <modul>FAV</modul>\r\n" +
                                       "                                        <ucetni>true</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Zálohový daňový doklad\">typDokladu.zdd</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaPrijem showAs=\"FAKTURA - STANDARD: Standardní faktura\">code:FAKTURA-STANDARD</radaPrijem>\r\n" +
                                       "                                      </typ-faktury-vydane>\r\n" +
                                       "                                      <typ-faktury-vydane create=\"ok\" update=\"ignore\">\r\n" +
                                       "                                        <id>code:ZÁLOHA</id>\r\n" +
                                       "                                        <kod>ZÁLOHA</kod>\r\n" +
                                       "                                        <nazev>Záloha - není daňový doklad !</nazev>\r\n" +
                                       "                                        <modul>FAV</modul>\r\n" +
                                       "                                        <ucetni>false</ucetni>\r\n" +
                                       "                                        <typDoklK showAs=\"Zálohová faktura\">typDokladu.zalohFaktura</typDoklK>\r\n" +
                                       "                                        <!-- Dokladová řada (objekt) - max. délka: 20 -->\r\n" +
                                       "                                        <radaPrijem showAs=\"ZÁLOHA: Zálohová faktura\">code:ZÁLOHA</radaPrijem>\r\n" +
                                       "                                      </typ-faktury-vydane>\r\n";
                        }
                        // The envelope is closed once. If neither radio button was checked, it
                        // goes out with no records inside.
                        typRequest2 += "</winstrom>";



                        // The response of this PUT is not read. The per-file loop below runs
                        // whatever this step returned, and only an exception thrown by the call
                        // itself is logged.
                        try
                        {
                            // Example: with key firma1 and the received radio checked, the path is
                            // "c/firma1/faktura-prijata.xml" relative to the server URL.
                            var request22 = new RestRequest($"c/" + sCislo + typfaktury, Method.PUT);
                            request22.AddParameter("application/xml", typRequest2, ParameterType.RequestBody);
                            fbclient2.Execute(request22);
                        }
                        catch (Exception ex)
                        {
                            logger.Error("import do ciselniku faktur do FB se nezdarilo. Chyba: " + ex.Message);
                        }

                        // The timer brackets only the file loop, not the type setup above.
                        StartTimer();
                        foreach (FileInfo file in di.GetFiles("*.xml"))
                        {
                            // The status line names each file before its request, so a hang shows
                            // which file was being sent.
                            setActionStatus("Importuji soubor " + file.Name + "...");

                            try
                            {
                                // Each source file is wrapped in its own envelope. The file must
                                // therefore hold only the inner records, with no XML declaration
                                // and no winstrom root of its own, or the combined body would
                                // contain a second declaration or root.
                                string strRequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                                        "                                        <winstrom version=\"1.0\"  atomic=\"false\">\r\n";
                                strRequest += File.ReadAllText(file.FullName);
                                strRequest += "</winstrom>";

                                // Same endpoint and method as the type setup, one request per
                                // file.
                                var request = new RestRequest($"c/" + sCislo + typfaktury, Method.PUT);
                                request.AddParameter("application/xml", strRequest, ParameterType.RequestBody);
                                var response = fbclient2.Execute(request);

                                // Any non-empty body is saved verbatim under the source file's
                                // name, whether it reports success or a server-side error. Only an
                                // empty body is treated as a transport failure.
                                if (!String.IsNullOrEmpty(response.Content))
                                {  //pokud response neobsahuje response je to chyba, napr. 500 internal error. A jine chyby}
                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), response.Content);
                                }
                                else
                                {
                                    logger.Error("import souboru " + file.FullName + " do FB se nezdarilo. Chyba: " + response.ErrorMessage);

                                    // A synthesized result in the same winstrom shape with success
                                    // false, so every processed file still leaves a result file.
                                    // The RestSharp error message is inserted as text.
                                    var errorResponse = "<winstrom version=\"1.0\">\r\n" +
                                                        "                                                        <success>false</success>\r\n" +
                                                        "                                                        <message>" + response.ErrorMessage + "</message>\r\n" +
                                                        "                                                      </winstrom>";

                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), errorResponse);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions from reading the file or building the request end up
                                // here and are recorded the same way as an empty response.
                                logger.Error("import souboru " + file.FullName + " do FB se nezdarilo. Chyba: " + ex.Message);

                                var errorResponse = "<winstrom version=\"1.0\">\r\n" +
                                                        "                                                        <success>false</success>\r\n" +
                                                        "                                                        <message>" + ex.Message + "</message>\r\n" +
                                                        "                                                      </winstrom>";

                                File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), errorResponse);
                            }

                            // Deletion depends only on the flag, not on whether the import
                            // succeeded. After a failure, the result file is then the only trace
                            // of that invoice.
                            if (bdeleteSourceAfterProcess)
                            {
                                try
                                {
                                    File.Delete(file.FullName);
                                }
                                catch (Exception ex)
                                {
                                    // A failed delete is logged but does not stop the loop, so a
                                    // locked file stays behind and would be sent again on the next
                                    // run.
                                    logger.Error("soubor  " + file.FullName + " se nepodarilo smazat. Chyba: " + ex.Message);
                                }
                            }

                        }
                        StopTimer("import done");

                        StopTimer("import done");
                        // The final status is set after the loop, even when some files failed.
                        setActionStatus("Hotovo", true);
                    }
                }
                else if (result == DialogResult.No)
                {
                    logger.Info("Import faktur do FB odmitnut");
                    return;
                }
            }
            else if (SelectedApp == APP_IDOKLAD)
            {
                // GetIdokladAPI(true) fills the shared field IDOKapiExplorer. If it returns null,
                // the handler ends without a dialog and without touching any folder.
                IDOKapiExplorer = GetIdokladAPI(true);
                if (IDOKapiExplorer != null)
                {
                    // The confirmation names the agenda text, not a combo value as in the other
                    // branches.
                    DialogResult result = MessageBox.Show("Opravdu chcete importovat faktury do agendy: " + txtIDOKAgenda.Text + " ?", "Potvrzení importu faktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {

                        using (QRCodeScanner.Form1.HourGlass x = new QRCodeScanner.Form1.HourGlass())
                        {
                            logger.Info("Import faktur do IDOK potvrzen");
                            // The result folder is cleared before processing, as in the other
                            // branches.
                            foreach (string file in Directory.GetFiles(XMLFilesFolderRes))
                                File.Delete(file);

                            DirectoryInfo di = new DirectoryInfo(XMLFilesFolder);

                            progressBar1.Minimum = 0;
                            // The progress bar is sized the same way as in APP_FLEXIBEE, with the
                            // XML file count plus one.
                            progressBar1.Maximum = di.GetFiles("*.xml").Length + 1;
                            progressBar1.Step = 1;
                            progressBar1.Value = 0;

                            StartTimer();
                            // Each file is handled in its own try, so one bad file writes an error
                            // result and the loop moves on to the next.
                            foreach (FileInfo file in di.GetFiles("*.xml"))
                            {
                                try
                                {
                                    setActionStatus("Importuji soubor " + file.Name + "...");

                                    // Each source file is a complete XML document. All fields are
                                    // read as child elements of its root.
                                    var xElement = XDocument.Load(file.FullName).Root;

                                    // The cast of a missing element gives null. A missing address
                                    // element, however, makes the next Element call throw, and the
                                    // catch below records that file as failed.
                                    string sAdID = (string)xElement.Element("address").Element("Id");

                                    // Holds the remote id of the created invoice. It is needed for
                                    // the attachment upload.
                                    int iInvID = 0;

                                    // Without an address id nothing is sent and no result file is
                                    // written; only a log entry appears. The source file is still
                                    // deleted below if the flag is set.
                                    if (!String.IsNullOrEmpty(sAdID))
                                    {
                                        int nAdId = 0;
                                        // A non-numeric id leaves nAdId at 0, and that 0 is then
                                        // sent as the supplier or purchaser id.
                                        int.TryParse(sAdID, out nAdId);

                                        // The invoiceType text selects one of six cases. A value
                                        // that matches none of the constants falls through all of
                                        // them and writes no result file.
                                        if ((string)xElement.Element("invoiceType") == IDOK_PRIJATE_FA)
                                        {
                                            // Received invoice. Fields are copied from like-named
                                            // elements, and a missing element gives null.
                                            var invoice = new ReceivedInvoiceCreate();
                                            invoice.SupplierId = nAdId;
                                            invoice.Iban = (string)xElement.Element("Iban");
                                            invoice.Swift = (string)xElement.Element("Swift");
                                            // A date is set only when its element is present and
                                            // non-empty. The DateTime cast parses XML date format
                                            // and throws FormatException on other text, which the
                                            // outer catch records as failure.
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfIssue")))
                                            {
                                                invoice.DateOfIssue = (DateTime)xElement.Element("DateOfIssue");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfMaturity")))
                                            {
                                                invoice.DateOfMaturity = (DateTime)xElement.Element("DateOfMaturity");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfTaxing")))
                                            {
                                                invoice.DateOfTaxing = (DateTime)xElement.Element("DateOfTaxing");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfVatApplication")))
                                            {
                                                invoice.DateOfVatApplication = (DateTime)xElement.Element("DateOfVatApplication");
                                            }
                                            invoice.Description = (string)xElement.Element("Description");
                                            invoice.OrderNumber = (string)xElement.Element("OrderNumber"); //max 20 delka
                                            invoice.Note = (string)xElement.Element("Note");

                                            // A null value gives a null length, the comparison is
                                            // then false, and no Substring runs. A 25-character
                                            // value is cut to its first 20.
                                            if (invoice.OrderNumber?.Length > 20)
                                            {
                                                invoice.OrderNumber = invoice.OrderNumber.Substring(0, 20);
                                            }
                                            // The received document number is capped at 20
                                            // characters, like OrderNumber.
                                            invoice.ReceivedDocumentNumber = (string)xElement.Element("ReceivedDocumentNumber");
                                            if (invoice.ReceivedDocumentNumber?.Length > 20)
                                            {
                                                invoice.ReceivedDocumentNumber = invoice.ReceivedDocumentNumber.Substring(0, 20);
                                            }
                                            // The variable symbol is capped at 10. For example,
                                            // "123456789012" becomes "1234567890".
                                            invoice.VariableSymbol = (string)xElement.Element("VariableSymbol");
                                            if (invoice.VariableSymbol?.Length > 10)
                                            {
                                                invoice.VariableSymbol = invoice.VariableSymbol.Substring(0, 10);
                                            }

                                            // One line item is created per non-zero VAT band. The
                                            // decimal cast throws if the priceHigh element is
                                            // missing, so all four price elements must exist in
                                            // every received or issued file.
                                            ReceivedInvoiceItemCreate DPHhighItem = null;
                                            if ((decimal)xElement.Element("priceHigh") != 0)
                                            {
                                                DPHhighItem = new ReceivedInvoiceItemCreate();
                                                // The item name is "Sazba " followed by whatever the
                                                // helper returns for the rate, so the text depends
                                                // on that helper.
                                                DPHhighItem.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Higher);
                                                // The price type is decided from the band's sum
                                                // element and its price element together.
                                                DPHhighItem.PriceType = GetIDokladDPHType((string)xElement.Element("priceHighSum"), (string)xElement.Element("priceHigh"));
                                                DPHhighItem.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Higher;
                                                DPHhighItem.UnitPrice = (decimal)xElement.Element("priceHigh");
                                                // Every item has quantity 1, so its unit price is
                                                // the whole band amount.
                                                DPHhighItem.Amount = 1.0M;
                                            }

                                            ReceivedInvoiceItemCreate DPHlowItem = null;
                                            if ((decimal)xElement.Element("priceLow") != 0)
                                            {
                                                DPHlowItem = new ReceivedInvoiceItemCreate();
                                                DPHlowItem.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low);
                                                DPHlowItem.PriceType = GetIDokladDPHType((string)xElement.Element("priceLowSum"), (string)xElement.Element("priceLow"));
                                                DPHlowItem.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low;
                                                DPHlowItem.UnitPrice = (decimal)xElement.Element("priceLow");
                                                DPHlowItem.Amount = 1.0M;
                                            }

                                            ReceivedInvoiceItemCreate DPHlow2Item = null;
                                            if ((decimal)xElement.Element("price3") != 0)
                                            {
                                                DPHlow2Item = new ReceivedInvoiceItemCreate();
                                                DPHlow2Item.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low2);
                                                DPHlow2Item.PriceType = GetIDokladDPHType((string)xElement.Element("price3Sum"), (string)xElement.Element("price3"));
                                                DPHlow2Item.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low2;
                                                DPHlow2Item.UnitPrice = (decimal)xElement.Element("price3");
                                                DPHlow2Item.Amount = 1.0M;
                                            }

                                            ReceivedInvoiceItemCreate DPHNoneItem = null;
                                            // The zero-rate item is added when priceNone is
                                            // non-zero, or when no other band produced an item.
                                            // This ensures the invoice always carries at least one
                                            // item. With all four prices at 0, it gets a single
                                            // zero-rate item priced 0.
                                            if ((decimal)xElement.Element("priceNone") != 0 || (DPHhighItem == null && DPHlowItem == null && DPHlow2Item == null))
                                            {
                                                DPHNoneItem = new ReceivedInvoiceItemCreate();
                                                DPHNoneItem.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Zero);
                                                // Unlike the other bands, the zero-rate item is
                                                // fixed to WithVat and does not go through
                                                // GetIDokladDPHType.
                                                DPHNoneItem.PriceType = IdokladSdk.Enums.PriceTypeEnum.WithVat;
                                                DPHNoneItem.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Zero;
                                                DPHNoneItem.UnitPrice = (decimal)xElement.Element("priceNone");
                                                DPHNoneItem.Amount = 1.0M;
                                            }


                                            // Items are appended in the fixed order none, high,
                                            // low, low2. Each Concat wraps the previous sequence
                                            // rather than building a new array.
                                            invoice.ReceivedInvoiceItems = new ReceivedInvoiceItemCreate[] { };
                                            if (DPHNoneItem != null)
                                            {
                                                invoice.ReceivedInvoiceItems = invoice.ReceivedInvoiceItems.Concat(new[] { DPHNoneItem });
                                            }
                                            if (DPHhighItem != null)
                                            {
                                                invoice.ReceivedInvoiceItems = invoice.ReceivedInvoiceItems.Concat(new[] { DPHhighItem });
                                            }
                                            if (DPHlowItem != null)
                                            {
                                                invoice.ReceivedInvoiceItems = invoice.ReceivedInvoiceItems.Concat(new[] { DPHlowItem });
                                            }
                                            if (DPHlow2Item != null)
                                            {
                                                invoice.ReceivedInvoiceItems = invoice.ReceivedInvoiceItems.Concat(new[] { DPHlow2Item });
                                            }

                                            // Validate ReceivedInvoiceCreate
                                            List<ValidationMessage> messages;
                                            // Client-side validation from IdokladSdk runs before
                                            // any network call. On failure, the first message is
                                            // put into the result file.
                                            if (ApiValidator.ValidateObject(invoice, out messages))
                                            {
                                                // A returned Id of 0 is treated as "not created". A
                                                // non-zero Id is kept for the attachment upload.
                                                var receivedInvoice = IDOKapiExplorer.ReceivedInvoices.Create(invoice);
                                                if (receivedInvoice.Id != 0)
                                                {
                                                    iInvID = receivedInvoice.Id;
                                                    // The success document is left open so that an
                                                    // attachment error message can be appended before it
                                                    // is closed.
                                                    string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>true</success>\r\n" +
                                                            "                                                            <cislo>" + receivedInvoice.DocumentNumber + "</cislo>";
                                                    if (chkIDOKAttachment.Checked)
                                                    {
                                                        // The attachment is uploaded only when the checkbox
                                                        // is ticked. Its source is the attachment element's
                                                        // text, and the type segment "ReceivedInvoices" is
                                                        // passed as text.
                                                        string res = uploadIDokladAttachment(iInvID, (string)xElement.Element("attachment"), "ReceivedInvoices");
                                                        if (!res.ToLower().Equals(C_TRUE, StringComparison.OrdinalIgnoreCase))
                                                        {

                                                            // Any reply other than C_TRUE is parsed as JSON and
                                                            // reduced to Message plus ModelState.File[0]. If the
                                                            // reply is not JSON, the parse throws and the catch
                                                            // replaces this result with a failure, although the
                                                            // invoice was already created.
                                                            JObject outerJson = JObject.Parse(res);
                                                            vysledek += "<message>Chyba při nahrávání přílohy: " + outerJson?["Message"] + " " + outerJson?["ModelState"]?["File"]?[0] + "</message>";
                                                        }
                                                    }
                                                    vysledek +=  "</idoklad>";


                                                    // The result file takes the source file's name, so
                                                    // results pair one-to-one with inputs.
                                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                }
                                                else
                                                {
                                                    // The failure text quotes the already truncated
                                                    // received document number.
                                                    string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + invoice.ReceivedDocumentNumber + " nebyla vytvořena</message>\r\n" +
                                                            "                                                          </idoklad>";

                                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                }
                                            }
                                            else
                                            {
                                                // An invalid object is logged by file name, and
                                                // nothing is sent for it.
                                                logger.Error("Faktura " + file.Name + " neni validni");

                                                string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + invoice.ReceivedDocumentNumber + " nebyla vytvořena, data nejsou validní: " + messages[0].Message + "</message>\r\n" +
                                                            "                                                          </idoklad>";
                                                File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                            }
                                        }
                                        else if ((string)xElement.Element("invoiceType") == IDOK_VYDANE_FA)
                                        {
                                            // The raw document number is kept in this local for
                                            // the failure messages. The invoice field below gets
                                            // the truncated copy.
                                            var documentNumber = (string)xElement.Element("DocumentNumber");

                                            // Issued invoice. It differs from the received case in
                                            // taking a purchaser id and a document number, with no
                                            // VAT application date and no received document
                                            // number.
                                            var invoice2 = new IssuedInvoiceCreate();
                                            invoice2.PurchaserId = nAdId;
                                            invoice2.Iban = (string)xElement.Element("Iban");
                                            invoice2.Swift = (string)xElement.Element("Swift");
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfIssue")))
                                            {
                                                invoice2.DateOfIssue = (DateTime)xElement.Element("DateOfIssue");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfMaturity")))
                                            {
                                                invoice2.DateOfMaturity = (DateTime)xElement.Element("DateOfMaturity");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfTaxing")))
                                            {
                                                invoice2.DateOfTaxing = (DateTime)xElement.Element("DateOfTaxing");
                                            }
                                            invoice2.Description = (string)xElement.Element("Description");
                                            invoice2.Note = (string)xElement.Element("Note");

                                            invoice2.DocumentNumber = documentNumber;
                                            // The document number is capped at 10 characters. The
                                            // messages below still quote the untruncated local.
                                            if (invoice2.DocumentNumber?.Length > 10)
                                            {
                                                invoice2.DocumentNumber = invoice2.DocumentNumber.Substring(0, 10);
                                            }
                                            invoice2.OrderNumber = (string)xElement.Element("OrderNumber"); //max 20 delka
                                            if (invoice2.OrderNumber?.Length > 20)
                                            {
                                                invoice2.OrderNumber = invoice2.OrderNumber.Substring(0, 20);
                                            }
                                            invoice2.VariableSymbol = (string)xElement.Element("VariableSymbol");
                                            if (invoice2.VariableSymbol?.Length > 10)
                                            {
                                                invoice2.VariableSymbol = invoice2.VariableSymbol.Substring(0, 10);
                                            }

                                            // The item building matches the received case but uses
                                            // IssuedInvoiceItemWrite, with the same band order and
                                            // the same zero-rate rule.
                                            IssuedInvoiceItemWrite DPHhighItem2 = null;
                                            if ((decimal)xElement.Element("priceHigh") != 0)
                                            {
                                                DPHhighItem2 = new IssuedInvoiceItemWrite();
                                                DPHhighItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Higher);
                                                DPHhighItem2.PriceType = GetIDokladDPHType((string)xElement.Element("priceHighSum"), (string)xElement.Element("priceHigh"));
                                                DPHhighItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Higher;
                                                DPHhighItem2.UnitPrice = (decimal)xElement.Element("priceHigh");
                                                DPHhighItem2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHlowItem2 = null;
                                            if ((decimal)xElement.Element("priceLow") != 0)
                                            {
                                                DPHlowItem2 = new IssuedInvoiceItemWrite();
                                                DPHlowItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low);
                                                DPHlowItem2.PriceType = GetIDokladDPHType((string)xElement.Element("priceLowSum"), (string)xElement.Element("priceLow"));
                                                DPHlowItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low;
                                                DPHlowItem2.UnitPrice = (decimal)xElement.Element("priceLow");
                                                DPHlowItem2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHlow2Item2 = null;
                                            if ((decimal)xElement.Element("price3") != 0)
                                            {
                                                DPHlow2Item2 = new IssuedInvoiceItemWrite();
                                                DPHlow2Item2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low2);
                                                DPHlow2Item2.PriceType = GetIDokladDPHType((string)xElement.Element("price3Sum"), (string)xElement.Element("price3"));
                                                DPHlow2Item2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low2;
                                                DPHlow2Item2.UnitPrice = (decimal)xElement.Element("price3");
                                                DPHlow2Item2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHNoneItem2 = null;
                                            // At least one item is guaranteed, exactly as in the
                                            // received case.
                                            if ((decimal)xElement.Element("priceNone") != 0 || (DPHhighItem2 == null && DPHlowItem2 == null && DPHlow2Item2 == null))
                                            {
                                                DPHNoneItem2 = new IssuedInvoiceItemWrite();
                                                DPHNoneItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Zero);
                                                DPHNoneItem2.PriceType = IdokladSdk.Enums.PriceTypeEnum.WithVat;
                                                DPHNoneItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Zero;
                                                DPHNoneItem2.UnitPrice = (decimal)xElement.Element("priceNone");
                                                DPHNoneItem2.Amount = 1.0M;
                                            }


                                            invoice2.IssuedInvoiceItems = new IssuedInvoiceItemWrite[] { };
                                            if (DPHNoneItem2 != null)
                                            {
                                                invoice2.IssuedInvoiceItems = invoice2.IssuedInvoiceItems.Concat(new[] { DPHNoneItem2 });
                                            }
                                            if (DPHhighItem2 != null)
                                            {
                                                invoice2.IssuedInvoiceItems = invoice2.IssuedInvoiceItems.Concat(new[] { DPHhighItem2 });
                                            }
                                            if (DPHlowItem2 != null)
                                            {
                                                invoice2.IssuedInvoiceItems = invoice2.IssuedInvoiceItems.Concat(new[] { DPHlowItem2 });
                                            }
                                            if (DPHlow2Item2 != null)
                                            {
                                                invoice2.IssuedInvoiceItems = invoice2.IssuedInvoiceItems.Concat(new[] { DPHlow2Item2 });
                                            }

                                            List<ValidationMessage> messages2;
                                            // Validation runs before the SDK Create call, which
                                            // returns an invoice whose Id 0 means not created.
                                            if (ApiValidator.ValidateObject(invoice2, out messages2))
                                            {
                                                var issueInvoice = IDOKapiExplorer.IssuedInvoices.Create(invoice2);
                                                if (issueInvoice.Id != 0)
                                                {
                                                    iInvID = issueInvoice.Id;
                                                    string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>true</success>\r\n" +
                                                            "                                                            <cislo>" + issueInvoice.DocumentNumber + "</cislo>";

                                                    if (chkIDOKAttachment.Checked)
                                                    {
                                                        // The same attachment flow as for received invoices,
                                                        // with type segment "IssuedInvoices".
                                                        string res = uploadIDokladAttachment(iInvID, (string)xElement.Element("attachment"), "IssuedInvoices");
                                                        // The comparison with C_TRUE ignores case.
                                                        if (!res.Equals(C_TRUE, StringComparison.OrdinalIgnoreCase))
                                                        {

                                                            JObject outerJson = JObject.Parse(res);
                                                            vysledek += "<message>Chyba při nahrávání přílohy: " + outerJson?["Message"] + " " + outerJson?["ModelState"]?["File"]?[0] + "</message>";
                                                        }
                                                    }
                                                    vysledek += "</idoklad>";

                                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                }
                                                else
                                                {
                                                    // The failure text quotes documentNumber, which here
                                                    // is still the untruncated value read from the file.
                                                    string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + documentNumber + " nebyla vytvořena</message>\r\n" +
                                                            "                                                          </idoklad>";

                                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Faktura " + file.Name + " neni validni");

                                                string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + documentNumber + " nebyla vytvořena, data nejsou validní: " + messages2[0].Message + "</message>\r\n" +
                                                            "                                                          </idoklad>";

                                                File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                            }
                                        }
                                        else if ((string)xElement.Element("invoiceType") == IDOK_VYDANE_ZALFA)
                                        {
                                            // Issued proforma. The SDK object built below is used
                                            // only to validate the data. The actual create call is
                                            // a hand-built JSON POST further down.
                                            var documentNumber = (string)xElement.Element("DocumentNumber");

                                            // ProformaInvoiceCreate is filled with the same fields
                                            // as an issued invoice, so the validator checks the
                                            // same limits.
                                            var invoice2 = new ProformaInvoiceCreate();
                                            invoice2.PurchaserId = nAdId;
                                            invoice2.Iban = (string)xElement.Element("Iban");
                                            invoice2.Swift = (string)xElement.Element("Swift");
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfIssue")))
                                            {
                                                invoice2.DateOfIssue = (DateTime)xElement.Element("DateOfIssue");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfMaturity")))
                                            {
                                                invoice2.DateOfMaturity = (DateTime)xElement.Element("DateOfMaturity");
                                            }
                                            if (!String.IsNullOrEmpty((string)xElement.Element("DateOfTaxing")))
                                            {
                                                invoice2.DateOfTaxing = (DateTime)xElement.Element("DateOfTaxing");
                                            }
                                            invoice2.Description = (string)xElement.Element("Description");
                                            invoice2.Note = (string)xElement.Element("Note");

                                            invoice2.DocumentNumber = documentNumber;
                                            if (invoice2.DocumentNumber?.Length > 10)
                                            {
                                                invoice2.DocumentNumber = invoice2.DocumentNumber.Substring(0, 10);
                                            }
                                            invoice2.OrderNumber = (string)xElement.Element("OrderNumber"); //max 20 delka
                                            if (invoice2.OrderNumber?.Length > 20)
                                            {
                                                invoice2.OrderNumber = invoice2.OrderNumber.Substring(0, 20);
                                            }
                                            invoice2.VariableSymbol = (string)xElement.Element("VariableSymbol");
                                            if (invoice2.VariableSymbol?.Length > 10)
                                            {
                                                invoice2.VariableSymbol = invoice2.VariableSymbol.Substring(0, 10);
                                            }

                                            IssuedInvoiceItemWrite DPHhighItem2 = null;
                                            if ((decimal)xElement.Element("priceHigh") != 0)
                                            {
                                                DPHhighItem2 = new IssuedInvoiceItemWrite();
                                                DPHhighItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Higher);
                                                DPHhighItem2.PriceType = GetIDokladDPHType((string)xElement.Element("priceHighSum"), (string)xElement.Element("priceHigh"));
                                                DPHhighItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Higher;
                                                DPHhighItem2.UnitPrice = (decimal)xElement.Element("priceHigh");
                                                DPHhighItem2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHlowItem2 = null;
                                            if ((decimal)xElement.Element("priceLow") != 0)
                                            {
                                                DPHlowItem2 = new IssuedInvoiceItemWrite();
                                                DPHlowItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low);
                                                DPHlowItem2.PriceType = GetIDokladDPHType((string)xElement.Element("priceLowSum"), (string)xElement.Element("priceLow"));
                                                DPHlowItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low;
                                                DPHlowItem2.UnitPrice = (decimal)xElement.Element("priceLow");
                                                DPHlowItem2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHlow2Item2 = null;
                                            if ((decimal)xElement.Element("price3") != 0)
                                            {
                                                DPHlow2Item2 = new IssuedInvoiceItemWrite();
                                                DPHlow2Item2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low2);
                                                DPHlow2Item2.PriceType = GetIDokladDPHType((string)xElement.Element("price3Sum"), (string)xElement.Element("price3"));
                                                DPHlow2Item2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Low2;
                                                DPHlow2Item2.UnitPrice = (decimal)xElement.Element("price3");
                                                DPHlow2Item2.Amount = 1.0M;
                                            }

                                            IssuedInvoiceItemWrite DPHNoneItem2 = null;
                                            if ((decimal)xElement.Element("priceNone") != 0 || (DPHhighItem2 == null && DPHlowItem2 == null && DPHlow2Item2 == null))
                                            {
                                                DPHNoneItem2 = new IssuedInvoiceItemWrite();
                                                DPHNoneItem2.Name = "Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Zero);
                                                DPHNoneItem2.PriceType = IdokladSdk.Enums.PriceTypeEnum.WithVat;
                                                DPHNoneItem2.VatRateType = IdokladSdk.Enums.VatRateTypeEnum.Zero;
                                                DPHNoneItem2.UnitPrice = (decimal)xElement.Element("priceNone");
                                                DPHNoneItem2.Amount = 1.0M;
                                            }


                                            // The items are attached only so that validation sees
                                            // them. Whether each JSON item below appears is tied
                                            // to these same null checks.
                                            invoice2.ProformaInvoiceItems = new IssuedInvoiceItemWrite[] { };
                                            if (DPHNoneItem2 != null)
                                            {
                                                invoice2.ProformaInvoiceItems = invoice2.ProformaInvoiceItems.Concat(new[] { DPHNoneItem2 });
                                            }
                                            if (DPHhighItem2 != null)
                                            {
                                                invoice2.ProformaInvoiceItems = invoice2.ProformaInvoiceItems.Concat(new[] { DPHhighItem2 });
                                            }
                                            if (DPHlowItem2 != null)
                                            {
                                                invoice2.ProformaInvoiceItems = invoice2.ProformaInvoiceItems.Concat(new[] { DPHlowItem2 });
                                            }
                                            if (DPHlow2Item2 != null)
                                            {
                                                invoice2.ProformaInvoiceItems = invoice2.ProformaInvoiceItems.Concat(new[] { DPHlow2Item2 });
                                            }

                                            List<ValidationMessage> messages2;
                                            // Only a valid object leads to the JSON request. An
                                            // invalid one writes a failure result and sends
                                            // nothing.
                                            if (ApiValidator.ValidateObject(invoice2, out messages2))
                                            {
                                                // The JSON body is built by string concatenation,
                                                // field by field, from the source XML rather than
                                                // from the validated object.
                                                string invoice2json = "";
                                                invoice2json += "{";
                                                invoice2json += "\"PurchaserId\": " + nAdId + ",";
                                                // Text values are placed between quotes as read. A
                                                // missing element yields an empty string, so "Iban":
                                                // "" is sent.
                                                invoice2json += "\"Iban\": \"" + (string)xElement.Element("Iban") + "\",";
                                                invoice2json += "\"Swift\": \"" + (string)xElement.Element("Swift") + "\",";
                                                if (!String.IsNullOrEmpty((string)xElement.Element("DateOfIssue")))
                                                {
                                                    DateTime dateOfIssue = (DateTime)xElement.Element("DateOfIssue");
                                                    // SerializeObject on a DateTime with
                                                    // DateFormatString yields a quoted string in that
                                                    // pattern, with literal T and Z. A date is included
                                                    // only when its element is non-empty.
                                                    invoice2json += "\"DateOfIssue\": " + JsonConvert.SerializeObject(dateOfIssue, new JsonSerializerSettings { DateFormatString = "yyyy-MM-ddThh:mm:ssZ" }) + ",";
                                                }
                                                if (!String.IsNullOrEmpty((string)xElement.Element("DateOfMaturity")))
                                                {
                                                    DateTime dateOfMaturity = (DateTime)xElement.Element("DateOfMaturity");
                                                    invoice2json += "\"DateOfMaturity\": " + JsonConvert.SerializeObject(dateOfMaturity, new JsonSerializerSettings { DateFormatString = "yyyy-MM-ddThh:mm:ssZ" }) + ",";
                                                }
                                                if (!String.IsNullOrEmpty((string)xElement.Element("DateOfTaxing")))
                                                {
                                                    DateTime dateOfTaxing = (DateTime)xElement.Element("DateOfTaxing");
                                                    invoice2json += "\"DateOfTaxing\": " + JsonConvert.SerializeObject(dateOfTaxing, new JsonSerializerSettings { DateFormatString = "yyyy-MM-ddThh:mm:ssZ" }) + ",";
                                                }
                                                invoice2json += "\"Description\": \"" + (string)xElement.Element("Description") + "\",";
                                                invoice2json += "\"Note\": \"" + (string)xElement.Element("Note") + "\",";

                                                // documentNumber itself is truncated to 10 here.
                                                // From this point on, the success and failure
                                                // messages quote the shortened value.
                                                if (documentNumber?.Length > 10)
                                                {
                                                    documentNumber = documentNumber.Substring(0, 10);
                                                }
                                                invoice2json += "\"DocumentNumber\": \"" + documentNumber + "\",";
                                                // The same 20-character cap as the SDK path, applied
                                                // to a separate local.
                                                string orderNumber2 = (string)xElement.Element("OrderNumber"); //max 20 delka
                                                if (orderNumber2?.Length > 20)
                                                {
                                                    orderNumber2 = orderNumber2.Substring(0, 20);
                                                }
                                                invoice2json += "\"OrderNumber\": \"" + orderNumber2 + "\",";
                                                string variableSymbol2 = (string)xElement.Element("VariableSymbol");
                                                if (variableSymbol2?.Length > 10)
                                                {
                                                    variableSymbol2 = variableSymbol2.Substring(0, 10);
                                                }
                                                invoice2json += "\"VariableSymbol\": \"" + variableSymbol2 + "\",";
                                                // Each item object is written followed by a comma.
                                                // Items follow the band order none, high, low, low2.
                                                invoice2json += "\"ProformaInvoiceItems\": [";

                                                if (DPHNoneItem2 != null)
                                                {
                                                    invoice2json += "{";
                                                    invoice2json += "\"Amount\": 1.0,";
                                                    invoice2json += "\"Name\": \"Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Zero) + "\",";
                                                    // Enum values are sent as their integer values, not
                                                    // as names.
                                                    invoice2json += "\"VatRateType\": " + (int)IdokladSdk.Enums.VatRateTypeEnum.Zero + ",";
                                                    invoice2json += "\"PriceType\": " + (int)IdokladSdk.Enums.PriceTypeEnum.WithVat + ",";
                                                    // The price is copied unquoted as written in the
                                                    // source file, so the JSON number is exactly the XML
                                                    // text. For example, 1210.50 is sent as 1210.50.
                                                    invoice2json += "\"UnitPrice\": " + (string)xElement.Element("priceNone");
                                                    invoice2json += "},";
                                                }
                                                if (DPHhighItem2 != null)
                                                {
                                                    invoice2json += "{";
                                                    invoice2json += "\"Amount\": 1.0,";
                                                    invoice2json += "\"Name\": \"Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Higher) + "\",";
                                                    invoice2json += "\"VatRateType\": " + (int)IdokladSdk.Enums.VatRateTypeEnum.Higher + ",";
                                                    // The price type is computed again from the same sum
                                                    // and price elements that the validated item used.
                                                    invoice2json += "\"PriceType\": " + (int)GetIDokladDPHType((string)xElement.Element("priceHighSum"), (string)xElement.Element("priceHigh")) + ",";
                                                    invoice2json += "\"UnitPrice\": " + (string)xElement.Element("priceHigh");
                                                    invoice2json += "},";
                                                }
                                                if (DPHlowItem2 != null)
                                                {
                                                    invoice2json += "{";
                                                    invoice2json += "\"Amount\": 1.0,";
                                                    invoice2json += "\"Name\": \"Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low) + "\",";
                                                    invoice2json += "\"VatRateType\": " + (int)IdokladSdk.Enums.VatRateTypeEnum.Low + ",";
                                                    invoice2json += "\"PriceType\": " + (int)GetIDokladDPHType((string)xElement.Element("priceLowSum"), (string)xElement.Element("priceLow")) + ",";
                                                    invoice2json += "\"UnitPrice\": " + (string)xElement.Element("priceLow");
                                                    invoice2json += "},";
                                                }
                                                if (DPHlow2Item2 != null)
                                                {
                                                    invoice2json += "{";
                                                    invoice2json += "\"Amount\": 1.0,";
                                                    invoice2json += "\"Name\": \"Sazba " + GetIdokladSazbaDPH(IdokladSdk.Enums.VatRateTypeEnum.Low2) + "\",";
                                                    invoice2json += "\"VatRateType\": " + (int)IdokladSdk.Enums.VatRateTypeEnum.Low2 + ",";
                                                    invoice2json += "\"PriceType\": " + (int)GetIDokladDPHType((string)xElement.Element("price3Sum"), (string)xElement.Element("price3")) + ",";
                                                    invoice2json += "\"UnitPrice\": " + (string)xElement.Element("price3");
                                                    invoice2json += "},";
                                                }
                                                invoice2json += "]";
                                                invoice2json += "}";

                                                // API client
                                                var restClient2 = new RestClient(Properties.Settings.Default.IdokladURL);

                                                // The request path is relative to IdokladURL from
                                                // the application settings, not to the SDK client's
                                                // configuration.
                                                var request22 = new RestRequest("/developer/api/v2/ProformaInvoices/", Method.POST);
                                                request22.AddParameter("application/json", invoice2json, ParameterType.RequestBody);
                                                // The bearer token is read from IDOKapiContext at
                                                // the time of the call. The request therefore
                                                // depends on that context holding a current token.
                                                request22.AddHeader("Authorization", $"Bearer {IDOKapiContext.Token.AccessToken}");
                                                request22.AddHeader("Accept", "application/json");
                                                // The response is read synchronously. An empty body
                                                // falls to the generic failure branch below.
                                                var response = restClient2.Execute(request22);

                                                if (!String.IsNullOrEmpty(response.Content))
                                                {
                                                    // A non-empty body is parsed as JSON. A body that is
                                                    // not JSON throws, and the outer catch records the
                                                    // file as failed.
                                                    JObject outerJson = JObject.Parse(response.Content);
                                                    string invID = (string)outerJson?["Id"];

                                                    string invNumber = (string)outerJson?["DocumentNumber"];
                                                    // A present Id marks success. Its value is then cast
                                                    // to int for the attachment upload.
                                                    if (!String.IsNullOrEmpty(invID))
                                                    {

                                                        iInvID = (int)outerJson["Id"];
                                                        string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>true</success>\r\n" +
                                                            "                                                            <cislo>" + invNumber + "</cislo>";
                                                        if (chkIDOKAttachment.Checked)
                                                        {
                                                            // The attachment upload matches the other invoice
                                                            // kinds, with type segment "ProformaInvoices".
                                                            string res = uploadIDokladAttachment(iInvID, (string)xElement.Element("attachment"), "ProformaInvoices");
                                                            if (!res.Equals(C_TRUE, StringComparison.OrdinalIgnoreCase))
                                                            {

                                                                JObject outerJson2 = JObject.Parse(res);
                                                                vysledek += "<message>Chyba při nahrávání přílohy: " + outerJson2?["Message"] + " " + outerJson2?["ModelState"]?["File"]?[0] + "</message>";
                                                            }
                                                        }
                                                        vysledek += "</idoklad>";

                                                        File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                    }
                                                    else
                                                    {
                                                        // When the reply has no Id, its Message field is
                                                        // appended to the failure text.
                                                        string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Proforma faktura s číslem " + documentNumber + " nebyla vytvořena. " + outerJson["Message"] + "</message>\r\n" +
                                                            "                                                          </idoklad>";
                                                        File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                    }
                                                }
                                                else
                                                {
                                                    // An empty body gives a failure with no reason. This
                                                    // literal is written without line breaks, unlike the
                                                    // others.
                                                    var vysledek = @"<idoklad version=""1.0"">" + @"<success>false</success><message>Proforma faktura s číslem " + documentNumber + @" nebyla vytvořena.</message>" + @"</idoklad>";
                                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                                }
                                            }
                                            else
                                            {
                                                logger.Error("Faktura " + file.Name + " neni validni");

                                                string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + documentNumber + " nebyla vytvořena, data nejsou validní: " + messages2[0].Message + "</message>\r\n" +
                                                            "                                                          </idoklad>";

                                                File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                            }
                                        }
                                        else if ((string)xElement.Element("invoiceType") == IDOK_VYDANE_ODD || (string)xElement.Element("invoiceType") == IDOK_PRIJATE_ODD)
                                        {

                                            // Credit notes of either direction are not sent. The
                                            // result records them as not importable.
                                            string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + (string)xElement.Element("DocumentNumber") + " nebyla vytvořena. Jedná se o dobropis, a ten nelze importovat.</message>\r\n" +
                                                            "                                                          </idoklad>";

                                            File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);

                                        }
                                        else if ((string)xElement.Element("invoiceType") == IDOK_PRIJATE_ZALFA)
                                        {
                                            // Received proformas are likewise only answered with a
                                            // failure result and never sent.
                                            string vysledek = "<idoklad version=\"1.0\">\r\n" +
                                                            "                                                            <success>false</success>\r\n" +
                                                            "                                                            <message>Faktura s číslem " + (string)xElement.Element("DocumentNumber") + " nebyla vytvořena. Jedná se o přijatou zálohovou fakturu, a tu nelze importovat.</message>\r\n" +
                                                            "                                                          </idoklad>";

                                            File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), vysledek);
                                        }

                                    }
                                    else
                                    {
                                        // This log entry is the only outcome for a file with an
                                        // empty address id.
                                        logger.Error("ID adresy k faktuře " + file.Name + " neexistuje");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Parse errors, missing price elements, bad dates and SDK
                                    // exceptions all land here. The exception message becomes the
                                    // result file's message.
                                    logger.Error("import souboru " + file.FullName + " do iDOkladu se nezdarilo. Chyba: " + ex.Message);


                                    var response = "<idoklad version=\"1.0\">\r\n" +
                                                        "                                                        <success>false</success>\r\n" +
                                                        "                                                        <message>" + ex.Message + "</message>\r\n" +
                                                        "                                                      </idoklad>";

                                    File.WriteAllText(Path.Combine(XMLFilesFolderRes, file.Name), response);
                                }

                                // As in APP_FLEXIBEE, the flag alone decides deletion, whatever
                                // the outcome for this file.
                                if (bdeleteSourceAfterProcess)
                                {
                                    try
                                    {
                                        File.Delete(file.FullName);
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error("soubor  " + file.FullName + " se nepodarilo smazat. Chyba: " + ex.Message);
                                    }
                                }
                            }
                            StopTimer("import done");

                            StopTimer("import done");
                            // The completion status is set after the loop whatever the individual
                            // outcomes were.
                            setActionStatus("Hotovo", true);
                        }
                    }
                    else if (result == DialogResult.No)
                    {
                        logger.Info("Import faktur do FB odmitnut");
                        return;
                    }
                }
            }
            else if (SelectedApp == APP_MONEYS3)
            {
                // APP_MONEYS3 branch. The agenda name is shown in the dialog and status line. The
                // external run itself takes the extended agenda and year text boxes.
                string agendaNazev = txtMS3Agenda.Text;

                DialogResult result = MessageBox.Show("Opravdu chcete importovat faktury do agendy: " + agendaNazev + " ?", "Potvrzení importu faktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    using (QRCodeScanner.Form1.HourGlass hourGlass = new QRCodeScanner.Form1.HourGlass())
                    {
                        logger.Info("Import faktur do MS3 potvrzen");

                        // Earlier results are removed, as in the other branches.
                        foreach (string file in Directory.GetFiles(XMLFilesFolderRes))
                            File.Delete(file);

                        DirectoryInfo di = new DirectoryInfo(XMLFilesFolder);

                        progressBar1.Minimum = 0;
                        // A fixed range of 0 to 2 is used because, as in APP_POHODA, the batch
                        // goes out as one external run.
                        progressBar1.Maximum = 2;
                        progressBar1.Step = 1;
                        progressBar1.Value = 0;

                        setActionStatus("Importuji faktury do Money S3 do agendy " + agendaNazev + "...");

                        // Every source file is merged into this one MoneyData document. No request
                        // is sent per file.
                        string strRequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?><MoneyData>\r\n" +
                                        "                                        ";

                        // Separate buffers keep plain and _DPP records apart, so each set can get
                        // its own list wrapper.
                        string DataPRI = "";
                        string DataPRI_DPP = "";

                        //prmerujeme faktury
                        Dictionary<string, string> dctGuids = new Dictionary<string, string>();

                        // This loop has no try. A file that fails to parse throws out of the
                        // handler, and nothing is sent, although earlier files may already have
                        // been deleted.
                        foreach (FileInfo file in di.GetFiles("*.xml"))
                        {
                            string fileContent = File.ReadAllText(file.FullName);
                            // The file text is prefixed with an XML declaration before parsing, so
                            // each file must be a single element with no declaration of its own.
                            // The unmodified text is what gets merged.
                            XDocument xDocF = System.Xml.Linq.XDocument.Parse("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + fileContent);
                            string GUID = "";
                            // For received invoices, the first GUID element anywhere in the file
                            // is used. For issued invoices, the value of the first Doklad element
                            // is used. Neither checked leaves GUID empty.
                            if (rbPrijate.Checked)
                            {
                                if (xDocF.Root.Descendants("GUID") != null && xDocF.Root.Descendants("GUID").Count() > 0)
                                {
                                    GUID = (string)xDocF.Root.Descendants("GUID").First();
                                }
                            }
                            else if (rbVydane.Checked)
                            {
                                if (xDocF.Root.Descendants("Doklad") != null && xDocF.Root.Descendants("Doklad").Count() > 0)
                                {
                                    GUID = (string)xDocF.Root.Descendants("Doklad").First();
                                }

                            }
                            // XDocument.Element matches only the root element name. A file whose
                            // root is neither form is left out of the request, but its GUID is
                            // still recorded below.
                            if (xDocF.Element("FaktPrij") != null || xDocF.Element("FaktVyd") != null)
                            {
                                DataPRI += fileContent;
                            }
                            else if (xDocF.Element("FaktPrij_DPP") != null || xDocF.Element("FaktVyd_DPP") != null)
                            {
                                DataPRI_DPP += fileContent;
                            }

                            // A file without a GUID is still sent but never gets a result file.
                            // File names are unique within a folder, so Add cannot hit a duplicate
                            // key.
                            if (!String.IsNullOrEmpty(GUID))
                            {
                                dctGuids.Add(file.Name, GUID);
                            }

                            // Sources are deleted during collection, before the request is sent.
                            // Their content is already held in memory at this point.
                            if (bdeleteSourceAfterProcess)
                            {
                                try
                                {
                                    File.Delete(file.FullName);
                                }
                                catch (Exception ex)
                                {
                                    logger.Error("soubor  " + file.FullName + " se nepodarilo smazat. Chyba: " + ex.Message);
                                }
                            }
                        }

                        // The wrapper follows the radio button, not each file's root name, so all
                        // records go into one list of the selected direction.
                        if (!String.IsNullOrEmpty(DataPRI))
                        {
                            if (rbVydane.Checked)
                            {
                                strRequest += "<SeznamFaktVyd>" + DataPRI + "</SeznamFaktVyd>";
                            }
                            else if (rbPrijate.Checked)
                            {
                                strRequest += "<SeznamFaktPrij>" + DataPRI + "</SeznamFaktPrij>";
                            }

                        }

                        // _DPP records get their own list element after the plain list.
                        if (!String.IsNullOrEmpty(DataPRI_DPP))
                        {
                            if (rbVydane.Checked)
                            {
                                strRequest += "<SeznamFaktVyd_DPP>" + DataPRI_DPP + "</SeznamFaktVyd_DPP>";
                            }
                            else if (rbPrijate.Checked)
                            {
                                strRequest += "<SeznamFaktPrij_DPP>" + DataPRI_DPP + "</SeznamFaktPrij_DPP>";
                            }
                        }
                        strRequest += "</MoneyData>";

                        // The merged request is written into the source folder. The final cleanup
                        // removes it only when sources are being deleted.
                        string requestFile = Path.Combine(XMLFilesFolder, "MS3SeznamFakt.xml");
                        File.WriteAllText(requestFile, strRequest);
                        string responseFile = Path.Combine(XMLFilesFolderRes, "MS3SeznamFaktOutput.xml");
                        // The switch string is passed to SpustMoneyXML as it is, together with the
                        // response and request paths. A false return skips all result handling, so
                        // no result files are written for this batch.
                        if (SpustMoneyXML(txtMS3AgendaExt.Text, txtMS3RokExt.Text, " /eXXXML /fcI_FP+FV /ftD /fw- /fmN ", responseFile, requestFile))
                        {
                            // The response file's presence is what decides between per-file
                            // results and the single summary written below.
                            if (File.Exists(responseFile))
                            {
                                XDocument xDoc = XDocument.Load(responseFile);

                                // One status file is produced per recorded GUID and written even
                                // if reading the response for that entry throws.
                                foreach (var entry in dctGuids)
                                {
                                    string output = "";
                                    XElement el = null;
                                    bool vysl = false;
                                    try
                                    {
                                        if (rbPrijate.Checked)
                                        {

                                            // The record whose Reference/ID equals the GUID is
                                            // looked up in the plain list first. If that list
                                            // element is missing, Element returns null and the
                                            // call throws, which the catch turns into an error
                                            // status.
                                            el = xDoc.Root.Element("SeznamFaktPrij").Elements("FaktPrij").Where(x => x.Element("Reference").Elements("ID").Any(el2 => el2.Value == entry.Value))
                                                   .FirstOrDefault();
                                            if (el != null)
                                            {
                                                vysl = true;
                                            }
                                            else
                                            {
                                                // Not found in the plain list, so the _DPP list is
                                                // tried next with the same match.
                                                el = xDoc.Root.Element("SeznamFaktPrij_DPP").Elements("FaktPrij_DPP").Where(x => x.Element("Reference").Elements("ID").Any(el2 => el2.Value == entry.Value))
                                                   .FirstOrDefault();
                                                if (el != null)
                                                {
                                                    vysl = true;
                                                }
                                            }
                                        }
                                        else if (rbVydane.Checked)
                                        {
                                            el = xDoc.Root.Element("SeznamFaktVyd").Elements("FaktVyd").Where(x => x.Element("Reference").Elements("ID").Any(el2 => el2.Value == entry.Value))
                                                 .FirstOrDefault();
                                            if (el != null)
                                            {
                                                vysl = true;
                                            }
                                            else
                                            {
                                                el = xDoc.Root.Element("SeznamFaktVyd_DPP").Elements("FaktVyd_DPP").Where(x => x.Element("Reference").Elements("ID").Any(el2 => el2.Value == entry.Value))
                                                   .FirstOrDefault();
                                                if (el != null)
                                                {
                                                    vysl = true;
                                                }
                                            }
                                        }
                                        // The status document always carries the file name and
                                        // GUID so each result can be traced back to its input.
                                        output = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                                        output += "<status>";
                                        output += "<file>" + entry.Key + "</file>";
                                        output += "<GUID>" + entry.Value + "</GUID>";
                                        if (vysl)
                                        {
                                            // "WarningError" counts as imported with a warning and
                                            // "FatalError" as failed. Any other or missing Status
                                            // value counts as a plain ok.
                                            if ((string)el.Element("Status") == "WarningError")
                                            {
                                                output += "<stavImport>ok</stavImport><stav>varování</stav>";
                                            }
                                            else if ((string)el.Element("Status") == "FatalError")
                                            {
                                                output += "<stavImport>chyba</stavImport><stav>chyba</stav>";
                                            }
                                            else
                                            {
                                                output += "<stavImport>ok</stavImport><stav>ok</stav>";
                                            }
                                            output += "<chyba>";
                                            // The response's ErrorInfo elements are copied
                                            // verbatim as XML into chyba. When there are none, an
                                            // empty placeholder keeps the structure uniform.
                                            if (el.Elements("ErrorInfo") != null && el.Elements("ErrorInfo").Count() > 0)
                                            {
                                                foreach (XElement el2 in el.Elements("ErrorInfo"))
                                                {
                                                    output = output + el2;
                                                }
                                            }
                                            else
                                            {
                                                output += "<ErrorInfo><ErrorCode></ErrorCode><ErrorDescription></ErrorDescription></ErrorInfo>";
                                            }
                                            output += "</chyba>";
                                        }
                                        else
                                        {
                                            // A GUID with no matching record gets "nedefinováno"
                                            // and a fixed unknown-result description.
                                            output += "<stavImport>nedefinováno</stavImport><stav>chyba</stav>";
                                            output += "<chyba><ErrorInfo><ErrorCode></ErrorCode><ErrorDescription>Neznámý výsledek importu.</ErrorDescription></ErrorInfo></chyba>";
                                        }
                                        output += "</status>";
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors while reading the response are logged per entry,
                                        // and the entry gets an error status carrying the
                                        // exception message.
                                        logger.Error("nepovedlo se precist vysledek importu pro soubor " + entry.Key + ". Chyba: " + ex.Message);

                                        output = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                                        output += "<status>";
                                        output += "<file>" + entry.Key + "</file>";
                                        output += "<GUID>" + entry.Value + "</GUID>";
                                        output += "<stavImport>nedefinováno</stavImport><stav>chyba</stav>";
                                        output += "<chyba><ErrorInfo><ErrorCode></ErrorCode><ErrorDescription>" + ex.Message + "</ErrorDescription></ErrorInfo></chyba>";
                                        output += "</status>";
                                    }
                                    finally
                                    {
                                        // The write happens in finally, so each entry produces a
                                        // file whether lookup succeeded or threw.
                                        File.WriteAllText(Path.Combine(XMLFilesFolderRes, entry.Key), output);
                                    }

                                }
                            }
                            else //nenaslo response file. To je tak z duvodu spatneho prihlaseni do Money S3... 
                            {
                                // A single summary file named "Vysledek importu.xml" replaces the
                                // per-file results, with file "žádný" and an empty GUID.
                                string output = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
                                output += "<status>";
                                output += "<file>žádný</file>";
                                output += "<GUID></GUID>";
                                output += "<stavImport>nedefinováno</stavImport><stav>chyba</stav>";
                                output += "<chyba><ErrorInfo><ErrorCode>Výsledek importu nebyl nalezen.</ErrorCode><ErrorDescription>Import patrně neproběhl. Prosím zkontrolujte správně zadané heslo k Money S3.</ErrorDescription></ErrorInfo></chyba>";
                                output += "</status>";
                                File.WriteAllText(Path.Combine(XMLFilesFolderRes, "Vysledek importu.xml"), output);
                            }
                        }

                        try
                        {
                            // The response file is removed once its contents have been turned into
                            // status files. File.Delete does not throw when the file does not
                            // exist.
                            File.Delete(responseFile);
                        }
                        catch (Exception ex)
                        {
                            logger.Error("soubor  " + responseFile + " se nepodarilo smazat. Chyba: " + ex.Message);
                        }

                        if (bdeleteSourceAfterProcess)
                        {
                            // This clears everything in the source folder, including the merged
                            // request file written above.
                            foreach (string file in Directory.GetFiles(XMLFilesFolder))
                            {
                                File.Delete(file);
                            }
                        }
                        setActionStatus("Hotovo", true);
                    }
                }
                else if (result == DialogResult.No)
                {
                    // Declining leaves the source files in place, except for any removed by the
                    // Start-version trimming at the top.
                    logger.Info("Import faktur do Money S3 odmitnut");

                    return;
                }
            }
        }
    }
}
