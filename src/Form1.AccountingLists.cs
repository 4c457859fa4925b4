/*
 * Loads the code lists the invoice form offers for the selected accounting unit from three
 * sources: Pohoda, Money S3 and an FB server reached through readFBData. The lists are
 * pre-postings (predkontace), VAT classifications, labels and address books. Pohoda runs in its
 * XML mode: PohodaDotaz wraps items built by PohodaPolozka into a dataPack and writes it to the
 * input directory, and udelejINI writes the shared INI. SpustPohoduXML then runs Pohoda and waits,
 * and IsResponseOK checks the answer before it is parsed. Money S3 is started with command-line
 * switches and its export file is parsed. cmbUcetniJednotky_SelectedIndexChanged caches the
 * resulting dictionaries per unit key, and several exported files in the output directory also act
 * as caches that stop the external program from running again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using QRCodeScanner;

using System.Dynamic;
using System.IO.Compression;

using Newtonsoft.Json;
using RestSharp;
using Logger = NLog.Logger;
using Newtonsoft.Json.Linq;
using ClosedXML.Excel;
using System.Xml.Schema;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// nacteni predkontaci a cleneni DPH z Money S3 pro danou agendu a rok
        /// vraci pole [predkontace, cleneniDPH]
        /// </summary>
        private Dictionary<string, string>[] nactiPredkontaceMS3(string agenda, string rok, string selectedKey, bool onlyFirmaInfo)
        {
            // Both dictionaries are keyed by "VF:" or "PF:" plus an abbreviation, so one
            // dictionary serves both invoice kinds, and the values are the descriptions shown to
            // the user. The result is a two-element array with pre-postings at index 0 and VAT
            // classifications at index 1. With onlyFirmaInfo set, only the seeded fallback entries
            // come back.
            Dictionary<string, string> predkontace = new Dictionary<string, string>();
            Dictionary<string, string> cleneniDPH = new Dictionary<string, string>();

            logger.Info("Nacitani seznamu predkontaci z MS3 pro jednotku " + agenda + " a rok " + rok);

            // The "Nevím" fallbacks are added before anything is read, so even an export with no
            // matching rows yields one selectable entry per invoice kind.
            predkontace["VF:Nevím"] = "Bez předkontace";
            predkontace["PF:Nevím"] = "Bez předkontace";
            cleneniDPH["VF:Nevím"] = "Bez členění DPH";
            cleneniDPH["PF:Nevím"] = "Bez členění DPH";

            try
            {
                // resFile is a bare name; SpustMoneyXML sets the working directory to
                // XMLOutputtDirectoryName, so it lands beside the data file. Example: agenda "A"
                // and rok "R" give "A_R_predkont.res.xml" and "A_R_seznamy.xml" in the output
                // directory.
                string resFile = agenda + "_" + rok + "_predkont.res.xml";
                string seznamyFile = Path.Combine(XMLOutputtDirectoryName, agenda + "_" + rok + "_seznamy.xml");

                bool spusteno = false;
                // The export file doubles as a cache: once it exists, Money S3 is not started
                // again for this agenda and year, and the file on disk is parsed as it is.
                if (!File.Exists(seznamyFile))
                {
                    spusteno = SpustMoneyXML(agenda, rok, " /eXXXML /fcE_SEZNAMY /ftD /fw- /fmN ", resFile, seznamyFile);
                }
                else
                {
                    spusteno = true;
                }

                // SpustMoneyXML returns false only when the executable cannot be found, so whether
                // the export worked is judged by the data file existing afterwards.
                if (spusteno)
                {
                    if (File.Exists(seznamyFile))
                    {
                        XDocument doc = XDocument.Load(seznamyFile);

                        // Missing attributes cast to null; an empty ICO leaves out the "IČ:" part,
                        // and a date failing the exact yyyy-MM-dd parse drops the whole period
                        // part.
                        string ico = (string)doc.Root.Attribute("ICAgendy");
                        string rokOd = (string)doc.Root.Attribute("HospRokOd");
                        string rokDo = (string)doc.Root.Attribute("HospRokDo");

                        // Example: ICO "123" and two valid dates give "IČ: 123; období:
                        // dd.MM.yyyy-dd.MM.yyyy" with the dates reformatted; without an ICO the
                        // text starts with "; období:".
                        string popis = "";
                        if (!string.IsNullOrEmpty(ico))
                        {
                            popis = popis + "IČ: " + ico;
                        }

                        DateTime datumOd, datumDo;
                        if (DateTime.TryParseExact(rokOd, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out datumOd) &&
                            DateTime.TryParseExact(rokDo, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out datumDo))
                        {
                            popis = popis + "; období: " + datumOd.ToString("dd.MM.yyyy") + "-" + datumDo.ToString("dd.MM.yyyy");
                        }

                        Dictionary<string, string> jednotka = new Dictionary<string, string>();
                        // The unit's entry in cmbUcetniJednDictMS3 is updated and written back
                        // under selectedKey. Its "popis" and "ico" values are therefore set by
                        // every successful call, including one made only for company info.
                        cmbUcetniJednDictMS3.TryGetValue(selectedKey, out jednotka);

                        string nazev = "";
                        jednotka.TryGetValue("nazev", out nazev);
                        if (!string.IsNullOrEmpty(nazev))
                        {
                            jednotka["popis"] = nazev + "; " + popis;
                        }
                        else
                        {
                            jednotka["popis"] = popis;
                        }
                        // The combined description is also shown directly in the Money S3 agenda
                        // text box.
                        txtMS3Agenda.Text = jednotka["popis"];
                        jednotka["ico"] = ico;
                        cmbUcetniJednDictMS3[selectedKey] = jednotka;

                        if (!onlyFirmaInfo)
                        {
                            // Descendants returns an empty sequence, not null, so Count() > 0
                            // picks the branch. When any Predkontace element exists, PredkontaceDE
                            // elements are not read at all.
                            IEnumerable<XElement> seznamPredkontaci = doc.Root.Descendants("Predkontace");
                            IEnumerable<XElement> seznamPredkontaciDE = doc.Root.Descendants("PredkontaceDE");

                            if (seznamPredkontaci != null && seznamPredkontaci.Count() > 0)
                            {
                                foreach (XElement item in seznamPredkontaci)
                                {
                                    string zkratka = (string)item.Element("Zkrat");
                                    string popisPredkontace = (string)item.Element("Popis");
                                    string typ = (string)item.Element("Typ");

                                    // Rows whose Typ matches neither constant are skipped, and a
                                    // repeated abbreviation overwrites the earlier description.
                                    if (typ == MS3_PF)
                                    {
                                        predkontace["PF:" + zkratka] = popisPredkontace;
                                    }
                                    else if (typ == MS3_VF)
                                    {
                                        predkontace["VF:" + zkratka] = popisPredkontace;
                                    }
                                }
                            }
                            else if (seznamPredkontaciDE != null && seznamPredkontaciDE.Count() > 0)
                            {
                                foreach (XElement item in seznamPredkontaciDE)
                                {
                                    string zkratka = (string)item.Element("Zkrat");
                                    string popisPredkontace = (string)item.Element("Popis");
                                    string typ = (string)item.Element("Typ");

                                    // In this element set "V" rows are filed under the "PF:"
                                    // prefix and "P" rows under "VF:"; other types are skipped.
                                    if (typ == "V")
                                    {
                                        predkontace["PF:" + zkratka] = popisPredkontace;
                                    }
                                    else if (typ == "P")
                                    {
                                        predkontace["VF:" + zkratka] = popisPredkontace;
                                    }
                                }
                            }

                            string[] zkratkyPDP = null;
                            if (!string.IsNullOrEmpty(cnfMS3SeznamZkratekPDP))
                            {
                                // The list is split on commas without trimming, so "a,b" matches
                                // Kolonka "b", but "a, b" does not, because its second item keeps
                                // a leading space.
                                zkratkyPDP = cnfMS3SeznamZkratekPDP.Split(new char[] { ',' });
                            }

                            foreach (XElement item in doc.Root.Descendants("ClenDPH"))
                            {
                                string zkratka = (string)item.Element("Zkrat");
                                string popisCleneni = (string)item.Element("Popis");
                                string typ = (string)item.Element("Typ");
                                string kolonka = (string)item.Element("Kolonka");
                                string platiOd = (string)item.Element("DatumOd");

                                // Only classifications whose DatumOd text equals
                                // MS3_LEGISLATIVA_OD are taken; rows with other dates, or types
                                // other than "P" and "U", are skipped.
                                if (typ == "P" && platiOd == MS3_LEGISLATIVA_OD)
                                {
                                    cleneniDPH["PF:" + zkratka] = popisCleneni;
                                }
                                else if (typ == "U" && platiOd == MS3_LEGISLATIVA_OD)
                                {
                                    // A "U" row goes under "PF:" when its Kolonka is in the
                                    // configured list and under "VF:" otherwise; with no list
                                    // configured, every "U" row goes to "VF:".
                                    if (zkratkyPDP != null && zkratkyPDP.Contains(kolonka))
                                    {
                                        cleneniDPH["PF:" + zkratka] = popisCleneni;
                                    }
                                    else
                                    {
                                        cleneniDPH["VF:" + zkratka] = popisCleneni;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        string msg = "Soubor " + seznamyFile + " nenalezen";
                        logger.Error(msg);
                        // A run that left no export file is an error even though Money S3 was
                        // started.
                        throw new Exception(msg);
                    }
                }
                else
                {
                    throw new Exception("Chyba při spuštění Money S3 při načítání seznamu předkontací");
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and rethrown as a plain Exception carrying only the
                // message, so callers get the text but not the original exception type.
                logger.Error("Chyba pri nacitani seznamu predkontaci z Money S3, chyba: " + ex.Message);
                throw new Exception(ex.Message);
            }

            return new Dictionary<string, string>[] { predkontace, cleneniDPH };
        }

        private void nactiAdresarMS3(string agenda, string rok, string selectedKey)
        {
        }

        /// <summary>
        /// nacteni adresare z Pohody pro danou ucetni jednotku
        /// </summary>
        private void nactiAdresar(string IC, string typ, string databaze)
        {
            // The response file in the output directory, named after the database, acts as a
            // cache: if it exists, Pohoda is not contacted at all.
            string adresarFile = Path.Combine(XMLOutputtDirectoryName, databaze + "_adresar.xml");

            if (!File.Exists(adresarFile))
            {
                logger.Info("Adresar " + adresarFile + " neexistuje, zkusime nacist z Pohody");

                // The request asks for the whole address book with an empty requestAddressBook
                // element; IC is placed into the dataPack's ico attribute as given.
                string xml = "<?xml version=\"1.0\" encoding=\"windows-1250\"?>\r\n" +
                    "                    <dat:dataPack id=\"1\" ico=\"" + IC + "\" application=\"QRCodeScanner\" version=\"2.0\" note=\"Zadost o adresar\"\r\n" +
                    "                                xmlns:dat=\"http://www.stormware.cz/schema/version_2/data.xsd\" \r\n" +
                    "                                xmlns:lAdb=\"http://www.stormware.cz/schema/version_2/list_addBook.xsd\" \r\n" +
                    "                                xmlns:ftr=\"http://www.stormware.cz/schema/version_2/filter.xsd\" \r\n" +
                    "                                xmlns:typ=\"http://www.stormware.cz/schema/version_2/type.xsd\">\r\n" +
                    "                        <dat:dataPackItem id=\"1\" version=\"2.0\">\r\n" +
                    "                            <lAdb:listAddressBookRequest version=\"2.0\" addressBookVersion=\"2.0\">\r\n" +
                    "                                <lAdb:requestAddressBook>\r\n" +
                    "                                </lAdb:requestAddressBook>\r\n" +
                    "                            </lAdb:listAddressBookRequest>\r\n" +
                    "                        </dat:dataPackItem>\r\n" +
                    "                      </dat:dataPack>";

                try
                {
                    // The request file name and the INI name "pohoda_xml.ini" are fixed and are
                    // overwritten on each call, as in PohodaDotaz, so these Pohoda runs must not
                    // overlap.
                    string requestFile = Path.Combine(XMLInputDirectoryName, "adresar.xml");
                    File.WriteAllText(requestFile, xml);

                    // File mode: Pohoda reads requestFile and writes its answer straight to
                    // adresarFile, the folder arguments stay empty and the input file is kept.
                    string iniFile = udelejINI(requestFile, adresarFile, "", "", databaze, "pohoda_xml.ini", false);

                    // SpustPohoduXML blocks until Pohoda exits. A failed start is only logged
                    // here, so the method returns normally and the caller carries on without an
                    // address book file.
                    if (SpustPohoduXML(txtJmeno.Text, txtHeslo.Text, iniFile))
                    {
                        string chyba;
                        // The error text comes from the response's note attribute, or is a
                        // not-found message when Pohoda wrote no file.
                        if (IsResponseOK(adresarFile, out chyba))
                        {
                            logger.Info("Adresar pro ucetni jednotku " + databaze + " nacten z Pohody OK");
                        }
                        else
                        {
                            string msg = "Chyba při načítání adresáře pro účetní jednotku  " + databaze + ". Chyba: " + chyba;
                            logger.Error(msg);
                            throw new Exception(msg);
                        }
                    }
                    else
                    {
                        logger.Error("Chyba pri spusteni Pohody pri nacitani adresare pro ucetni jednotku " + databaze + " z Pohody");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri nacitani adresare pro ucetni jednotku " + databaze + " z Pohody, chyba :" + ex.Message);
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                logger.Info("Adresar " + adresarFile + " uz existuje, nedelame nic");
            }
        }

        /// <summary>
        /// nacteni adresare z FlexiBee: IC -> kod adresy, z faktury se pak na adresu odkazuje pres code:
        /// </summary>
        private void nactiFBAdresar(string dbNazev)
        {
            logger.Info("nacteni adresare FB");

            // The dictionary is cleared before the request, so after a failure it holds nothing,
            // or only the addresses read before the error.
            adresarDictFB.Clear();
            try
            {
                // Only the kod and ic fields are requested. The returned text is parsed as XML,
                // and an empty result leaves the dictionary empty.
                string data = readFBData("c/" + dbNazev + "/adresar.xml?limit=0&detail=custom:kod,ic", Method.GET, dbNazev, null, true);
                if (!string.IsNullOrEmpty(data))
                {
                    foreach (XElement item in XDocument.Parse(data).Root.Descendants("adresar"))
                    {
                        string kod = (string)item.Element("kod");
                        string ic = (string)item.Element("ic");

                        // Addresses lacking either value are skipped. IC is trimmed for the key,
                        // and a repeated IC keeps the last code read. Example: ic " 123 " with kod
                        // "X" stores "123" → "X".
                        if (!string.IsNullOrEmpty(ic) && !string.IsNullOrEmpty(kod))
                        {
                            adresarDictFB[ic.Trim()] = kod;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Chyba pri nacitani adresare pro FB ucetni jednotku " + dbNazev + " z FB, chyba :" + ex.Message);
                throw new Exception(ex.Message);
            }

            logger.Info("konec nacteni adresare FB, pocet adres: " + adresarDictFB.Count);
        }

        /// <summary>
        /// nacteni predpisu zauctovani z FlexiBee
        /// </summary>
        private Dictionary<string, string> nactiPredkontaceFB(string dbNazev)
        {
            logger.Info("nacteni predkontaci FB");

            Dictionary<string, string> predkontace = new Dictionary<string, string>();
            // The fallback entries use the same "vsbFav::"/"vsbFap::" key style as the loaded
            // entries and are part of every result.
            predkontace["vsbFav::Nevím"] = "Bez zaúčtování";
            predkontace["vsbFap::Nevím"] = "Bez zaúčtování";

            string predkontaceFile = Path.Combine(XMLOutputtDirectoryName, "FB_" + dbNazev + "_predkontace.xml");

            if (!File.Exists(predkontaceFile))
            {
                logger.Info("Predkontace " + predkontaceFile + " neexistuje, zkusime nacist z FB");
                try
                {
                    // The server-side filter returns only rules enabled for at least one of the
                    // two invoice modules; %20 encodes the spaces in the URL.
                    string data = readFBData("c/" + dbNazev + "/predpis-zauctovani/(modulFav=true%20or%20modulFap=true).xml?limit=0&detail=custom:kod,nazev,modulFav,modulFap", Method.GET, dbNazev, null, true);
                    if (!string.IsNullOrEmpty(data))
                    {
                        foreach (XElement item in XDocument.Parse(data).Root.Descendants("predpis-zauctovani"))
                        {
                            string kod = (string)item.Element("kod");
                            string nazev = (string)item.Element("nazev");
                            string modulFav = (string)item.Element("modulFav");
                            string modulFap = (string)item.Element("modulFap");

                            // The flags are compared as element text against C_TRUE. A rule
                            // enabled for both modules is stored twice, once under each prefix,
                            // with the same name.
                            if (modulFav == C_TRUE)
                            {
                                predkontace[FB_vsbFav + kod] = nazev;
                            }
                            if (modulFap == C_TRUE)
                            {
                                predkontace[FB_vsbFap + kod] = nazev;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri nacitani predkontaci pro FB ucetni jednotku " + dbNazev + " z FB, chyba :" + ex.Message);
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                logger.Info("predkontace " + predkontaceFile + " uz existuje, nedelame nic");
            }

            logger.Info("konec nacteni predkontace FB");
            return predkontace;
        }

        /// <summary>
        /// nacteni stitku z FlexiBee
        /// </summary>
        private Dictionary<string, string> nactiStitkyFB(string dbNazev)
        {
            logger.Info("nacteni stitku FB");

            Dictionary<string, string> stitky = new Dictionary<string, string>();
            // The "Žádný" fallback entries map to STITEK_NEVIM and are part of every result.
            stitky["vsbFav::Žádný"] = STITEK_NEVIM;
            stitky["vsbFap::Žádný"] = STITEK_NEVIM;

            string stitkyFile = Path.Combine(XMLOutputtDirectoryName, "FB_" + dbNazev + "_stitky.xml");

            if (!File.Exists(stitkyFile))
            {
                logger.Info("Stitky " + stitkyFile + " neexistuje, zkusime nacist z FB");
                try
                {
                    // The filter compares platiOd and platiDo with currentYear() (%3C= and %3E=
                    // are URL-encoded <= and >=), so only labels whose validity range covers that
                    // year are requested.
                    string data = readFBData("c/" + dbNazev + "/stitek/(platiOd%3C=currentYear()%20and%20platiDo%3E=currentYear()).xml?limit=0&detail=custom:kod,nazev,vsbFav,vsbFap", Method.GET, dbNazev, null, true);
                    if (!string.IsNullOrEmpty(data))
                    {
                        foreach (XElement item in XDocument.Parse(data).Root.Descendants("stitek"))
                        {
                            string kod = (string)item.Element("kod");
                            string nazev = (string)item.Element("nazev");
                            string vsbFav = (string)item.Element("vsbFav");
                            string vsbFap = (string)item.Element("vsbFap");

                            // As with the rules, a label visible in both modules is stored under
                            // both prefixes.
                            if (vsbFav == C_TRUE)
                            {
                                stitky[FB_vsbFav + kod] = nazev;
                            }
                            if (vsbFap == C_TRUE)
                            {
                                stitky[FB_vsbFap + kod] = nazev;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri nacitani stitku pro FB ucetni jednotku " + dbNazev + " z FB, chyba :" + ex.Message);
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                logger.Info("Stitek " + stitkyFile + " uz existuje, nedelame nic");
            }

            logger.Info("konec nacteni stitku FB");
            return stitky;
        }

        private string GetSelectedComboText(ComboBox cmb)
        {
            // The display text comes from comboItems for APP_POHODA or comboItemsFB for
            // APP_FLEXIBEE. Any other application leaves "", and a key missing from the chosen
            // dictionary yields null.
            string text = "";
            string key = GetSelectedComboKey(cmb);

            if (SelectedApp == APP_POHODA)
            {
                comboItems.TryGetValue(key, out text);
            }
            else if (SelectedApp == APP_FLEXIBEE)
            {
                comboItemsFB.TryGetValue(key, out text);
            }

            return text;
        }

        private string GetSelectedComboKey(ComboBox cmb)
        {
            // Items are expected to be KeyValuePair<string, string>, as a BindingSource over a
            // string dictionary supplies them. Any other item type makes the cast throw, which is
            // logged, and "" is returned.
            string key = "";
            if (cmb != null && cmb.SelectedItem != null)
            {
                try
                {
                    key = ((KeyValuePair<string, string>)cmb.SelectedItem).Key;
                    logger.Info("V komboboxu " + cmb.Name + " vybrana polozka: " + key);
                }
                catch (Exception ex)
                {
                    logger.Error("Chyba pri vybrani polozky v komboboxu " + cmb.Name + ", chyba: " + ex.Message);
                }
            }
            return key;
        }

        private void cmbUcetniJednotky_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handler fills three per-unit caches (VAT classification, labels, pre-postings)
            // for keys not yet present, then binds the combos. Loading runs only with
            // LICENSE_START or LICENSE_PROFI and only when inicializingForm is not set. A skipped
            // step adds no entry, so the next selection tries again.
            ComboBox cmb = (ComboBox)sender;
            Dictionary<string, string> jednotka = new Dictionary<string, string>();
            Dictionary<string, string> stitky = new Dictionary<string, string>();
            bool zobrazitPrubeh = false;

            if (cmb != null && cmb.SelectedItem != null)
            {
                using (new HourGlass())
                {
                    string key = GetSelectedComboKey(cmb);
                    string text = GetSelectedComboText(cmb);

                    logger.Info("V komboboxu ucetnich jednotek  vybrana polozka: " + key);

                    // Progress is shown only when the combo has focus, which is the case when the
                    // user changes it; programmatic calls such as the one from
                    // btnNactiUcetniJednotky_Click otherwise run without it. The maximum is larger
                    // when the pre-posting list, and with it the address book, still has to be
                    // loaded.
                    if (cmb.Focused)
                    {
                        zobrazitPrubeh = true;
                        progressBar1.Minimum = 0;
                        if (!cmbPredkontaceDict.ContainsKey(key))
                        {
                            progressBar1.Maximum = 7;
                        }
                        else
                        {
                            progressBar1.Maximum = 3;
                        }
                        progressBar1.Step = 1;
                        progressBar1.Value = 0;
                        setActionStatus("Načítám data pro účetní jednotku " + text + "...", false);
                    }

                    try
                    {
                        // DataSource is cleared before Items.Clear, because WinForms refuses to
                        // modify Items while a data source is bound.
                        cmbPredkontace.DataSource = null;
                        cmbPredkontace.Items.Clear();
                        cmbCleneniDPH.DataSource = null;
                        cmbCleneniDPH.Items.Clear();
                        cmbStitky.DataSource = null;
                        cmbStitky.Items.Clear();

                        // "ico", "unitType" and "year" come from the unit dictionary built in
                        // btnNactiUcetniJednotky_Click; absent entries give null.
                        cmbUcetniJednDict.TryGetValue(key, out jednotka);
                        string ico;
                        jednotka.TryGetValue("ico", out ico);
                        string unitType;
                        jednotka.TryGetValue("unitType", out unitType);
                        string year;
                        jednotka.TryGetValue("year", out year);

                        if (!cmbCleneniDPHDict.ContainsKey(key))
                        {
                            logger.Info("neexistuje pro ni cleneni ve slovniku, nacteme z Pohody");
                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("nacteni cleneni a pridani cleneni do slovniku pro " + key);
                                if (zobrazitPrubeh)
                                {
                                    setActionStatus("Načítám seznam členění DPH pro účetní jednotku " + text + "...", false);
                                }
                                if (!inicializingForm)
                                {
                                    // ContainsKey was checked above, so Add cannot meet a
                                    // duplicate key. If loading throws, no entry is added and the
                                    // catch below reports the error.
                                    cmbCleneniDPHDict.Add(key, nactiCleneniDPH(ico, key));
                                }
                            }
                            else
                            {
                                logger.Info("nenacteni cleneni, nemame licenci profi");
                            }
                        }

                        if (!cmbStitkyDict.ContainsKey(key))
                        {
                            logger.Info("neexistuje pro ni stitky ve slovniku, nacteme z Pohody");
                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("nacteni stitku a pridani stitku do slovniku pro " + key);
                                if (zobrazitPrubeh)
                                {
                                    setActionStatus("Načítám seznam štítků pro účetní jednotku " + text + "...", false);
                                }
                                if (!inicializingForm)
                                {
                                    cmbStitkyDict.Add(key, nactiStitky(ico, key));
                                }
                            }
                            else
                            {
                                logger.Info("nenacteni stitku, nemame licenci profi");
                            }
                        }

                        if (!cmbPredkontaceDict.ContainsKey(key))
                        {
                            logger.Info("neexistuje pro ni predkontace ve slovniku, nacteme z Pohody");
                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("nacteni predkontaci a pridani predkontaci do slovniku pro " + key);
                                if (zobrazitPrubeh)
                                {
                                    setActionStatus("Načítám seznam předkontací pro účetní jednotku " + text + "...", false);
                                }
                                if (!inicializingForm)
                                {
                                    // nactiPredkontace throws when Pohoda fails; the address book
                                    // step below is then skipped and the message reaches the
                                    // message box.
                                    cmbPredkontaceDict.Add(key, nactiPredkontace(ico, unitType, year, key));
                                }
                            }
                            else
                            {
                                logger.Info("nenacteni predkontaci, nemame licenci profi");
                            }

                            // The address book is requested only while the key has no pre-posting
                            // entry. nactiAdresar's own file cache then decides whether Pohoda is
                            // started.
                            logger.Info("nacteni adresare pro " + key);
                            if (zobrazitPrubeh)
                            {
                                setActionStatus("Načítám adresář z Pohody pro účetní jednotku " + text + "...", false);
                            }
                            if (!inicializingForm)
                            {
                                nactiAdresar(ico, unitType, key);
                            }
                        }

                        if (zobrazitPrubeh)
                        {
                            setActionStatus("Zobrazuji seznam předkontací...", false);
                        }

                        // Runs on every selection, whether or not the caches were just filled.
                        ZiskejPredkontaceproTypFaktur(key);
                        ZiskejCleneniDPHProTypFaktur(key);

                        cmbStitkyDict.TryGetValue(key, out stitky);
                        // The label combo is bound only to a non-empty list and only when it is
                        // enabled; otherwise it stays empty after the clearing above.
                        if (stitky != null && stitky.Count > 0 && cmbStitky.Enabled)
                        {
                            cmbStitky.DataSource = new BindingSource(stitky, null);
                            cmbStitky.DisplayMember = "Value";
                            cmbStitky.ValueMember = "Key";
                            logger.Info("pridani stitku do komboboxu");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported to the user and not rethrown, and the status still
                        // ends with "Hotovo" below.
                        logger.Error("Chyba pri nacitani seznamu predkontaci nebo adresare k vybrane ucetni jednotce " + key + ". " + ex.Message);
                        MessageBox.Show("Nepodařilo se načíst data pro účetní jednotku " + key + "." + Environment.NewLine + Environment.NewLine + ex.Message,
                            "Nepodařilo se načíst data z Pohody", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    if (zobrazitPrubeh)
                    {
                        setActionStatus("Hotovo", true);
                    }
                }
            }
        }

        private void btnOtevriPohodu_Click(object sender, EventArgs e)
        {
            logger.Info("Spousteni Pohody " + cnfPohodaExe);

            // Pohoda starts interactively and is not waited for; with UseShellExecute false,
            // cnfPohodaExe is started directly as an executable.
            Process process = new Process();
            process.StartInfo.FileName = cnfPohodaExe;
            process.StartInfo.Arguments = "";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = false;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            process.StartInfo.CreateNoWindow = false;

            if (process.Start())
            {
                logger.Info("Pohoda spustena");
                return;
            }
            logger.Error("Pohoda nespustena");
        }

        /// <summary>
        /// Zapise INI pro XML komunikaci Pohody do XMLInput; souborovy rezim (inXml, respXml) nebo adresarovy (inDir, respDir).
        /// </summary>
        private string udelejINI(string inXml, string respXml, string inDir, string respDir, string database, string iniName, bool deleteInput)
        {
            // Example: inXml "in.xml", respXml "out.xml" and database "D" give "[XML]",
            // "database=D", "input_xml=in.xml", "response_xml=out.xml", two empty folder lines and
            // "delete_input=0". The file is overwritten on each call.
            string iniPath = Path.Combine(XMLInputDirectoryName, iniName);
            string ini = "[XML]\r\n" +
                "database=" + database + "\r\n" +
                "input_xml=" + inXml + "\r\n" +
                "response_xml=" + respXml + "\r\n" +
                "input_folder=" + inDir + "\r\n" +
                "response_folder=" + respDir + "\r\n" +
                "delete_input=" + (deleteInput ? "1" : "0") + "\r\n";
            File.WriteAllText(iniPath, ini);
            logger.Info("Vytvoreno INI " + iniPath);
            return iniPath;
        }

        /// <summary>
        /// Spusti Pohodu v rezimu XML komunikace a pocka na jeji ukonceni.
        /// </summary>
        private bool SpustPohoduXML(string user, string password, string iniPath)
        {
            // The existence check turns a missing executable into a false result instead of an
            // exception from Process.Start.
            if (!File.Exists(cnfPohodaExe))
            {
                logger.Error("Pohoda " + cnfPohodaExe + " nenalezena");
                return false;
            }
            Process process = new Process();
            process.StartInfo.FileName = cnfPohodaExe;
            // Each argument is quoted, so a user name, password or INI path containing spaces
            // still arrives as a single argument.
            process.StartInfo.Arguments = "/XML \"" + user + "\" \"" + password + "\" \"" + iniPath + "\"";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            // WaitForExit blocks the calling thread, here the UI thread, until Pohoda finishes.
            // Only exit code 0 counts as success.
            process.WaitForExit();
            logger.Info("Pohoda XML skoncila s kodem " + process.ExitCode);
            return process.ExitCode == 0;
        }

        /// <summary>
        /// Odpoved Pohody je v poradku, kdyz je jeji state STATE_OK; jinak vrati poznamku s chybou.
        /// </summary>
        private bool IsResponseOK(string file, out string error)
        {
            // error stays "" on success. On failure it holds the note attribute, which is null
            // when the response has none.
            error = "";
            if (!File.Exists(file))
            {
                error = "Odpověď " + file + " nenalezena";
                return false;
            }
            XDocument xmlDoc = XDocument.Load(file);
            if ((string)xmlDoc.Root.Attribute("state") == STATE_OK)
            {
                return true;
            }
            error = (string)xmlDoc.Root.Attribute("note");
            return false;
        }

        /// <summary>
        /// Posle Pohode pozadavek (obsah dataPackItemu) a vrati jeji odpoved ulozenou v XMLOutput.
        /// </summary>
        private XDocument PohodaDotaz(string ico, string database, string nazev, string polozky)
        {
            // nazev is used as both the dataPack id and part of its note. polozky must be complete
            // dataPackItem elements, as PohodaPolozka builds them, and is inserted unchanged.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                "<dat:dataPack id=\"" + nazev + "\" ico=\"" + ico + "\" application=\"QRCodeScanner\" version=\"2.0\" note=\"Zadost " + nazev + "\"\r\n" +
                "    xmlns:dat=\"http://www.stormware.cz/schema/version_2/data.xsd\"\r\n" +
                "    xmlns:lst=\"http://www.stormware.cz/schema/version_2/list.xsd\">\r\n" + polozky + "</dat:dataPack>";
            string requestFile = Path.Combine(XMLInputDirectoryName, nazev + ".xml");
            // Example: database "D" and nazev "cleneni" give "D_cleneni.xml" in the output
            // directory, while an empty database gives just "cleneni.xml". No existing file is
            // reused here, so Pohoda runs on every call.
            string responseFile = Path.Combine(XMLOutputtDirectoryName, (string.IsNullOrEmpty(database) ? "" : database + "_") + nazev + ".xml");
            File.WriteAllText(requestFile, xml);
            string iniFile = udelejINI(requestFile, responseFile, "", "", database, "pohoda_xml.ini", false);
            // A failed start and a response not in STATE_OK both throw, so callers get either a
            // loaded response or an exception.
            if (!SpustPohoduXML(txtJmeno.Text, txtHeslo.Text, iniFile))
            {
                throw new Exception("Pohodu " + cnfPohodaExe + " se nepodařilo spustit.");
            }
            string chyba;
            if (!IsResponseOK(responseFile, out chyba))
            {
                throw new Exception(chyba);
            }
            return XDocument.Load(responseFile);
        }

        private string PohodaPolozka(string id, string element, string agenda)
        {
            // Example: id "Stitky", element "listLabel" and agenda null give a dataPackItem with
            // id "Stitky" containing <lst:listLabelRequest version="2.0"/>; a non-null agenda adds
            // an agenda attribute to that request.
            return "  <dat:dataPackItem id=\"" + id + "\" version=\"2.0\">\r\n" +
                "    <lst:" + element + "Request version=\"2.0\"" + (agenda == null ? "" : " agenda=\"" + agenda + "\"") + "/>\r\n" +
                "  </dat:dataPackItem>\r\n";
        }

        /// <summary>
        /// Predkontace Pohody pro vydane a prijate faktury: kod -> issuedInvoice/receivedInvoice + "kod: text".
        /// </summary>
        private Dictionary<string, string> nactiPredkontace(string ico, string unitType, string year, string key)
        {
            XNamespace rsp = "http://www.stormware.cz/schema/version_2/response.xsd";
            XNamespace lst = "http://www.stormware.cz/schema/version_2/list.xsd";
            Dictionary<string, string> predkontace = new Dictionary<string, string>();
            // One dataPack carries two items, one per invoice agenda, and their ids are matched
            // against the response items to pick the prefix.
            XDocument odpoved = PohodaDotaz(ico, key, "predkont",
                PohodaPolozka("PredkontaceIssuedInvoice", "listAccounting", "issued_invoice") +
                PohodaPolozka("PredkontaceReceivedInvoice", "listAccounting", "received_invoice"));
            foreach (XElement item in odpoved.Root.Elements(rsp + "responsePackItem"))
            {
                // Any response item whose id is not "PredkontaceIssuedInvoice" is treated as
                // received invoices. Keys are bare codes, so a code present in both agendas keeps
                // whichever item is read last. Example: code "A" with accounting "T" in the issued
                // item gives issuedInvoice + "A: T".
                string prefix = (string)item.Attribute("id") == "PredkontaceIssuedInvoice" ? issuedInvoice : receivedInvoice;
                foreach (XElement p in item.Descendants(lst + "itemAccounting"))
                {
                    predkontace[(string)p.Attribute("code")] = prefix + (string)p.Attribute("code") + ": " + (string)p.Attribute("accounting");
                }
            }
            logger.Info("Nacteno predkontaci Pohody: " + predkontace.Count);
            return predkontace;
        }

        /// <summary>
        /// Cleneni DPH Pohody: kod -> "kod: text", u vydanych faktur s prefixem cashReceived.
        /// </summary>
        private Dictionary<string, string> nactiCleneniDPH(string ico, string key)
        {
            XNamespace rsp = "http://www.stormware.cz/schema/version_2/response.xsd";
            XNamespace lst = "http://www.stormware.cz/schema/version_2/list.xsd";
            Dictionary<string, string> cleneni = new Dictionary<string, string>();
            XDocument odpoved = PohodaDotaz(ico, key, "cleneni",
                PohodaPolozka("CleneniIssuedInvoice", "listClassificationVAT", "issued_invoice") +
                PohodaPolozka("CleneniReceivedInvoice", "listClassificationVAT", "received_invoice"));
            foreach (XElement item in odpoved.Root.Elements(rsp + "responsePackItem"))
            {
                // Issued-invoice classifications get cashReceived in front of the value and
                // received ones get no prefix; as above, a code found in both items keeps the
                // later value.
                string prefix = (string)item.Attribute("id") == "CleneniIssuedInvoice" ? cashReceived : "";
                foreach (XElement c in item.Descendants(lst + "itemClassificationVAT"))
                {
                    cleneni[(string)c.Attribute("code")] = prefix + (string)c.Attribute("code") + ": " + (string)c.Attribute("name");
                }
            }
            logger.Info("Nacteno cleneni DPH Pohody: " + cleneni.Count);
            return cleneni;
        }

        /// <summary>
        /// Stitky Pohody: id -> nazev.
        /// </summary>
        private Dictionary<string, string> nactiStitky(string ico, string key)
        {
            XNamespace lst = "http://www.stormware.cz/schema/version_2/list.xsd";
            Dictionary<string, string> stitky = new Dictionary<string, string>();
            // A single request without an agenda. itemLabel elements are collected from anywhere
            // in the response and keyed by id, and a later duplicate overwrites an earlier one.
            XDocument odpoved = PohodaDotaz(ico, key, "stitky", PohodaPolozka("Stitky", "listLabel", null));
            foreach (XElement s in odpoved.Root.Descendants(lst + "itemLabel"))
            {
                stitky[(string)s.Attribute("id")] = (string)s.Attribute("name");
            }
            logger.Info("Nacteno stitku Pohody: " + stitky.Count);
            return stitky;
        }

        /// <summary>
        /// Spusti Money S3 s agendou, rokem a heslem a pocka na jeho ukonceni.
        /// Vraci true, kdyz Money S3 probehlo; zda se povedlo, ukazuji az jeho vystupni soubory.
        /// </summary>
        private bool SpustMoneyXML(string agendaExt, string yearExt, string switches, string resultFile, string dataFile)
        {
            // An unset or missing path is reported through showMoneyMissing, and this is the only
            // case that returns false.
            if (string.IsNullOrEmpty(cnfMoneyS3Exe) || !File.Exists(cnfMoneyS3Exe))
            {
                showMoneyMissing("Program " + cnfMoneyS3Exe + " nebyl nalezen.");
                return false;
            }
            Process process = new Process();
            process.StartInfo.FileName = cnfMoneyS3Exe;
            // Example: agendaExt "A" and yearExt "R" give "/aA /yR", the quoted password from
            // txtHesloMS3, the switches, then /fd and /fr with the quoted paths. switches is
            // joined without separators, so it must begin and end with a space.
            process.StartInfo.Arguments = "/a" + agendaExt + " /y" + yearExt + " /p\"" + txtHesloMS3.Text + "\"" + switches + "/fd\"" + dataFile + "\" /fr\"" + resultFile + "\"";
            // With the output directory as working directory, relative data and result paths
            // resolve there.
            process.StartInfo.WorkingDirectory = XMLOutputtDirectoryName;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();
            logger.Info("Money S3 skoncilo s kodem " + process.ExitCode);
            // The exit code is only logged, so true means Money S3 ran to the end, not that the
            // export succeeded.
            return true;
        }

        private void btnPohodaAdr_Click(object sender, EventArgs e)
        {
            // The dialog opens at the current path. Accepting it sets txtAdrPohoda.Text, which
            // fires txtAdrPohoda_TextChanged and updates cnfPohodaExe.
            folderBrowserDialogPohodaAdr.SelectedPath = txtAdrPohoda.Text;
            if (folderBrowserDialogPohodaAdr.ShowDialog(this) == DialogResult.OK)
            {
                txtAdrPohoda.Text = folderBrowserDialogPohodaAdr.SelectedPath;
                logger.Info("Vybran adresar Pohody " + txtAdrPohoda.Text);
            }
        }

        // pohoda.exe se hleda v adresari Pohody, at je vybran nebo napsan.
        private void txtAdrPohoda_TextChanged(object sender, EventArgs e)
        {
            // With empty text the result is just "pohoda.exe", relative to the current directory;
            // whether the file exists is checked only when SpustPohoduXML runs.
            cnfPohodaExe = Path.Combine(txtAdrPohoda.Text, "pohoda.exe");
        }

        /// <summary>
        /// Nacte z Pohody seznam ucetnich jednotek do cmbUcetniJednDict a comba, jak je plni Form1_Load.
        /// </summary>
        private void btnNactiUcetniJednotky_Click(object sender, EventArgs e)
        {
            XNamespace lst = "http://www.stormware.cz/schema/version_2/list.xsd";
            try
            {
                using (new HourGlass())
                {
                    // With empty ico and database the request names no unit, and the response is
                    // saved as "ucetni_jednotky.xml" without a database prefix.
                    XDocument odpoved = PohodaDotaz("", "", "ucetni_jednotky", PohodaPolozka("UcetniJednotky", "listAccountingUnit", null));
                    // The lists are cleared only after the query succeeded, so a failed query
                    // leaves the previous units in place.
                    cmbUcetniJednDict.Clear();
                    comboItems.Clear();
                    foreach (XElement j in odpoved.Root.Descendants(lst + "itemAccountingUnit"))
                    {
                        // A unit's dataFile is the key for every per-unit cache and is passed as
                        // the database in later Pohoda calls, so units sharing a dataFile
                        // overwrite each other. Example: company "F", ico "1" and year "Y" display
                        // "F; IČ: 1; rok: Y".
                        string key = (string)j.Element(lst + "dataFile");
                        cmbUcetniJednDict[key] = new Dictionary<string, string> {
                            { "company", (string)j.Element(lst + "company") }, { "ico", (string)j.Element(lst + "ico") },
                            { "year", (string)j.Element(lst + "year") }, { "unitType", (string)j.Element(lst + "unitType") } };
                        comboItems[key] = cmbUcetniJednDict[key]["company"] + "; IČ: " + cmbUcetniJednDict[key]["ico"] + "; rok: " + cmbUcetniJednDict[key]["year"];
                    }
                    // The handler is detached during rebinding, because setting DataSource can
                    // change the selection and would start loading for the first item mid-binding;
                    // it is reattached afterwards.
                    cmbUcetniJednotky.SelectedIndexChanged -= cmbUcetniJednotky_SelectedIndexChanged;
                    cmbUcetniJednotky.DataSource = null;
                    cmbUcetniJednotky.DisplayMember = "Value";
                    cmbUcetniJednotky.ValueMember = "Key";
                    cmbUcetniJednotky.DataSource = new BindingSource(comboItems, null);
                    cmbUcetniJednotky.SelectedIndexChanged += cmbUcetniJednotky_SelectedIndexChanged;
                    logger.Info("Nacteno ucetnich jednotek z Pohody: " + comboItems.Count);
                }
                // The handler is then called once explicitly so that the first unit's lists load.
                // This call comes after the HourGlass block is disposed, and the handler opens its
                // own.
                if (comboItems.Count > 0)
                {
                    cmbUcetniJednotky_SelectedIndexChanged(cmbUcetniJednotky, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // Errors from the query or from parsing are logged and shown; when the query
                // itself fails, the combo keeps its earlier binding.
                logger.Error("Chyba pri nacitani ucetnich jednotek z Pohody: " + ex.Message);
                MessageBox.Show("Nepodařilo se načíst účetní jednotky z Pohody." + Environment.NewLine + Environment.NewLine + ex.Message,
                    "Nepodařilo se načíst data z Pohody", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
