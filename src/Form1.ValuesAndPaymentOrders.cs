/*
 * Converts and formats values for accounting XML exports and builds bank payment-order files from
 * QR payment codes. GetKPCFromQRCode reads one decoded QR dictionary through
 * GetDataForKPCFromQRCode and GetValue, normalizes account, amount and symbols into a fixed-layout
 * item line, and appends it to the shared kpcItems batches, keeping a running total for each batch
 * in kpcSum at the same index. CreateKPCFiles writes whatever those calls have collected, so it
 * only produces files after items were added; it first checks the user's own account fields and
 * then writes one file per batch. The other helpers turn numbers, flags and combo-box selections
 * into strings or XML fragments chosen by SelectedApp, and ZohledniLicenci rewrites invoice
 * identifiers according to the license flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        private decimal ConvertElementToDecimal(XElement el)
        {
            decimal value = 0;
            try
            {
                // TryParse leaves value at 0 when the text is not a number, so bad or missing
                // input yields 0 rather than an exception; the catch also falls back to 0.
                decimal.TryParse((string)el, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out value);
            }
            catch (Exception ex)
            {
                logger.Error("Nepodaril se prevod cisla " + el + " na float, chyba: " + ex.Message);
                value = 0;
            }
            return value;
        }
        private string TruncateString(string str, int maxlen)
        {
            string fixedString = "";
            // Null, empty or short strings are returned unchanged; only longer text is cut to its
            // first maxlen characters.
            if (!string.IsNullOrEmpty(str) && str.Length > maxlen)
            {
                fixedString = str.Substring(0, maxlen);
            }
            else
            {
                fixedString = str;
            }
            return fixedString;
        }
        private string EscapeXMLChars(string str)
        {
            string fixedString = str;
            // Null or empty input returns "" instead of null, so callers can concatenate the
            // result directly into XML.
            if (!string.IsNullOrEmpty(fixedString))
            {
                //https://en.wikipedia.org/wiki/Control_character
                fixedString = fixedString.Replace("\r", "");//CARRIAGE RETURN
                fixedString = fixedString.Replace("\n", "");//LINE FEED
                fixedString = fixedString.Replace("\a", "");//BELL
                fixedString = fixedString.Replace("\b", "");//BACKSPACE
                fixedString = fixedString.Replace("\f", "");//FORM FEED
                fixedString = fixedString.Replace("\t", "");//TAB
                fixedString = fixedString.Replace("\v", "");//VERTICAL TAB
                // Backslashes become forward slashes before escaping, and the line-break and
                // control characters above are removed rather than encoded.
                fixedString = fixedString.Replace("\\", "/");

                // SecurityElement.Escape then encodes the XML special characters <, >, &, " and '
                // so the text can sit inside an element.
                return System.Security.SecurityElement.Escape(fixedString);
            }
            else
            {
                return "";
            }
        }
        private void CreateKPCFiles(bool message)
        {
            // Every file already in the output directory is deleted first, so files from an
            // earlier run never mix with the new batches.
            foreach(var file in Directory.GetFiles(KPCFIlesDirectoryName))
            {
                File.Delete(file);
            }

            logger.Info("Kontrola predcisli a cisla uctu.");
            bool accountnrprefixOk = false;
            bool accountnrOk = false;
            byte[] weights = { 10, 5, 8, 4, 2, 1 };

            try
            {
                // The prefix is left-padded to six digits and each digit is multiplied by its
                // weight; the sum must be divisible by 11. Example: "19" becomes "000019", giving
                // 2*1 + 1*9 = 11, which passes. An empty prefix sums to 0 and also passes. Only
                // the first six characters are weighed if the text is longer.
                char[] accnoprefix = txtAccountNrPrefix.Text.PadLeft(6, '0').ToCharArray();
                int prefixtest = 0;
                for (Byte j = 0; j < 6; j++)
                {
                    // GetNumericValue returns -1 for a non-digit character, so such input changes
                    // the sum instead of throwing.
                    prefixtest += weights[j] * (int)Char.GetNumericValue(accnoprefix[j]);
                }

                if (prefixtest % 11 == 0)
                {
                    accountnrprefixOk = true;

                }
            }
            catch (Exception nex)
            {
                logger.Error("Chyba pri validaci predcisli uctu. Chyba: " + nex.Message);
            }

            // The account number uses ten weights over a ten-digit left-padded value, with the
            // same divisible-by-11 rule.
            weights = new Byte[] { 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };

            try
            {
                char[] accnr = txtAccountNr.Text.PadLeft(10, '0').ToCharArray();
                int nrtest = 0;
                for (Byte j = 0; j < 10; j++)
                {
                    nrtest += weights[j] * (int)Char.GetNumericValue(accnr[j]);
                }

                // An empty account number pads to all zeros and would sum to 0, so the length
                // check is what rejects it.
                if (nrtest % 11 == 0 && txtAccountNr.Text.Length > 0)
                {
                    accountnrOk = true;
                }
            }
            catch (Exception nex)
            {
                logger.Error("Chyba pri validaci cisla uctu. Chyba: " + nex.Message);
            }


            // Both error-provider messages are set or cleared on every run, so stale warnings
            // disappear once the fields are corrected.
            if (!accountnrOk)
            {
                errorProvider1.SetError(txtAccountNr, "Pravděpodobně jste zadali chybné číslo vašeho bankovního účtu.");

            }
            else
            {
                errorProvider1.SetError(txtAccountNr, "");
            }

            if (!accountnrprefixOk)
            {
                errorProvider1.SetError(txtAccountNrPrefix, "Pravděpodobně jste zadali chybné předčíslí vašeho bankovního účtu.");
            }
            else
            {
                errorProvider1.SetError(txtAccountNrPrefix, "");
            }

            // No file is written unless both the prefix and the number pass, though the old files
            // have already been deleted above.
            if (!accountnrOk || !accountnrprefixOk)
            {
                return;
            }



            // One file is written per batch, numbered by the batch index, so the first file ends
            // in 0.
            for (byte j = 0; j < kpcItems.Count; j++)
            {
                string filename = Path.Combine(KPCFIlesDirectoryName, Path.GetFileNameWithoutExtension("banka_import_") + j.ToString() + ".kpc");
                logger.Info("zalozeni kpc souboru ");
                // The header lines carry today's date in ddMMyy form and the bank code chosen in
                // cmbBankCode.
                string str = "UHL1" + DateTime.Now.ToString("ddMMyy") + "                    0000000000000000000000000000" + Environment.NewLine;
                str = str + "1 1501 111111 " + GetSelectedComboKey(cmbBankCode) + Environment.NewLine;
                // The group line holds the user's padded prefix-number, the batch total from
                // kpcSum in hundredths with no decimals, and the date.
                str = str + "2 " + txtAccountNrPrefix.Text.PadLeft(6, '0') + "-" + txtAccountNr.Text.PadLeft(10, '0') + " " + kpcSum[j].ToString("0") + " " + DateTime.Now.ToString("ddMMyy") + Environment.NewLine;
                string strBuf = "";
                string strEnd = "";
                foreach (string item in kpcItems[j])
                {
                    strBuf += item;
                }
                try
                {

                    // The file is created with the header, then the item lines and the closing
                    // lines are appended, all in code page 1250.
                    System.IO.File.WriteAllText(filename, str, Encoding.GetEncoding(1250));
                    System.IO.File.AppendAllText(filename, strBuf, (Encoding.GetEncoding(1250)));
                    strEnd = "3 +" + Environment.NewLine;
                    strEnd = strEnd + "5 +" + Environment.NewLine;
                    System.IO.File.AppendAllText(filename, strEnd, (Encoding.GetEncoding(1250)));
                    // The success box appears after the last batch is written regardless of the
                    // message flag; message only controls whether a write failure is shown to the
                    // user.
                    if (j == kpcItems.Count - 1)
                    {
                        MessageBox.Show("Soubory s platebními příkazy byly uloženy do adresáře " + KPCFIlesDirectoryName, "Vytvořeny soubory s platebními příkazy", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Ulozeni KPC souboru " + filename + " se nezdarilo. Chyba: " + ex.Message);
                    if (message)
                    {
                        MessageBox.Show("Uložení souboru s platebními příkazy " + filename + " se nezdařilo. Zkontrolujte, zda máte právo zápisu do adresáře " + KPCFIlesDirectoryName + Environment.NewLine + ex.Message, "Nelze uložit soubor s platebními příkazy", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

            }
        }
        private string ConvertDecimalToDot(decimal value, bool rounding)
        {
            string str = "";
            if (rounding)
            {
                str = value.ToString("0.00");
            }
            else
            {
                str = value.ToString();
            }
            // The number is formatted in the current culture and then the cs-CZ decimal separator
            // (a comma) is swapped for a dot. Example: 12.5 with rounding gives "12,50" under
            // cs-CZ and returns "12.50".
            return str.Replace(System.Globalization.CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, ".");
        }
        private string ConvertPayVAT(bool payv)
        {
            // bool.ToString gives "True" or "False", lowered here to "true" or "false".
            return payv.ToString().ToLower();
        }

        /// <summary>
        /// Only 10, 15, 21 and 0 are mapped; any other rate returns "".
        /// </summary>
        private string GetVATPercent(decimal nr)
        {
            string str = "";
            if (nr == 10m)
            {
                str = "third";
            }
            else if (nr == 15m)
            {
                str = "low";
            }
            else if (nr == 21m)
            {
                str = "high";
            }
            else if (nr == 0m)
            {
                str = Readers_NONE;
            }
            return str;
        }

        private string GetValue(ref Dictionary<string, string> dictionary, string key, int type = 0, bool povinne = false)
        {
            string str = "";
            // TryGetValue sets str to null when the key is missing, and the branches below decide
            // what replaces it.
            if (!dictionary.TryGetValue(key, out str))
            {
                logger.Error("chyba pri cteni hodnoty pod klicem " + key);
                if (type == 1)//obrazek QR
                {
                    // For type 1 this assignment is superseded by the empty check further down,
                    // which also turns a missing value into "0".
                    if (povinne)
                    {
                        str = "0";
                    }
                }
            }
            logger.Info("Nalezena hodnota " + str);
            // Type 1 is numeric, so a missing or empty value becomes "0" and can still be parsed
            // by the caller.
            if (type == 1)//obrazek QR
            {
                if (str == "" || str == null)
                {
                    logger.Info("Hodnota pod klicem " + key + " nenalezena");
                    str = "0";
                }
            }
            else if (type == 2 && str != null && str.Length == 8)//VP datum
            {
                str = str.Substring(0, 4) + "-" + str.Substring(4, 2) + "-" + str.Substring(6, 2);
            }
            else
            {
                // Every other case, including a missing type 2 value, returns "" instead of null.
                if (str == null)
                {
                    str = "";
                }
            }
            return str;
        }

        private void GetDataForKPCFromQRCode(
            ref Dictionary<string, string> dictionary,
            out string acc,
            out string accnoiban,
            out string VS,
            out string X_VS,
            out string PayableAmount,
            out string msg,
            out string ss,
            out string ks)
        {
            logger.Info("Nacitani platebnich udaju z kodu QR platby");
            acc = GetValue(ref dictionary, "ACC");
            accnoiban = GetValue(ref dictionary, "ACCNOIBAN");
            VS = GetValue(ref dictionary, "VS");
            X_VS = GetValue(ref dictionary, "X-VS");
            // The amount is read as type 1, so a missing AM entry yields "0" and the item is later
            // skipped as non-positive.
            PayableAmount = GetValue(ref dictionary, "AM",1,true);
            msg = GetValue(ref dictionary, "MSG");
            ss = GetValue(ref dictionary, "X-SS");
            // The X-KS value is returned through the ks parameter, which the caller binds to its
            // ICZ variable.
            ks = GetValue(ref dictionary, "X-KS");


            logger.Info("Konec Nacitani platebnich udaju z kodu QR platby");
        }

        private void GetKPCFromQRCode(ref Dictionary<string, string> dictionary)
        {
            string ccstr = "";
            string accnoiban = "";
            string acc = "";
            string kb = "";
            string predcisli = "";
            string PayableAmount = "";
            string VS = "";
            string ICZ = "";
            string msg = "";
            string X_VS = "";
            string ss = "";
            bool ucetVPoradku = true;

            GetDataForKPCFromQRCode(ref dictionary, out acc, out accnoiban, out VS, out X_VS, out PayableAmount, out msg, out ss, out ICZ);

            // An X-VS entry overrides VS, and the result is left-padded with zeros to ten
            // characters.
            if (!string.IsNullOrEmpty(X_VS))
            {
                VS = X_VS;
            }
            VS = VS.PadLeft(10, '0');
            // Exactly one of ACC and ACCNOIBAN must be present; if both are present or both are
            // absent, the item is marked as bad below.
            if (string.IsNullOrEmpty(accnoiban) && !string.IsNullOrEmpty(acc))
            {
                // Text after a "+" is dropped, leaving the IBAN part; without a "+", a value of 32
                // or more characters is cut to its first 24.
                if (acc.Contains("+"))
                {
                    acc = acc.Split('+')[0];
                }
                else
                {
                    if (acc.Length >= 32)
                    {
                        acc = acc.Substring(0, 24);
                    }
                }
            }
            else if (string.IsNullOrEmpty(acc) && !string.IsNullOrEmpty(accnoiban))
            {
                logger.Info("Je zadano normalni cislo uctu " + accnoiban);
                // Text without a dash gets the prefix "000000" and the whole number part as the
                // account number.
                string[] castiUctu = accnoiban.Split('/');
                // This expects "number/bank". Text without '/' has no bank code and is refused below.
                string cisloSPredcislim = castiUctu[0]; string kodBanky = castiUctu.Length > 1 ? castiUctu[1] : ""; string predcisliUctu = ""; string cisloUctu = "";
                if (cisloSPredcislim.IndexOf('-') >= 0)//predcisli
                {
                    string[] castiCisla = cisloSPredcislim.Split('-');
                    predcisliUctu = castiCisla[0];
                    cisloUctu = castiCisla[1];
                }
                else
                {
                    predcisliUctu = "000000";
                    cisloUctu = cisloSPredcislim;
                }

                if (kodBanky == "" || kodBanky.Length > 4 || predcisliUctu.Length > 6 || cisloUctu.Length > 10)
                {
                    logger.Error("ucet neni spravne. kodBanky: " + kodBanky + "; predcisli: " + predcisliUctu + "; ucet: " + cisloUctu + "");
                    ucetVPoradku = false;
                    acc = "";
                }
                else
                {
                    // The domestic number is rebuilt into the same 24-character layout as a CZ
                    // IBAN (four placeholder characters, bank code, prefix, number), so both
                    // sources share the slicing below. Example: "12-3456/0100" becomes "xxxx" +
                    // "0100" + "000012" + "0000003456".
                    acc = "xxxx" + kodBanky.PadLeft(4, '0') + predcisliUctu.PadLeft(6, '0') + cisloUctu.PadLeft(10, '0');
                }

            }
            else
            {
                ucetVPoradku = false;
                logger.Error("Ani jedno cislo uctu neni spravne. IBAN: " + acc + "; noiban: " + accnoiban);
            }
            // cislo uctu IBAN CZ
            if (acc.Length == 24)
            {
                string bban = acc.Substring(4);
                kb = bban.Substring(0, 4);
                predcisli = bban.Substring(4, 6);
                acc = bban.Substring(10);
            }
            else
            {
                logger.Error("Delka cisla uctu IBAN je " + acc.Length + " neni 24, spatny format IBAN: " + acc);
                ucetVPoradku = false;
            }
            if (kb.Length < 4)
            {
                kb = kb.PadLeft(4, '0');
            }
            if (predcisli != "")
            {
                acc = predcisli.PadLeft(6, '0') + "-" + acc.PadLeft(10, '0');
            }
            else
            {
                acc = acc.PadLeft(10, '0');
            }
            // The amount is parsed with a dot as the decimal separator and scaled to hundredths,
            // and ToString("0") rounds to whole units. Example: "123.45" becomes 12345.
            double castkaVHalerich = double.Parse(PayableAmount == null ? "0" : PayableAmount, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * 100;
            PayableAmount = castkaVHalerich.ToString("0").Replace(System.Globalization.CultureInfo.GetCultureInfo("cs-CZ").NumberFormat.NumberDecimalSeparator, string.Empty);
            // The constant symbol is forced to four characters by keeping its last four digits or
            // left-padding with zeros, and then joined after the bank code. Example: bank "0100"
            // and X-KS "308" give "01000308".
            if (ICZ.Length > 4)
            {
                ICZ = ICZ.Substring(ICZ.Length - 4);
            }
            else if (ICZ.Length < 4)
            {
                ICZ = ICZ.PadLeft(4, '0');
            }
            ccstr = kb + ICZ;
            ss = ss.PadLeft(10, '0');
            // The message is limited to 30 characters before it is placed after the "AV:" marker.
            if (msg.Length > 30)
            {
                msg = msg.Substring(0, 30);
            }
            string polozka = acc + " " + PayableAmount + " " + VS + " " + ccstr + " " + ss + " AV:" + msg;
            // Only a positive amount with a valid account is stored; everything else is just
            // logged.
            if (castkaVHalerich > 0f)
            {
                if (ucetVPoradku != false)
                {
                    // A new batch starts when there is none yet or the current one holds 40 items,
                    // so the 41st item opens a second list with its own total starting at 0.
                    if (kpcItems.Count == 0 || kpcItems[kpcItems.Count - 1].Count() == 40)
                    {
                        kpcItems.Add(new List<string>());
                        kpcSum.Add(0);
                    }
                    kpcItems[kpcItems.Count - 1].Add(polozka + Environment.NewLine);
                    // kpcSum keeps the same index as kpcItems, which is how CreateKPCFiles finds
                    // each batch total.
                    kpcSum[kpcItems.Count - 1] = kpcSum[kpcItems.Count - 1] + castkaVHalerich;
                }
                else
                {
                    logger.Error("ucet neni v poradku: " + acc + "");
                }
            }
            else
            {
                logger.Info("Hodnota platby pro VS varSymb je " + castkaVHalerich + ", polozku nepridame do platebniho souboru");
            }

        }
        private string GetPredkontace()
        {
            string str = "";
            // Returns an accounting-code fragment for the selected target application. For
            // APP_POHODA, PREDKONTACE_NEVIM gives an element with empty ids, while the other
            // applications get ""; no selection, or an application without a branch, also gives
            // "".
            if (this.SelectedApp == APP_POHODA)
            {
                string t = GetSelectedComboKey(cmbPredkontace);
                if (!string.IsNullOrEmpty(t))
                {
                    if (t == PREDKONTACE_NEVIM)
                    {
                        str = "<inv:accounting><typ:ids></typ:ids></inv:accounting>";
                    }
                    else
                    {
                        str = "<inv:accounting><typ:ids>" + t + "</typ:ids></inv:accounting>";
                    }
                }
            }
            else if (this.SelectedApp == APP_MONEYS3)
            {
                string t = GetSelectedComboKey(cmbPredkontaceS3);
                if (!string.IsNullOrEmpty(t))
                {
                    if (t == PREDKONTACE_NEVIM)
                    {
                        str = "";
                    }
                    else
                    {
                        str = "<PredKontac>" + t + "</PredKontac>";
                    }
                }
            }
            else if (this.SelectedApp == APP_FLEXIBEE)
            {
                string t = GetSelectedComboKey(cmbPredkontaceFB);
                if (!string.IsNullOrEmpty(t))
                {
                    if (t == PREDKONTACE_NEVIM)
                    {
                        str = "";
                    }
                    else
                    {
                        str = "<typUcOp if-not-found=\"null\">code:" + t + "</typUcOp>";
                    }
                }
            }
            logger.Info("Vybrana predkontace je: " + str);
            return str;
        }
        private string GetCleneniDPH(bool isPDP)
        {
            string str = "";
            if (this.SelectedApp == APP_POHODA)
            {
                string t = GetSelectedComboKey(cmbCleneniDPH);
                // For APP_POHODA with isPDP, the combo box is ignored and the radio buttons choose
                // the code; if both were checked, rbVydane wins because it is tested last, and if
                // neither is, the result is "".
                if (isPDP)
                {
                    if (rbPrijate.Checked)
                    {
                        str = "<inv:classificationVAT><typ:ids>PDpdp</typ:ids></inv:classificationVAT>";
                    }
                    if (rbVydane.Checked)
                    {
                        str = "<inv:classificationVAT><typ:ids>UDpdp</typ:ids></inv:classificationVAT>";
                    }

                }
                else
                {
                    if (!string.IsNullOrEmpty(t))
                    {
                        str = "<inv:classificationVAT><typ:ids>" + t + "</typ:ids></inv:classificationVAT>";
                    }
                }


            }
            else if (this.SelectedApp == APP_MONEYS3)
            {
                string t = GetSelectedComboKey(cmbCleneniDPHS3);
                if (!string.IsNullOrEmpty(t))
                {
                    // For APP_MONEYS3, the VAT classification is compared with PREDKONTACE_NEVIM,
                    // and that selection produces no element.
                    if (t == PREDKONTACE_NEVIM)
                    {
                        str = "";
                    }
                    else
                    {
                        str = "<KodDPH>" + t + "</KodDPH>";
                    }
                }
            }

            logger.Info("Vybrany typ cleneni DPH je: " + str);
            return str;
        }
        private string GetStitek()
        {
            string str = "";
            // Label fragments exist only for APP_POHODA and APP_FLEXIBEE; STITEK_NEVIM or no
            // selection gives "".
            if (this.SelectedApp == APP_POHODA)
            {
                //stitky
                string t = GetSelectedComboKey(cmbStitky);
                if (!string.IsNullOrEmpty(t))
                {
                    if (t == STITEK_NEVIM)
                    {
                        str = "";
                    }
                    else
                    {
                        str = "<inv:labels><typ:label><typ:ids>" + t + "</typ:ids></typ:label></inv:labels>";
                    }
                }
            }
            else if (this.SelectedApp == APP_FLEXIBEE)
            {
                string t = GetSelectedComboKey(cmbStitkyFB);
                if (!string.IsNullOrEmpty(t))
                {
                    if (t == STITEK_NEVIM)
                    {
                        str = "";
                    }
                    else
                    {
                        str = "<stitky>" + t + "</stitky>";
                    }
                }
            }

            logger.Info("Vybrany stitek je: " + str);
            return str;
        }

        private string[] ZohledniLicenci(string invText, string invNote, string ID, string varSymb)
        {
            // The returned array keeps the order text, note, invoice ID, variable symbol, and
            // callers read it by these positions.
            string[] retStr = { invText, invNote, ID, varSymb };
            // Without a valid license, the real ID and variable symbol are moved into the note,
            // and both are replaced by random numbers from 100000001 up to, but not including,
            // 999999999.
            if(validLisence == false)
            {
                retStr[0] = retStr[0] + " - Start licence";
                retStr[1] = "Skutecne cislo faktury: " + ID + ", skutecny VS: "  + varSymb;
                retStr[2] = rnd.Next(100000001, 999999999).ToString();
                retStr[3] = rnd.Next(100000001, 999999999).ToString();
            }

            // The test-license suffix is applied separately, so both suffixes can end up on the
            // same text.
            if(testLicense == true)
            {
                retStr[0] = retStr[0] + " - testovací licence QRCodeScanner";
            }
            return retStr;
        }
    }

}
