/*
 * Builds an invoice import document for the accounting program chosen in SelectedApp from the
 * key/value fields of a scanned QR code, and finds or creates the business partner on the way.
 * GetXMLFromQRCode reads the fields for the given code type, maps the document kind and VAT
 * classification, and resolves the partner in a fixed order: first by IC in the program's address
 * dictionary through NajdiIDAdresy, then from the adresarzAresu cache or an ARES request, and for
 * APP_IDOKLAD by creating a contact through the SDK. It then reconciles the VAT parts against the
 * total, splits the bank account and concatenates one of four output formats. GetUniqueInvoiceID
 * supplies the repeatable hash used as import IDs. The form's radio buttons and check boxes are
 * read throughout, so the result depends on their state at the moment of the call.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using IdokladSdk;
using IdokladSdk.ApiModels;
using Newtonsoft.Json.Linq;

namespace QRCodeScanner
{
    public partial class Form1 : System.Windows.Forms.Form
    {
		/// <summary>
		/// Returns the import text for QR types 2 and 3, and "" for type 1 or any other value. For
		/// type 1 only CisloFa is filled. The out values hand the caller the recipient IC, invoice
		/// number and issue date as read from the code. For an issued invoice ICPrijemce is swapped
		/// with the supplier IC later, so it then holds the INI value. The dictionary object is
		/// changed in place, because type 2 merges the X-INV fields into it. vybranaUcjedn is
		/// written only as the ico attribute of the APP_POHODA data pack.
		/// </summary>
		private string GetXMLFromQRCode(ref Dictionary<string, string> dictionary, int QRType, string vybranaUcjedn, string vybranaPredkont, string vybraneCleneni, string vybranyStitek, out string ICPrijemce, out string CisloFa, out string DatVyst)
        {
            // Out parameters must be assigned on every path, so they start empty. A type 1 code
            // leaves ICPrijemce and DatVyst empty.
            ICPrijemce = "";
            CisloFa = "";
            DatVyst = "";
            string result = "";
			// Every field starts as "", never null. A field that the code type does not carry,
			// such as the constant and specific symbols for type 3, ends up as an empty element or
			// an empty line in the output.
			string variableSymbol = "";
			string constantSymbol = "";
            string specificSymbol = "";
            string invoicenumber = "";
			string invoiceNumberOrder = "";
            string dateOfTaxTS = "";
            string dateOfAccountingTO = "";
            string dateOfIssueTvyst = "";
            string dueDateTsplat = "";
            string totalAmount = "";
            string vatNoneRate = "";
            string vatLowBase = "";
            string vatLowValue = "";
            string vypocetCastek5 = "";
            string vatHighBase = "";
            string vatHighValue = "";
            string vypocetCastek22 = "";
            string vatLowtwoBase = "";
            string vatLowTwoValue = "";
            string vypocetCastek2 = "";
            string invoiceText = "";
            string icDodavatele = "";
            string odpocetZalohy = "";
            string typFaktury = "";
            string typDokladu = "";
            // adresniBlok holds the partner address block. Each target application fills it in its own
            // format, and it stays empty when no branch matches.
            string adresniBlok = "";
			
            // A plain payment code carries no invoice data. Only the invoice number for the caller
            // is taken here, and no XML is built, because the output block below runs only for
            // types 2 and 3.
            if (QRType == 1) // Nacteni udaju z kodu QR platby
            {
                GetKPCFromQRCode(ref dictionary);

                // X-VS wins over VS. With both present, CisloFa gets X-VS. With only VS, it gets
                // VS. With neither, CisloFa stays empty.
                string vsAlt = GetValue(ref dictionary, "VS");
                string xVS = GetValue(ref dictionary, "X-VS");
                if (xVS != "")
                {
                    CisloFa = xVS;
                }
                else if (vsAlt != "")
                {
                    CisloFa = vsAlt;
                }

            }
            else if (QRType == 3) // Nacteni udaju z kodu QR faktury
            {
                logger.Info("Nacitani udaju z kodu QR faktury");

                // The invoice ID is both the document number in the output and the CisloFa handed
                // back. CisloFa keeps the value read here even if ZohledniLicenci later returns a
                // different invoice number.
                invoicenumber = GetValue(ref dictionary, "ID");
                CisloFa = invoicenumber;
                variableSymbol = GetValue(ref dictionary, "VS");
                dateOfIssueTvyst = GetValue(ref dictionary, "DD", 2);
                DatVyst = dateOfIssueTvyst;
                totalAmount = GetValue(ref dictionary, "AM", 1, true);
                typFaktury = GetValue(ref dictionary, "TP");
                typDokladu = GetValue(ref dictionary, "TD");
                invoiceText = GetValue(ref dictionary, "MSG");
                invoiceNumberOrder = GetValue(ref dictionary, "ON");
                icDodavatele = GetValue(ref dictionary, "INI");
                ICPrijemce = GetValue(ref dictionary, "INR");
                // The trimmed INR can become the partner IC after the swap for issued invoices,
                // and the partner IC is the key for the address lookup and the ARES cache. INI is
                // used exactly as read.
                if (!string.IsNullOrEmpty(ICPrijemce))
                {
                    ICPrijemce = ICPrijemce.Trim();
                }
                dateOfTaxTS = GetValue(ref dictionary, "DUZP", 2);
                dateOfAccountingTO = GetValue(ref dictionary, "DPPD", 2);
                dueDateTsplat = GetValue(ref dictionary, "DT", 2);
                // The rate slots are fixed by suffix. TB0/T0 feed the High variables, TB1/T1 the
                // Low ones, TB2/T2 the Lowtwo ones, and NTB the untaxed amount. Every output
                // format writes these groups into its own fields, so swapping a key here moves
                // amounts between rates in all four outputs.
                vatHighBase = GetValue(ref dictionary, "TB0", 1, true);
                vatHighValue = GetValue(ref dictionary, "T0", 1, true);
                vatLowBase = GetValue(ref dictionary, "TB1", 1, true);
                vatLowValue = GetValue(ref dictionary, "T1", 1, true);
                vatLowtwoBase = GetValue(ref dictionary, "TB2", 1, true);
                vatLowTwoValue = GetValue(ref dictionary, "T2", 1, true);
                vatNoneRate = GetValue(ref dictionary, "NTB", 1, true);
                odpocetZalohy = GetValue(ref dictionary, "SA", 1);  // pokud je v kodu SA=1 ( soucet odectu zalohy ), vezme odpocet zalohy z QR kodu
                GetValue(ref dictionary, "CRC32");

                logger.Info("Konec Nacitani udaju z kodu QR faktury");


            }
            else if (QRType == 2)
            {
                // A type 2 code is a payment code that carries the invoice fields inside its X-INV
                // value. Without X-INV only an error is logged, and the invoice below is still
                // built, from empty fields.
                if (dictionary.TryGetValue("X-INV", out string inside))
                {
                    logger.Info("Nacitani udaju z kodu QR platby");
                    // The X-INV value sits percent-encoded inside the payment code, so it is
                    // unescaped before splitting. For example, "%20" becomes a space.
                    inside = Uri.UnescapeDataString(inside);
                    logger.Info("Kod QR faktury: " + inside);
                    // Each entry is split first by stringSeparators and then by stringSeparators2
                    // into key and value. Empty pieces are dropped, so an entry with no value part
                    // yields a one-element array.
                    var rows = inside
                        .Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => x.Split(stringSeparators2, StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    string value = "";
                    // An entry without a value gets "-" instead of "". The key is trimmed and
                    // written through the indexer. An X-INV key therefore overwrites a same-named
                    // key from the payment part, and a repeated key keeps its last value.
                    for (int i = 0; i <= rows.Length - 1; i++)
                    {
                        if (rows[i].Length > 1 && rows[i][1] != null)
                        {
                            value = rows[i][1];
                        }
                        else
                        {
                            value = "-";
                        }
                        rows[i][0] = rows[i][0].Trim();
                        dictionary[rows[i][0]] = value;
                    }

                    // In type 2 the variable symbol comes from X-VS, while type 3 reads VS. Only
                    // type 2 reads the constant and specific symbols X-KS and X-SS.
                    variableSymbol = GetValue(ref dictionary, "X-VS");
                    invoicenumber = GetValue(ref dictionary, "ID");
                    CisloFa = invoicenumber;
                    constantSymbol = GetValue(ref dictionary, "X-KS");
                    specificSymbol = GetValue(ref dictionary, "X-SS");
                    dateOfIssueTvyst = GetValue(ref dictionary, "DD", 2);
                    DatVyst = dateOfIssueTvyst;
                    totalAmount = GetValue(ref dictionary, "AM", 1, true);
                    typFaktury = GetValue(ref dictionary, "TP");
                    typDokladu = GetValue(ref dictionary, "TD");
                    invoiceText = GetValue(ref dictionary, "MSG");
                    invoiceNumberOrder = GetValue(ref dictionary, "ON");
                    icDodavatele = GetValue(ref dictionary, "INI");
                    ICPrijemce = GetValue(ref dictionary, "INR");
                    if (!string.IsNullOrEmpty(ICPrijemce))
                    {
                        ICPrijemce = ICPrijemce.Trim();
                    }
                    dateOfTaxTS = GetValue(ref dictionary, "DUZP", 2);
                    dateOfAccountingTO = GetValue(ref dictionary, "DPPD", 2);
                    dueDateTsplat = GetValue(ref dictionary, "DT", 2);
                    vatHighBase = GetValue(ref dictionary, "TB0", 1, true);
                    vatHighValue = GetValue(ref dictionary, "T0", 1, true);
                    vatLowBase = GetValue(ref dictionary, "TB1", 1, true);
                    vatLowValue = GetValue(ref dictionary, "T1", 1, true);
                    vatLowtwoBase = GetValue(ref dictionary, "TB2", 1, true);
                    vatLowTwoValue = GetValue(ref dictionary, "T2", 1, true);
                    vatNoneRate = GetValue(ref dictionary, "NTB", 1, true);
                    odpocetZalohy = GetValue(ref dictionary, "SA", 1);  // pokud je v kodu SA=1 ( soucet odectu zalohy ), vezme odpocet zalohy z QR kodu
                    GetValue(ref dictionary, "CRC32");

                    logger.Info("Konec Nacitani udaju z kodu QR platby");

                }
                else
                {
                    logger.Error("V kodu QR platby neni cast pro QR fakturu");
                }



                // GetKPCFromQRCode runs after the X-INV merge, and also when X-INV is missing, so
                // it sees the merged dictionary.
                GetKPCFromQRCode(ref dictionary);

            }

            // Each program's block below checks SelectedApp on its own. If SelectedApp matches
            // none of the four constants, the lookups and calculations still run, but result stays
            // "".
            if (QRType == 3 || QRType == 2) // Sestaveni XML faktury
            {
                string typFakturyKonCode = "";
                string druhFakturyMS = "";
                string druhFakturyFB = "";
                string typFakturyIdoklad = "";
                bool jdeOdpocetSazeb = false;
                string ms3IssueDateDobropis = "";

                // TD chooses the document kind: "0" is an advance, "1" a corrective tax document,
                // and anything else, including empty, a normal invoice. The direction comes from
                // the two radio buttons. These are separate ifs, so with neither checked the type
                // stays empty.
                if (SelectedApp == APP_POHODA)
                {
                    switch (typDokladu)
                    {

                        case "0":
                            {
                                // daňový doklad k přijaté platbě - zálohový list
                                if (rbPrijate.Checked)
                                {
                                    typFakturyKonCode = "receivedAdvanceInvoice";
                                }
                                if (rbVydane.Checked)
                                {
                                    typFakturyKonCode = "issuedAdvanceInvoice";
                                }

                                break;
                            }
                        case "1":
                            {
                                // opravný daňový doklad
                                if (rbPrijate.Checked)
                                {
                                    typFakturyKonCode = "receivedCorrectiveTax";
                                }
                                if (rbVydane.Checked)
                                {
                                    typFakturyKonCode = "issuedCorrectiveTax";
                                }
                                break;
                            }
                        default:
                            {
                                // faktura
                                if (rbPrijate.Checked)
                                {
                                    typFakturyKonCode = "receivedInvoice";
                                }
                                if (rbVydane.Checked)
                                {
                                    typFakturyKonCode = "issuedInvoice";
                                }
                                break;
                            }
                    }
                    logger.Info("Typ faktury: " + typFakturyKonCode);
                }

                // For APP_MONEYS3 the kind is a ready-made XML fragment that is inserted verbatim
                // after the root tag. A corrective document also sets jdeOdpocetSazeb, which later
                // adds a DobrDUZP date.
                if (SelectedApp == APP_MONEYS3)
                {
                    switch (typDokladu)
                    {

                        case "0":
                            {
                                // zalohova faktura
                                druhFakturyMS = "<Druh>L</Druh>"; // L - zalohova fa
                                break;
                            }
                        case "1":
                            {
                                // opravný daňový doklad
                                druhFakturyMS = "<Druh>N</Druh><Dobropis>True</Dobropis>";
                                jdeOdpocetSazeb = true;
                                break;
                            }
                        default:
                            {
                                // ostatni faktury
                                druhFakturyMS = "<Druh>N</Druh>"; // N - bezna fa
                                break;
                            }
                    }
                    logger.Info("Typ faktury: " + druhFakturyMS);
                }



                // The value chosen here is later written as "code:" plus the value in the typDokl
                // element of the APP_FLEXIBEE output.
                if (SelectedApp == APP_FLEXIBEE)
                {
                    switch (typDokladu)
                    {

                        case "0":
                            {
                                // daňový doklad k přijaté platbě - zálohový list
                                druhFakturyFB = "ZÁLOHA";
                                break;
                            }
                        case "1":
                            {
                                // opravný daňový doklad
                                druhFakturyFB = "ODD";
                                break;
                            }
                        default:
                            {
                                // faktura
                                druhFakturyFB = "FAKTURA";
                                break;
                            }
                    }
                    logger.Info("Typ faktury: " + druhFakturyFB);
                }


                // The IDOK_ constant chosen here becomes the invoiceType text of the APP_IDOKLAD
                // output. With neither radio button checked it stays empty.
                if (SelectedApp == APP_IDOKLAD)
                {
                    switch (typDokladu)
                    {

                        case "0":
                            {
                                if (rbPrijate.Checked)
                                {
                                    typFakturyIdoklad = IDOK_PRIJATE_ZALFA;
                                }

                                if (rbVydane.Checked)
                                {
                                    typFakturyIdoklad = IDOK_VYDANE_ZALFA;
                                }
                                break;
                            }
                        case "1":
                            {
                                if (rbPrijate.Checked)
                                {
                                    typFakturyIdoklad = IDOK_PRIJATE_ODD;
                                }
                                if (rbVydane.Checked)
                                {
                                    typFakturyIdoklad = IDOK_VYDANE_ODD;
                                }
                                break;
                            }
                        default:
                            {
                                if (rbPrijate.Checked)
                                {
                                    typFakturyIdoklad = IDOK_PRIJATE_FA;
                                }
                                if (rbVydane.Checked)
                                {
                                    typFakturyIdoklad = IDOK_VYDANE_FA;
                                }
                                break;
                            }
                    }
                    logger.Info("Typ faktury: " + typFakturyIdoklad);
                }

                // Vyhledani predkontace
                string predKont = GetPredkontace();

                // cleneni DPH
                bool tuzemskyPrenos = false;
                // TP "1" is the only value that sets tuzemskyPrenos. "2" and every other value,
                // including empty, leave it false. GetCleneniDPH receives just this flag.
                switch (typFaktury)
                {
                    case "1":
                        {
                            // dan. do
                            tuzemskyPrenos = true;
                            break;
                        }
                    case "2":
                        {
                            // clen. st.
                            tuzemskyPrenos = false;
                            break;
                        }
                    default:
                        {
                            // tuzemska
                            tuzemskyPrenos = false;
                            break;
                        }
                }
                // The fragment from GetCleneniDPH is inserted into the APP_POHODA and APP_MONEYS3
                // outputs. The APP_IDOKLAD block clears it, and the APP_FLEXIBEE block does not
                // use it.
                string cleneniDPH = GetCleneniDPH(tuzemskyPrenos);

                // stitek
                string stitekInvoice = GetStitek();

                // The QR invoice names the supplier in INI and the recipient in INR. For an issued
                // invoice the partner is the recipient, so the two are swapped, and from here
                // icDodavatele always holds the partner's IC.
                if (rbVydane.Checked)
                {
                    logger.Info("Prohozeni DOD a ODB, stary dodavatel je " + icDodavatele + ", stary prijemce je " + ICPrijemce);

                    // prohozeni DOD a ODB v pripade, ze jde o VYDANOU fakturu
                    string tmp = icDodavatele;
                    icDodavatele = ICPrijemce;
                    ICPrijemce = tmp;

                    logger.Info("novy dodavatel je " + ICPrijemce + ", novy prijemce je " + icDodavatele);
                }


                // The partner is looked up only by IC, and only in the selected program's address
                // dictionary. An empty result sends control into the ARES path. A non-empty one
                // makes the invoice just reference the found record.
                string idAdresy = NajdiIDAdresy(icDodavatele);
                // idsAddresssForInvoice and flexiBeeCreateAddress are filled only for
                // APP_FLEXIBEE. The first is the invoice's partner reference, and the second is an
                // optional address record written in front of the invoice.
                string idsAddresssForInvoice = "";
                string flexiBeeCreateAddress = "";

                if (string.IsNullOrEmpty(idAdresy))
                {
                    logger.Info("Dodavatel v adresari nenalezen, jdeme na Ares, hledame IC " + icDodavatele);

                    // konstruovani adresy v pripade, ze se nenajde v adresari
                    string dodNazev = "";
                    // All address parts start empty. When there is no IC, no cached entry, no
                    // suitable licence or a failed request, the address blocks below are still
                    // built, with empty elements next to the IC.
                    string dodDIC = "";
                    string dodMesto = "";
                    string dodUlice = "";
                    string dodZbytekUliceVLOMENI = "";
                    string dodPOMlicek = "";
                    string dodPOPcislopopisneLomeno = "";
                    string dodPSC = "";

                    // Without a partner IC, neither the cache nor ARES is consulted.
                    if (!string.IsNullOrEmpty(icDodavatele))
                    {

                        Dictionary<string, string> storecustomerfromares = new Dictionary<string, string>();
                        // adresarzAresu keeps earlier ARES answers per IC, so a second scan of the
                        // same partner needs no request. Its entries already hold the street after
                        // the fallback and the joined house number, so those steps below are not
                        // repeated for cached data.
                        if (adresarzAresu.TryGetValue(icDodavatele, out storecustomerfromares))
                        {
                            logger.Info("Dodavatel jiz byl z Aresu nacten, pouzijeme ulozene udaje");

                            storecustomerfromares.TryGetValue("NazevDodavatele", out dodNazev);
                            storecustomerfromares.TryGetValue("dic", out dodDIC);
                            storecustomerfromares.TryGetValue("mesto", out dodMesto);
                            storecustomerfromares.TryGetValue("ulice", out dodUlice);
                            storecustomerfromares.TryGetValue("cislo", out dodPOPcislopopisneLomeno);
                            storecustomerfromares.TryGetValue("psc", out dodPSC);

                            storecustomerfromares = null;
                        }
                        else
                        {
                            logger.Info("Dodavatel jeste nebyl z Aresu nacten");

                            // Only the LICENSE_START and LICENSE_PROFI licence types query ARES.
                            // With any other licence the address stays empty apart from the IC.
                            if (licenseType == LICENSE_START || licenseType == LICENSE_PROFI)
                            {
                                logger.Info("licence je ok");

                                try
                                {
                                    // SecurityProtocol is a process-wide setting, so it also stays
                                    // in force for later web requests made anywhere in the
                                    // application.
                                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                                    string myvbas;
                                    using (WebClient webClient = new WebClient())
                                    {
                                        webClient.Headers.Set("Accept", "*/*");
                                        // WebClient does not decompress, so the reply is asked for
                                        // uncompressed.
                                        webClient.Headers.Set("Accept-Encoding", "identity");
                                        webClient.Headers.Set("User-Agent", "PostmanRuntime/7.33.0");

                                        // The IC goes into the URL path unencoded. A 404 for an
                                        // unknown IC, a network fault or bad JSON all end in the catch
                                        // below, and then nothing is cached, so the next scan tries
                                        // again.
                                        // The reply is JSON in UTF-8, so its bytes are decoded as
                                        // UTF-8 whatever charset WebClient would have picked.
                                        myvbas = System.Text.Encoding.UTF8.GetString(webClient.DownloadData(Properties.Settings.Default.AresURL + "ekonomicke-subjekty-v-be/rest/ekonomicke-subjekty/" + icDodavatele));
                                    }
                                    JObject myvbasjson = JObject.Parse(myvbas);

                                    if (myvbasjson != null)
                                    {
                                        logger.Info("nalezen VBAS");

                                        // Each field is copied only when its key is present in the
                                        // reply. A missing key keeps the empty start value rather
                                        // than writing null into the address.
                                        if (myvbasjson["obchodniJmeno"] != null)
                                        {
                                            dodNazev = (string)myvbasjson["obchodniJmeno"];
                                        }
                                        if (myvbasjson["dic"] != null)
                                        {
                                            dodDIC = (string)myvbasjson["dic"];
                                        }
                                        // Mapping of the sidlo object: nazevUlice goes to the
                                        // street, nazevCastiObce to the fallback street,
                                        // cisloDomovni and cisloOrientacni to the two house
                                        // numbers, psc to the postcode and nazevObce to the city.
                                        if (myvbasjson["sidlo"] != null)
                                        {
                                            if (myvbasjson["sidlo"]["nazevUlice"] != null)
                                            {
                                                dodUlice = (string)myvbasjson["sidlo"]["nazevUlice"];
                                            }
                                            if (myvbasjson["sidlo"]["nazevCastiObce"] != null)
                                            {
                                                dodZbytekUliceVLOMENI = (string)myvbasjson["sidlo"]["nazevCastiObce"];
                                            }
                                            if (myvbasjson["sidlo"]["cisloDomovni"] != null)
                                            {
                                                dodPOPcislopopisneLomeno = (string)myvbasjson["sidlo"]["cisloDomovni"];
                                            }
                                            if (myvbasjson["sidlo"]["cisloOrientacni"] != null)
                                            {
                                                dodPOMlicek = (string)myvbasjson["sidlo"]["cisloOrientacni"];
                                            }
                                            if (myvbasjson["sidlo"]["psc"] != null)
                                            {
                                                dodPSC = (string)myvbasjson["sidlo"]["psc"];
                                            }
                                            if (myvbasjson["sidlo"]["nazevObce"] != null)
                                            {
                                                dodMesto = (string)myvbasjson["sidlo"]["nazevObce"];
                                            }
                                        }
                                    }

                                    // A place without a street name uses nazevCastiObce instead.
                                    // For example, no nazevUlice and a nazevCastiObce of "Horní"
                                    // give the street "Horní".
                                    if (dodUlice == "")
                                    {
                                        dodUlice = dodZbytekUliceVLOMENI;
                                    }
                                    // Both house numbers are joined with a slash: cisloDomovni
                                    // 1234 and cisloOrientacni 5 give "1234/5". With no second
                                    // number the first stands alone. The finished values are then
                                    // cached under the IC. Add cannot meet an existing key here,
                                    // because TryGetValue has just missed it.
                                    if (dodPOMlicek != "")
                                    {
                                        dodPOPcislopopisneLomeno = dodPOPcislopopisneLomeno + "/" + dodPOMlicek;
                                    }

                                    // ulozeni naslosleho tak jako pri nacteni ze Searche
                                    adresarzAresu.Add(icDodavatele, new Dictionary<string, string> { { "NazevDodavatele", dodNazev }, { "dic", dodDIC }, { "mesto", dodMesto }, { "ulice", dodUlice }, { "cislo", dodPOPcislopopisneLomeno }, { "psc", dodPSC } });
                                }
                                catch (Exception exd)
                                {
                                    // A failure is only logged. The address keeps any fields set
                                    // before the exception, and the invoice is still built.
                                    logger.Error("Dotaz na ARES pro IC " + icDodavatele + " se nepodaril, chyba: " + exd.Message);
                                }

                            }
                        }
                    }


                    // nacteni adresniho bloku pro Pohodu
                    if (SelectedApp == APP_POHODA)
                    {
                        // The partner is sent inline as company, IC, DIC, city, street, house
                        // number and postcode, each passed through EscapeXMLChars. The street and
                        // house number are joined by a space, so with no ARES data the street
                        // element holds a single space.
                        adresniBlok = "<inv:partnerIdentity>\r\n" +
                            "                                <typ:address>\r\n" +
                            "                                    <typ:company>" + EscapeXMLChars(dodNazev) + "</typ:company>\r\n" +
                            "                                    <typ:ico>" + EscapeXMLChars(icDodavatele) + "</typ:ico>\r\n" +
                            "                                    <typ:dic>" + EscapeXMLChars(dodDIC) + "</typ:dic>\r\n" +
                            "                                    <typ:city>" + EscapeXMLChars(dodMesto) + "</typ:city>\r\n" +
                            "                                    <typ:street>" + EscapeXMLChars(dodUlice) + " " + EscapeXMLChars(dodPOPcislopopisneLomeno) + "</typ:street>\r\n" +
                            "                                    <typ:zip>" + EscapeXMLChars(dodPSC) + "</typ:zip>\r\n" +
                            "                                </typ:address>\r\n" +
                            "                            </inv:partnerIdentity>\r\n" +
                            "                            ";
                    }

                    // nacteni adresniho bloku pro iDoklad
                    if (SelectedApp == APP_IDOKLAD)
                    {

                        // The contact name is never left empty. Without an IC it is "Adresa bez
                        // IČ". With an IC but no name it is "Adresa s IČ " plus the IC, for
                        // example "Adresa s IČ 12345678".
                        if (string.IsNullOrEmpty(icDodavatele))
                        {
                            dodNazev = "Adresa bez IČ";
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(dodNazev))
                            {
                                dodNazev = "Adresa s IČ " + icDodavatele;
                            }
                        }

                        // zalozeni addresy v iDokladu
                        string idNewContact = "";

                        try
                        {
                            // Contacts.Default() supplies a contact model, which is filled from
                            // the address parts. Street and house number are joined with a space,
                            // as in the other formats.
                            var newContact = IDOKapiExplorer.Contacts.Default();

                            newContact.CompanyName = dodNazev;
                            newContact.IdentificationNumber = icDodavatele;
                            newContact.VatIdentificationNumber = dodDIC;
                            newContact.City = dodMesto;
                            newContact.Street = dodUlice + " " + dodPOPcislopopisneLomeno;
                            newContact.PostalCode = dodPSC;

                            // The contact is created only if ApiValidator accepts it. Otherwise
                            // only the first validation message is logged and Create is not
                            // called.
                            if (ApiValidator.ValidateObject(newContact, out List<ValidationMessage> validationMessages))
                            {

                                var addedContact = IDOKapiExplorer.Contacts.Create(newContact);

                                // The ID of the created contact is what the invoice's address
                                // element refers to.
                                idNewContact = addedContact.Id.ToString();
                                logger.Info("Zalozen kontakt pod ID " + idNewContact + " pro IC " + icDodavatele);

                            }
                            else
                            {
                                logger.Error("Zalozeni kontaktu pro IC " + icDodavatele + " se nepodarilo, data nejsou validni, chyba: " + validationMessages[0].Message);
                            }
                        }
                        catch (Exception exd)
                        {
                            logger.Error("Zalozeni kontaktu pro IC " + icDodavatele + " se nepodarilo, chyba: " + exd.Message);
                        }

                        // If validation failed or Create threw, idNewContact is still empty, and
                        // the invoice carries an empty address Id.
                        adresniBlok = "<address><Id>" + idNewContact + "</Id></address>\r\n" +
                            "                            ";
                    }


                    // nacteni adresniho bloku pro Money
                    if (SelectedApp == APP_MONEYS3)
                    {

                        // The same address is written twice, as trading address and as invoicing
                        // address, and the name appears in ObchNazev, FaktNazev and Nazev. The
                        // closing </DodOdb> tag must stay in this text, because the bank account
                        // is later inserted in front of it by a string replace.
                        adresniBlok = "\r\n" +
                            "                            <DodOdb>\r\n" +
                            "                                    <ObchNazev>" + EscapeXMLChars(dodNazev) + "</ObchNazev>\r\n" +
                            "                                    <ObchAdresa>\r\n" +
                            "                                        <Ulice>" + EscapeXMLChars(dodUlice) + " " + EscapeXMLChars(dodPOPcislopopisneLomeno) + "</Ulice>\r\n" +
                            "                                        <Misto>" + EscapeXMLChars(dodMesto) + "</Misto>\r\n" +
                            "                                        <PSC>" + EscapeXMLChars(dodPSC) + "</PSC>\r\n" +
                            "                                    </ObchAdresa>\r\n" +
                            "                                    <FaktNazev>" + EscapeXMLChars(dodNazev) + "</FaktNazev>\r\n" +
                            "                                    <ICO>" + EscapeXMLChars(icDodavatele) + "</ICO>\r\n" +
                            "                                    <DIC>" + EscapeXMLChars(dodDIC) + "</DIC>\r\n" +
                            "                                    <FaktAdresa>\r\n" +
                            "                                        <Ulice>" + EscapeXMLChars(dodUlice) + " " + EscapeXMLChars(dodPOPcislopopisneLomeno) + "</Ulice>\r\n" +
                            "                                        <Misto>" + EscapeXMLChars(dodMesto) + "</Misto>\r\n" +
                            "                                        <PSC>" + EscapeXMLChars(dodPSC) + "</PSC>\r\n" +
                            "                                    </FaktAdresa>\r\n" +
                            "                                    <Nazev>" + EscapeXMLChars(dodNazev) + "</Nazev>\r\n" +
                            "                            </DodOdb>\r\n" +
                            "                            ";
                    }

                    // nacteni adresniho bloku pro FlexiBee
                    if (SelectedApp == APP_FLEXIBEE)
                    {
                        // A new address record is written only when a name is known. Without a
                        // name, the invoice refers to the IC alone.
                        if (!string.IsNullOrEmpty(dodNazev))
                        {

                            string kodAdresyFlexi = dodNazev;
                            // The record code is cut to 20 characters before escaping, so a cut
                            // never lands inside an entity such as "&amp;".
                            if (kodAdresyFlexi.Length > 20)
                            {
                                kodAdresyFlexi = kodAdresyFlexi.Substring(0, 20);
                            }
                            kodAdresyFlexi = EscapeXMLChars(kodAdresyFlexi);
                            // The record's id is "in:" plus the IC, the same key the invoice's
                            // firma element uses. The invoice therefore finds the record that is
                            // written in front of it in the same import text.
                            flexiBeeCreateAddress = "<adresar create=\"ok\" update=\"ignore\">\r\n" +
                                "                                        <id>in:" + EscapeXMLChars(icDodavatele) + "</id> <!-- na toto IC se odkazuji z faktury -->\r\n" +
                                "                                        <kod>" + kodAdresyFlexi + "</kod>\r\n" +
                                "                                        <nazev>" + EscapeXMLChars(dodNazev) + "</nazev>\r\n" +
                                "                                        <ic>" + EscapeXMLChars(icDodavatele) + "</ic>\r\n" +
                                "                                        <dic>" + EscapeXMLChars(dodDIC) + "</dic>\r\n" +
                                "                                        <mesto>" + EscapeXMLChars(dodMesto) + "</mesto>\r\n" +
                                "                                        <ulice>" + EscapeXMLChars(dodUlice) + " " + EscapeXMLChars(dodPOPcislopopisneLomeno) + "</ulice>\r\n" +
                                "                                        <psc>" + EscapeXMLChars(dodPSC) + "</psc>\r\n" +
                                "                                        <stat>code:CZ</stat>\r\n" +
                                "                                      </adresar>\r\n" +
                                "                            ";
                            idsAddresssForInvoice = "<firma if-not-found=\"null\">in:" + EscapeXMLChars(icDodavatele) + "</firma>\r\n" +
                                "                                      <ic>" + EscapeXMLChars(icDodavatele) + "</ic> <!-- dame alespon IC protoze kdyby se nepodarilo vlozit do adresare zaznam tak by adresa zustala uplne prazdna -->\r\n" +
                                "                            ";
                        }
                        else
                        {
                            // No record is created here. If no record with this IC exists, firma
                            // carries if-not-found="null", and only the ic element identifies the
                            // partner.
                            idsAddresssForInvoice = "<firma if-not-found=\"null\">in:" + EscapeXMLChars(icDodavatele) + "</firma>\r\n" +
                                              "                                              <ic>" + EscapeXMLChars(icDodavatele) + "</ic>\r\n" +
                                              "                            ";
                        }
                    }


                }
                else
                {
                    // A found partner is referenced by its ID only. No ARES request is made and no
                    // address data is sent.
                    logger.Info("Dodavatel v adresari nalezen, ID " + idAdresy);

                    if (SelectedApp == APP_POHODA)
                    {
                        adresniBlok = "<inv:partnerIdentity>\r\n" +
                            "                                <typ:id>" + idAdresy + "</typ:id>\r\n" +
                            "                            </inv:partnerIdentity>\r\n" +
                            "                            ";
                    }

                    if (SelectedApp == APP_IDOKLAD)
                    {
                        adresniBlok = "<address><Id>" + idAdresy + "</Id></address>\r\n" +
                    "                            ";
                    }

                    if (SelectedApp == APP_FLEXIBEE)
                    {
                        // Here the dictionary value is used as a record code with the "code:"
                        // prefix, not as the "in:" IC reference that newly created partners get.
                        idsAddresssForInvoice = "<firma if-not-found=\"null\">code:" + idAdresy + "</firma>\r\n" +
                            "                            ";
                    }
                }

                string rowJobNote = "";

                // The four values pass through ZohledniLicenci and come back by position: 0 is the
                // text, 1 the note, 2 the invoice number and 3 the variable symbol. The order of
                // the reads below must match this order. rowJobNote starts empty, so any note
                // comes only from this call.
                string[] arrayBack = ZohledniLicenci(invoiceText, rowJobNote, invoicenumber, variableSymbol);

                invoiceText = arrayBack[0];
                rowJobNote = arrayBack[1];
                invoicenumber = arrayBack[2];
                variableSymbol = arrayBack[3];

                // definice promennych
                string dateTax = "";
                string dateAccountingTo = "";
                string dateOfIssueOrDateTissue = "";
                string dateDueOrdateTsplat = "";

                // When there is no DUZP date, the DPPD date is copied into dateOfTaxTS, so
                // PlnenoDPH and DatUcPr below use it. dateTax is still empty at this point, so
                // only dateOfTaxTS decides.
                if (SelectedApp == APP_MONEYS3)
                {
                    if (string.IsNullOrEmpty(dateTax) && string.IsNullOrEmpty(dateOfTaxTS))
                    {
                        dateOfTaxTS = dateOfAccountingTO;
                    }
                }

                // DUZP
                if (!string.IsNullOrEmpty(dateOfTaxTS))
                {
                    // Each date element is built only when its value is present. Otherwise an
                    // empty string sits where the element would go. For APP_POHODA the DUZP date
                    // fills both dateTax and dateAccounting.
                    if (SelectedApp == APP_POHODA)
                    {
                        dateTax = "<inv:dateTax>" + EscapeXMLChars(dateOfTaxTS) + "</inv:dateTax><inv:dateAccounting>" + EscapeXMLChars(dateOfTaxTS) + "</inv:dateAccounting>";
                    }
                    else if (SelectedApp == APP_IDOKLAD)
                    {
                        dateTax = "<DateOfTaxing>" + EscapeXMLChars(dateOfTaxTS) + "</DateOfTaxing>";
                    }
                    else if (SelectedApp == APP_FLEXIBEE)
                    {
                        dateTax = "<duzpPuv>" + EscapeXMLChars(dateOfTaxTS) + "</duzpPuv>";
                    }
                    else if (SelectedApp == APP_MONEYS3)
                    {
                        dateTax = "<PlnenoDPH>" + EscapeXMLChars(dateOfTaxTS) + "</PlnenoDPH>";
                        // For a corrective document DobrDUZP takes the first date found, DUZP
                        // before DPPD, because the DPPD block sets it only while it is still
                        // empty.
                        if (jdeOdpocetSazeb && string.IsNullOrEmpty(ms3IssueDateDobropis))
                        {
                            ms3IssueDateDobropis = "<DobrDUZP>" + EscapeXMLChars(dateOfTaxTS) + "</DobrDUZP>";
                        }
                    }
                }

                // Datum vystaveni
                if (!string.IsNullOrEmpty(dateOfIssueTvyst))
                {
                    if (SelectedApp == APP_POHODA)
                    {
                        dateOfIssueOrDateTissue = "<inv:date>" + EscapeXMLChars(dateOfIssueTvyst) + "</inv:date>";
                    }
                    else if (SelectedApp == APP_IDOKLAD)
                    {
                        dateOfIssueOrDateTissue = "<DateOfIssue>" + EscapeXMLChars(dateOfIssueTvyst) + "</DateOfIssue>";
                    }
                    else if (SelectedApp == APP_FLEXIBEE)
                    {
                        dateOfIssueOrDateTissue = "<datVyst>" + EscapeXMLChars(dateOfIssueTvyst) + "</datVyst>";
                    }
                    else if (SelectedApp == APP_MONEYS3)
                    {
                        dateOfIssueOrDateTissue = "<Vystaveno>" + EscapeXMLChars(dateOfIssueTvyst) + "</Vystaveno>";
                    }
                }

                // DPPD
                if (!string.IsNullOrEmpty(dateOfAccountingTO))
                {
                    // DPPD maps to a different element in each program: dateKHDPH,
                    // DateOfVatApplication, duzpUcto or Doruceno.
                    if (SelectedApp == APP_POHODA)
                    {
                        dateAccountingTo = "<inv:dateKHDPH>" + EscapeXMLChars(dateOfAccountingTO) + "</inv:dateKHDPH>";
                    }
                    else if (SelectedApp == APP_IDOKLAD)
                    {
                        dateAccountingTo = "<DateOfVatApplication>" + EscapeXMLChars(dateOfAccountingTO) + "</DateOfVatApplication>";
                    }
                    else if (SelectedApp == APP_FLEXIBEE)
                    {
                        dateAccountingTo = "<duzpUcto>" + EscapeXMLChars(dateOfAccountingTO) + "</duzpUcto>";
                    }
                    else if (SelectedApp == APP_MONEYS3)
                    {
                        dateAccountingTo = "<Doruceno>" + EscapeXMLChars(dateOfAccountingTO) + "</Doruceno>";
                        if (jdeOdpocetSazeb && string.IsNullOrEmpty(ms3IssueDateDobropis))
                        {
                            ms3IssueDateDobropis = "<DobrDUZP>" + EscapeXMLChars(dateOfAccountingTO) + "</DobrDUZP>";
                        }
                    }
                }

                // Datum splatnosti
                if (!string.IsNullOrEmpty(dueDateTsplat))
                {
                    if (SelectedApp == APP_POHODA)
                    {
                        dateDueOrdateTsplat = "<inv:dateDue>" + EscapeXMLChars(dueDateTsplat) + "</inv:dateDue>";
                    }
                    else if (SelectedApp == APP_IDOKLAD)
                    {
                        dateDueOrdateTsplat = "<DateOfMaturity>" + EscapeXMLChars(dueDateTsplat) + "</DateOfMaturity>";
                    }
                    else if (SelectedApp == APP_FLEXIBEE)
                    {
                        dateDueOrdateTsplat = "<datSplat>" + EscapeXMLChars(dueDateTsplat) + "</datSplat>";
                    }
                    else if (SelectedApp == APP_MONEYS3)
                    {
                        dateDueOrdateTsplat = "<Splatno>" + EscapeXMLChars(dueDateTsplat) + "</Splatno>";
                    }
                }

                // soucty zakladu a dane
                decimal sumLow = 0m;
                decimal sumHigh = 0m;
                decimal sumLowTwo = 0m;
                decimal fTotalAmount = 0m;
                decimal fVatNone = 0m;
                try
                {
                    // Amounts are parsed with the invariant culture, so a dot is the decimal
                    // separator whatever the system culture is. An empty total or untaxed amount
                    // counts as zero. Each per-rate sum is base plus VAT, for example TB1 1000 and
                    // T1 120 give sumLow 1120.
                    fTotalAmount = decimal.Parse(string.IsNullOrEmpty(totalAmount) ? "0" : totalAmount, CultureInfo.InvariantCulture.NumberFormat);
                    fVatNone = decimal.Parse(string.IsNullOrEmpty(vatNoneRate) ? "0" : vatNoneRate, CultureInfo.InvariantCulture.NumberFormat);
                    // The VAT amounts are checked only for null; GetValue already gives "0" for a
                    // missing or empty amount.
                    sumLow = decimal.Parse(string.IsNullOrEmpty(vatLowBase) ? "0" : vatLowBase, CultureInfo.InvariantCulture.NumberFormat) + decimal.Parse(vatLowValue == null ? "0" : vatLowValue, CultureInfo.InvariantCulture.NumberFormat);
                    sumHigh = decimal.Parse(string.IsNullOrEmpty(vatHighBase) ? "0" : vatHighBase, CultureInfo.InvariantCulture.NumberFormat) + decimal.Parse(vatHighValue == null ? "0" : vatHighValue, CultureInfo.InvariantCulture.NumberFormat);
                    sumLowTwo = decimal.Parse(string.IsNullOrEmpty(vatLowtwoBase) ? "0" : vatLowtwoBase, CultureInfo.InvariantCulture.NumberFormat) + decimal.Parse(vatLowTwoValue == null ? "0" : vatLowTwoValue, CultureInfo.InvariantCulture.NumberFormat);
                    // decimal.ToString follows the current culture. On a Czech system the decimal
                    // comma is swapped for a dot, so 1210.50 is written as "1210.50" and not
                    // "1210,50".
                    vypocetCastek5 = sumLow.ToString().Replace(CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
                    vypocetCastek22 = sumHigh.ToString().Replace(CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
                    vypocetCastek2 = sumLowTwo.ToString().Replace(CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
                }
                catch (Exception ed)
                {
                    // After any parse error all sums become zero and the three per-rate totals
                    // become "0". The difference below then comes out as zero, so the untaxed
                    // amount is not adjusted. The raw amount strings are still written unchanged.
                    logger.Error("Neco se nepovedlo pri souctu zakladu a dane, chyba: " + ed.Message);
                    sumLow = 0m;
                    sumHigh = 0m;
                    sumLowTwo = 0m;
                    fTotalAmount = 0m;
                    fVatNone = 0m;
                    vypocetCastek5 = "0";
                    vypocetCastek22 = "0";
                    vypocetCastek2 = "0";
                }

                // soucet pro kontrolu, jestli je spravne zaokrouhleno
                decimal scitani = sumLow + sumHigh + sumLowTwo + fVatNone - fTotalAmount;

                decimal dScitani = 0;
                decimal dVatNone = 0;

                try
                {
                    // The difference is rounded to cents before it is compared with zero.
                    dScitani = decimal.Round(scitani, 2);
                }
                catch (Exception ed)
                {
                    logger.Error("Konverze " + scitani + " na decimal se nepovedla, chyba: " + ed.Message);
                }


                try
                {
                    dVatNone = decimal.Round(fVatNone, 2);
                }
                catch (Exception ed)
                {
                    logger.Error("Konverze " + fVatNone + " na decimal se nepovedla, chyba: " + ed.Message);
                }


                // roundsum is the untaxed amount that makes the parts add up to AM: dVatNone −
                // (taxed parts + dVatNone − total), which leaves total − taxed parts. Example: AM
                // 1000, TB0 800, T0 168 and no NTB give dScitani −32 and roundsum 32. With SA=1
                // and AM 500 instead, dScitani is 468 and roundsum −468, a negative untaxed line
                // for the advance.
                decimal roundsum = dVatNone - dScitani;
                roundsum = decimal.Round(roundsum, 2);

                // CODE ZALOHA


                string odecetZalohy = "";

                // SA must be exactly "1". In that case a non-zero difference is treated as an
                // advance deduction, and a zero difference means the amounts already contain it.
                // Either way a note text is set.
                if (odpocetZalohy == "1")
                {
                    logger.Info("nastavena zaloha v QR kodu SA=1");
                    if (dScitani != 0.0m)
                    {
                        logger.Info("Vysla nenulova hodnota zalohy " + dScitani);

                        // prepsani do duleziteho pole vatNoneRate, vlizi zaloha do nezdanitelna plneni
                        vatNoneRate = roundsum.ToString().Replace(CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
                        // The note shows dScitani in the current culture's format, unlike
                        // vatNoneRate, which always uses a dot.
                        odecetZalohy = "Odpočet zálohy: " + dScitani + ". ";
                    }
                    else
                    {
                        odecetZalohy = "Odpočet zálohy již zahrnut přímo v položkách přijaté fa. ";
                        logger.Info("Fakturu neupravuji, zaloha je zrejme jiz odectena v castkach, protoze Vysla nulova hodnota zalohy " + dScitani);
                    }
                }
                else if (dScitani != 0.0m)
                {
                    // Even without SA, a non-zero difference is moved into the untaxed amount, so
                    // the exported parts add up to AM. The note then calls it an advance or a
                    // rounding.
                    logger.Info("Nenastavena zaloha v QR kodu SA=1, ale vysel rozdil mezi Amount a souctem castek, pravdepodobne zaloha nebo zaokrouhleni: " + dScitani);

                    // prepsani do duleziteho pole vatNoneRate, vlizi zaloha do nezdanitelna plneni
                    vatNoneRate = roundsum.ToString().Replace(CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
                    odecetZalohy = "Odpočet zálohy/zaokrouhlení: " + dScitani + ". ";

                }
                else
                {
                    // With no difference, the untaxed amount stays as read from NTB.
                    logger.Info("Zadna zaloha");
                }


                // hodnoty z QR kodu pro vlozeni do XML
                vatNoneRate = EscapeXMLChars(vatNoneRate);
                vatLowBase = EscapeXMLChars(vatLowBase);
                vatLowValue = EscapeXMLChars(vatLowValue);
                vatHighBase = EscapeXMLChars(vatHighBase);
                vatHighValue = EscapeXMLChars(vatHighValue);
                vatLowtwoBase = EscapeXMLChars(vatLowtwoBase);
                vatLowTwoValue = EscapeXMLChars(vatLowTwoValue);
                specificSymbol = EscapeXMLChars(specificSymbol);
                constantSymbol = EscapeXMLChars(constantSymbol);

                // Ucet QR faktury
                string acc = GetValue(ref dictionary, "ACC");
                string ucet_qr = "";
                string bank_code_qr = "";

                if (!string.IsNullOrEmpty(acc))
                {
                    // The text before the first '+' is the account, and the text after it is the
                    // bank code. Anything after a second '+' is ignored. For example, "AAAA+BBBB"
                    // gives "AAAA" and "BBBB".
                    if (acc.Contains("+"))
                    {
                        string[] ucet_code = acc.Split(new char[] { '+' });
                        ucet_qr = ucet_code[0];
                        bank_code_qr = ucet_code[1];
                    }
                    else if (acc.Length >= 32)
                    {
                        ucet_qr = acc.Substring(0, 24);
                        bank_code_qr = acc.Substring(24);
                    }
                    else
                    {
                        // A shorter value is taken whole as the account, and characters 5 to 8
                        // become the bank code. For example, "CZ0012340000000000567890" gives
                        // "1234". A value under 8 characters gets no bank code.
                        ucet_qr = acc;
                        if (!string.IsNullOrEmpty(ucet_qr) && ucet_qr.Length >= 8)
                        {
                            bank_code_qr = ucet_qr.Substring(4, 4);
                        }
                    }
                }


                ucet_qr = EscapeXMLChars(ucet_qr);
                bank_code_qr = EscapeXMLChars(bank_code_qr);

                string bankAccPrij = "";

                // When no account was found, no account element is written in any format.
                if (!string.IsNullOrEmpty(ucet_qr))
                {

                    // For a received invoice every program gets the raw account and bank code
                    // pair: accountNo/bankCode, Iban/Swift, iban/bic or Ucet/KodBanky.
                    if (rbPrijate.Checked)
                    {
                        if (SelectedApp == APP_POHODA)
                        {
                            bankAccPrij = "<inv:paymentAccount> <!-- pro prijate fa -->\r\n" +
                                                "                                                <typ:accountNo>" + ucet_qr + "</typ:accountNo>    \r\n" +
                                                "                                                <typ:bankCode>" + bank_code_qr + "</typ:bankCode>             \r\n" +
                                                "                                            </inv:paymentAccount>\r\n";

                        }

                        if (SelectedApp == APP_IDOKLAD)
                        {
                            bankAccPrij = "<Iban>" + ucet_qr + "</Iban>    \r\n                                               <Swift>" + bank_code_qr + "</Swift>                \r\n";
                        }

                        if (SelectedApp == APP_FLEXIBEE)
                        {
                            bankAccPrij = "<!-- pro prijate fa -->\r\n" +
                                                "                                                <iban>" + ucet_qr + "</iban>    \r\n" +
                                                "                                                <bic>" + bank_code_qr + "</bic>             \r\n";
                        }

                        if (SelectedApp == APP_MONEYS3)
                        {
                            bankAccPrij = "<Ucet>" + ucet_qr + "</Ucet>    \r\n                                                <KodBanky>" + bank_code_qr + "</KodBanky>             \r\n";
                        }

                    }
                    else if (rbVydane.Checked)
                    {
                        if (SelectedApp == APP_POHODA)
                        { // vydane fa
                            // Only a 24-character account is split into a domestic number. After
                            // the first 4 characters come a 4-character bank code, a 6-character
                            // prefix and a 10-character number. "CZ0012340001230000567890" gives
                            // bank code 1234 and "000123-0000567890". With an all-zero prefix,
                            // "CZ0012340000000000567890" gives just "0000567890". Any other length
                            // gives no account element.
                            if (ucet_qr.Length == 24)
                            {
                                string ucet = ucet_qr.Substring(4);
                                string kodBankyClen1 = ucet.Substring(0, 4);
                                string prvnich6 = ucet.Substring(4, 6);
                                string zbytek = ucet.Substring(10);

                                string ucetcislocl2 = "";
                                if (kodBankyClen1.Length < 4)
                                {
                                    kodBankyClen1 = kodBankyClen1.PadLeft(4, '0');
                                }
                                if (prvnich6 != "" && prvnich6 != "000000")
                                {
                                    ucetcislocl2 = prvnich6 + "-" + zbytek;
                                }
                                else
                                {
                                    ucetcislocl2 = zbytek.PadLeft(10, '0');
                                }


                                bankAccPrij = "<inv:account> <!-- pro vydane  fa -->\r\n" +
                                                    "                                                    <typ:accountNo>" + ucetcislocl2 + "</typ:accountNo>    \r\n" +
                                                    "                                                    <typ:bankCode>" + kodBankyClen1 + "</typ:bankCode>             \r\n" +
                                                    "                                                </inv:account>\r\n" +
                                                    "                                                ";
                            }
                        }

                        // Issued invoices for APP_FLEXIBEE carry no bank account element.
                        if (SelectedApp == APP_FLEXIBEE)
                        {
                            bankAccPrij = "";
                        }

                        // For APP_IDOKLAD and APP_MONEYS3, issued invoices get the same raw pair
                        // as received ones.
                        if (SelectedApp == APP_IDOKLAD)
                        {
                            bankAccPrij = "<Iban>" + ucet_qr + "</Iban>    \r\n                                               <Swift>" + bank_code_qr + "</Swift>                \r\n";
                        }

                        if (SelectedApp == APP_MONEYS3)
                        {
                            bankAccPrij = "<Ucet>" + ucet_qr + "</Ucet>    \r\n                                               <KodBanky>" + bank_code_qr + "</KodBanky>             \r\n";
                        }

                    }
                }

                // UNIQUE INVOICE ID
                string uniqueinvoiceid = GetUniqueInvoiceID(invoicenumber, dateOfIssueTvyst, icDodavatele, totalAmount, 60);

                // nastaveni oznaceni importu
                string source = "";
                // The note names the direction. With neither radio button checked, it stays empty.
                if (rbVydane.Checked)
                {
                    source = "Import QR faktury vydane";
                }
                else if (rbPrijate.Checked)
                {
                    source = "Import QR faktury prijate";
                }

                if (SelectedApp == APP_POHODA)
                {
                    // Both the dataPack and the dataPackItem use the hash ID, and the ico
                    // attribute is the selected accounting unit vybranaUcjedn.
                    result = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                        "                        <dat:dataPack version=\"2.0\" id=\"" + uniqueinvoiceid + "\" ico=\"" + vybranaUcjedn + "\" application=\"ImportQR\" note=\"" + source + "\"  \r\n" +
                        "                        xmlns:dat=\"http://www.stormware.cz/schema/version_2/data.xsd\"\r\n                        xmlns:inv=\"http://www.stormware.cz/schema/version_2/invoice.xsd\"\r\n                        xmlns:typ=\"http://www.stormware.cz/schema/version_2/type.xsd\">\r\n" +
                        "                    <dat:dataPackItem version=\"2.0\" id=\"" + uniqueinvoiceid + "\">\r\n" +
                        "                    <inv:invoice version=\"2.0\">\r\n" +
                        "                        <inv:invoiceHeader>\r\n" +
                        "                            <inv:invoiceType>" + typFakturyKonCode + "</inv:invoiceType>\r\n" +
                        "                            <inv:symVar>" + EscapeXMLChars(variableSymbol) + "</inv:symVar>\r\n";

                    // A received invoice carries the supplier's number as originalDocument plus
                    // the specific symbol. An issued one requests its own number, with
                    // checkDuplicity set from chkDuplicity, plus the order number.
                    if (rbPrijate.Checked)
                    {
                        result += "<inv:originalDocument>" + EscapeXMLChars(invoicenumber) + "</inv:originalDocument>\r\n                             <inv:symSpec>" + specificSymbol + "</inv:symSpec> <!-- Používá se jen u prijat faktur -->\r\n";
                    }
                    else if (rbVydane.Checked)
                    {
                        result += "<inv:number>\r\n\t\t\t\t\t            <typ:numberRequested " + (chkDuplicity.Checked ? "checkDuplicity=\"true\"" : "checkDuplicity=\"false\"") + ">" + EscapeXMLChars(invoicenumber) + "</typ:numberRequested>\r\n\t\t\t\t            </inv:number>\r\n" +
                            "                            <inv:numberOrder>" + EscapeXMLChars(invoiceNumberOrder) + "</inv:numberOrder> <!-- nepouziva se  u prijatych faktur -->\r\n";
                    }

                    // Empty parts such as missing dates, predKont or cleneniDPH leave blank lines.
                    // adresniBlok ends in indentation, so the next element continues on its line.
                    // The text is passed through TruncateString with 235 before escaping.
                    result += dateOfIssueOrDateTissue + "\r\n" +
                        "                            " + dateTax + "\r\n" +
                        "                            " + dateDueOrdateTsplat + "\r\n" +
                        "                            " + dateAccountingTo + "\r\n" +
                        "                            " + predKont + "\r\n" +
                        "                            " + cleneniDPH + "\r\n" +
                        "                            <inv:text>" + EscapeXMLChars(TruncateString(invoiceText, 235)) + "</inv:text>\r\n" +
                        "                            " + adresniBlok;


                    // The intNote records the import, any advance or rounding note and, when
                    // rbElFakt is checked, the source file path.
                    result += "   <inv:paymentType><typ:paymentType>draft</typ:paymentType></inv:paymentType>\r\n" +
                        "                            <inv:symConst>" + constantSymbol + "</inv:symConst>                            \r\n" +
                        "                            <!-- <inv:activity><typ:ids></typ:ids></inv:activity> -->\r\n" +
                        "                            <!-- Stav likvidace faktury. Pouze pro export, při importu je ignorováno. -->\r\n" +
                        "                            <!-- <inv:liquidation><typ:amountHome>" + EscapeXMLChars(totalAmount) + "</typ:amountHome></inv:liquidation>  -->\r\n" +
                        "                            " + stitekInvoice + "\r\n" +
                        "                            <inv:note>" + EscapeXMLChars(rowJobNote) + "</inv:note>\r\n" +
                        "                            <inv:intNote>Import QRCodeScanner. " + odecetZalohy + (rbElFakt.Checked ? " Soubor: " + EscapeXMLChars(filePathJpg) : "") + "</inv:intNote>\r\n" +
                        "                            " + bankAccPrij + "\r\n" +
                        "                        </inv:invoiceHeader>\r\n ";

                    // Document rounding and VAT rounding are set to none, and calculateVAT to
                    // false. The amounts are passed as computed here, and priceNone may already
                    // hold the adjustment from above.
                    result += "\r\n" +
                        "                            <inv:invoiceSummary>\r\n" +
                        "                                <inv:roundingDocument>none</inv:roundingDocument>\r\n" +
                        "                                <inv:roundingVAT>none</inv:roundingVAT>\r\n" +
                        "                                <inv:calculateVAT>false</inv:calculateVAT>\r\n" +
                        "                                <inv:homeCurrency>\r\n" +
                        "                                    <typ:priceNone>" + vatNoneRate + "</typ:priceNone>\r\n" +
                        "                                    <typ:priceLow>" + vatLowBase + "</typ:priceLow>\r\n" +
                        "                                    <typ:priceLowVAT>" + vatLowValue + "</typ:priceLowVAT>\r\n" +
                        "                                    <typ:priceLowSum>" + vypocetCastek5 + "</typ:priceLowSum>\r\n" +
                        "                                    <typ:priceHigh>" + vatHighBase + "</typ:priceHigh>\r\n" +
                        "                                    <typ:priceHighVAT>" + vatHighValue + "</typ:priceHighVAT>\r\n" +
                        "                                    <typ:priceHighSum>" + vypocetCastek22 + "</typ:priceHighSum>\r\n" +
                        "                                    <typ:price3>" + vatLowtwoBase + "</typ:price3>\r\n" +
                        "                                    <typ:price3VAT>" + vatLowTwoValue + "</typ:price3VAT>\r\n" +
                        "                                    <typ:price3Sum>" + vypocetCastek2 + "</typ:price3Sum>\r\n" +
                        "                                    <typ:round>\r\n" +
                        "                                        <typ:priceRound>0</typ:priceRound>\r\n" +
                        "                                    </typ:round>\r\n" +
                        "                                </inv:homeCurrency>\r\n" +
                        "                            </inv:invoiceSummary>\r\n" +
                        "                        </inv:invoice>\r\n" +
                        "                    </dat:dataPackItem>\r\n" +
                        "                    </dat:dataPack>";
                }

                if (SelectedApp == APP_IDOKLAD)
                {
                    // Unlike the APP_POHODA header, this document has no pack ID and no accounting
                    // unit. The invoice type comes from the IDOK_ constant chosen above.
                    result = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                        "                            <invoice>\r\n" +
                        "                                <invoiceType>" + typFakturyIdoklad + "</invoiceType>\r\n" +
                        "                                <VariableSymbol>" + EscapeXMLChars(variableSymbol) + "</VariableSymbol>\r\n" +
                        "                                <OrderNumber>" + EscapeXMLChars(invoiceNumberOrder) + "</OrderNumber> \r\n";

                    if (rbPrijate.Checked)
                    {
                        result += "<ReceivedDocumentNumber>" + EscapeXMLChars(invoicenumber) + "</ReceivedDocumentNumber>                            \r\n";
                    }

                    else if (rbVydane.Checked)
                    {
                        result += "<DocumentNumber>" + EscapeXMLChars(invoicenumber) + "</DocumentNumber>                            \r\n";
                    }

                    // APP_IDOKLAD gets no VAT classification fragment, so the empty string is
                    // inserted in its place.
                    cleneniDPH = "";

                    result += dateOfIssueOrDateTissue + "\r\n" +
                             "                            " + dateTax + "\r\n" +
                             "                            " + dateDueOrdateTsplat + "\r\n" +
                             "                            " + dateAccountingTo + "\r\n" +
                             "                            " + cleneniDPH + "\r\n" +
                             "                            <Description>" + EscapeXMLChars(invoiceText) + "</Description>\r\n" +
                             "                            " + adresniBlok;

                    // The note combines the license-adjusted note, the import mark, any advance
                    // note and, for electronic invoices, the file path.
                    string rowNoteIdok = EscapeXMLChars(rowJobNote) + " Import QRCodeScanner. " + odecetZalohy + (rbElFakt.Checked ? " Soubor: " + EscapeXMLChars(filePathJpg) : "");
                    result += "\r\n                            <Note>" + rowNoteIdok + "</Note>\r\n" +
                        "                            " + bankAccPrij + "\r\n ";

                    // The amounts use the same rate mapping as the APP_POHODA summary. The
                    // attachment is passed only as the ActualPDFFile path, not as content.
                    result += "\r\n                            <priceNone>" + vatNoneRate + "</priceNone>\r\n" +
                        "                            <priceLow>" + vatLowBase + "</priceLow>\r\n" +
                        "                            <priceLowVAT>" + vatLowValue + "</priceLowVAT>\r\n" +
                        "                            <priceLowSum>" + vypocetCastek5 + "</priceLowSum>\r\n" +
                        "                            <priceHigh>" + vatHighBase + "</priceHigh>\r\n" +
                        "                            <priceHighVAT>" + vatHighValue + "</priceHighVAT>\r\n" +
                        "                            <priceHighSum>" + vypocetCastek22 + "</priceHighSum>\r\n" +
                        "                            <price3>" + vatLowtwoBase + "</price3>\r\n" +
                        "                            <price3VAT>" + vatLowTwoValue + "</price3VAT>\r\n" +
                        "                            <price3Sum>" + vypocetCastek2 + "</price3Sum>\r\n" +
                        "\r\n" +
                        "                            <attachment>" + EscapeXMLChars(ActualPDFFile) + "</attachment>\r\n" +
                        "\r\n" +
                        "                        </invoice>\r\n";
                }

                if (SelectedApp == APP_MONEYS3)
                {
                    if (rbPrijate.Checked)
                    {
                        if (druhFakturyMS == MS3_DRUH_D)
                        {
                            // The root element depends on the direction and on druhFakturyMS
                            // matching MS3_DRUH_D. The same two tests pick the closing tag at the
                            // end, so both places must stay in step.
                            result = "<FaktPrij_DPP>\r\n" +
                            "                            ";
                        }
                        else
                        {
                            result = "<FaktPrij>\r\n" +
                            "                            ";
                        }
                    }
                    else if (rbVydane.Checked)
                    {
                        if (druhFakturyMS == MS3_DRUH_D)
                        {
                            result = "<FaktVyd_DPP>\r\n" +
                            "                            ";
                        }
                        else
                        {
                            result = "<FaktVyd>\r\n" +
                            "                            ";
                        }
                    }

                    // The kind fragment from the earlier switch comes right after the root tag. A
                    // new GUID is made on every call, so importing the same code twice yields two
                    // different GUIDs.
                    result = result + druhFakturyMS +
                        "\r\n                    <VarSymbol>" + EscapeXMLChars(variableSymbol) + "</VarSymbol>\r\n                    <SpecSymbol>" + specificSymbol + "</SpecSymbol>\r\n                    <GUID>{" + Guid.NewGuid() + "}</GUID>\r\n";

                    if (rbPrijate.Checked)
                    {
                        // The series (Rada) comes from the text box for the direction,
                        // txtMS3CisRadaPrijate or txtMS3CisRadaVydane, and is inserted without
                        // EscapeXMLChars.
                        result = result + "<PrijatDokl>" + EscapeXMLChars(invoicenumber) + "</PrijatDokl>\r\n                                 <Rada>" + txtMS3CisRadaPrijate.Text + "</Rada>\r\n";
                    }
                    else if (rbVydane.Checked)
                    {
                        // An issued invoice writes its number twice, to Doklad and to EvCisDokl,
                        // plus the order number, which received invoices do not carry.
                        result = result + "<Doklad>" + EscapeXMLChars(invoicenumber) + "</Doklad> <!-- ma jen 10 znaku, sam si to orizne -->\r\n" +
                             "                            <EvCisDokl>" + EscapeXMLChars(invoicenumber) + "</EvCisDokl> <!-- protoze do elementu Doklad se vejde jen 10 znaku, sem se vejde vic -->\r\n" +
                             "                            <CObjednavk>" + EscapeXMLChars(invoiceNumberOrder) + "</CObjednavk> <!-- pouze u vydanych faktur -->\r\n" +
                             "                            <Rada>" + txtMS3CisRadaVydane.Text + "</Rada>\r\n";
                    }

                    // Ucet is written only when an abbreviation is entered in txtMS3UcetZkratka.
                    if (!string.IsNullOrEmpty(txtMS3UcetZkratka.Text))
                    {
                        result = result + "<Ucet>" + txtMS3UcetZkratka.Text + "</Ucet>";
                    }

                    // The bank account goes inside the partner block. When the partner was found
                    // by ID, adresniBlok is empty and the account is left out.
                    adresniBlok = adresniBlok.Replace("</DodOdb>", bankAccPrij + "</DodOdb>");

                    // ms3IssueDateDobropis is non-empty only for a corrective document.
                    result = result + dateOfIssueOrDateTissue + "\r\n" +
                             "                            " + dateTax + "\r\n" +
                             "                            " + dateDueOrdateTsplat + "\r\n" +
                             "                            " + dateAccountingTo + "\r\n" +
                             "                            " + ms3IssueDateDobropis + "\r\n" +
                             "                            " + predKont + "\r\n" +
                             "                            " + cleneniDPH + "\r\n" +
                             "                            <Popis>" + EscapeXMLChars(invoiceText) + "</Popis>\r\n" +
                             "                            " + adresniBlok;

                    // DatUcPr takes the first date present in the order DUZP, DPPD, issue date.
                    // Because DUZP was already filled from DPPD above, the second step matters
                    // only when both are empty.
                    if (!string.IsNullOrEmpty(dateOfTaxTS))
                    {
                        result = result + "<DatUcPr>" + EscapeXMLChars(dateOfTaxTS) + "</DatUcPr>";
                    }
                    else if (!string.IsNullOrEmpty(dateOfAccountingTO))
                    {
                        result = result + "<DatUcPr>" + EscapeXMLChars(dateOfAccountingTO) + "</DatUcPr>";
                    }
                    else if (!string.IsNullOrEmpty(dateOfIssueTvyst))
                    {
                        result = result + "<DatUcPr>" + EscapeXMLChars(dateOfIssueTvyst) + "</DatUcPr>";
                    }

                    // The same note text goes into Poznamka and, for issued invoices, into
                    // TextZaFa.
                    string rowNoteMS3 = EscapeXMLChars(rowJobNote) + " Import QRCodeScanner. " + odecetZalohy + (rbElFakt.Checked ? " Soubor: " + EscapeXMLChars(filePathJpg) : "");
                    result = result + " \r\n" +
                        "                    <KonstSym>" + constantSymbol + "</KonstSym>                            \r\n" +
                        "                    <Poznamka>" + rowNoteMS3 + "</Poznamka>                           \r\n ";

                    // The per-rate totals computed above are not written here. The second reduced
                    // rate is sent as a fixed DalsiSazba entry with HladinaDPH 1 and Sazba 10,
                    // whatever the code contained.
                    result += "\r\n" +
                        "                                <SouhrnDPH>\r\n" +
                        "                                    <Zaklad0>" + vatNoneRate + "</Zaklad0>\r\n" +
                        "                                    <Zaklad5>" + vatLowBase + "</Zaklad5>\r\n" +
                        "                                    <DPH5>" + vatLowValue + "</DPH5>\r\n" +
                        "                                    <Zaklad22>" + vatHighBase + "</Zaklad22>\r\n" +
                        "                                    <DPH22>" + vatHighValue + "</DPH22>\r\n" +
                        "                                    <SeznamDalsiSazby>\r\n" +
                        "                                        <DalsiSazba>\r\n" +
                        "                                            <Popis>druhá snížená</Popis>\r\n" +
                        "                                            <HladinaDPH>1</HladinaDPH>\r\n" +
                        "                                            <Sazba>10</Sazba>\r\n" +
                        "                                            <Zaklad>" + vatLowtwoBase + "</Zaklad>\r\n" +
                        "                                            <DPH>" + vatLowTwoValue + "</DPH>\r\n" +
                        "                                        </DalsiSazba>\r\n" +
                        "                                    </SeznamDalsiSazby>\r\n" +
                        "                                </SouhrnDPH>\r\n";

                    // PRIPADNE KOPIROVANI PRILOHY
                    if (chkImportPrilohyMS3.Checked && !string.IsNullOrEmpty(ActualPDFFile))
                    {
                        // The attachment is copied next to the XML into XMLFilesFolder,
                        // overwriting a file of the same name, and only its bare name is
                        // referenced. If the copy fails, the Dokumenty block is left out and the
                        // XML is still returned.
                        try
                        {
                            string filename = Path.GetFileName(ActualPDFFile);
                            File.Copy(ActualPDFFile, Path.Combine(XMLFilesFolder, filename), overwrite: true);

                            result = result + "\r\n                                <Dokumenty>\r\n" +
                                "                                    <Dokument>" + EscapeXMLChars(filename) + " <!-- Jméno souboru (bez cesty). Soubor se musí nacházet ve stejném adresáři jako importovaný XML dokument. -->\r\n" +
                                "                                    </Dokument>\r\n" +
                                "                                </Dokumenty>\r\n    ";
                        }
                        catch (Exception ed)
                        {
                            logger.Error("Chyba pri kopirovani prilohy " + ActualPDFFile + " do " + XMLFilesFolder + " : " + ed.Message);
                        }
                    }

                    if (rbPrijate.Checked)
                    {
                        if (druhFakturyMS == MS3_DRUH_D)
                        {
                            result += "</FaktPrij_DPP>\r\n" +
                            "                            ";
                        }
                        else
                        {
                            result += "</FaktPrij>\r\n" +
                            "                            ";
                        }
                    }
                    else if (rbVydane.Checked)
                    {
                        // TextZaFa is written only for issued invoices.
                        result = result + "<TextZaFa>" + rowNoteMS3 + "</TextZaFa>\r\n ";

                        if (druhFakturyMS == MS3_DRUH_D)
                        {
                            result += "</FaktVyd_DPP>\r\n" +
                            "                            ";
                        }
                        else
                        {
                            result += "</FaktVyd>\r\n" +
                            "                            ";
                        }
                    }
                }

                if (SelectedApp == APP_FLEXIBEE)
                {

                    // The output starts with the new address record, or with nothing when none is
                    // needed. The invoice follows directly in the same text, with no enclosing
                    // root element added here.
                    result = flexiBeeCreateAddress;  // je-li potreba zalozit novou, rovnou ji zakladame i s IC a ostatnimi udaji

                    if (rbPrijate.Checked)
                    {
                        result = result + "<faktura-prijata create=\"ok\" update=\"ignore\">\r\n" +
                        "                                    <cisDosle>" + EscapeXMLChars(invoicenumber) + "</cisDosle> <!-- Používá se jen u prijat faktur -->\r\n";

                        // With chkDuplicityFB checked, the external id is the hash of the invoice
                        // data, so scanning the same invoice again produces the same id. Otherwise
                        // a timestamp plus GUID, 17 + 1 + 32 = 50 characters, gives a new id on
                        // every import.
                        if (chkDuplicityFB.Checked)
                        {
                            string kodFa = GetUniqueInvoiceID(invoicenumber, dateOfIssueTvyst, icDodavatele, totalAmount, 80);
                            result = result + "<id>ext:QRCODE:" + kodFa + "</id>\r\n" +
                                   "                                   <!--  <kod>" + kodFa + "</kod>  --> <!-- kod nevyplnujeme, tim padem si FB vygeeneruje interni cislo faktury dle svoji ciselne rady -->\r\n" +
                                   "                                    ";
                        }
                        else
                        {//kod dle casu pro FB
                            string kodFa = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N");
                            if (kodFa.Length > 80)
                            {
                                kodFa = kodFa.Substring(0, 80);
                            }

                            result = result + "<id>ext:QRCODE:" + kodFa + "</id>\r\n" +
                                    "                                    <!--   <kod>" + kodFa + "</kod>   --> <!-- kod nevyplnujeme, tim padem si FB vygeeneruje interni cislo faktury dle svoji ciselne rady -->\r\n" +
                                    "                                    ";
                        }
                    }

                    else if (rbVydane.Checked)
                    {
                        // The code is the escaped invoice number cut to 20 characters, while the
                        // external id keeps the full number.
                        string fakturaKod = EscapeXMLChars(invoicenumber);

                        if (fakturaKod.Length > 20)
                        {
                            fakturaKod = fakturaKod.Substring(0, 20);
                        }

                        result = result + "<faktura-vydana create=\"ok\" update=\"ignore\">\r\n" +
                        "                                    <id>ext:QRCODE:" + EscapeXMLChars(invoicenumber) + "</id>\r\n" +
                        "                                    <kod>" + fakturaKod + "</kod>  \r\n";
                    }

                    // The document type is referenced by code, with if-not-found="null" set on the
                    // reference.
                    result = result + "<typDokl if-not-found=\"null\">code:" + druhFakturyFB + "</typDokl>\r\n" +
                            "                            <varSym>" + EscapeXMLChars(variableSymbol) + "</varSym>\r\n";


                    result = result + "<specSym>" + specificSymbol + "</specSym> \r\n" +
                             "                             <cisObj>" + EscapeXMLChars(invoiceNumberOrder) + "</cisObj>";

                    result = result + dateOfIssueOrDateTissue + "\r\n" +
                             "                            " + dateTax + "\r\n" +
                             "                            " + dateDueOrdateTsplat + "\r\n" +
                             "                            " + dateAccountingTo + "\r\n" +
                             "                            " + predKont + "\r\n" +
                             "                            <popis>" + EscapeXMLChars(invoiceText) + "</popis>\r\n" +
                             "                            " + idsAddresssForInvoice;

                    // konSym is written only when a constant symbol exists, which happens only for
                    // type 2 codes.
                    if (!string.IsNullOrEmpty(constantSymbol))
                    {
                        result = result + "<konSym if-not-found=\"null\">code:" + constantSymbol + "</konSym>      \r\n";
                    }

                    string poznam_fb = EscapeXMLChars(rowJobNote);
                    if (!string.IsNullOrEmpty(poznam_fb))
                    {
                        // The character references for CR and LF put the advance note and the file
                        // name on a new line after the license note. They are added only when
                        // there is a note to separate.
                        poznam_fb = poznam_fb + "&#13;&#10;";
                    }

                    // The payment form and currency are fixed to the codes PREVOD and CZK.
                    result = result + "<formaUhradyCis if-not-found=\"null\">code:PREVOD</formaUhradyCis>                                                    \r\n                            " + stitekInvoice + "\r\n                            <poznam>" + poznam_fb + odecetZalohy + (rbElFakt.Checked ? " Soubor: " + EscapeXMLChars(filePathJpg) : "") + "</poznam>\r\n" +
                                     "                            <mena if-not-found=\"null\">code:CZK</mena>\r\n" +
                                     "                            ";


                    // Bases, VAT and per-rate totals are all written explicitly. The untaxed
                    // sumOsv may hold the adjustment computed above.
                    result = result + "<sumOsv>" + vatNoneRate + "</sumOsv> <!-- Osvob., bez DPH  -->\r\n" +
                        "                            <sumZklSniz>" + vatLowBase + "</sumZklSniz> <!-- Základ DPH sníž. -->\r\n" +
                        "                            <sumZklSniz2>" + vatLowtwoBase + "</sumZklSniz2> <!-- Základ DPH 2. sníž. -->\r\n" +
                        "                            <sumZklZakl>" + vatHighBase + "</sumZklZakl> <!-- Základ DPH zákl. [Kč] -->\r\n" +
                        "                            <sumDphSniz>" + vatLowValue + "</sumDphSniz> <!-- DPH snížená [Kč]  -->\r\n" +
                        "                            <sumDphSniz2>" + vatLowTwoValue + "</sumDphSniz2> <!-- DPH 2. snížená [Kč]  -->\r\n" +
                        "                            <sumDphZakl>" + vatHighValue + "</sumDphZakl> <!-- DPH základní [Kč]  -->\r\n" +
                        "                            <sumCelkSniz>" + vypocetCastek5 + "</sumCelkSniz> <!-- Celkem vč. DPH - sníž. [Kč]  -->\r\n" +
                        "                            <sumCelkSniz2>" + vypocetCastek2 + "</sumCelkSniz2> <!-- Celkem vč. DPH - 2. sníž. [Kč]   -->\r\n" +
                        "                            <sumCelkZakl>" + vypocetCastek22 + "</sumCelkZakl> <!-- Celkem vč. DPH - zákl. [Kč]  -->\r\n" +
                        "                            \r\n" +
                        "                            <bezPolozek>true</bezPolozek> <!-- bez tohoto se spatne dopocitavaji sumy v castkach -->\r\n" +
                        "                            " + bankAccPrij + "\r\n";



                    if (chkImportPrilohyFB.Checked)
                    {
                        // The content type follows the source: PDF or ISDOC for electronic
                        // invoices, and text/plain for paper ones. With no matching radio button
                        // it stays empty.
                        string contenttype = "";
                        if (rbElFakt.Checked)
                        {
                            if (rbPDF.Checked)
                            {
                                contenttype = "application/pdf";
                            }
                            else if (rbISDOC.Checked)
                            {
                                contenttype = "application/xml";
                            }
                        }
                        else if (rbPapFakt.Checked)
                        {
                            contenttype = "text/plain";
                        }

                        // The whole file is embedded as base64. ReadAllBytes is outside any try,
                        // so an unreadable attachment makes the whole method throw.
                        if (!string.IsNullOrEmpty(ActualPDFFile))
                        {
                            result = result + "\r\n" +
                                 "                            <prilohy>\r\n" +
                                 "                              <priloha>                                \r\n" +
                                 "                                <nazSoub>" + EscapeXMLChars(Path.GetFileName(ActualPDFFile)) + "</nazSoub> <!-- Název souboru (řetězec) - max. délka: 255 -->                                \r\n" +
                                 "                                <contentType>" + contenttype + "</contentType> <!-- Typ dat (řetězec) - max. délka: 50 -->                                \r\n" +
                                 "                                <prilozit>true</prilozit> <!-- Přiložit (logická hodnota) - -->\r\n" +
                                 "                                <typK>typPrilohy.ostatni</typK> <!-- Typ přílohy -->\r\n" +
                                 "                                <content encoding=\"base64\">" + Convert.ToBase64String(File.ReadAllBytes(ActualPDFFile)) + "</content>\r\n" +
                                 "                              </priloha>\r\n" +
                                 "                            </prilohy>\r\n";
                        }
                    }

                    if (rbPrijate.Checked)
                    {
                        result += "</faktura-prijata>\r\n\r\n";
                    }
                    else if (rbVydane.Checked)
                    {
                        result += "</faktura-vydana>\r\n\r\n";
                    }
                }
            }
            // Holds "" for QR type 1, for an unknown type and for an unknown SelectedApp.
            return result;
        }

        /// <summary>
        /// Jednoznacne ID faktury z jejich udaju (stejne udaje = stejne ID), nejvyse maxLen znaku, bez znaku XML.
        /// </summary>
        private string GetUniqueInvoiceID(string nr, string date, string ico, string amount, int maxLen)
        {
            // The same four inputs always give the same ID, so it can serve as a duplicate key
            // across imports.
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // The "|" separators keep the fields apart, so number "12" with date "3" hashes
                // differently from "1" with "23".
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(nr + "|" + date + "|" + ico + "|" + amount));
                // BitConverter gives uppercase hex pairs joined by dashes. Removing the dashes
                // leaves 32 characters for the 16-byte MD5 hash.
                string id = BitConverter.ToString(hash).Replace("-", "");
                // At 32 characters the ID is already shorter than the 60 and 80 used by callers,
                // so the cut applies only to a smaller maxLen.
                return id.Length > maxLen ? id.Substring(0, maxLen) : id;
            }
        }

        /// <summary>
        /// ID adresy podle IC z adresare zvoleneho programu, "" pokud neni.
        /// </summary>
        private string NajdiIDAdresy(string ico)
        {
            // Only APP_POHODA, APP_FLEXIBEE and APP_MONEYS3 have an address dictionary. For any
            // other program, including APP_IDOKLAD, none is chosen and the result is "".
            Dictionary<string, string> adresar = null;
            if (SelectedApp == APP_POHODA) adresar = adresarDict;
            else if (SelectedApp == APP_FLEXIBEE) adresar = adresarDictFB;
            else if (SelectedApp == APP_MONEYS3) adresar = adresarDictMS3;
            string id;
            // An empty IC never matches, even if the dictionary has an empty key. The IC must
            // match the dictionary key exactly, with no trimming or case change here.
            if (adresar != null && !string.IsNullOrEmpty(ico) && adresar.TryGetValue(ico, out id))
            {
                return id;
            }
            return "";
        }
    }
}
