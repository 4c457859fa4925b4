/*
 * Event handlers and helpers behind the form's connection settings for Pohoda, FlexiBee, Money S3
 * and iDoklad, plus the QR reader choice and ISDOC extraction from PDFs. The tab index decides
 * SelectedApp, and the invoice-direction radio buttons use it to refresh that system's
 * predkontace, VAT or label combos and duplicity checkboxes. FlexiBee data comes over REST through
 * readFBData. The results are cached per accounting unit in the shared dictionaries
 * cmbUcetniJednDictFB, cmbPredkontaceDictFB and cmbStitkyDictFB, so selecting a unit again reuses
 * the cache. Money S3 agendas are keyed "agenda:rok" in cmbUcetniJednDictMS3, and the current key
 * lives in txtMS3AgendaRokExt, which the loading handlers read instead of a combo. iDoklad access
 * is built from the client ID and secret text boxes on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using ZXing;
using ZXing.Common;
using ClosedXML.Excel;
using PdfiumViewer;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using Spire.Barcode;
using org.pdfclown.files;
using org.pdfclown.documents;
using org.pdfclown.documents.files;
using IdokladSdk;
using IdokladSdk.ApiModels;
using IdokladSdk.Clients.Auth;
using Newtonsoft.Json;
using Match = System.Text.RegularExpressions.Match;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {  
        /// <summary>
        /// Fills cmbPredkontaceFB for one FlexiBee unit from the cached cmbPredkontaceDictFB. Only
        /// keys with the issued (FB_vsbFav) or received (FB_vsbFap) prefix are kept, matching the
        /// checked radio button. The combo does nothing unless the cache has entries and the combo
        /// is enabled. If neither radio button is checked, the combo is bound to an empty list.
        /// </summary>
        private void ZiskejPredkontaceproTypFakturFB(string ucJedn)
        {
            Dictionary<string, string> combo = new Dictionary<string, string>();
            Dictionary<string, string> cmbPredkontaceDict = new Dictionary<string, string>();
            // TryGetValue overwrites the freshly created dictionary with null when the unit is not
            // cached, hence the null check below.
            cmbPredkontaceDictFB.TryGetValue(ucJedn, out cmbPredkontaceDict);

            if (cmbPredkontaceDict != null && cmbPredkontaceDict.Count > 0 && cmbPredkontaceFB.Enabled)
            {
                if (rbVydane.Checked)
                {
                    foreach (var pkt in cmbPredkontaceDict)
                    {
                        if (pkt.Key.StartsWith(FB_vsbFav))
                        {
                            // Replace removes every occurrence of the prefix, not only the leading
                            // one. The remainder becomes the combo key, and the display text is
                            // "key: value". For example, a key of FB_vsbFav followed by "X1" with
                            // value "Sales" shows as "X1: Sales" under key "X1".
                            string p = pkt.Key.Replace(FB_vsbFav, "");
                            // The indexer instead of Add means two cache keys that reduce to the
                            // same remainder do not throw; the later one wins.
                            combo[p] = p + ": " + pkt.Value;
                        }
                    }
                }
                else if(rbPrijate.Checked)
                {
                    foreach (var pkt in cmbPredkontaceDict)
                    {
                        if (pkt.Key.StartsWith(FB_vsbFap))
                        {
                            string p = pkt.Key.Replace(FB_vsbFap, "");
                            combo[p] = p + ": " + pkt.Value;
                        }
                    }
                }

                // Key/Value members are set after the BindingSource, so the combo exposes the
                // dictionary pairs with Key as the selected value.
                cmbPredkontaceFB.DataSource = new BindingSource(combo, null);
                cmbPredkontaceFB.DisplayMember = "Value";
                cmbPredkontaceFB.ValueMember = "Key";
                logger.Info("pridani FB predkontaci pro vybrany typ faktur do komboboxu");
            }
        }

        /// <summary>
        /// Same filtering as the predkontace variant, but for labels from cmbStitkyDictFB, and the
        /// display text is the bare value without the key prefix.
        /// </summary>
        private void ZiskejStitkyproTypFakturFB(string ucJedn)
        {
            Dictionary<string, string> combo = new Dictionary<string, string>();
            Dictionary<string, string> cmbStitkyDict = new Dictionary<string, string>();
            cmbStitkyDictFB.TryGetValue(ucJedn, out cmbStitkyDict);

            if (cmbStitkyDict != null && cmbStitkyDict.Count > 0 && cmbStitkyFB.Enabled)
            {
                if (rbVydane.Checked)
                {
                    foreach (var pkt in cmbStitkyDict)
                    {
                        if (pkt.Key.StartsWith(FB_vsbFav))
                        {
                            string p = pkt.Key.Replace(FB_vsbFav, "");
                            combo[p] =  pkt.Value;
                        }
                    }
                }
                else if (rbPrijate.Checked)
                {
                    foreach (var pkt in cmbStitkyDict)
                    {
                        if (pkt.Key.StartsWith(FB_vsbFap))
                        {
                            string p = pkt.Key.Replace(FB_vsbFap, "");
                            combo[p] =  pkt.Value;
                        }
                    }
                }

                cmbStitkyFB.DataSource = new BindingSource(combo, null);
                cmbStitkyFB.DisplayMember = "Value";
                cmbStitkyFB.ValueMember = "Key";
                logger.Info("pridani FB stitky pro vybrany typ faktur do komboboxu");
            }
        }

        /// <summary>
        /// Runs on both check and uncheck of the radio button and never tests its own Checked
        /// state. The Ziskej… methods read rbVydane and rbPrijate themselves, so the lists always
        /// follow the button that is currently checked.
        /// </summary>
        private void rbPrijate_CheckedChanged(object sender, EventArgs e)
        {
            if(SelectedApp == APP_POHODA)
            {
                // Pohoda takes the unit key from its combo. Money S3 below takes it from
                // txtMS3AgendaRokExt, which holds the "agenda:rok" key.
                string ucJedn = GetSelectedComboKey(cmbUcetniJednotky);
                ZiskejPredkontaceproTypFaktur(ucJedn);
                ZiskejCleneniDPHProTypFaktur(ucJedn);
                setChkDuplicityPohoda(true);
            }
            else if (SelectedApp == APP_MONEYS3)
            {
                string ucJedn = txtMS3AgendaRokExt.Text;
                ZiskejPredkontaceproTypFakturMS3(ucJedn);
                ZiskejCleneniDPHProTypFakturMS3(ucJedn);
                setChkDuplicityMS3(true);
                // Received invoices need the Money S3 number series for received invoices, so an
                // empty box gets a hint. The issued-invoice box's hint is cleared because it no
                // longer applies.
                if (string.IsNullOrEmpty(txtMS3CisRadaPrijate.Text))
                {
                    errorProviderCisRadyMS3.SetError(txtMS3CisRadaPrijate,
                        @"Označení číselné řady najdete v Money S3 na kartě Money/Možnosti a nastavení/Správa seznamů/Číselné řady." + Environment.NewLine +
                            @"V seznamu číselných řad najdete položku ""Faktury přijaté"" a napíšete sem označení její číselné řady, " + Environment.NewLine + "např. rrrr");
                }
                errorProviderCisRadyMS3.SetError(txtMS3CisRadaVydane, "");
            }
            else if(SelectedApp == APP_FLEXIBEE)
            {
                string ucJedn = GetSelectedComboKey(cmbFBUcetniJednotky);
                ZiskejPredkontaceproTypFakturFB(ucJedn);
                ZiskejStitkyproTypFakturFB(ucJedn);
                setChkDuplicityFB(true);
            }
            else if (SelectedApp == APP_IDOKLAD)
            {
                setChkDuplicityIDOK(true);
            }

            // Only START and PROFI licences enable groupBox3 for received invoices.
            // rbVydane_CheckedChanged always disables it again.
            if (licenseType == LICENSE_PROFI || licenseType == LICENSE_START)
            {
                groupBox3.Enabled = true;
            }
        }

        /// <summary>
        /// Mirror of rbPrijate_CheckedChanged for issued invoices. It also unchecks chkMakeKPCFile
        /// and disables groupBox3 for every system, including iDoklad, which has no branch here.
        /// </summary>
        private void rbVydane_CheckedChanged(object sender, EventArgs e)
        {
            if (SelectedApp == APP_POHODA)
            {
                String ucJedn = GetSelectedComboKey(cmbUcetniJednotky);
                ZiskejPredkontaceproTypFaktur(ucJedn);
                ZiskejCleneniDPHProTypFaktur(ucJedn);
                setChkDuplicityPohoda(false);
            }
            else if (SelectedApp == APP_FLEXIBEE)
            {
                String ucJedn = GetSelectedComboKey(cmbFBUcetniJednotky);
                ZiskejPredkontaceproTypFakturFB(ucJedn);
                ZiskejStitkyproTypFakturFB(ucJedn);
                setChkDuplicityFB(false);
            }
            else if (SelectedApp == APP_MONEYS3)
            {
                string ucJedn = txtMS3AgendaRokExt.Text;
                ZiskejPredkontaceproTypFakturMS3(ucJedn);
                ZiskejCleneniDPHProTypFakturMS3(ucJedn);
                setChkDuplicityMS3(false);
                if (string.IsNullOrEmpty(txtMS3CisRadaVydane.Text))
                {
                    errorProviderCisRadyMS3.SetError(txtMS3CisRadaVydane,
                        @"Označení číselné řady najdete v Money S3 na kartě Money/Možnosti a nastavení/Správa seznamů/Číselné řady." + Environment.NewLine +
                            @"V seznamu číselných řad najdete položku ""Faktury vystavené"" a napíšete sem označení její číselné řady, " + Environment.NewLine + "např. 10rr");
                }
                errorProviderCisRadyMS3.SetError(txtMS3CisRadaPrijate, "");
            }

            chkMakeKPCFile.Checked = false;
            groupBox3.Enabled = false;
        }

        /// <summary>
        /// Electronic invoices: enables the PDF/ISDOC group, disables the paper group, and relabels
        /// the process button by the chosen format. If neither format is checked, the caption is
        /// left as it was.
        /// </summary>
        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            grpElFakt.Enabled = true;
            grpPapFakt.Enabled = false;
            if (rbPDF.Checked)
            {
                DecodeQR.Text = "Zpracuj PDF faktury";
            }
            else if(rbISDOC.Checked)
            {
                DecodeQR.Text = "Zpracuj ISDOC faktury";
            }
        }

        /// <summary>
        /// Paper invoices: the button processes QR codes loaded through QRKodyForm instead of
        /// files.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            grpElFakt.Enabled = false;
            grpPapFakt.Enabled = true;
            DecodeQR.Text = "Zpracuj načtené QR kódy";
        }

        /// <summary>
        /// Sets up the shared QRKodyForm for the chosen reader type. The CSV reader gets the file
        /// button and a read-only text box. Bluetooth gets the clipboard button. USB input is typed
        /// into the box. Any other key only makes the box editable and leaves the buttons as they
        /// were.
        /// </summary>
        private void cmbReaders_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox selectedRdr = (ComboBox)sender;
            string selected = GetSelectedComboKey(selectedRdr);

            QRKodyForm.txtKody.ReadOnly = false;
            

            if (selected == Readers_QRDROID)
            {
                QRKodyForm.btnOpenCSV.Enabled = true;
                QRKodyForm.btnCopyClipb.Enabled = false;
                QRKodyForm.txtKody.ReadOnly = true;
            }
            else if (selected == Readers_BT)
            {
                QRKodyForm.btnOpenCSV.Enabled = false;
                QRKodyForm.btnCopyClipb.Enabled = true;
                QRKodyForm.txtKody.ReadOnly = false;

            }
            else if (selected == Readers_USB)
            {

                QRKodyForm.btnOpenCSV.Enabled = false;
                QRKodyForm.btnCopyClipb.Enabled = false;
                QRKodyForm.txtKody.ReadOnly = false;
            }
        }

        private void btnReadQR_Click(object sender, EventArgs e)
        {
            // Modal, owned by this form; the codes stay in QRKodyForm.txtKody after it closes.
            QRKodyForm.ShowDialog(this);
        }

        /// <summary>
        /// Sends one REST call to the FlexiBee server in txtFBServer with basic auth from the user
        /// and password boxes, and returns the raw XML body. Failure returns "" and is logged. It
        /// throws only when throwException is true, so callers such as the IC lookup can pass false
        /// and carry on. The firma argument is not read.
        /// </summary>
        private string readFBData(string action, Method meth, string firma, string body, bool throwException)
        {
            string ret = "";
            logger.Info("Zacatek FB akce " + action);
            if (txtFBServer.Text != "")
            {
                try
                {
                    // Set Basic authentication
                    var fbClient = new RestClient(txtFBServer.Text);
                    // A new client is built on every call, so edited server or credential boxes
                    // take effect immediately.
                    fbClient.Authenticator = new HttpBasicAuthenticator(txtFBUser.Text, txtFBPass.Text);
                    // This sets the process-wide protocol for every later .NET HTTP connection,
                    // not just this client.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                    // Create request
                    var request = new RestRequest(action, meth);
                    if (!String.IsNullOrEmpty(body))
                    {
                        // A body, when given, is sent as the raw XML request payload.
                        request.AddParameter("application/xml", body, ParameterType.RequestBody);
                    }

                    // Execute request
                    IRestResponse response = (RestResponse)fbClient.Execute(request);
                    if (response.ResponseStatus == ResponseStatus.Completed)
                    {
                        // Any completed response must be XML: a non-XML body makes Parse throw,
                        // which the catch below logs and rethrows only on request.
                        XDocument reponseXML = XDocument.Parse(response.Content);
                        string success = (string)reponseXML.Root.Element("success");
                        string message = (string)reponseXML.Root.Element("message");
                        // A missing <success> element casts to null, which counts as success; only
                        // the literal "false" is an error.
                        if (success != "false")
                        {
                            ret = response.Content;
                        }
                        else
                        {
                            string err = "Chyba při načítání dat z FlexiBee: "+ message;
                            logger.Error(err);
                            if (throwException)
                            {
                                // This throw is caught by the catch below, which rethrows a new
                                // exception with the same message.
                                throw new Exception(err);
                            }
                        }
                    }
                    else
                    {
                        string err = "Chyba při načítání dat z FlexiBee: " + response.ErrorMessage;
                        logger.Error(err);
                        if (throwException)
                        {
                            throw new Exception(err);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The rethrow keeps only the message text, so callers see a plain Exception
                    // whatever the original type was.
                    logger.Error("Chyba pri kounikaci s FB, chyba: " + e.Message);
                    if (throwException)
                    {
                        throw new Exception(e.Message);
                    }
                }
            }
            else
            {
                logger.Error("neni zadan FB server");
                if (throwException)
                {
                    throw new Exception("Není zadána adresa FlexiBee serveru.");
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the list of FlexiBee companies from scratch. It drops all cached units,
        /// predkontace, labels and combo items, and empties the XML output directory. Then it loads
        /// "c.xml" and looks up each visible company's IČ before binding the unit combo.
        /// </summary>
        private void btnFBGetData_Click(object sender, EventArgs e)
        {
            

            logger.Info("Nacitani seznamu ucetnich jednotek z FlexiBee");
            using (new HourGlass())
            {
                progressBar1.Minimum = 0;
                progressBar1.Maximum = 3;
                progressBar1.Step = 1;
                progressBar1.Value = 0;
                setActionStatus("Načítám seznam firem z FlexiBee...", false);

                cmbFBUcetniJednotky.DataSource = null;
                cmbFBUcetniJednotky.Items.Clear();

                cmbPredkontaceFB.DataSource = null;
                cmbPredkontaceFB.Items.Clear();

                cmbStitkyFB.DataSource = null;
                cmbStitkyFB.Items.Clear();

                cmbUcetniJednDictFB.Clear();
                cmbPredkontaceDictFB.Clear();
                cmbStitkyDictFB.Clear();
                comboItemsFB.Clear();


                // Only top-level files are deleted; subdirectories are left. A missing directory
                // makes GetFiles throw outside the try below.
                foreach (string file in System.IO.Directory.GetFiles(XMLOutputtDirectoryName))
                {
                    System.IO.File.Delete(file);
                }

                try
                {
                    // Passing true makes a missing server or failed call throw, so the catch below
                    // shows the error instead of silently binding an empty list.
                    string response = readFBData("c.xml", Method.GET, null, null, true);

                    if (!String.IsNullOrEmpty(response))
                    {
                        XDocument xmlDoc = XDocument.Parse(response);
                        var xmlTable = xmlDoc.Root.Descendants("company");

                        foreach (XElement element in xmlTable)
                        {
                            Dictionary<string, string> ucJednITems = new Dictionary<string, string>();

                            String instanceName = (String)element.Element("dbNazev");
                            String dispayName = (String)element.Element("nazev");
                            String show = (String)element.Element("show");
                            String FBInternalID = (String)element.Element("id");
                            String stavEnum = (String)element.Element("stavEnum");

                            // Companies whose <show> is not C_TRUE are skipped entirely and never
                            // reach the combo or the cache.
                            if (show == C_TRUE)
                            {
                                string icFB = "";
                                try
                                {
                                    // %3C and %20 are URL-encoded "<" and spaces in the filter,
                                    // which selects settings already valid now or without a start
                                    // date.
                                    string urlEvCislaFB = "c/" + instanceName + @"/nastaveni/" +
                                                          "(platiOdData%3C=now()%20or%20platiOdData%20is%20empty).xml?" +
                                                          "detail=custom:ic&order=id@D";

                                    // false: a failed IČ lookup only logs and leaves icFB empty,
                                    // so one bad company does not stop the list.
                                    string respIC = readFBData(urlEvCislaFB, Method.GET, null, null, false);
                                    if (!String.IsNullOrEmpty(respIC))
                                    {
                                        XDocument xmlDocModConts = XDocument.Parse(respIC);
                                        // If the response has no <ic> element, the cast yields
                                        // null and the "ico" entry stays null.
                                        icFB = (string)xmlDocModConts.Root.Descendants("ic").FirstOrDefault();
                                        if (!String.IsNullOrEmpty(icFB))
                                        {
                                            icFB = icFB.Trim();
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    logger.Error("Ziskani IC z adresy c/" + instanceName + "/nastaveni.xml?detail=custom:ic se nepovedlo, chyba: " + ee.Message);

                                }

                                ucJednITems.Add("nazev", dispayName);
                                ucJednITems.Add("id", FBInternalID);
                                ucJednITems.Add("stavEnum", stavEnum);
                                ucJednITems.Add("ico", icFB);
                                   

                                // Add throws on a repeated dbNazev. The outer catch then aborts
                                // the loop and the combo is never bound.
                                comboItemsFB.Add(instanceName, dispayName);
                                cmbUcetniJednDictFB.Add(instanceName, ucJednITems);
                                logger.Info("do slovniku pridana ucetni jednotka " + instanceName );


                            }
                        }

                        setActionStatus("Načítám adresář a předkontace z FlexiBee pro zvolenou firmu...", false);

                        cmbFBUcetniJednotky.DisplayMember = "Value";
                        cmbFBUcetniJednotky.ValueMember = "Key";
                        // Binding the data source may select the first unit and raise
                        // cmbFBUcetniJednotky_SelectedIndexChanged; that handler shows progress
                        // only when the combo has focus.
                        cmbFBUcetniJednotky.DataSource = new BindingSource(comboItemsFB, null);
                        logger.Info("naplnen kombobox pro ucetni jednotky ");
                    }


                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri nacitani seznamu ucetnich jednotek z FB, chyba: "+ex.Message);
                    MessageBox.Show("Nepodařilo se načíst seznam firem z FlexiBee, chyba: " + ex.Message, "Nepodařilo se načíst seznam firem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                setActionStatus("Hotovo", true);

            }
        }

        /// <summary>
        /// Loads and shows data for the chosen FlexiBee unit, fetching labels, predkontace and the
        /// address book only when not yet cached for that key. The progress bar and status texts
        /// appear only when the user changed the combo, which has focus then; programmatic
        /// selection stays quiet.
        /// </summary>
        private void cmbFBUcetniJednotky_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox selectedUjCb = (ComboBox)sender;
            Dictionary<string, string> ucJednPredkontaceDict = new Dictionary<string, string>();
            Dictionary<string, string> ucJednStitkyDict = new Dictionary<string, string>();
            Dictionary<string, string> ucJednITems = new Dictionary<string, string>();
            Dictionary<string, string> cmbPredkontaceDict = new Dictionary<string, string>();
            bool showMessages = false;

            if (selectedUjCb != null && selectedUjCb.SelectedItem != null)
            {
                using (new HourGlass())
                {
                     string selected = GetSelectedComboKey(selectedUjCb);
                     string selectedText = GetSelectedComboText(selectedUjCb);
                    logger.Info("V komboboxu FB ucetnich jednotek  vybrana polozka: " + selected);

                    if (selectedUjCb.Focused)
                    {
                        showMessages = true;
                        progressBar1.Minimum = 0;
                        // Six steps when the predkontace (and with them the address book) still
                        // have to be fetched, three when everything comes from the cache.
                        if (!cmbPredkontaceDictFB.ContainsKey(selected))
                        {
                            progressBar1.Maximum = 6;
                        }
                        else
                        {
                            progressBar1.Maximum = 3;
                        }
                        progressBar1.Step = 1;
                        progressBar1.Value = 0;
                        setActionStatus("Načítám data pro firmu " + selectedText+"...", false);
                    }

                    try
                    {
                        // A key missing from cmbUcetniJednDictFB leaves ucJednITems null, and the
                        // next line then throws into the catch below. The dbNazev read there is
                        // not used afterwards.
                        cmbUcetniJednDictFB.TryGetValue(selected, out ucJednITems);
                        string dbNazev = "";
                        ucJednITems.TryGetValue("dbNazev", out dbNazev);

                        if (!cmbStitkyDictFB.ContainsKey(selected))
                        {
                            logger.Info("neexistuje pro ni stitky ve slovniku, nacteme z FB");

                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("nacteni stitku a pridani stitku do slovniku pro " + selected);

                                if (showMessages)
                                {
                                    setActionStatus("Načítám seznam štítků pro firmu " + selectedText + "...", false);
                                }
                                // During form initialisation nothing is cached. The next selection
                                // finds the key still missing and loads it then.
                                if(!inicializingForm)
                                    cmbStitkyDictFB.Add(selected, nactiStitkyFB(selected));
                            }
                            else
                            {
                                logger.Info("nenacteni stitku, nemame licenci profi");
                            }
                        }

                        // The address book is loaded only together with the predkontace,
                        // regardless of licence. Once a unit's predkontace are cached, its address
                        // book is not reloaded.
                        if (!cmbPredkontaceDictFB.ContainsKey(selected))
                        {
                            logger.Info("neexistuje pro ni predkontace ve slovniku, nacteme z FB");

                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("nacteni predkontaci a pridani predkontaci do slovniku pro " + selected);
                                if (showMessages)
                                {
                                    setActionStatus("Načítám seznam předpisů zaúčtování pro firmu " + selectedText + "...", false);
                                }
                                if(!inicializingForm)
                                    cmbPredkontaceDictFB.Add(selected, nactiPredkontaceFB(selected));
                            }
                            else
                            {
                                logger.Info("nenacteni predkontaci, nemame licenci profi");
                            }

                            logger.Info("nacteni adresare pro " + selected);
                            if (showMessages)
                            {
                                setActionStatus("Načítám adresář pro firmu " + selectedText + "...", false);
                            }
                            if (!inicializingForm)
                                nactiFBAdresar(selected);
                        }

                        if (showMessages)
                        {
                            setActionStatus("Zobrazuji seznam předkontací...", false);
                        }
                        // Both combos are refreshed even when nothing was fetched, filtered by the
                        // current invoice direction.
                        ZiskejPredkontaceproTypFakturFB(selected);
                        ZiskejStitkyproTypFakturFB(selected);
                       
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Chyba pri nacitani FB seznamu predkontaci nebo adresare k vybrane ucetni jednotce " + selected + ". "+ ex.Message);
                        MessageBox.Show("Nepodařilo se načíst data pro firmu "+selected+"." + Environment.NewLine + Environment.NewLine + ex.Message, "Nepodařilo se načíst data z FlexiBee", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    if (showMessages)
                    {
                        setActionStatus("Hotovo", true);
                    }

                }
            }
        }

        /// <summary>
        /// Tab order fixes the target system: 0 Pohoda, 1 FlexiBee, 2 Money S3, 3 iDoklad. Any
        /// other index falls back to Pohoda. setControls runs after SelectedApp is set so it sees
        /// the new value.
        /// </summary>
        private void tabControl2_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (tabControl2.SelectedIndex)
            {
                case 3:
                    SelectedApp = APP_IDOKLAD;
                    break;
                case 2:
                    SelectedApp = APP_MONEYS3;
                    break;
                case 1:
                    SelectedApp = APP_FLEXIBEE;
                    break;
                case 0:
                default:
                    SelectedApp = APP_POHODA;
                    break;
            }
            setControls();
        }

        private void mons3test_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Loads predkontace and VAT classification for the Money S3 agenda whose "agenda:rok" key
        /// is in txtMS3AgendaRokExt. It is called directly by cmbAgendyMS3_SelectedIndexChanged
        /// after that box is filled. Unlike the FlexiBee handler, showMessages is always true, so
        /// progress and status are always shown.
        /// </summary>
        private void cmbUcetniJednotkyMS3_SelectedIndexChanged(object sender, EventArgs e)
        {
            Dictionary<string, string> ucJednCleneniDphDict = new Dictionary<string, string>();
            Dictionary<string, string> ucJednPredkontaceDict = new Dictionary<string, string>();
            Dictionary<string, string> ucJednITems = new Dictionary<string, string>();
            bool showMessages = false;

            using (new HourGlass())
            {
                string selected = txtMS3AgendaRokExt.Text;
                string selectedAgendaExt = txtMS3AgendaRokExt.Text;
                logger.Info("V komboboxu ucetnich jednotek MS3 vybrana polozka: " + selected);

                showMessages = true;
                progressBar1.Minimum = 0;
                // Four steps when the lists still have to be read from Money S3, three when
                // cached.
                if (!cmbPredkontaceDictMS3.ContainsKey(selected))
                {
                    progressBar1.Maximum = 4;
                }
                else
                {
                    progressBar1.Maximum = 3;
                }
                progressBar1.Step = 1;
                progressBar1.Value = 0;

                // The agenda and year values come from the stored entry for the key, and popis is
                // only used in status and error texts.
                cmbUcetniJednDictMS3.TryGetValue(selected, out ucJednITems);
                string popis = "";
                ucJednITems.TryGetValue("popis", out popis);

                string agenda_ext, rok_ext;
                ucJednITems.TryGetValue("agenda_ext", out agenda_ext);
                ucJednITems.TryGetValue("rok_ext", out rok_ext);

                setActionStatus("Načítám data pro agendu " + popis + "...", false);

                try
                {
                    // The combos are unbound before loading so they never show a previous agenda's
                    // lists if the load fails.
                    cmbPredkontaceS3.DataSource = null;
                    cmbPredkontaceS3.Items.Clear();
                    cmbCleneniDPHS3.DataSource = null;
                    cmbCleneniDPHS3.Items.Clear();
                    if (!cmbPredkontaceDictMS3.ContainsKey(selected))
                    {
                        logger.Info("neexistuje pro ni predkontace ve slovniku, nacteme z MS3");

                        if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                        {
                            logger.Info("nacteni predkontaci a pridani predkontaci do slovniku pro " + selected);
                            if (showMessages)
                            {
                                setActionStatus("Načítám seznam předkontací a členění DPH pro agendu " + popis + "...", false);
                            }
                            if (!inicializingForm)
                            {
                                // The call returns a pair: element 0 is predkontace, element 1 is
                                // VAT classification. Both are cached under the same key, so a key
                                // present in one dictionary is present in the other.
                                Dictionary<string, string>[] dictArray = nactiPredkontaceMS3(agenda_ext, rok_ext, selected, false);
                                cmbPredkontaceDictMS3.Add(selected, dictArray[0]);
                                cmbCleneniDPHDictMS3.Add(selected, dictArray[1]);
                            }
                        }
                        else
                        {
                            logger.Info("nenacteni predkontaci, nemame licenci profi");
                            // Without START or PROFI the call still runs, with its last argument
                            // true, but its result is dropped and nothing is cached, so each
                            // selection repeats it.
                            nactiPredkontaceMS3(agenda_ext, rok_ext, selected, true);
                        }
                    }
                    else
                    {
                        // For a cached agenda only the description box is refreshed.
                        txtMS3Agenda.Text = popis;
                    }

                    if (showMessages)
                    {
                        setActionStatus("Zobrazuji seznam předkontací...", false);
                    }
                    ZiskejPredkontaceproTypFakturMS3(selected);
                    ZiskejCleneniDPHProTypFakturMS3(selected);

                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri nacitani seznamu predkontaci nebo adresare k vybrane ucetni jednotce " + popis + ". " + ex.Message);
                    MessageBox.Show("Nepodařilo se načíst data pro agendu " + popis + "." + Environment.NewLine + Environment.NewLine + ex.Message, "Nepodařilo se načíst data z Money S3", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                if (showMessages)
                {
                    setActionStatus("Hotovo", true);
                }

            }

        }

        /// <summary>
        /// Clears the hint set in rbPrijate_CheckedChanged as soon as a series is typed; emptying
        /// the box again does not bring the hint back.
        /// </summary>
        private void txtMS3CisRadaPrijate_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtMS3CisRadaPrijate.Text))
            {
                errorProviderCisRadyMS3.SetError(txtMS3CisRadaPrijate, "");
            }
        }

        /// <summary>
        /// Same for the issued-invoice series hint set in rbVydane_CheckedChanged.
        /// </summary>
        private void txtMS3CisRadaVydane_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtMS3CisRadaVydane.Text))
            {
                errorProviderCisRadyMS3.SetError(txtMS3CisRadaVydane, "");
            }
        }

        /// <summary>
        /// Builds an iDoklad API context from the client ID and secret boxes on each call, so
        /// edited credentials apply at once. AppName is set to TmpDirName.
        /// </summary>
        private ApiContext GetIdokladAPIContext()
        {
            var credentials = new ClientCredentialAuth(txtiDokClientID.Text, txtiDokClientSecret.Text);
            var context = new ApiContext(credentials);
            context.AppName = TmpDirName;
            return context;
        }

        /// <summary>
        /// Returns an ApiExplorer and keeps its context in IDOKapiContext for other calls. On any
        /// exception it clears the agenda name and IČ boxes, logs, and returns null. A message box
        /// appears only when showMessage is true. Authentication errors are caught first to show
        /// the credentials hint.
        /// </summary>
        private ApiExplorer GetIdokladAPI(bool showMessage)
        {   
            try
            {
                IDOKapiContext = GetIdokladAPIContext();
                return new ApiExplorer(IDOKapiContext);
            }
            catch (System.Security.Authentication.AuthenticationException aex)
            {
                this.txtIDOKAgenda.Text = "";
                this.txtIDOKAgendaIC.Text = "";
                logger.Error("Nelze se prihlasit do iDOkladu");
                if (showMessage)
                {
                    MessageBox.Show("Nelze se přihlásit do iDokladu. Patrně jsme zadali špatné client ID nebo client secret." + Environment.NewLine +"Chyba: "+ aex.Message, "Nelze se přihlásit do iDokladu", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return null;
            }
            catch (Exception exx)
            {
                this.txtIDOKAgenda.Text = "";
                this.txtIDOKAgendaIC.Text = "";
                logger.Error("Chyba pri komunikaci s idokladem");
                if (showMessage)
                {
                    MessageBox.Show("Chyba při komunikaci s iDokladem." + Environment.NewLine + "Chyba: " + exx.Message, "Chyba při komunikaci s iDokladem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return null;
            }
        }

        /// <summary>
        /// Tests the iDoklad credentials by fetching the agenda contact and showing its company
        /// name and IČ. A null API has already shown its error inside GetIdokladAPI, so only the
        /// status is reset.
        /// </summary>
        private void btniDokCheckConn_Click(object sender, EventArgs e)
        {
            progressBar1.Minimum = 0;
            progressBar1.Maximum = 2;
            progressBar1.Step = 1;
            progressBar1.Value = 0;
            setActionStatus("Načítám data z iDokladu...", false);
            ApiExplorer api = GetIdokladAPI(true);

            if (api != null)
            {
                try
                {
                    var contact = api.Agendas.AgendaContact();
                    this.txtIDOKAgenda.Text = contact.CompanyName;
                    this.txtIDOKAgendaIC.Text = contact.IdentificationNumber;
                }
                catch (Exception exx)
                {
                    this.txtIDOKAgenda.Text = "";
                    this.txtIDOKAgendaIC.Text = "";
                    logger.Error("Chyba pri komunikaci s idokladem");
                    MessageBox.Show("Chyba při komunikaci s iDokladem." + Environment.NewLine + "Chyba: " + exx.Message, "Chyba při komunikaci s iDokladem", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
           
            setActionStatus("Hotovo", true);
        }

        /// <summary>
        /// Exports a PDF attachment as an ISDOC file when it is a full file specification whose
        /// name or named object text contains "isdoc", ignoring case. For example, "Faktura.ISDOC"
        /// matches and "invoice.pdf" does not. Returns true only when data was written, so callers
        /// can tell whether the PDF carried an ISDOC.
        /// </summary>
        private bool EvaluateDataFile(FileSpecification dataFile, String dir, String filename)
        {

            if (dataFile is FullFileSpecification)
            {
                if ((dataFile.Name != null && !String.IsNullOrEmpty(dataFile.Name.StringValue) && dataFile.Name.StringValue.IndexOf("isdoc", StringComparison.InvariantCultureIgnoreCase) >= 0) ||
                    (dataFile.NamedBaseObject != null && !String.IsNullOrEmpty(dataFile.NamedBaseObject.ToString()) && dataFile.NamedBaseObject.ToString().IndexOf("isdoc", StringComparison.InvariantCultureIgnoreCase) >= 0))
                {
                    EmbeddedFile embeddedFile = ((FullFileSpecification)dataFile).EmbeddedFile;
                    if (embeddedFile != null && embeddedFile.Data != null)
                    {
                        ExportAttachment(embeddedFile.Data, dir, filename);
                        return true;
                    }
                }
            }
            
            return false;
        }

        private void ExportAttachment(org.pdfclown.bytes.IBuffer data, String dir, String filename)
        {
            // The output keeps the given name with its extension replaced, e.g. "faktura.pdf"
            // becomes "faktura.isdoc" in dir.
            string desFileName = Path.ChangeExtension(filename, ".isdoc");
            // FileMode.Create overwrites an existing file of the same name.
            using (FileStream fs = new FileStream(Path.Combine(dir,desFileName), FileMode.Create))
            {
                using (BinaryWriter w = new BinaryWriter(fs))
                {
                    w.Write(data.ToByteArray());
                    w.Close();
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components container only on explicit disposal, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Kontrolu duplicity cisla zna Pohoda jen u vydanych faktur (numberRequested).
        private void setChkDuplicityPohoda(bool received)
        {
            chkDuplicity.Enabled = !received;
        }

        /// <summary>
        /// Money S3, FlexiBee and iDoklad keep the duplicity checkbox enabled for both directions;
        /// the argument is ignored.
        /// </summary>
        private void setChkDuplicityMS3(bool received)
        {
            chkDuplicityMS3.Enabled = true;
        }

        private void setChkDuplicityFB(bool received)
        {
            chkDuplicityFB.Enabled = true;
        }

        private void setChkDuplicityIDOK(bool received)
        {
            chkIDOKDuplicity.Enabled = true;
        }

        private void btnFileName_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current folder text; cancelling leaves the text unchanged.
            using (FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = fileName.Text })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Setting Text raises fileName_TextChanged, which updates PDFFilesFolder.
                    fileName.Text = dlg.SelectedPath;
                }
            }
        }

        // Adresar s fakturami pro sken (PDFFilesFolder) plati hned, at je vybran nebo napsan.
        private void fileName_TextChanged(object sender, EventArgs e)
        {
            PDFFilesFolder = fileName.Text;
        }

        private void btnQRResult_Click(object sender, EventArgs e)
        {
            // Modal result window owned by this form.
            ScanResultForm.ShowDialog(this);
        }

        private void txtMS3Cesta_TextChanged(object sender, EventArgs e)
        {
            // cnfMoneyS3Exe mirrors the box on every keystroke, whether typed or set by
            // btnMS3Cesta_Click.
            cnfMoneyS3Exe = txtMS3Cesta.Text;
        }

        private void btnMS3Cesta_Click(object sender, EventArgs e)
        {
            // The filter offers executables first, with an all-files fallback.
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Program Money S3 (*.exe)|*.exe|Všechny soubory (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Assigning Text raises txtMS3Cesta_TextChanged, which stores the path.
                    txtMS3Cesta.Text = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// Zobrazi ulozene agendy Money S3 (comboItemsMS3) a vybere zadanou.
        /// </summary>
        private void ZobrazAgendyMS3(string vybrana)
        {
            // The handler is detached while rebinding so that resetting and binding the data
            // source do not trigger agenda loading. It is reattached at the end even when the list
            // is empty.
            cmbAgendyMS3.SelectedIndexChanged -= cmbAgendyMS3_SelectedIndexChanged;
            cmbAgendyMS3.DataSource = null;
            if (comboItemsMS3.Count > 0)
            {
                cmbAgendyMS3.DisplayMember = "Value";
                cmbAgendyMS3.ValueMember = "Key";
                cmbAgendyMS3.DataSource = new BindingSource(comboItemsMS3, null);
                // Selects by matching the stored key/value pair. If no key matches, FirstOrDefault
                // gives a default pair with a null key.
                cmbAgendyMS3.SelectedItem = comboItemsMS3.FirstOrDefault(a => a.Key == vybrana);
            }
            cmbAgendyMS3.SelectedIndexChanged += cmbAgendyMS3_SelectedIndexChanged;
        }

        /// <summary>
        /// Copies the selected agenda's key, agenda and year codes and description into the text
        /// boxes. Then it calls the loading handler, which reads the key from txtMS3AgendaRokExt
        /// and so must run after it is set.
        /// </summary>
        private void cmbAgendyMS3_SelectedIndexChanged(object sender, EventArgs e)
        {
            Dictionary<string, string> agenda;
            string key = GetSelectedComboKey(cmbAgendyMS3);
            if (key != "" && cmbUcetniJednDictMS3.TryGetValue(key, out agenda))
            {
                txtMS3AgendaRokExt.Text = key;
                // The indexer needs "agenda_ext" and "rok_ext" in the entry; entries made by
                // btnMS3PridatAgendu_Click always have them.
                txtMS3AgendaExt.Text = agenda["agenda_ext"];
                txtMS3RokExt.Text = agenda["rok_ext"];
                txtMS3Agenda.Text = agenda.ContainsKey("popis") ? agenda["popis"] : "";
                cmbUcetniJednotkyMS3_SelectedIndexChanged(sender, e);
            }
        }

        /// <summary>
        /// Prida agendu a rok Money S3 podle zadanych zkratek a vybere je.
        /// </summary>
        private void btnMS3PridatAgendu_Click(object sender, EventArgs e)
        {
            // Both codes are trimmed, so whitespace-only input counts as missing.
            string agenda = txtMS3NovaAgenda.Text.Trim();
            string rok = txtMS3NovyRok.Text.Trim();
            if (agenda == "" || rok == "")
            {
                MessageBox.Show("Zadejte prosím zkratku agendy a rok tak, jak je používá Money S3.", "Chybí agenda nebo rok", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Key format is "agenda:rok". For example, agenda "ABC" and year "01" give key
            // "ABC:01", shown in the combo as "ABC; rok:01".
            string key = agenda + ":" + rok;
            // An existing key keeps its stored entry and label; the button then only reselects it.
            if (!cmbUcetniJednDictMS3.ContainsKey(key))
            {
                cmbUcetniJednDictMS3[key] = new Dictionary<string, string> { { "agenda", agenda }, { "rok", rok }, { "agenda_ext", agenda }, { "rok_ext", rok }, { "popis", "" }, { "nazev", "" } };
                comboItemsMS3[key] = agenda + "; rok:" + rok;
            }
            ZobrazAgendyMS3(key);
            // The explicit call is needed because ZobrazAgendyMS3 selects the agenda with the
            // change handler detached.
            cmbAgendyMS3_SelectedIndexChanged(cmbAgendyMS3, e);
        }
    }
}
