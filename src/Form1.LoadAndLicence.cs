/*
 * Loads the main form: it creates the working folders, copies saved user settings into the
 * controls and shared fields, checks the licence over HTTP, and then does a few startup tasks.
 * Form1_Load handles the settings one app at a time (MS3 keys, the unprefixed keys, FB keys, then
 * IDOK keys). It rebuilds each saved JSON dictionary into the cmb*Dict* fields and the comboItems*
 * collections, and then re-selects the saved combo entries. The licence check runs before those
 * selections are restored. On that path, isLicenseValid calls setProgramFeatures, and the restore
 * loops test the Enabled flags it sets. After inicializingForm is cleared, the method may look up
 * an install folder in the registry, fills the bank combo from a CSV file and starts
 * backgroundWorker1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Net.Mail;
using NLog;
using Newtonsoft.Json;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Runs the whole startup in two HourGlass scopes. In the first, inicializingForm is true
        /// while settings are copied into controls. The second runs after the flag is reset to
        /// false. The order inside the first scope matters. SelectedApp and setControls come first.
        /// The licence check comes next, and it may change the Enabled state of the combos. Saved
        /// selections are restored only after that, so a combo disabled by the licence keeps no
        /// restored choice.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            logger.Info("Spusteni alikace");
            // myslienka tohoto ifu je zabranit pri inicializaci formu aby skupinove zaskrtavadla vyvolavala metody
            inicializingForm = true;


            // The using block disposes the HourGlass at the end of the settings restore, including
            // when an exception leaves the block early.
            using (HourGlass hourGlass = new HourGlass())
            {
                // Nastavi globalni promenne pro celou aplikaci.
                Assembly assembly = Assembly.GetEntryAssembly();
                // The help path is built relative to the folder of the entry assembly. An
                // executable in <dir> gives <dir>\Napoveda\napoveda.chm, whatever the current
                // working directory is.
                HELPFILE = Path.Combine(Path.GetDirectoryName(assembly.Location), Path.Combine("Napoveda", "napoveda.chm"));
                // Shows the assembly's version metadata as its full four-part text, for example
                // 1.0.0.0.
                lblVersion.Text = assembly.GetName().Version.ToString();
                // TmpDirectoryName must be assigned before the six CreateDirectory calls below,
                // because each of them uses the returned path as its parent folder.
                TmpDirectoryName = CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),   TmpDirName, true, false, true);
                // This folder is created under the user's Personal (Documents) folder rather than
                // under TmpDirectoryName. The name of the chkMakeKPCFile option restored later
                // suggests a link with this folder.
                KPCFIlesDirectoryName = CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "QRCodeScanner_banka", true, false, true);
                // The next six folders all sit directly inside TmpDirectoryName. Each returned
                // path is stored in its own field for use elsewhere in the class.
                XMLInputDirectoryName = CreateDirectory(TmpDirectoryName, "XMLInput", true, false, true);
                XMLOutputtDirectoryName = CreateDirectory(TmpDirectoryName, "XMLOutput", true, false, true);
                XMLFilesFolder = CreateDirectory(TmpDirectoryName, "XMLImportFa", true, false, true);
                XMLFilesFolderRes = CreateDirectory(TmpDirectoryName, "XMLImportFaRes", true, false, true);
                ISDocxUnzipFolder = CreateDirectory(TmpDirectoryName, "ISDocxUnzipFolder", true, false, true);
                TXTFilesFolderFromQR = CreateDirectory(TmpDirectoryName, "TXTFilesFolderFromQR", true, false, true);


                logger.Info("Nacitani ulozenych nastaveni");
                //-------------------------------------------------------------------
                if(Properties.Settings.Default["SelectedProgram"] != null) { 
                    // The stored object is unboxed straight to int. When the setting is null,
                    // tabControl2 stays on the tab chosen in the designer, and the switch below
                    // uses that tab's index.
                    tabControl2.SelectedIndex = (int)Properties.Settings.Default["SelectedProgram"];
                }
                // Maps the tab index to the app constant. Index 3 gives APP_IDOKLAD, 2 gives
                // APP_MONEYS3 and 1 gives APP_FLEXIBEE. Any other index, including 0 or an
                // unexpected value such as 7, falls back to APP_POHODA.
                switch (tabControl2.SelectedIndex)
                {
                    case 3:
                        { 
                            SelectedApp = APP_IDOKLAD;
                            break;
                    } 
                    case 2:
                        {
                            SelectedApp = APP_MONEYS3;
                            break;
                        }
                    case 1:
                        {
                            SelectedApp = APP_FLEXIBEE;
                            break;
                        }
                    default:
                        {
                            SelectedApp = APP_POHODA;
                            break;
                        }
                }
                // setControls is called only after SelectedApp is set, so anything it reads from
                // SelectedApp sees the restored choice.
                setControls();

                //-------------------------------------------------------------------
                // licence
                validLisence = false;
                // Both licence values are cast straight from settings. A null passes the != ""
                // test below, but isLicenseValid then treats it as empty and sends no request.
                String LicCislo = (string)Properties.Settings.Default["LicCislo"];
                String LicVlastnik = (string)Properties.Settings.Default["LicVlastnik"];
                // The check runs, and setProgramFeatures is reached, only when both number and
                // owner are stored. Otherwise validLisence stays false, the licence labels are
                // left as they are, and the combos keep their designer Enabled state.
                if (LicCislo != "" && LicVlastnik != "")
                {
                    txtLicNumber.Text = LicCislo;
                    txtLicOwner.Text = LicVlastnik;
                    // With showDetails true, this call blocks on an HTTP request, fills the
                    // licence labels and sets the Enabled flags that the restore loops below test.
                    validLisence = this.isLicenseValid(LicCislo, LicVlastnik, true);
                }

                //-------------------------------------------------------------------
                // nacteni ulozenych dat pro MONEY S3 =============
                cnfMoneyS3Exe = (string)Properties.Settings.Default["MS3Cesta"];
                // cnfMoneyS3Exe is kept in a field and is not shown in any control in this method.
                logger.Info("Cesta  Money S3: " + cnfMoneyS3Exe);
                cnfMS3SeznamZkratekPDP = (string)Properties.Settings.Default["MS3SeznamZkratekPDP"];
                //-------------------------------------------------------------------
                // nacteni r Rada prijatych faktur
                txtMS3CisRadaPrijate.Text = (string)Properties.Settings.Default["MS3CisRadaPrijate"];
                // The history setting holds a JSON array of strings, which Json.NET loads into an
                // AutoCompleteStringCollection. For example, ["A","B"] gives the text box two
                // suggestions.
                txtMS3CisRadaPrijate.AutoCompleteCustomSource = JsonConvert.DeserializeObject<AutoCompleteStringCollection>((string)Properties.Settings.Default["MS3CisRadaPrijateHistorie"]);
                //-------------------------------------------------------------------
                // nacteni r Rada vydanych faktur
                txtMS3CisRadaVydane.Text = (string)Properties.Settings.Default["MS3CisRadaVydane"];
                // Uses the same JSON history format as the other series text box, read from its
                // own setting key.
                txtMS3CisRadaVydane.AutoCompleteCustomSource = JsonConvert.DeserializeObject<AutoCompleteStringCollection>((string)Properties.Settings.Default["MS3CisRadaVydaneHistorie"]);
                //-------------------------------------------------------------------
                // Import prijatych vydanych
                if ((string)Properties.Settings.Default["ImportPrijateVydane"] == "p")
                    rbPrijate.Checked = true;
                else if ((string)Properties.Settings.Default["ImportPrijateVydane"] == "v")
                    rbVydane.Checked = true;
                //-------------------------------------------------------------------
                // Zkratka uctu
                txtMS3UcetZkratka.Text = (string)Properties.Settings.Default["MS3UcetZkratka"];
                // Same JSON-array-to-suggestions pattern as the two series text boxes above.
                txtMS3UcetZkratka.AutoCompleteCustomSource = JsonConvert.DeserializeObject<AutoCompleteStringCollection>((string)Properties.Settings.Default["MS3UcetZkratkaHistorie"]);
                //-------------------------------------------------------------------
                // heslo
                string mS3Pass = (string)Properties.Settings.Default["MS3Pass"];
                // Decides which stored password the text box gets. The plain MS3Pass value is used
                // only when MS3PassSifr is empty. A non-empty MS3PassSifr always wins and is
                // decrypted. With both empty, the box is cleared. For example, MS3Pass "x" with
                // MS3PassSifr empty shows "x". The three branches cover every combination.
                string mS3PassSifr = (string)Properties.Settings.Default["MS3PassSifr"];
                if (!String.IsNullOrEmpty(mS3Pass) && String.IsNullOrEmpty(mS3PassSifr)) {
                    txtHesloMS3.Text = mS3Pass;
                    logger.Info("Pouzito nesifrovane heslo");
                } else if (!String.IsNullOrEmpty(mS3PassSifr)) {
                    // A new SimplerAES instance is created for each decryption. The decrypted text
                    // is written back into mS3Pass before it is shown.
                    SimplerAES aes = new SimplerAES();
                    mS3Pass = aes.Decrypt(mS3PassSifr);
                    txtHesloMS3.Text = mS3Pass;
                    logger.Info("Pouzito sifrovane heslo");
                } else if (String.IsNullOrEmpty(mS3Pass) && String.IsNullOrEmpty(mS3PassSifr)) {
                    txtHesloMS3.Text = "";
                    logger.Info("Pouzito zadne heslo");
                }

                //-------------------------------------------------------------------
                // nacteni MS3SeznamUcJednotek
                string ms3_selectedUcJednotka = (string)Properties.Settings.Default["MS3SeznamUcJednotekVybrana"];
                // The saved MS3 keys are read here but used only later. Each is compared with the
                // outer keys of the matching JSON dictionary to pick the combo entry or unit.
                logger.Info("MS3 vybrana ucetni jednotka: " + ms3_selectedUcJednotka);
                //-------------------------------------------------------------------
                // nacteni MS3SeznamPredkontaci
                string ms3_selectedPredkontace = (string)Properties.Settings.Default["MS3SeznamPredkontaciVybrana"];
                logger.Info("Vybrana predkontace: " + ms3_selectedPredkontace);
                //-------------------------------------------------------------------
                // nacteni MS3SeznamCleneniDPH
                String ms3_selectedSeznamCleneniDPH = (string)Properties.Settings.Default["MS3SeznamCleneniDPHVybrana"];
                logger.Info("Vybrana CleneniDPH: " + ms3_selectedSeznamCleneniDPH);
                //-------------------------------------------------------------------
                // nacteni ucetnich jednotek MS3
                string ms3_seznamUcJed = (string)Properties.Settings.Default["MS3SeznamUcJednotek"];
                // ms3_seznamUcJed is kept in a local because it is both logged here and
                // deserialized further down.
                logger.Info("MS3seznam ucetnich jednotek: " + ms3_seznamUcJed);
                //-------------------------------------------------------------------
                // nacteni MS3 seznam predkontaci
                logger.Info("seznam predkontaci: " + (string)Properties.Settings.Default["MS3SeznamPredkontaci"]);
                // An empty setting skips deserialization, so cmbPredkontaceDictMS3 keeps whatever
                // value it had before.
                if ((string)Properties.Settings.Default["MS3SeznamPredkontaci"] != "")
                {
                    try
                    {
                        // Each list is stored as a JSON object of objects. The outer key
                        // identifies the entry, and the inner object maps field names to string
                        // values. If parsing fails, the field keeps its earlier value and the user
                        // is told to reload the data.
                        cmbPredkontaceDictMS3 = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["MS3SeznamPredkontaci"]);
                    } catch (Exception e1)
                    {
                        logger.Error("MS3Naplneni slovniku pro predkontace selhalo. Chyba: "  + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu předkontací se nezdařilo. Zkuste prosím znovu načíst data z Money S3.", "Nelze načíst seznam předkontací", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni MS3 seznam cleneni DPH
                logger.Info("MS3 seznam cleneni DPH: " + (string)Properties.Settings.Default["MS3SeznamCleneniDPH"]);
                if ((string)Properties.Settings.Default["MS3SeznamCleneniDPH"] != "")
                {
                    try
                    {
                        // Same nested-dictionary format and failure handling as the MS3 entries
                        // list above, stored in cmbCleneniDPHDictMS3.
                        cmbCleneniDPHDictMS3 = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["MS3SeznamCleneniDPH"]);
                    } catch (Exception e1)
                    {
                        logger.Error("MS3 Naplneni slovniku pro cleneni DPH selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu členění DPH se nezdařilo. Zkuste prosím znovu načíst data z Money S3.", "Nelze načíst seznam členění DPH", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // Rebuilds comboItemsMS3 from the saved units. Each entry's key is "agenda:rok"
                // and its display text is "agenda; rok:rok". For example, agenda "A" and rok "7"
                // give key "A:7" and text "A; rok:7".
                if (ms3_seznamUcJed != "")
                {
                    try
                    {
                        cmbUcetniJednDictMS3 = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>(ms3_seznamUcJed);
                        // The collection is cleared first, so running the load again rebuilds it
                        // instead of adding to it.
                        comboItemsMS3.Clear();
                        foreach (KeyValuePair<String, Dictionary<String, string>> entry in cmbUcetniJednDictMS3)
                        {
                            // TryGetValue overwrites these starting values. A missing field
                            // becomes null, and null concatenates as empty text. A unit without
                            // "rok" therefore gets the key "A:".
                            string agenda = "", rok = "", agenda_ext = "", rok_ext = "", popis = "";
                            entry.Value.TryGetValue("agenda", out agenda);
                            entry.Value.TryGetValue("rok", out rok);
                            entry.Value.TryGetValue("agenda_ext", out agenda_ext);
                            entry.Value.TryGetValue("rok_ext", out rok_ext);
                            entry.Value.TryGetValue("popis", out popis);
                            string agendaRok = agenda + ":" + rok;
                            comboItemsMS3.Add(agendaRok, agenda + "; rok:" + rok);
                            // The saved selection is compared with the outer dictionary key, not
                            // with the built "agenda:rok" key. The text boxes are filled only for
                            // the unit whose outer key matches.
                            if (entry.Key == ms3_selectedUcJednotka)
                            {
                                txtMS3AgendaRokExt.Text = agendaRok;
                                txtMS3Agenda.Text = popis; 
                                txtMS3RokExt.Text = rok_ext;
                                txtMS3AgendaExt.Text = agenda_ext;
                                // The handler is called directly with a null sender while the loop
                                // is still running. At that moment comboItemsMS3 holds only the
                                // entries up to and including the matched unit.
                                cmbUcetniJednotkyMS3_SelectedIndexChanged(null, new EventArgs());
                            }
                        }
                        logger.Info("MS3 Datasource pro combobox pro ucetni jednotky naplnen");
                    } catch (Exception e1)
                    {
                        logger.Error("MS3 Naplneni slovniku pro ucetni jednotky selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu agend se nezdařilo. Zkuste prosím znovu načíst data z Money S3.", "Nelze načíst seznam agendk", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                // musi byt aby od sebe ttyto  dve veci nebyly zavisle
                if (ms3_selectedPredkontace != "" && cmbPredkontaceS3.Enabled)
                {
                    // Each combo item is cast to KeyValuePair<string,string> by the foreach. The
                    // first item whose Key equals the saved key is selected and the loop stops. If
                    // nothing matches, the current selection is left unchanged.
                    foreach (KeyValuePair<string, string> entry in cmbPredkontaceS3.Items)
                    {
                        if (entry.Key == ms3_selectedPredkontace)
                        {
                            cmbPredkontaceS3.SelectedItem = entry;
                            logger.Info("MS3 Nastavena vybrana predkontace na " + ms3_selectedPredkontace);
                            break;
                        }
                    }
                }
                if (ms3_selectedSeznamCleneniDPH != "" && cmbCleneniDPHS3.Enabled)
                {
                    // Same key-match restore as the MS3 combo above, limited by the Enabled flag
                    // set from the licence.
                    foreach (KeyValuePair<string, string> entry in cmbCleneniDPHS3.Items)
                    {
                        if (entry.Key == ms3_selectedSeznamCleneniDPH)
                        {
                            cmbCleneniDPHS3.SelectedItem = entry;
                            logger.Info("MS3 Nastavena vybrana cleneni DPH na " + ms3_selectedSeznamCleneniDPH);
                            break;
                        }
                    }
                }
                // Unboxes the bool settings directly. Each checkbox shows the stored value, and
                // the value is logged so the startup state can be traced.
                chkDuplicityMS3.Checked = (bool)(Properties.Settings.Default["MS3KontrolaDuplicity"]);
                logger.Info("KontrolaDuplicityMS3: " + chkDuplicityMS3.Checked.ToString());
                ChkMS3DeleteData.Checked = (bool)(Properties.Settings.Default["MS3SmazData"]);
                logger.Info("MS3SmazData: " + ChkMS3DeleteData.Checked.ToString());
                chkImportPrilohyMS3.Checked = (bool)(Properties.Settings.Default["MS3UkladatPrilohy"]);
                logger.Info("MS3UkladatPrilohy: " + chkImportPrilohyMS3.Checked.ToString());
                //-------------------------------------------------------------------
                // nacteni adresare pohody ===============
                txtAdrPohoda.Text = (string)Properties.Settings.Default["PohodaCesta"];
                logger.Info("Adresar Pohody: " + txtAdrPohoda.Text);                
                // Derives the executable path from the folder text. "C:\P" gives
                // "C:\P\pohoda.exe", and an empty folder gives just "pohoda.exe". The registry
                // lookup after initialization may replace this value.
                cnfPohodaExe = Path.Combine(txtAdrPohoda.Text, "pohoda.exe");
                //-------------------------------------------------------------------
                // nacteni uzivatele ==============
                txtJmeno.Text = (string)Properties.Settings.Default["PohodaJmeno"];
                logger.Info("Uzivatel: " + txtJmeno.Text);
                //-------------------------------------------------------------------
                // nacteni hesla ==================
                string pohodaPass = (string)Properties.Settings.Default["PohodaHeslo"];
                string pohodaPassSifr = (string)Properties.Settings.Default["PohodaHesloSifr"];
                // Same password precedence as the MS3 block, using PohodaHeslo and
                // PohodaHesloSifr: the encrypted value wins whenever it is present, otherwise the
                // plain one is used, otherwise the box is cleared.
                if (!String.IsNullOrEmpty(pohodaPass) && String.IsNullOrEmpty(pohodaPassSifr)) {
                    txtHeslo.Text = pohodaPass;
                    logger.Info("Pouzito nesifrovane heslo");
                } else if (!String.IsNullOrEmpty(pohodaPassSifr)) {
                    SimplerAES aes = new SimplerAES();
                    pohodaPass = aes.Decrypt(pohodaPassSifr);
                    txtHeslo.Text = pohodaPass;
                    logger.Info("Pouzito sifrovane heslo");
                } else if (String.IsNullOrEmpty(pohodaPass) && String.IsNullOrEmpty(pohodaPassSifr)) {
                    txtHeslo.Text = "";
                    logger.Info("Pouzito zadne heslo");
                }
                //-------------------------------------------------------------------
                if (txtJmeno.Text == "")
                {
                    txtJmeno.Text = "Admin";
                }

                //-------------------------------------------------------------------
                // nacteni ucetnich jednotek pro Pohodu
                String selectedUcJednotka = (string)Properties.Settings.Default["SeznamUcJednotekVybrana"];
                logger.Info("vybrana ucetni jednotka: " + selectedUcJednotka);
                //-------------------------------------------------------------------
                // nacteni predkontaci
                String selectedPredkontace = (string)Properties.Settings.Default["SeznamPredkontaciVybrana"];
                logger.Info("Vybrana predkontace: " + selectedPredkontace);
                //-------------------------------------------------------------------
                // nacteni cleneni DPH
                String selectedSeznamCleneniDPH = (string)Properties.Settings.Default["SeznamCleneniDPHVybrana"];
                logger.Info("Vybrana CleneniDPH: " + selectedSeznamCleneniDPH);
                //-------------------------------------------------------------------
                // nacteni stitku
                String selectedStitky = (string)Properties.Settings.Default["StitkyVybrany"];
                logger.Info("StitkyVybrany: " + selectedStitky);
                //-------------------------------------------------------------------
                // nacteni ucetnich jednotek
                string seznamUcJed = (string)Properties.Settings.Default["SeznamUcJednotek"];
                logger.Info("seznam ucetnich jednotek: " + seznamUcJed);
                // Rebuilds comboItems from the saved units. The key is the outer JSON key and the
                // display text is "company; IČ: ico; rok: year". For example, company "C", ico "1"
                // and year "9" show "C; IČ: 1; rok: 9".
                if (seznamUcJed != "")
                {
                    try
                    {
                        cmbUcetniJednDict = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>(seznamUcJed);
                        comboItems.Clear();
                        string company = "";
                        string ico = "";
                        string year = "";
                        foreach (KeyValuePair<String, Dictionary<String, string>> entry in cmbUcetniJednDict)
                        {
                            // The three values are reset on every pass. A missing inner field
                            // still ends up as null through TryGetValue, and it shows as empty
                            // text in the concatenation.
                            company = "";
                            ico = "";
                            year = "";
                            entry.Value.TryGetValue("company", out company);
                            entry.Value.TryGetValue("ico", out ico);
                            entry.Value.TryGetValue("year", out year);
                            comboItems.Add(entry.Key, company + "; IČ: " + ico + "; rok: " + year);
                        }
                        logger.Info("Datasource pro combobox pro ucetni jednotky naplnen");
                    } catch (Exception e1)
                    {
                        logger.Error("Naplneni slovniku pro ucetni jednotky selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu účetních jednotek se nezdařilo. Zkuste prosím znovu načíst data z Pohody.", "Nelze načíst seznam účetních jednotek", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni predkontaci
                logger.Info("seznam predkontaci: " + (string)Properties.Settings.Default["SeznamPredkontaci"]);
                // Same nested-dictionary load as the MS3 lists, stored in cmbPredkontaceDict. A
                // failed parse keeps the earlier dictionary and shows an error dialog.
                if ((string)Properties.Settings.Default["SeznamPredkontaci"] != "")
                {
                    try
                    {
                        cmbPredkontaceDict = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["SeznamPredkontaci"]);
                    } catch (Exception e1)
                    {
                        logger.Error("Naplneni slovniku pro predkontace selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu předkontací se nezdařilo. Zkuste prosím znovu načíst data z Pohody.", "Nelze načíst seznam předkontací", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni cleneni DPH
                logger.Info("seznam cleneni DPH: " + (string)Properties.Settings.Default["SeznamCleneniDPH"]);
                if ((string)Properties.Settings.Default["SeznamCleneniDPH"] != "")
                {
                    try
                    {
                        cmbCleneniDPHDict = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["SeznamCleneniDPH"]);
                    } catch (Exception e1)
                    {
                        logger.Error("Naplneni slovniku pro cleneni DPH selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu členění DPH se nezdařilo. Zkuste prosím znovu načíst data z Pohody.", "Nelze načíst seznam členění DPH", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni stitku
                logger.Info("seznam stitku: " + (string)Properties.Settings.Default["Stitky"]);
                // A broken Stitky setting is only logged. No dialog is shown, unlike the other
                // saved lists.
                if ((string)Properties.Settings.Default["Stitky"] != "")
                {
                    try
                    {
                        cmbStitkyDict = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["Stitky"]);
                    } catch (Exception e1)
                    {
                        logger.Error("Naplneni slovniku pro Stitky selhalo. Chyba: " + e1.Message);
                    }
                }
                //-------------------------------------------------------------------
                try
                {
                    // The combo is bound only when at least one unit was rebuilt, so an empty or
                    // unparsable setting leaves cmbUcetniJednotky unbound.
                    if (comboItems.Count > 0)
                    {
                        // The handler is detached while DataSource is set, so any selection change
                        // caused by binding does not run it. It is attached again right after.
                        cmbUcetniJednotky.SelectedIndexChanged -= cmbUcetniJednotky_SelectedIndexChanged;
                        // Binding a BindingSource over the dictionary makes each item a
                        // KeyValuePair. Value is shown and Key is returned, which is why the loops
                        // below cast items to KeyValuePair<string,string>.
                        cmbUcetniJednotky.DisplayMember = "Value";
                        cmbUcetniJednotky.ValueMember = "Key";
                        cmbUcetniJednotky.DataSource = new BindingSource(comboItems, null);
                        cmbUcetniJednotky.SelectedIndexChanged += cmbUcetniJednotky_SelectedIndexChanged;
                        logger.Info("Naplneni comba pro ucetni jednotky");
                        if (selectedUcJednotka != "")
                        {
                            foreach (KeyValuePair<string, string> entry in cmbUcetniJednotky.Items)
                            {
                                if (entry.Key == selectedUcJednotka)
                                {
                                    // The handler is detached again around the assignment and then
                                    // invoked once explicitly with the combo as sender. As a
                                    // result it runs exactly once for the restored unit, and not
                                    // at all when no saved key matches.
                                    cmbUcetniJednotky.SelectedIndexChanged -= cmbUcetniJednotky_SelectedIndexChanged;
                                    cmbUcetniJednotky.SelectedItem = entry;
                                    cmbUcetniJednotky.SelectedIndexChanged += cmbUcetniJednotky_SelectedIndexChanged;
                                    cmbUcetniJednotky_SelectedIndexChanged(cmbUcetniJednotky, new EventArgs());
                                    logger.Info("Nastavena vybrana ucetni jedniotka na " + selectedUcJednotka);
                                    break;
                                }
                            }
                        }
                    }
                } catch (Exception e1)
                {
                    logger.Error("Naplneni comba pro ucetni jednotky selhalo. Chyba: " + e1.Message);
                    MessageBox.Show("Načtení uloženého seznamu účetních jednotek se nezdařilo. Zkuste prosím znovu načíst data z Pohody.", "Nelze načíst seznam účetních jednotek", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // musi byt aby od sebe ttyto  dve veci nebyly zavisle
                if (selectedPredkontace != "" && cmbPredkontace.Enabled)
                {
                    // Restored only when the licence left cmbPredkontace enabled. The items
                    // present at this point are matched by Key, and the first match is selected.
                    foreach (KeyValuePair<string, string> entry in cmbPredkontace.Items)
                    {
                        if (entry.Key == selectedPredkontace)
                        {
                            cmbPredkontace.SelectedItem = entry;
                            logger.Info("Nastavena vybrana predkontace na " + selectedPredkontace);
                            break;
                        }
                    }
                }
                if (selectedSeznamCleneniDPH != "" && cmbCleneniDPH.Enabled)
                {
                    foreach (KeyValuePair<string, string> entry in cmbCleneniDPH.Items)
                    {
                        if (entry.Key == selectedSeznamCleneniDPH)
                        {
                            cmbCleneniDPH.SelectedItem = entry;
                            logger.Info("Nastavena vybrana cleneni DPH na " + selectedSeznamCleneniDPH);
                            break;
                        }
                    }
                }
                // Same restore pattern for cmbStitky. An empty saved key or a disabled combo
                // leaves the selection unchanged.
                if (selectedStitky != "" && cmbStitky.Enabled)
                {
                    foreach (KeyValuePair<string, string> entry in cmbStitky.Items)
                    {
                        if (entry.Key == selectedStitky)
                        {
                            cmbStitky.SelectedItem = entry;
                            logger.Info("Nastavena vybrany stitek na " + selectedStitky);
                            break;
                        }
                    }
                }
                // The duplicity checkbox is taken straight from the bool setting.
                chkDuplicity.Checked = (bool)(Properties.Settings.Default["KontrolaDuplicity"]);
                logger.Info("KontrolaDuplicity: " + chkDuplicity.Checked.ToString());
                //-------------------------------------------------------------------
                // nacteni FB server
                txtFBServer.Text = (string)Properties.Settings.Default["FBServer"];
                logger.Info("FB server: " + txtFBServer.Text);
                //-------------------------------------------------------------------
                // nacteni FB uzivatele ==============
                txtFBUser.Text = (string)Properties.Settings.Default["FBUser"];
                logger.Info("FBUzivatel: " + txtFBUser.Text);
                //-------------------------------------------------------------------
                // nacteni FB hesla ==================
                string FBPass = (string)Properties.Settings.Default["FBPass"];
                string FBPassSifr = (string)Properties.Settings.Default["FBPassSifr"];
                // Same precedence as the other credentials: FBPassSifr, when present, is decrypted
                // and wins over the plain FBPass.
                if (!String.IsNullOrEmpty(FBPass) && String.IsNullOrEmpty(FBPassSifr)) {
                    txtFBPass.Text = FBPass;
                    logger.Info("Pouzito nesifrovane heslo");
                } else if (!String.IsNullOrEmpty(FBPassSifr)) {
                    SimplerAES aes = new SimplerAES();
                    FBPass = aes.Decrypt(FBPassSifr);
                    txtFBPass.Text = FBPass;
                    logger.Info("Pouzito sifrovane heslo");
                } else if (String.IsNullOrEmpty(FBPass) && String.IsNullOrEmpty(FBPassSifr)) {
                    txtFBPass.Text = "";
                    logger.Info("Pouzito zadne heslo");
                }

                //-------------------------------------------------------------------
                // nacteni FB ucetnich jednotek
                String FBselectedUcJednotka = (string)Properties.Settings.Default["FBSeznamUcJednotekVybrana"];
                logger.Info("vybrana FB ucetni jednotka: " + FBselectedUcJednotka);
                //-------------------------------------------------------------------
                // nacteni FB predkontaci
                String FBselectedPredkontace = (string)Properties.Settings.Default["FBSeznamPredkontaciVybrana"];
                logger.Info("Vybrana FB predkontace: " + FBselectedPredkontace);
                //-------------------------------------------------------------------
                // nacteni stitku
                String FBselectedStitky = (string)Properties.Settings.Default["FBStitkyVybrany"];
                logger.Info("FBStitkyVybrany: " + FBselectedStitky);
                //-------------------------------------------------------------------
                // nacteni FB ucetnich jednotek
                string FBseznamUcJed = (string)Properties.Settings.Default["FBSeznamUcJednotek"];
                logger.Info("seznam ucetnich jednotek FB: " + FBseznamUcJed);
                // The FB units use only the "nazev" field as display text, with the outer JSON key
                // as the combo key. "dbNazev" is read into a local but is not part of the entry.
                if (FBseznamUcJed != "")
                {
                    try
                    {
                        cmbUcetniJednDictFB = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>(FBseznamUcJed);
                        comboItemsFB.Clear();
                        string nazev = "";
                        string dbNazev = "";
                        foreach (KeyValuePair<String, Dictionary<String, string>> entry in cmbUcetniJednDictFB)
                        {
                            // Resetting is not required, because TryGetValue assigns null when a
                            // field is missing. A unit without "nazev" therefore shows as an empty
                            // line.
                            nazev = "";
                            dbNazev = "";
                            entry.Value.TryGetValue("nazev", out nazev);
                            entry.Value.TryGetValue("dbNazev", out dbNazev);
                            comboItemsFB.Add(entry.Key, nazev); 
                        }
                        logger.Info("Datasource FB pro combobox pro ucetni jednotky naplnen");
                    }
                    catch (Exception e1)
                    {
                        logger.Error("Naplneni FB slovniku pro ucetni jednotky selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého seznamu účetních jednotek FlexiBee se nezdařilo. Zkuste prosím znovu načíst data z FlexiBee.", "Nelze načíst seznam účetních jednotek", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni FB predkontaci
                logger.Info("seznam FB predkontaci: " + (string)Properties.Settings.Default["FBSeznamPredkontaci"]);
                // The FB lists reuse the same nested JSON format. The error text here differs from
                // the other lists.
                if ((string)Properties.Settings.Default["FBSeznamPredkontaci"] != "")
                {
                    try
                    {
                        cmbPredkontaceDictFB = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["FBSeznamPredkontaci"]);
                    }
                    catch (Exception e1)
                    {
                        logger.Error("Naplneni FB slovniku pro predkontace selhalo. Chyba: " + e1.Message);
                        MessageBox.Show("Načtení uloženého předpisu zaúčtování se nezdařilo. Zkuste prosím znovu načíst data z FlexiBee.", "Nelze načíst seznam předkontací", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                //-------------------------------------------------------------------
                // nacteni FB stitku
                logger.Info("seznam FB stitku: " + (string)Properties.Settings.Default["FBStitky"]);
                // As with the unprefixed Stitky setting, a parse failure is only logged and no
                // dialog is shown.
                if ((string)Properties.Settings.Default["FBStitky"] != "")
                {
                    try
                    {
                        cmbStitkyDictFB = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, string>>>((string)Properties.Settings.Default["FBStitky"]);
                    }
                    catch (Exception e1)
                    {
                        logger.Error("Naplneni FB slovniku pro Stitky selhalo. Chyba: " + e1.Message);
                    }
                }
                //-------------------------------------------------------------------
                try
                {
                    // Same bind-and-restore sequence as cmbUcetniJednotky. The handler is detached
                    // during binding and during the restored assignment, and is then called once
                    // directly for the matched unit.
                    if (comboItemsFB.Count > 0)
                    {
                        cmbFBUcetniJednotky.SelectedIndexChanged -= cmbFBUcetniJednotky_SelectedIndexChanged;
                        cmbFBUcetniJednotky.DisplayMember = "Value";
                        cmbFBUcetniJednotky.ValueMember = "Key";
                        cmbFBUcetniJednotky.DataSource = new BindingSource(comboItemsFB, null);
                        cmbFBUcetniJednotky.SelectedIndexChanged += cmbFBUcetniJednotky_SelectedIndexChanged;
                        logger.Info("Naplneni FB comba pro ucetni jednotky");
                        if (FBselectedUcJednotka != "")
                        {
                            foreach (KeyValuePair<string, string> entry in cmbFBUcetniJednotky.Items)
                            {
                                if (entry.Key == FBselectedUcJednotka)
                                {
                                    cmbFBUcetniJednotky.SelectedIndexChanged -= cmbFBUcetniJednotky_SelectedIndexChanged;
                                    cmbFBUcetniJednotky.SelectedItem = entry;
                                    cmbFBUcetniJednotky.SelectedIndexChanged += cmbFBUcetniJednotky_SelectedIndexChanged;
                                    cmbFBUcetniJednotky_SelectedIndexChanged(cmbFBUcetniJednotky, new EventArgs());
                                    logger.Info("Nastavena vybrana FB ucetni jedniotka na " + FBselectedUcJednotka);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e1)
                {
                    logger.Error("Naplneni FB comba pro ucetni jednotky selhalo. Chyba: " + e1.Message);
                    MessageBox.Show("Načtení uloženého seznamu účetních jednotek se nezdařilo. Zkuste prosím znovu načíst data z FlexiBee.", "Nelze načíst seznam účetních jednotek", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                //==========
                // musi byt aby od sebe ttyto  dve veci nebyly zavisle
                if (FBselectedPredkontace != "" && cmbPredkontaceFB.Enabled)
                {
                    foreach (KeyValuePair<string, string> entry in cmbPredkontaceFB.Items)
                    {
                        if (entry.Key == FBselectedPredkontace)
                        {
                            cmbPredkontaceFB.SelectedItem = entry;
                            logger.Info("Nastavena vybrana FB predkontace na " + FBselectedPredkontace);
                            break;
                        }
                    }
                }

                // cmbStitkyFB is restored the same way, using the FBStitkyVybrany key.
                if (FBselectedStitky != "" && cmbStitkyFB.Enabled)
                {
                    foreach (KeyValuePair<string, string> entry in cmbStitkyFB.Items)
                    {
                        if (entry.Key == FBselectedStitky)
                        {
                            cmbStitkyFB.SelectedItem = entry;
                            logger.Info("Nastavena vybrany FB stitek na " + FBselectedStitky);
                            break;
                        }
                    }
                }
                // Two independent bool settings are restored into the FB checkboxes and logged.
                chkDuplicityFB.Checked = (bool)(Properties.Settings.Default["FBKontrolaDuplicity"]);
                logger.Info("KontrolaDuplicityFB: " + chkDuplicityFB.Checked.ToString());
                chkImportPrilohyFB.Checked = (bool)(Properties.Settings.Default["FBUkladatPrilohy"]);
                logger.Info("FBUkladatPrilohy: " + chkImportPrilohyFB.Checked.ToString());
                //-------------------------------------------------------------------
                // nacteni nastaveni IDOKLAD
                //-------------------------------------------------------------------
                string IDokClientID = (string)Properties.Settings.Default["IDOKClientID"];
                string IDokClientIDSifr = (string)Properties.Settings.Default["IDOKClientIDSifr"];
                // The client ID follows the same rule as the passwords: IDOKClientIDSifr wins when
                // present, otherwise the plain IDOKClientID is used, otherwise the box is cleared.
                if (!String.IsNullOrEmpty(IDokClientID) && String.IsNullOrEmpty(IDokClientIDSifr)) {
                    txtiDokClientID.Text = IDokClientID;
                    logger.Info("Pouzito nesifrovane ID");
                } else if (!String.IsNullOrEmpty(IDokClientIDSifr)) {
                    SimplerAES aes = new SimplerAES();
                    IDokClientID = aes.Decrypt(IDokClientIDSifr);
                    txtiDokClientID.Text = IDokClientID;
                    logger.Info("Pouzito sifrovane ID");
                } else if (String.IsNullOrEmpty(IDokClientID) && String.IsNullOrEmpty(IDokClientIDSifr)) {
                    txtiDokClientID.Text = "";
                    logger.Info("Pouzito zadne ID");
                }
                string IDokClientSecret = (string)Properties.Settings.Default["IDOKClientSecret"];
                string IDokClientSecretSifr = (string)Properties.Settings.Default["IDOKClientSecretSifr"];
                // The client secret uses the same three-way choice between the plain and encrypted
                // settings.
                if (!String.IsNullOrEmpty(IDokClientSecret) && String.IsNullOrEmpty(IDokClientSecretSifr)) {
                    txtiDokClientSecret.Text = IDokClientSecret;
                    logger.Info("Pouzito nesifrovane secret");
                } else if (!String.IsNullOrEmpty(IDokClientSecretSifr)) {
                    SimplerAES aes = new SimplerAES();
                    IDokClientSecret = aes.Decrypt(IDokClientSecretSifr);
                    txtiDokClientSecret.Text = IDokClientSecret;
                    logger.Info("Pouzito sifrovane secret");
                } else if (String.IsNullOrEmpty(IDokClientSecret) && String.IsNullOrEmpty(IDokClientSecretSifr)) {
                    txtiDokClientSecret.Text = "";
                    logger.Info("Pouzito zadne secret");
                }
                // The IDOK checkboxes are filled directly from their bool settings.
                chkIDOKDuplicity.Checked = (bool)(Properties.Settings.Default["IDOKKontrolaDuplicity"]);
                logger.Info("IDOKKontrolaDuplicity: " + chkIDOKDuplicity.Checked.ToString());
                chkIDOKAttachment.Checked = (bool)(Properties.Settings.Default["IDOKUkladatPrilohy"]);
                logger.Info("IDOKUkladatPrilohy: " + chkIDOKAttachment.Checked.ToString());

                // nacteni IDOK agendy ==============
                txtIDOKAgenda.Text = (string)Properties.Settings.Default["IDOKAgenda"];
                logger.Info("IDOK agenda: " + txtIDOKAgenda.Text);
                txtIDOKAgendaIC.Text = (string)Properties.Settings.Default["IDOKAgendaIC"];
                logger.Info("IDOK agenda IC: " + txtIDOKAgendaIC.Text);

                // nastaveni adresare importu PDF ===========
                fileName.Text = (string)Properties.Settings.Default["AdresarPDFImport"];
                PDFFilesFolder = fileName.Text;
                logger.Info("Adresar pro PDF import: " + fileName.Text);

                // nacteni akce s fakturami po skenu
                string currDoWithPDFFiles = (string)Properties.Settings.Default["AkceSFakturamiPoSkenu"];
                logger.Info("Vybrana akce s fakturami po skenu: " + currDoWithPDFFiles);
                // An empty saved action, or a combo disabled by the licence, is replaced with
                // DoWithPDFFiles_NOTHING. For example, when the licence disables the combo, a
                // saved action is dropped and NOTHING is looked up instead.
                if (String.IsNullOrEmpty(currDoWithPDFFiles) || !cmbDoWithPDFFiles.Enabled)
                {
                    currDoWithPDFFiles = DoWithPDFFiles_NOTHING;
                    logger.Info("nastavujeme manualne akce s fakturami po skenu: " + currDoWithPDFFiles);
                };
                // Selects the first item whose Key equals the chosen action. If no item has that
                // key, the selection stays as it was.
                foreach (KeyValuePair<string, string> entry in cmbDoWithPDFFiles.Items)
                {
                    if (entry.Key == currDoWithPDFFiles)
                    {
                        cmbDoWithPDFFiles.SelectedItem = entry;
                        logger.Info("Nastavena vybrana akce s fakturami na " + currDoWithPDFFiles);
                        break;
                    }
                }
                // nacteni PDF a ISDOC
                if ((string)Properties.Settings.Default["TypImportuPDFISDOC"] == "PDF")
                rbPDF.Checked = true;
                else if ((string)Properties.Settings.Default["TypImportuPDFISDOC"] == "ISDOC") rbISDOC.Checked = true;
                // nacteni typu faktury
                if ((string)Properties.Settings.Default["TypFakturPapEl"] == "el")
                    rbElFakt.Checked = true;
                else if ((string)Properties.Settings.Default["TypFakturPapEl"] == "pap")
                    rbPapFakt.Checked = true;
                // nacteni nastaveni ctecky
                string currReaders = (string)Properties.Settings.Default["QRCtecka"];
                logger.Info("Vybrana ctecka: " + currReaders);
                // Same fallback as the PDF action: an empty reader setting, or a disabled
                // cmbReaders, falls back to Readers_NONE before the key match.
                if (String.IsNullOrEmpty(currReaders) || !cmbReaders.Enabled)
                {
                    currReaders = Readers_NONE;
                    logger.Info("nastavujeme manualne ctecka: " + currReaders);
                };
                foreach (KeyValuePair<string, string> entry in cmbReaders.Items)
                {
                    if (entry.Key == currReaders)
                    {
                        cmbReaders.SelectedItem = entry;
                        logger.Info("Nastavena vybrana ctecka na " + currReaders);
                        break;
                    }
                }
                //-------------------------------------------------------------------
                // nacteni nastaveni banky
                txtAccountNr.Text = (string)Properties.Settings.Default["BankaUcet"];
                logger.Info("BankaUcet: " + txtAccountNr.Text);
                txtAccountNrPrefix.Text = (string)Properties.Settings.Default["BankaUcetPredcisli"];
                logger.Info("BankaUcetPredcisli: " + txtAccountNrPrefix.Text);

                // This is the last step of the settings restore. The HourGlass from the first
                // scope is disposed right after it.
                chkMakeKPCFile.Checked = (bool)(Properties.Settings.Default["BankaGenerujSoubor"]);
                logger.Info("BankaGenerujSoubor: " + chkMakeKPCFile.Checked.ToString());
            }
            // inicializingForm is cleared before the second scope. Control changes made from here
            // on, such as setting txtAdrPohoda.Text or the bank selection, happen with the flag
            // false.
            inicializingForm = false;
            logger.Info("Form1_Shown");
            using (HourGlass hourGlass = new HourGlass())
            {
                // The registry lookup runs only when no folder was restored and the APP_POHODA tab
                // is selected. A saved folder is never overwritten here.
                if (txtAdrPohoda.Text == "" && SelectedApp == APP_POHODA)
                {
                    logger.Info("Zjistuji adresar pohody z registru");
                    // pouzije se jen prave jedna nainstalovana pohoda
                    try
                    {
                        String pkey = "";

                        // On a 64-bit OS the Wow6432Node uninstall branch is read. On a 32-bit OS
                        // the plain branch is read.
                        if (Environment.Is64BitOperatingSystem)
                        {
                            pkey = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                        } else { 
                            pkey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
                        }
                        logger.Info("hledam " + pkey);
                        // OpenSubKey returns null when the key is missing, which leads to the
                        // error log in the else branch below.
                        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(pkey);
                        if (key != null)
                        {
                           // Reads InstallLocation from each uninstall subkey. Only locations that
                           // contain both substrings, compared without regard to case, are kept.
                           // Each subkey is disposed by the using inside the Select.
                           var pohodas = key.GetSubKeyNames()
                               .Select(keyName => key.OpenSubKey(keyName))
                               .Select(subkey => { using (subkey) return subkey.GetValue("InstallLocation") as string; })
                               .Where(installLocm => installLocm != null && installLocm.IndexOf("POHODA", StringComparison.OrdinalIgnoreCase) >= 0)
                               .Where(installLocm => installLocm != null && installLocm.IndexOf("STORMWARE", StringComparison.OrdinalIgnoreCase) >= 0);

                            // Select never returns null, so pohodas is never null here. The query
                            // is lazy and runs again on each Count() and First() call, which
                            // reopens (and closes again) every uninstall subkey each time.
                            if (pohodas != null && pohodas.Count() == 1)
                            {
                                logger.Info("nasla se prave jedna nainstalovana pohoda");
                                // Used only when exactly one location matched. For example, a
                                // location "D:\X" gives "D:\X\pohoda.exe". The executable field,
                                // the dialog's start folder and the text box change together, and
                                // only if that file exists.
                                string firstPohodaPath = pohodas.First<string>();
                                string firstPohodaExe = Path.Combine(firstPohodaPath, "pohoda.exe");
                                if (File.Exists(firstPohodaExe))
                                {
                                    logger.Info("adresar s pohodou nastaven na: " + firstPohodaExe);
                                    cnfPohodaExe = firstPohodaExe;
                                    folderBrowserDialogPohodaAdr.SelectedPath = firstPohodaPath;
                                    txtAdrPohoda.Text = folderBrowserDialogPohodaAdr.SelectedPath;

                                }
                            }
                            else if (pohodas == null)
                            {
                                logger.Error("dotaz na pohodu nic nenasel");
                            }
                            else if (pohodas.Count() != 1)
                            {
                                // This branch logs the count for any result other than one,
                                // including zero matches. In every such case txtAdrPohoda stays
                                // empty.
                                logger.Error("nalezeno vic pohod: " + pohodas.Count());
                            }
                            key.Close();
                        } else
                        {
                            logger.Error("nelze otevrit klic " + pkey);
                        }
                    } catch(Exception e1)
                    {
                        // Any registry or query exception is only logged. The folder stays empty
                        // and the load continues with the bank list.
                        logger.Error("Chyba pri vyhledani nainstalovanych programu, chyba: " + e1.Message);
                    }
                }
                //-------------------------------------------------------------------
                // naplneni comba banky
                logger.Info("nacteni cseznamu bank");
                // The CSV path is resolved next to the entry assembly, the same way the help file
                // path is.
                string bank_codes = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), BANK_CODES);
                string bank_codes_dnl = Path.Combine(TmpDirectoryName, BANK_CODES_DNL);
                // The bank code list is read from a CSV file beside the executable. If the file is
                // missing, File.OpenRead throws and nothing catches it here, so the rest of the
                // load is skipped. The reader is closed once the list is read.
                StreamReader csv = new StreamReader(File.OpenRead(bank_codes));
                // This comboItems is a new local Dictionary used only for the bank combo. It is
                // built separately from the comboItems that feeds cmbUcetniJednotky.
                Dictionary<string, string> comboItems = new Dictionary<string, string>();                
                // counter skips the first CSV line as a header. Every later line is split on ';',
                // with column 0 as the key and column 1 as the bank name. For example, "1234;Name"
                // becomes key "1234" with text "1234 - Name". Codes must be unique and each line
                // needs a second field, because Add and values[1] throw otherwise.
                int counter = 0;
                while (!csv.EndOfStream)
                {
                    counter++;
                    var line = csv.ReadLine();
                    var values = line.Split(';');
                    if (counter > 1)
                    {
                        comboItems.Add(values[0], values[0] + " - " + values[1]);
                    }
                }
                csv.Close();
                // The bank combo is bound with Key and Value members like the unit combos. No
                // SelectedIndexChanged handler is detached here.
                cmbBankCode.DisplayMember = "Value";
                cmbBankCode.ValueMember = "Key";
                cmbBankCode.DataSource = new BindingSource(comboItems, null);
                logger.Info("naplnen kombobox pro seznam bank");
                // Restores the saved bank by matching its code against item keys. An empty setting
                // or an unknown code leaves the selection made by binding.
                String selectedBanka = (string)Properties.Settings.Default["BankaKod"];
                if (selectedBanka != "")
                {
                    foreach (KeyValuePair<string, string> entry in cmbBankCode.Items)
                    {
                        if (entry.Key == selectedBanka)
                        {
                            cmbBankCode.SelectedItem = entry;
                            logger.Info("Nastavena vybrana banka na " + selectedBanka);
                            break;
                        }
                    }
                }
                // RunWorkerAsync raises InvalidOperationException when the worker is already busy.
                // This catch only logs that and any other start failure, and the form still opens.
                try { 
                    logger.Info("spusteni backgroundWorker1");
                    backgroundWorker1.RunWorkerAsync();
                }
                catch(Exception e1)
                {
                    logger.Error("neco se nepovedlo s backgroundWorker1, chyba: " + e1.Message);
                }

                logger.Info("zobrazeni aplikace");
            }
            logger.Info("konec Form1_Shown");
            logger.Info("aktivni tlacitko");
            // Keyboard focus is set last, after all the restore work, so the DecodeQR control is
            // the one focused when loading finishes.
            this.ActiveControl = DecodeQR;
            logger.Info("konec aktivni tlacitko");
        }

        /// <summary>
        /// Overi licenci u licencniho serveru vyrobce. Bez cisla nebo vlastnika je to Start verze bez dotazu.
        /// showDetails vyplni udaje o licenci ve formulari a nastavi funkce programu.
        /// </summary>
        private bool isLicenseValid(string nr, string owner, bool showDetails)
        {
            // The result and the licence fields are reset before any request. A skipped, failed or
            // rejected check therefore leaves LICENSE_START, non-test, DateTime.MinValue expiry
            // and the "-----" count.
            bool platna = false;
            string pocet = "-----";
            licenseType = LICENSE_START;
            testLicense = false;
            licenseExpiredDate = DateTime.MinValue;
            // The HTTP request is made only when both number and owner are non-empty. Without them
            // the method goes straight to the display step with the Start defaults.
            if (!string.IsNullOrEmpty(nr) && !string.IsNullOrEmpty(owner))
            {
                try
                {
                    using (MyWebClient wc = new MyWebClient())
                    {
                        wc.Encoding = System.Text.Encoding.UTF8;
                        // Both parameters are percent-escaped, so a number "A B" is sent as
                        // "A%20B". The base address comes from the WebURL setting.
                        string url = Properties.Settings.Default.WebURL + "licence.php?nr=" + Uri.EscapeDataString(nr) + "&ownr=" + Uri.EscapeDataString(owner);
                        // DownloadString blocks until the reply arrives. A reply that is not a
                        // JSON object makes Parse throw, and the catch below logs it and leaves
                        // the result false.
                        Newtonsoft.Json.Linq.JObject lic = Newtonsoft.Json.Linq.JObject.Parse(wc.DownloadString(url));
                        // The nullable cast means a missing or null "Platna" compares as not true,
                        // so only an explicit true accepts the licence.
                        if ((bool?)lic["Platna"] == true)
                        {
                            platna = true;
                            licenseType = (string)lic["Typ"];
                            // Missing "Testovaci" or "Platnost" fields fall back to false and
                            // DateTime.MinValue. The display step then treats MinValue as "no
                            // expiry date" and shows "-----".
                            testLicense = (bool?)lic["Testovaci"] ?? false;
                            licenseExpiredDate = (DateTime?)lic["Platnost"] ?? DateTime.MinValue;
                            pocet = (string)lic["Pocet"];
                        }
                        else
                        {
                            // For a rejection, the server's "Zprava" text is logged together with
                            // the number. The licence fields keep the Start defaults.
                            logger.Error("Licence " + nr + " odmitnuta: " + (string)lic["Zprava"]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Network, parse and cast errors all end here. They are logged and not shown
                    // to the user, and the method goes on to the display step.
                    logger.Error("Chyba pri overeni licence: " + ex.Message);
                }
            }
            // The labels and features are updated only on request. Calls with showDetails false
            // change licenseType, testLicense and licenseExpiredDate but leave the form as it is.
            if (showDetails)
            {
                string noneLic = "-----";
                lblLicenseType.Text = licenseType + (testLicense ? " (testovací)" : "");
                lblLicOwner.Text = platna ? owner : noneLic;
                lblLicNumber.Text = platna ? nr : noneLic;
                // The expiry is shown as day.month.year without leading zeros, or "-----" when no
                // date later than DateTime.MinValue was received.
                lblLicExpiredDate.Text = licenseExpiredDate > DateTime.MinValue ? licenseExpiredDate.ToString("d.M.yyyy") : noneLic;
                lblLicCount.Text = pocet;
                // The order button stays visible for an invalid licence and also for a valid test
                // licence. It is hidden only for a valid non-test licence.
                btnOrderLicense.Visible = !platna || testLicense;
                // The window title gets the licence type appended only when the check succeeded.
                // Otherwise it is reset to the plain title.
                this.Text = platna ? title + " - " + licenseType : title;
                // The features follow licenseType. After a failed or skipped check that is
                // LICENSE_START, so the combos are enabled in that case.
                setProgramFeatures(licenseType);
            }
            return platna;
        }

        /// <summary>
        /// Start a Profi: predkontace, cleneni DPH, stitky, ARES a platebni prikazy; Standard je nema.
        /// </summary>
        private void setProgramFeatures(string licenseType)
        {
            // rozsirene is true only for the exact strings LICENSE_START and LICENSE_PROFI. Any
            // other type from the server, including different letter case, disables all nine
            // combos listed below.
            bool rozsirene = licenseType == LICENSE_START || licenseType == LICENSE_PROFI;
            cmbPredkontace.Enabled = rozsirene;
            cmbPredkontaceFB.Enabled = rozsirene;
            cmbPredkontaceS3.Enabled = rozsirene;
            cmbCleneniDPH.Enabled = rozsirene;
            cmbCleneniDPHS3.Enabled = rozsirene;
            cmbStitky.Enabled = rozsirene;
            cmbStitkyFB.Enabled = rozsirene;
            // cmbReaders and cmbDoWithPDFFiles depend on the same flag. When they are disabled,
            // the load falls back to Readers_NONE and DoWithPDFFiles_NOTHING.
            cmbReaders.Enabled = rozsirene;
            cmbDoWithPDFFiles.Enabled = rozsirene;
        }
    }
}
